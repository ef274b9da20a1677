using UnityEngine;

namespace ToolSystem
{
    /// <summary>
    /// The device the game runs on: its preferences, kept across runs, and the framework's setup.
    /// </summary>
    public static class Platform
    {
        /// <summary>Sets up the framework's player object, kept across scenes.</summary>
        public static void Create()
        {
            SystemManager.Create();
        }

        public static void SavePreference(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }

        public static string LoadPreference(string key)
        {
            return PlayerPrefs.GetString(key, "");
        }

        public static bool HasPreference(string key)
        {
            return PlayerPrefs.HasKey(key);
        }
    }
}
