// Stand-in for UnityEngine.Application, Screen and SleepTimeout: paths and values from the player's settings.
using System;
using StubHost;

namespace UnityEngine
{
    /// <summary>
    /// Values Unity takes from the build, device or window are fixed here, such as version,
    /// platform and reachability. OpenURL only logs, where Unity opens the address, and
    /// SetResolution ignores fullscreen, unlike Unity.
    /// </summary>
    public enum RuntimePlatform
    {
        OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, WebGLPlayer = 17, WSAPlayerX64 = 19
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string persistentDataPath => Settings.DataPath;
        public static string temporaryCachePath => Settings.CachePath;
        public static string version => "1.0.0";
        public static string identifier => "com.player.app";
        public static string productName => "App";
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;   // the game's Windows build (Microsoft Store)
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>Handlers may refuse the quit by returning false.</summary>
        public static event Func<bool> wantsToQuit;

        public static void Quit()
        {
            if (wantsToQuit != null)
                foreach (Func<bool> f in wantsToQuit.GetInvocationList())
                    if (!f()) return;
            Engine.RequestQuit();
        }

        /// <summary>A desktop player asks nobody: access is granted at once.</summary>
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
        public static bool HasUserAuthorization(UserAuthorization mode) => true;

        /// <summary>Nothing is opened; the address is logged.</summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        internal static void ResetEvents() => wantsToQuit = null;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static int sleepTimeout { get; set; }
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
        internal static void Reset() { width = 1920; height = 1080; sleepTimeout = 0; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }
}
