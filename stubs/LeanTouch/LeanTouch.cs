// Stand-in for Lean Touch (Lean.Touch): finger down and up events, raised by the host.
using System;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanFinger
    {
        public Vector2 ScreenPosition;
        public bool IsOverGui;
    }

    public static class LeanTouch
    {
        public static event Action<LeanFinger> OnFingerDown, OnFingerUp;

        /// <summary>The host's touch: one finger down or up at a screen position. A handler's
        /// exception is kept as the engine logs it.</summary>
        public static void raise(bool down, Vector2 position, bool overGui = false)
        {
            var finger = new LeanFinger { ScreenPosition = position, IsOverGui = overGui };
            try
            {
                (down ? OnFingerDown : OnFingerUp)?.Invoke(finger);
            }
            catch (Exception e)
            {
                Loop.report(e);
            }
        }

        internal static void reset() => OnFingerDown = OnFingerUp = null;
    }
}
