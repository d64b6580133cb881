// Stand-in for DOTween (DG.Tweening): tweens of a Vector3, a rotation and a text colour, and
// sequences, linear in time. They run on scaled time from a MonoBehaviour of their own that the
// first tween creates.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Linear, OutBounce }

    public abstract class Tween
    {
        internal float duration, elapsed;
        internal bool killed, started;

        public bool IsActive() => !killed;
        public void Kill() => killed = true;

        /// <summary>Moves on by dt and returns the time left over once it has finished.</summary>
        internal virtual float advance(float dt)
        {
            if (!started)
            {
                started = true;
                begin();
            }
            float left = elapsed + dt - duration;
            elapsed = Math.Min(duration, elapsed + dt);
            apply(duration > 0 ? elapsed / duration : 1f);
            return left >= 0 ? left : -1f;
        }

        internal virtual void restart() => elapsed = 0;
        internal virtual void begin() { }
        internal virtual void apply(float t) { }
    }

    public class Tweener : Tween
    {
        Action begun;
        Action<float> applied;

        internal Tweener(float duration, Action begin, Action<float> apply)
        {
            this.duration = duration;
            begun = begin;
            applied = apply;
            DOTween.add(this);
        }

        /// <summary>
        /// The ease is ignored and every tween here runs linearly, while DOTween applies the chosen
        /// curve.
        /// </summary>
        public Tweener SetEase(Ease ease) => this;
        internal override void begin() => begun();
        internal override void apply(float t) => applied(t);
    }

    public class Sequence : Tween
    {
        readonly List<Tween> steps = new List<Tween>();
        int loops = 1, loop, index;
        Action onComplete;

        internal Sequence() { DOTween.add(this); }

        /// <summary>The tween now runs as the sequence's next step, not on its own.</summary>
        public Sequence Append(Tween tween)
        {
            DOTween.remove(tween);
            steps.Add(tween);
            duration += tween.duration;
            return this;
        }

        /// <summary>
        /// A loop count of -1 plays once here, where DOTween loops forever.
        /// </summary>
        public Sequence SetLoops(int loops)
        {
            this.loops = loops;
            return this;
        }

        public Sequence OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        internal override float advance(float dt)
        {
            while (dt >= 0 && !killed)
            {
                if (index == steps.Count)
                {
                    if (++loop >= loops)
                    {
                        onComplete?.Invoke();
                        return dt;
                    }
                    index = 0;
                    steps.ForEach(s => s.restart());
                }
                float left = steps[index].advance(dt);
                if (left < 0) return -1f;
                index++;
                dt = left;
            }
            return -1f;
        }
    }

    public static class DOTween
    {
        static Runner runner;

        internal static void add(Tween tween)
        {
            if (runner == null) runner = new GameObject("[DOTween]").AddComponent<Runner>();
            runner.tweens.Add(tween);
        }

        internal static void remove(Tween tween) => runner.tweens.Remove(tween);

        public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(duration, () => from = getter(), t => setter(Vector3.Lerp(from, endValue, t)));
        }

        public static Sequence Sequence() => new Sequence();

        class Runner : MonoBehaviour
        {
            internal readonly List<Tween> tweens = new List<Tween>();

            void Update()
            {
                foreach (var tween in tweens.ToArray())
                {
                    if (tween.killed || tween.advance(Time.deltaTime) >= 0) tweens.Remove(tween);
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(duration, () => from = target.eulerAngles, t =>
            {
                if (target != null) target.rotation = Quaternion.Lerp(Quaternion.Euler(from), Quaternion.Euler(endValue), t);
            });
        }

        public static Tweener DOColor(this Text target, Color endValue, float duration)
        {
            Color from = Color.white;
            return new Tweener(duration, () => from = target.color, t =>
            {
                if (target != null) target.color = Color.Lerp(from, endValue, t);
            });
        }
    }
}
