// Stand-in for Unity's Debug: log lines go to standard output with their level; Application.logMessageReceived is raised.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>
        /// Always true in this stub; Unity gives true only in the Editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => true;
        public static void Log(object message) => Write(LogType.Log, message, null);
        /// <summary>
        /// This and the other context overloads ignore the context argument, which Unity uses to
        /// link the message to that object in the Editor.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message, null);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, null);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, null);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception?.GetType().Name + ": " + exception?.Message, exception?.ToString());
        public static void LogException(Exception exception, Object context) => LogException(exception);

        static readonly object s_Lock = new object();
        static void Write(LogType type, object message, string stackTrace)
        {
            var text = message?.ToString() ?? "Null";
            lock (s_Lock)
            {
                Console.Out.WriteLine($"[{type}] {text}" + (type == LogType.Exception && stackTrace != null ? "\n" + stackTrace : ""));
                Console.Out.Flush();
            }
            Application.RaiseLog(text, stackTrace ?? "", type);
        }
    }
}
