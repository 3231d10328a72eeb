// Stand-in for UnityEngine.Debug and Assertions: logs go to a sink the host sets (stderr by
// default); a failed Debug.Assert is logged as an error, as in a player build.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        /// <summary>Where messages go; the host and tests replace it.</summary>
        public static Action<LogType, string> Sink = (type, message) =>
        {
            if (type != LogType.Log)
                Console.Error.WriteLine(type + ": " + message);
        };

        public static bool isDebugBuild
        {
            get { return true; }
        }

        public static void Log(object message)
        {
            Sink(LogType.Log, message + "");
        }

        public static void LogWarning(object message)
        {
            Sink(LogType.Warning, message + "");
        }

        public static void LogError(object message)
        {
            Sink(LogType.Error, message + "");
        }

        public static void LogException(Exception exception)
        {
            Sink(LogType.Exception, exception + "");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
                Sink(LogType.Assert, message + "");
        }
    }
}
