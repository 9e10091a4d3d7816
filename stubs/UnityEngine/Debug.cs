// Stand-in for the Unity engine (UnityEngine.Debug): not the engine; the log goes to standard error,
// one prefix per level.
using System;

namespace UnityEngine {
    public static class Debug {
        public static void Log(object message) {
            Write("[Log] ", message);
        }

        public static void LogWarning(object message) {
            Write("[Warning] ", message);
        }

        public static void LogError(object message) {
            Write("[Error] ", message);
        }

        /// <summary>
        /// This overload ignores the context object, unlike Unity, which links the logged message
        /// to that object in the Console.
        /// </summary>
        public static void LogError(object message, Object context) {
            Write("[Error] ", message);
        }

        public static void LogErrorFormat(string format, params object[] args) {
            Write("[Error] ", string.Format(format, args));
        }

        public static void LogException(Exception exception) {
            Write("[Exception] ", exception);
        }

        private static void Write(string prefix, object message) {
            Console.Error.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        }
    }
}
