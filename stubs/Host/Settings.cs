// Stand-in for the host's settings: what the Unity player would take from the device and the build.
// Each value comes from an environment variable; the player (stubs/Player) sets them from its options.
using System;
using System.Collections.Generic;
using System.IO;

namespace StubHost
{
    public static class Settings
    {
        /// <summary>Frames the player runs before it stops (PLAYER_FRAMES, default 600).</summary>
        public static int FrameLimit = ReadInt("PLAYER_FRAMES", 600);

        /// <summary>The folder behind Application.persistentDataPath (PLAYER_DATA).</summary>
        public static string DataPath = Folder("PLAYER_DATA", "data");

        /// <summary>The folder behind Application.temporaryCachePath (PLAYER_CACHE).</summary>
        public static string CachePath = Folder("PLAYER_CACHE", "cache");

        /// <summary>Named hosts sent to a port on 127.0.0.1 (PLAYER_HOSTS: "host=port,host=port").</summary>
        public static Dictionary<string, int> HostMap = ReadHosts(Environment.GetEnvironmentVariable("PLAYER_HOSTS"));

        /// <summary>The WAV file that fills the microphone's clips (PLAYER_MIC_WAV; silence when unset).</summary>
        public static string MicrophoneWav = Environment.GetEnvironmentVariable("PLAYER_MIC_WAV");

        /// <summary>The image file that the camera shows (PLAYER_WEBCAM; no frames when unset).</summary>
        public static string WebCamImage = Environment.GetEnvironmentVariable("PLAYER_WEBCAM");

        /// <summary>The sentence that the speech engine hears (PLAYER_JULIUS_HEARD; nothing when unset).
        /// The native stand-in reads the same variable.</summary>
        public static string JuliusHeard = Environment.GetEnvironmentVariable("PLAYER_JULIUS_HEARD");

        /// <summary>A request for a mapped host goes to its port on 127.0.0.1 over plain HTTP; nothing else is rewritten.</summary>
        internal static Uri MapUri(Uri uri)
        {
            if (uri == null || !uri.IsAbsoluteUri || !HostMap.TryGetValue(uri.Host, out int port)) return uri;
            var b = new UriBuilder(uri) { Scheme = "http", Host = "127.0.0.1", Port = port };
            return b.Uri;
        }

        static Dictionary<string, int> ReadHosts(string text)
        {
            var map = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in (text ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var parts = pair.Split('=', 2);
                if (parts.Length == 2 && int.TryParse(parts[1], out int port)) map[parts[0]] = port;
            }
            return map;
        }

        static int ReadInt(string name, int fallback) =>
            int.TryParse(Environment.GetEnvironmentVariable(name), out int v) ? v : fallback;

        static string Folder(string name, string sub)
        {
            string path = Environment.GetEnvironmentVariable(name);
            if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "player", sub);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
