using System.IO;
using Xunit;

// The Wilds world (Data/Worlds Wilds) through the start (host/), entered from the Default world's Store. The
// camera shows one room at a time with its centre tile at screen pixel (560,375), 94 pixels a tile: Room_0
// (arrival at (2,10)) is centred on (4,10), Room_1 (east of it) on (13,10), Room_2 (south of it) on (4,3),
// Room_3 (east of Room_2) on (13,3).
public class WildsTests
{
    // The Store's entry ToWilds at (10,5) leads to Wilds.Arrival.
    private const string cToWilds = PlayTests.cStartNormalGame + PlayTests.cLeaveHall + "tap 278 563\nwait 3\n";

    // Room_1, entered at (10,8): the shield guard at (11,11), the owl at (14,9).
    private const string cToRoost = cToWilds + "tap 936 187\nwait 3\n";

    [Fact]
    public void TheShieldGuardBlocksHoppersHitsAndLosesItsShieldToNancy()
    {
        // Hopper walks to (11,10), below the guard, and hits it twice; in the picker Nancy (871,483) pressed
        // twice; she hits it twice; then out of the room by its west edge, which saves.
        const string hit = "tap 372 469\nwait 0.3\nscreen\nwait 1\n";
        string dataDir = HostRun.NewDataDir();
        string output = HostRun.Run(cToRoost + "tap 372 375\nwait 2\n" + hit + hit + "tap 1278 206\nwait 1\ntap 871 483\nwait 0.5\ntap 871 483\nwait 1\n" +
            hit + hit + "tap 184 187\nwait 3\nquit\n", dataDir);
        string[] screens = HostRun.Screens(output);

        Assert.Contains("label \"Blocked\"", screens[1]);
        Assert.Contains("label \"Blocked\"", screens[2]);
        // Still standing after Hopper's hits: Nancy's first hit takes the shield, her second the guard.
        Assert.Contains("label \"Blocked\"", screens[3]);
        Assert.DoesNotContain("label \"Blocked\"", screens[4]);
        Assert.Contains("Wilds|Room_1|ShieldGuard|11,11", HostRun.ReadSave(dataDir, "PlayerData_Online.xml"));
        Directory.Delete(dataDir, true);
    }

    [Fact]
    public void TheTreatFromTheBoxLuresTheCreepOffItsRound()
    {
        // Down to Room_2, east to Room_3 (entered at (10,3)): the box at (12,3) breaks and drops the treat;
        // the creep walking (15,2)-(15,4) comes to eat it there, where the next hit finds it. Back west, which saves.
        string dataDir = HostRun.NewDataDir();
        HostRun.Run(cToWilds + "tap 372 93\nwait 3\ntap 936 375\nwait 3\ntap 466 375\nwait 3\ntap 466 375\nwait 1\n" +
            "tap 184 375\nwait 3\nquit\n", dataDir);

        Assert.Contains("Wilds|Room_3|Prowler|15,2", HostRun.ReadSave(dataDir, "PlayerData_Online.xml"));
        Directory.Delete(dataDir, true);
    }

    [Fact]
    public void TheOwlWakesOnlyWhenThePlayerComesWithinItsRange()
    {
        // At (10,8) the owl is beyond its talons' range; at (12,9) within it: it flies up and swoops through
        // the player, who loses a heart (the HUD's health label, shown twice).
        string[] screens = HostRun.Screens(HostRun.Run(cToRoost + "wait 6\nscreen\ntap 466 281\nwait 5\nscreen\nquit\n"));

        Assert.Contains("label \"5\"", screens[1]);
        Assert.Contains("label \"4\"", screens[2]);
    }
}
