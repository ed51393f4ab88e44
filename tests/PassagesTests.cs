using System.IO;
using System.Net;
using Xunit;

// The Passages world (Data/Worlds Passages) through the start (host/): four rooms in a row, Gate, Switch hall,
// Plate hall and Ramps, each shown centred on its middle tile (cx,3), cx = 4, 13, 22, 31: tile (x,y) is at
// screen pixel (560 + (x-cx)*94, 375 + (y-3)*94). Entering a room shows its area name for a few seconds.
public class PassagesTests
{
    [Fact]
    public void TwoSwitchesOpenTheBigDoorAndOneDoesNotAndTheSequencePlatesOpenTheirDoorOnlyInOrder()
    {
        // Loaded from the console (its Close button first), the player starts at (1,3). The bear trap at (8,3)
        // opens when used and is walked through. In the Switch hall, switch A (12,5) is hit from (11,5), and
        // the big door (16,3), two tiles wide, is tried (17,3); then switch B (12,1) from (11,1): the door
        // reveals itself and opens, and the player walks on into the Plate hall.
        string dataDir = HostRun.NewDataDir();
        File.WriteAllText(Path.Combine(dataDir, "UserCommands.txt"), "Load Passages\n");
        string script = "wait 0.5\ntap 72 710\nwait 1\ntap 936 375\nwait 2\ntap 936 375\nwait 3\n" +
            "tap 372 563\nwait 1.5\ntap 466 563\nwait 5\ntap 936 375\nwait 3\nscreen\n" +
            "tap 372 187\nwait 2\ntap 466 187\nwait 6\ntap 936 375\nwait 3\nscreen\n" +
            // The crate (20,2), pushed from (20,3) onto the plate (20,1), opens the gate (22,3). The plates at
            // (23,5), (24,5), (25,5) are stepped on as 1, 0, 2 (from (24,4)), and the door (26,3) is tried;
            // then 0, 1, 2 (from (23,4)), and the door leads to the Ramps.
            "tap 372 375\nwait 1.5\ntap 372 281\nwait 2\ntap 654 375\nwait 2\n" +
            "tap 748 469\nwait 1.5\ntap 748 563\nwait 1\ntap 654 563\nwait 1\ntap 842 563\nwait 2\ntap 936 375\nwait 3\nscreen\n" +
            "tap 654 469\nwait 2\ntap 654 563\nwait 1\ntap 748 563\nwait 1\ntap 842 563\nwait 2\ntap 936 375\nwait 3\nscreen\n" +
            // The ramp (30,3) is Mike's: Hopper's tap on it does nothing, so the pool (33,2) beyond the wall is out
            // of reach. Mike, from the picker (735,483 pressed twice), rides it on his bike over the wall to (33,3),
            // beside the pool, which leads back to the Gate's arrival; from there east into the Switch hall, which saves.
            "tap 466 375\nwait 2\ntap 748 281\nwait 3\nscreen\ntap 1278 206\nwait 1\ntap 735 483\nwait 0.5\ntap 735 483\nwait 1\n" +
            "tap 466 375\nwait 2\ntap 748 281\nwait 3\nscreen\ntap 936 375\nwait 2\ntap 936 375\nwait 3\nquit\n";
        string[] screens = HostRun.Screens(HostRun.Run(script, dataDir));
        string save = HostRun.ReadSave(dataDir, "PlayerData_Online.xml");
        Directory.Delete(dataDir, true);

        Assert.DoesNotContain("label \"Plate hall\"", screens[1]);
        Assert.Contains("label \"Plate hall\"", screens[2]);
        Assert.DoesNotContain("label \"Ramps\"", screens[3]);
        Assert.Contains("label \"Ramps\"", screens[4]);
        Assert.DoesNotContain("label \"Gate\"", screens[5]);
        // After the pool he is Mike, off the bike, and the save keeps him.
        Assert.Contains("label \"Gate\"", screens[6]);
        Assert.Contains("ChangeCharButton \"\" (1230,158)-(1326,254) Button001.png Mike_Icon_Head.png", screens[6]);
        Assert.Contains("<CurrentCharacter>Mike</CurrentCharacter>", WebUtility.HtmlDecode(save));
    }

    [Fact]
    public void TheStoresEntryLeadsToPassagesAndItsPipeBackToTheStore()
    {
        // From the main menu into the Store; its entry ToPassages (10,1) leads to the Gate's arrival (1,2).
        // The pipe (1,5) leads to the Store's FromPackages (13,5); from there the player walks into the Hall
        // through the Store's west opening (9,3), which saves.
        string dataDir = HostRun.NewDataDir();
        string output = HostRun.Run(PlayTests.cStartNormalGame + PlayTests.cLeaveHall +
            "tap 278 187\nwait 3\nscreen\ntap 278 563\nwait 4\ntap 184 375\nwait 4\nquit\n", dataDir);
        string save = HostRun.ReadSave(dataDir, "PlayerData_Online.xml");
        Directory.Delete(dataDir, true);

        Assert.Contains("label \"Gate\"", HostRun.Screens(output)[1]);
        string state = WebUtility.HtmlDecode(save);
        Assert.Contains("<CurrentWorld>Default</CurrentWorld>", state);
        Assert.Contains("<ID>Passages|Room_0</ID>", state);
        // The Store was last entered by its entrance 0, its first Entry: FromPackages.
        Assert.Contains("<ID>Default|Room_1</ID><EntranceUsed>0</EntranceUsed>", state);
    }
}
