using System.IO;
using System.Net;
using Xunit;

// Playing the Default world through the start (host/), as a player would. The world camera shows the Hall
// (Room_0) centred on tile (4,3): tile (x,y) is at screen pixel (560 + (x-4)*94, 375 + (y-3)*94).
public class PlayTests
{
    // From the main menu to the world: the tap skips the intro; Start blinks, so it is tapped four times,
    // each followed by a tap where Normal is. Start at (200,205) and Normal at (667,615) fall on wall tiles
    // once the world is up, so the taps after the one that worked do nothing.
    private const string cStartNormalGame =
        "wait 3\ntap 667 500\nwait 0.5\n" +
        "tap 200 205\nwait 0.5\ntap 667 615\nwait 0.2\n" +
        "tap 200 205\nwait 0.5\ntap 667 615\nwait 0.2\n" +
        "tap 200 205\nwait 0.5\ntap 667 615\nwait 0.2\n" +
        "tap 200 205\nwait 0.5\ntap 667 615\nwait 3\n";

    // The door at (8,3): the player opens it and walks into the Store (Room_1), which autosaves.
    private const string cLeaveHall = "tap 935 375\nwait 4\n";

    /// <summary>
    /// The saved player states (the SavedState element of the profile's player data), as XML text.
    /// </summary>
    private static string SavedState(string dataDir)
    {
        string save = File.ReadAllText(Path.Combine(dataDir, "PlayerData_Online.xml"));
        int start = save.IndexOf("<SavedState>") + "<SavedState>".Length;
        return WebUtility.HtmlDecode(save.Substring(start, save.IndexOf("</SavedState>") - start));
    }

    [Fact]
    public void StartNormalShowsTheWorldAndWritesANormalSaveSlot()
    {
        string dataDir = HostRun.NewDataDir();
        string output = HostRun.Run(cStartNormalGame + "screen\n" + cLeaveHall + "quit\n", dataDir);

        Assert.Contains("button PageLegendWorld.MenuButton", output);
        string state = SavedState(dataDir);
        Assert.Contains("<SaveType>0</SaveType>", state);
        Assert.Contains("<CurrentWorld>Default</CurrentWorld>", state);
        Directory.Delete(dataDir, true);
    }

    [Fact]
    public void TapsWalkCollectAndKillAndLeavingTheRoomSavesThem()
    {
        string dataDir = HostRun.NewDataDir();
        string script = cStartNormalGame +
            // The coin at (4,2): a tap on its open tile walks there and picks it up.
            "tap 560 281\nwait 2\n" +
            // The slime at (6,1): two hits.
            "tap 748 188\nwait 1.5\ntap 748 188\nwait 1.5\n" +
            cLeaveHall + "quit\n";
        HostRun.Run(script, dataDir);

        string state = SavedState(dataDir);
        Assert.Matches("<Coins>[1-9]</Coins>", state);
        Assert.Contains("<string>Default|Room_0|Coin|4,2</string>", state);
        Assert.Contains("<string>Default|Room_0|Slime|6,1</string>", state);
        Directory.Delete(dataDir, true);
    }
}
