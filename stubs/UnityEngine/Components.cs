// Stand-in for the Unity engine (UnityEngine): the animator with its animation events, audio,
// lights, materials and the skybox. Nothing is drawn or heard; what was played is kept.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>States by name, each with the animation events that its clip holds; the host fills
    /// them in as a controller asset would.</summary>
    public class Animator : Behaviour
    {
        public float speed = 1f;
        Dictionary<string, List<(float time, string function, object argument)>> states = new Dictionary<string, List<(float, string, object)>>();
        string state;
        float stateTime;

        public void addState(string name)
        {
            if (!states.ContainsKey(name)) states[name] = new List<(float, string, object)>();
        }

        public void addEvent(string stateName, float time, string function, object argument = null)
        {
            addState(stateName);
            states[stateName].Add((time, function, argument));
        }

        internal override void copyFrom(Component source) => states = ((Animator)source).states;

        public void Play(string stateName)
        {
            state = stateName;
            stateTime = 0;
        }

        public void SetTrigger(string name) => Play(name);

        /// <summary>Enters the state named name + value, e.g. "DiveState1", where there is one.</summary>
        public void SetInteger(string name, int value)
        {
            if (states.ContainsKey(name + value)) Play(name + value);
        }

        internal void tick(float dt)
        {
            if (state == null) return;
            float from = stateTime;
            stateTime += dt * speed;
            if (!states.TryGetValue(state, out var events)) return;
            string current = state;
            foreach (var (time, function, argument) in events.ToArray())
            {
                if (state == current && time >= from && time < stateTime) Loop.sendToObject(gameObject, function, argument);
            }
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;

        /// <summary>What every source played, with the pitch where it is not 1.</summary>
        public static readonly List<string> played = new List<string>();

        public void Play() => PlayOneShot(clip);

        public void PlayOneShot(AudioClip sound)
        {
            if (isActiveAndEnabled && sound != null) played.Add(pitch == 1f ? sound.name : $"{sound.name} (pitch {pitch:0.00})");
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material(string name) { this.name = name; }
        public Material(Material source) { name = source.name; color = source.color; }
    }

    public class Skybox : Behaviour
    {
        public Material material;
    }

    public class SkinnedMeshRenderer : Component
    {
        public Material sharedMaterial;
        Material instance;

        /// <summary>The first read makes this renderer's own copy, as in Unity.</summary>
        public Material material
        {
            get
            {
                if (instance == null && sharedMaterial != null) instance = sharedMaterial = new Material(sharedMaterial);
                return instance;
            }
            set
            {
                sharedMaterial = value;
                instance = null;
            }
        }
    }
}
