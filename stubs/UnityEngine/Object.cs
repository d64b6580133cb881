// Stand-in for the Unity engine (UnityEngine): the object model. GameObjects with components in a
// transform hierarchy, Unity's lifecycle messages sent by name, Instantiate that clones a
// hierarchy with its serialized fields, Destroy, and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }

    public class Object
    {
        internal bool destroyed;
        internal readonly int id = ++lastId;
        static int lastId;

        public virtual string name { get; set; }

        /// <summary>A destroyed object equals null, as in Unity.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => id;

        /// <summary>
        /// Empty in this stub: nothing is kept, whereas in Unity the object survives later scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = cloneTree(source, null, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    copyFields(c, (Component)pair.Value, map);
                }
            }
            copy.SetActive(source.activeSelf);
            return (T)map[original];
        }

        static GameObject cloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(parent == null ? source.name + "(Clone)" : source.name);
            go.active = parent != null && source.activeSelf;
            go.layer = source.layer;
            map[source] = go;
            map[source.transform] = go.transform;
            if (parent != null) go.transform.attach(parent);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                go.attach(clone);
                map[c] = clone;
            }
            foreach (var child in source.transform.children)
            {
                cloneTree(child.gameObject, go.transform, map);
            }
            return go;
        }

        /// <summary>Copies what Unity serializes: public or [SerializeField] fields of value, string or
        /// Object type, with references inside the copied hierarchy pointed at their clones.</summary>
        static void copyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    // Skips lists, arrays and nested serializable classes, which Unity also copies
                    // on Instantiate, so such fields stay at the clone's defaults here.
                    if (!(f.FieldType.IsValueType || f.FieldType == typeof(string) || typeof(Object).IsAssignableFrom(f.FieldType))) continue;
                    object value = f.GetValue(source);
                    if (value is Object o && map.TryGetValue(o, out var mapped)) value = mapped;
                    f.SetValue(target, value);
                }
            }
            target.copyFrom(source);
        }

        /// <summary>
        /// Takes effect at once here, while Unity defers destruction until the end of the current
        /// frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Loop.propagate(go, false);
                go.transform.attach(null);
                wipe(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy) Loop.deactivate(mb);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                Loop.components.Remove(c);
            }
        }

        internal static void wipe(GameObject go)
        {
            go.destroyed = true;
            Loop.objects.Remove(go);
            foreach (var c in go.components)
            {
                c.destroyed = true;
                Loop.components.Remove(c);
                if (c is MonoBehaviour mb) Loop.stopCoroutines(mb);
            }
            foreach (var child in go.transform.children.ToArray()) wipe(child.gameObject);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        public int layer;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            attach(transform);
            Loop.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        internal void attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            Loop.components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            attach(c);
            if (c is MonoBehaviour mb && activeInHierarchy) Loop.activate(mb);
            return c;
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Loop.propagate(this, !was);
        }

        public T GetComponent<T>() => transform.GetComponent<T>();

        /// <summary>The host's lookup: an active object by its path from a root, e.g. "Canvas/Lobby/Start".</summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/', 2);
            foreach (var go in Loop.objects)
            {
                // Without a slash this matches only root objects, unlike Unity, which finds an
                // active object of that name anywhere in the hierarchy.
                if (go.transform.parent is null && go.name == parts[0])
                {
                    Transform t = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        /// <summary>Lets a stand-in copy state that is not a plain serialized field when cloned.</summary>
        internal virtual void copyFrom(Component source) { }

        public T GetComponent<T>()
        {
            foreach (var c in gameObject.components) if (c is T t) return t;
            return default;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in gameObject.components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        /// <summary>Self first, then the children depth first; inactive objects are skipped.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            collect(transform, list);
            return list.ToArray();
        }

        static void collect<T>(Transform t, List<T> list)
        {
            if (!t.gameObject.activeInHierarchy) return;
            foreach (var c in t.gameObject.components) if (c is T found) list.Add(found);
            foreach (var child in t.children) collect(child, list);
        }

        public T GetComponentInChildren<T>()
        {
            var all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        internal void attach(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            attach(newParent);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            if (was != gameObject.activeInHierarchy) Loop.propagate(gameObject, !was);
        }

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform is null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * p;
        public Vector3 InverseTransformPoint(Vector3 p) => Quaternion.Inverse(rotation) * (p - position);

        public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);
        public void Rotate(Vector3 euler) => Rotate(euler.x, euler.y, euler.z);

        /// <summary>A child by name, or a path of names such as "a/b"; inactive children are found too.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t is null) return null;
            }
            return t;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy)
                {
                    Loop.send(mb, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>Runs the routine to its first yield now; as in Unity, an inactive object cannot
        /// start one.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because " + name + " is inactive");
                return null;
            }
            var co = new Coroutine { owner = this, routine = routine };
            Loop.coroutines.Add(co);
            co.step();
            return co;
        }

        public void StopCoroutine(Coroutine co)
        {
            if (co != null) co.done = true;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double resumeAt;
        internal int resumeFrame;
        internal bool done;

        internal void step()
        {
            try
            {
                if (!routine.MoveNext())
                {
                    done = true;
                    return;
                }
                resumeAt = routine.Current is WaitForSeconds w ? Time.timeAsDouble + w.seconds : 0;
                resumeFrame = Loop.frameCount + 1;
            }
            catch (Exception e)
            {
                done = true;
                Loop.report(e);
            }
        }
    }

    /// <summary>Waits on scaled time, so a zero timeScale pauses it.</summary>
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
