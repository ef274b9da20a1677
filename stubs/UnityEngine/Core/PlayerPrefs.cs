// Stand-in for UnityEngine.PlayerPrefs: keys kept in PlayerPrefs.json under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using StubHost;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static string FilePath => Path.Combine(Settings.DataPath, "PlayerPrefs.json");
        static Store Loaded
        {
            get
            {
                if (store == null)
                    store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store();
                return store;
            }
        }
        static void Remove(string key) { Loaded.ints.Remove(key); Loaded.floats.Remove(key); Loaded.strings.Remove(key); }

        /// <summary>
        /// Every setter, and DeleteKey, writes the whole file at once, whereas Unity keeps changes
        /// in memory until Save is called or the player quits.
        /// </summary>
        public static void SetInt(string key, int value) { Remove(key); Loaded.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Remove(key); Loaded.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); Loaded.strings[key] = value; Save(); }
        public static int GetInt(string key, int defaultValue = 0) => Loaded.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Loaded.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Loaded.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Loaded.ints.ContainsKey(key) || Loaded.floats.ContainsKey(key) || Loaded.strings.ContainsKey(key);
        public static void DeleteKey(string key) { Remove(key); Save(); }
        public static void Save() { if (store != null) File.WriteAllText(FilePath, JsonSerializer.Serialize(store)); }
        /// <summary>Forgets what is cached, so the next read comes from the file (the player's data path may change between runs).</summary>
        internal static void Reload() => store = null;
    }
}
