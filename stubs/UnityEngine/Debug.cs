// Stand-in for Unity's engine (UnityEngine): Debug — the log goes to standard error; errors are also kept in Host.Errors.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogError(object message) { Host.Errors.Add(message?.ToString() ?? "Null"); Write("Error: ", message); }
        public static void LogError(object message, Object context) => LogError(message);

        static void Write(string kind, object message)
        {
            if (!Host.Quiet) Console.Error.WriteLine(kind + (message?.ToString() ?? "Null"));
        }
    }
}
