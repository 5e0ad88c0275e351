// Stand-in for UnityEngine.Debug: messages to standard output, warnings and errors to standard error.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object gate = new object();

        static void Write(string kind, object message)
        {
            lock (gate)
            {
                string text = (kind == null ? "" : kind + ": ") + (message ?? "Null");
                if (kind == null) Console.Out.WriteLine(text);
                else Console.Error.WriteLine(text);
            }
        }

        public static void Log(object message) { Write(null, message); }

        /// <summary>
        /// The context object is ignored here; Unity uses it to link the message to that object in
        /// the editor's console.
        /// </summary>
        public static void Log(object message, Object context) { Write(null, message); }

        public static void LogWarning(object message) { Write("Warning", message); }

        public static void LogWarning(object message, Object context) { Write("Warning", message); }

        public static void LogError(object message) { Write("Error", message); }

        public static void LogError(object message, Object context) { Write("Error", message); }

        public static void LogException(Exception exception) { Write("Exception", exception); }

        public static void LogException(Exception exception, Object context) { Write("Exception", exception); }
    }
}
