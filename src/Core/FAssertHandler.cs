/// <summary>
/// Sets up assert handling for the game.
/// </summary>
public static class FAssertHandler
{
    /// <summary>
    /// From now on failed asserts are offered for a report (FAssert.SendReportEvent).
    /// </summary>
    public static void Init()
    {
        FAssert.mReportsEnabled = true;
    }
}
