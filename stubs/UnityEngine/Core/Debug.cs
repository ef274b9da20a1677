// Stand-in for UnityEngine.Debug and its logger: messages to standard output with their level.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Each message becomes one standard-output line led by its level in brackets. isDebugBuild is
    /// always true, and LogException prints the exception's ToString text.
    /// </summary>
    enum LogType { Error, Warning, Log, Exception }

    public interface ILogger
    {
        bool logEnabled { get; set; }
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
        static readonly ConsoleLogger logger = new ConsoleLogger();
        public static ILogger unityLogger => logger;

        static string Text(object m) => m == null ? "Null" : m.ToString();
        public static void Log(object message) => logger.Log(LogType.Log, Text(message));
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => logger.Log(LogType.Warning, Text(message));
        public static void LogError(object message) => logger.Log(LogType.Error, Text(message));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => logger.Log(LogType.Exception, exception);
    }
}
