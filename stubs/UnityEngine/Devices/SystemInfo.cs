// Stand-in for UnityEngine.SystemInfo: the machine the player runs on.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel => "Player";
        public static string operatingSystem => RuntimeInformation.OSDescription;
        /// <summary>In megabytes.</summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
    }
}
