// Stand-in for UnityEngine.Time: advanced by the frame loop by a fixed step, so runs repeat exactly.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        internal static float unscaledTime { get; set; }
        public static float deltaTime { get; internal set; }
        internal static float unscaledDeltaTime { get; set; }
        public static float realtimeSinceStartup => unscaledTime;
        internal static float timeScale { get; set; } = 1f;
        internal static int frameCount { get; set; }
    }
}
