using System;

/// <summary>
/// Asserts: a failed one is logged as an error with its stack and, once FAssertHandler.Init has
/// run, offered for a report through SendReportEvent.
/// </summary>
public static class FAssert
{
    /// <summary>
    /// Raised with (message, stack trace, is an exception) for each failed assert after
    /// FAssertHandler.Init.
    /// </summary>
    public static event Action<string, string, bool> SendReportEvent;

    internal static bool mReportsEnabled;

    public static void That(bool condition, string message)
    {
        if (!condition)
        {
            Fail(message);
        }
    }

    public static void Fail(string message)
    {
        string stackTrace = new System.Diagnostics.StackTrace(1, true).ToString();
        FLog.UnityError("ASSERT: " + message + "\n" + stackTrace);
        if (mReportsEnabled && SendReportEvent != null)
        {
            SendReportEvent(message, stackTrace, false);
        }
    }

    /// <summary>
    /// Shows an exception to the player. There is no native dialog here, so it is written to the
    /// standard error stream.
    /// </summary>
    public static void ShowExceptionDialog(string message, string stackTrace)
    {
        Console.Error.WriteLine("Exception: " + message + "\n" + stackTrace);
    }

    /// <summary>
    /// Asks the player for a name and comments for a report. There is no native dialog here to ask
    /// with, so the dialog counts as answered at once with the given name and no comments (true),
    /// and the report goes on.
    /// </summary>
    public static bool ShowCommentsDialog(string title, string initialName, bool allowComments, out string name, out string comments)
    {
        name = initialName;
        comments = string.Empty;
        return true;
    }
}
