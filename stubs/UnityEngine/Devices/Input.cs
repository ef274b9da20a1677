// Stand-in for UnityEngine.Input, Touch and TouchPhase: no mouse or touch unless a run presses one through StubHost.InputDevice.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static readonly bool[] buttons = new bool[3];
        internal static readonly int[] changed = { -1, -1, -1 };
        internal static readonly List<Touch> touches = new List<Touch>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetMouseButton(int button) => buttons[button];
        public static bool GetMouseButtonDown(int button) => buttons[button] && changed[button] == Time.frameCount;
        public static bool GetMouseButtonUp(int button) => !buttons[button] && changed[button] == Time.frameCount;
    }
}

namespace StubHost
{
    /// <summary>What a run feeds to UnityEngine.Input: a mouse button pressed or released (seen from the next frame on), and the current touches.</summary>
    public static class InputDevice
    {
        public static void Mouse(UnityEngine.Vector3 position, int button, bool down)
        {
            UnityEngine.Input.mousePosition = position;
            if (UnityEngine.Input.buttons[button] == down) return;
            UnityEngine.Input.buttons[button] = down;
            UnityEngine.Input.changed[button] = UnityEngine.Time.frameCount + 1;   // read in the coming frame, as Unity samples input at a frame's start
        }

        public static void Touches(params UnityEngine.Touch[] touches)
        {
            UnityEngine.Input.touches.Clear();
            UnityEngine.Input.touches.AddRange(touches);
        }
    }
}
