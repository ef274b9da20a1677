// Stand-in for UnityEngine's GUI, GUIUtility, AndroidJavaObject, UserAuthorization and UnityEngine.Profiling: no immediate-mode GUI is drawn,
// the copy buffer is a string, there is no Java VM, and the profiler reads the managed heap.
using System;

namespace UnityEngine
{
    public class GUI
    {
        /// <summary>Nothing is drawn, so nothing is clicked.</summary>
        public static bool Button(Rect position, string text) => false;
    }

    public class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public enum UserAuthorization { WebCam = 1 }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) =>
            throw new NotSupportedException("AndroidJavaObject: there is no Java VM outside Android (" + className + ")");
        public T CallStatic<T>(string methodName, params object[] args) => default;
        public void CallStatic(string methodName, params object[] args) { }
        public void Dispose() { }
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long usedHeapSizeLong => GC.GetTotalMemory(false);
        /// <summary>What an object's own data takes: a texture's pixels; 0 for others.</summary>
        public static long GetRuntimeMemorySizeLong(Object o) => o is Texture t ? 4L * t.width * t.height : 0L;
    }
}
