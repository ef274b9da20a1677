// Stand-in for UnityEngine.Debug and its logger: messages to standard output with their level.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Warning, Log, Exception }

    public interface ILogger
    {
        bool logEnabled { get; set; }
        void Log(LogType logType, object message);
    }

    sealed class ConsoleLogger : ILogger
    {
        public bool logEnabled { get; set; } = true;
        public void Log(LogType logType, object message)
        {
            if (!logEnabled) return;
            Console.Out.WriteLine($"[{logType}] {message}");
        }
    }

    public static class Debug
    {
        /// <summary>The player is a development build.</summary>
        public static bool isDebugBuild => true;
        public static ILogger unityLogger { get; } = new ConsoleLogger();

        static string Text(object m) => m == null ? "Null" : m.ToString();
        public static void Log(object message) => unityLogger.Log(LogType.Log, Text(message));
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => unityLogger.Log(LogType.Warning, Text(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => unityLogger.Log(LogType.Error, Text(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => unityLogger.Log(LogType.Exception, exception);
        public static void LogException(Exception exception, Object context) => LogException(exception);
    }
}
