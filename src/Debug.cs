/*
 * Forwards log, warning, error and exception calls to UnityEngine.Debug only while the static
 * EnableDebug flag is true. Every overload checks the flag on each call, so changing it takes
 * effect on the next message.
 */
using UnityEngine;

// Wrapper for Unity's Debug, switched on or off with EnableDebug
internal class Debug
{
    /// <summary>
    /// This flag is shared by all callers. Setting it false silences every overload below,
    /// including exceptions.
    /// </summary>
    public static bool EnableDebug = true;

    /// <summary>
    /// The message is converted with ToString before forwarding, so a null message throws while
    /// logging is enabled.
    /// </summary>
    public static void Log(object message)
    {
        if (EnableDebug)
            UnityEngine.Debug.Log(message.ToString());
    }

    /// <summary>
    /// The context overloads pass the Unity Object along so the editor can highlight it when the
    /// log entry is selected.
    /// </summary>
    public static void Log(object message, Object context)
    {
        if (EnableDebug)
            UnityEngine.Debug.Log(message.ToString (), context);
    }

    public static void LogError(object message)
    {
        if (EnableDebug)
            UnityEngine.Debug.LogError(message.ToString());
    }

    public static void LogError(object message, Object context)
    {
        if (EnableDebug)
            UnityEngine.Debug.LogError(message.ToString (), context);
    }

    public static void LogWarning(object message)
    {
        if (EnableDebug)
            UnityEngine.Debug.LogWarning(message.ToString());
    }

    public static void LogWarning(object message, Object context)
    {
        if (EnableDebug)
            UnityEngine.Debug.LogWarning(message.ToString (), context);
    }

    public static void LogException(System.Exception e)
    {
        if (EnableDebug)
            UnityEngine.Debug.LogException(e);
    }

    public static void LogException(System.Exception e, Object context)
    {
        if (EnableDebug)
            UnityEngine.Debug.LogException(e, context);
    }
}
