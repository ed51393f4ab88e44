using System.IO;
using System.Linq;
using Xunit;

// The Hazards world through the start (host/): from the Store of the Default world, the entry at (16,1) leads
// to its arrival at (1,3). Its four rooms (9x7) lie in a row; the camera shows the current room k centred on
// tile (4+9k,3): tile (x,y) is at screen pixel (560 + (x-4-9k)*94, 375 + (y-3)*94).
public class HazardsTests
{
    private const string cToHazards = PlayTests.cStartNormalGame + PlayTests.cLeaveHall + "tap 842 187\nwait 5\n";

    // A step onto the channel at (3,3): the water carries the player east to the room's edge, into the next room.
    private const string cRideTheWater = "tap 466 375\nwait 4\n";

    // The camera's switch at (11,2), then out of the room at (17,3).
    private const string cCameraOffAndOut = "tap 372 281\nwait 2\ntap 936 375\nwait 4\n";

    /// <summary>
    /// A tap on the science pool at (15,4), count times: each step into it hurts and pushes the player out.
    /// </summary>
    private static string StepsIntoThePool(int count)
    {
        return string.Concat(Enumerable.Repeat("tap 748 469\nwait 2\n", count));
    }

    [Fact]
    public void TheWaterCarriesThePlayerAndTheCameraSendsThePlayerBackUntilItsSwitchTurnsItOff()
    {
        // The camera at (12,4) watches row 3 from (13,3) east. Before it is turned off, a walk to the room's
        // far edge (17,3) crosses its beam: the alarm sounds and the player goes back to the room's entrance
        // (9,3) instead of out; after, the player walks into the science pool at (15,4) five
        // times (it hurts and pushes: from 5 hearts to 1, where it only pushes), then out of the room.
        string output = HostRun.Run(cToHazards + "screen\n" + cRideTheWater + "screen\n" +
            "tap 936 375\nwait 1\nscreen\nwait 5\nscreen\n" + "tap 372 281\nwait 2\n" + StepsIntoThePool(5) + "tap 936 375\nwait 4\nscreen\nquit\n");
        string[] screens = HostRun.Screens(output);

        Assert.DoesNotContain("sprite Room_1", screens[1]);
        Assert.Contains("sprite Room_1", screens[2]);
        Assert.Contains("sound Alarm", screens[3]);
        Assert.DoesNotContain("sprite Room_2", screens[4]);
        // The pool did not kill the player (which reloads the world).
        Assert.DoesNotContain("Destroying world", screens[4]);
        Assert.Contains("sprite Room_2", screens[5]);
    }

    [Fact]
    public void TheLowHealthLoopEndsWithTheGameAndTheSoundToggleDoesNotBringItBack()
    {
        // Four steps into the science pool leave one heart: the low-health loop plays. Quit game from the
        // menu (top right), then Sound off and on in the main menu's Options: the loop stays gone.
        string[] screens = HostRun.Screens(HostRun.Run(cToHazards + cRideTheWater + "tap 372 281\nwait 2\n" + StepsIntoThePool(4) + "screen\n" +
            "tap 1278 694\nwait 1\ntap 667 577\nwait 1\ntap 815 199\nwait 5\ntap 667 500\nwait 1\ntap 1254 670\nwait 1\n" +
            "tap 667 313\nwait 0.5\ntap 667 313\nwait 1\nscreen\nquit\n"));

        Assert.Contains("sound LowHealthLoop", screens[1]);
        Assert.Contains("\"Sound: on\"", screens[2]);
        Assert.DoesNotContain("sound LowHealthLoop", screens[2]);
    }

    [Fact]
    public void TheEggsBlastClearsTheTentaclesAndTheWayStaysOpenAfterASave()
    {
        // In the last room the Vines (32,2)-(32,4) close the way to the entry back to the Default world at
        // (34,3). Three hits break the egg at (31,3); its blast kills them, and the way out saves. Started
        // again, the game goes back to that room, where the way is still open.
        string dataDir = HostRun.NewDataDir();
        string toTheEgg = cToHazards + cRideTheWater + cCameraOffAndOut + "tap 936 375\nwait 4\n";
        string outAndMap = "tap 842 375\nwait 5\ntap 1278 422\nwait 1\nscreen\nquit\n";
        string[] first = HostRun.Screens(HostRun.Run(toTheEgg + "tap 560 375\nwait 1\ntap 560 375\nwait 1\ntap 560 375\nwait 3\n" +
            outAndMap, dataDir));
        string[] again = HostRun.Screens(HostRun.Run(PlayTests.cStartNormalGame + outAndMap, dataDir));

        Assert.Contains("sprite Default,Room_1", first[1]);
        Assert.Contains("sprite Default,Room_1", again[1]);
        Assert.DoesNotContain("sprite Hazards,Room_3", again[1]);
        Directory.Delete(dataDir, true);
    }
}
