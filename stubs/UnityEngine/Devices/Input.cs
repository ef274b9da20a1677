// Stand-in for UnityEngine.Input, Touch and TouchPhase: no finger touches; the mouse's left button is held only while a test
// plays a user's drag (StubHost.Mouse.Held).
using System;

namespace UnityEngine
{
    public enum TouchPhase { Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; }
        public TouchPhase phase { get; }
    }

    public static class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition => default;
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentOutOfRangeException(nameof(index));
        public static bool GetMouseButton(int button) => button == 0 && StubHost.Mouse.Held;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
    }
}

namespace StubHost
{
    /// <summary>The mouse: its left button is held while a test drags as a user would (never in a run).</summary>
    public static class Mouse
    {
        public static bool Held;
    }
}
