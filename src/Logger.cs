/// <summary>
/// Game log. The text is formatted only when arguments are given, so a message holding braces
/// (a raw server reply) is written as it is.
/// </summary>
public static class Logger
{
    public static void Debug(string format, params object[] args)
    {
        UnityEngine.Debug.Log(Format(format, args));
    }

    public static void Warning(string format, params object[] args)
    {
        UnityEngine.Debug.Log("Warning: " + Format(format, args));
    }

    public static void Error(string format, params object[] args)
    {
        UnityEngine.Debug.LogError(Format(format, args));
    }

    private static string Format(string format, object[] args)
    {
        if (args == null || args.Length == 0)
        {
            return format;
        }
        return string.Format(format, args);
    }
}
