// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.Events): texts and buttons. The
// host clicks a button by invoking its onClick.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);

        /// <summary>A listener's exception is kept, as the event system logs it, and the rest still run.</summary>
        public void Invoke()
        {
            foreach (var call in listeners.ToArray())
            {
                try { call(); }
                catch (Exception e) { Loop.report(e); }
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}
