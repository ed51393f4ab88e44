/// <summary>
/// The app's notifications on the device: the badge number on its icon and the notifications it
/// has shown. This machine has no notification centre, so they are kept here.
/// </summary>
public static class FNotification
{
    /// <summary>
    /// The number shown on the app's icon.
    /// </summary>
    public static int BadgeNumber { get; private set; }

    /// <summary>
    /// Removes the app's notifications and its badge number.
    /// </summary>
    public static void ClearAll()
    {
        BadgeNumber = 0;
    }

    public static void SetBadgeNumber(int number)
    {
        BadgeNumber = number;
    }
}
