using UnityEngine;

/// <summary>
/// The game's log. It sits in the global namespace so that it hides UnityEngine.Logger, and writes
/// through Debug.
/// </summary>
public static class Logger
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void Log(LogChannel channel, string message)
    {
        Debug.Log(Format(channel, message));
    }

    public static void LogWarning(string message)
    {
        Debug.LogWarning(message);
    }

    public static void LogWarning(LogChannel channel, string message)
    {
        Debug.LogWarning(Format(channel, message));
    }

    public static void LogError(LogChannel channel, string message)
    {
        Debug.LogError(Format(channel, message));
    }

    private static string Format(LogChannel channel, string message)
    {
        return string.Format("[{0}] {1}", channel, message);
    }
}
