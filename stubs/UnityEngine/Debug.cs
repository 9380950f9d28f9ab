// Stand-in for the Unity engine's Debug, LogType and Application: the log goes to logMessageReceived and,
// when StandInEngine.EchoLog is set, to standard output.
using System;
using System.IO;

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

    public enum StackTraceLogType
    {
        None,
        ScriptOnly,
        Full
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown
    }

    public static class Debug
    {
        public static bool isDebugBuild
        {
            // Always false here, where Unity gives true in the Editor and in development builds.
            get { return false; }
        }

        public static void Log(object message)
        {
            Application.Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Application.Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Application.Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            Application.Write(LogType.Exception, exception);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        private static string s_persistentDataPath;

        /// <summary>Set by the host or a test (not Unity API to set); defaults to a folder beside the build.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_persistentDataPath == null)
                {
                    s_persistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
                }
                Directory.CreateDirectory(s_persistentDataPath);
                return s_persistentDataPath;
            }
            set { s_persistentDataPath = value; }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        public static bool isEditor
        {
            // Always false here, as in a player build, where Unity gives true when running inside
            // the Editor.
            get { return false; }
        }

        public static string cloudProjectId
        {
            get { return "stand-in"; }
        }

        public static SystemLanguage systemLanguage = SystemLanguage.English;

        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType)
        {
        }

        internal static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (StandInEngine.EchoLog)
            {
                Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            }
            if (logMessageReceived != null)
            {
                // Listeners always get an empty stack trace here, where Unity passes the call
                // stack; SetStackTraceLogType changes nothing.
                logMessageReceived(text, "", type);
            }
        }
    }

    public static class SystemInfo
    {
        /// <summary>The device's system, as Unity reports it; a test may set the device it plays on.</summary>
        public static string operatingSystem = Environment.OSVersion.ToString();
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed values that only a test can change, whereas Unity reports the real
        /// screen size.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }
}
