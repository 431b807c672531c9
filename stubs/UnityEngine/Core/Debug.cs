// Engine stand-in: Debug logging to the console and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogException(Exception exception) { LogException(exception, null); }
        /// <summary>
        /// The context argument is ignored here, whereas Unity uses it to highlight that object
        /// when the message is selected in the Editor.
        /// </summary>
        public static void LogException(Exception exception, Object context)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        }

        static readonly object s_lock = new object();

        internal static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            if (stackTrace == null) stackTrace = type == LogType.Log ? "" : Environment.StackTrace;
            lock (s_lock)
            {
                if (type == LogType.Log) Console.Out.WriteLine(text);
                else Console.Error.WriteLine(type + ": " + text + (type == LogType.Exception ? Environment.NewLine + stackTrace : ""));
            }
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}
