using System;
using System.IO;
using System.Linq;
using Xunit;

// The special worlds of Data/Worlds, each through the start (host/) with its own data folder, loaded by the
// console command Load in UserCommands.txt: the van chase (J14), the cinematic (J15) and the theater (J16).
// Load leaves the console open over the top of the screen; each script first taps its Close button.
public class SpecialWorldTests
{
    private const string cCloseConsole = "wait 0.5\ntap 72 710\n";

    // In the cinematic: the dialogue's Done button once the line is typed out.
    private const string cTapDialogueDone = "tap 939 366\n";

    /// <summary>
    /// Runs the script after the startup command, and gives its output cut at each screen command (HostRun.Screens).
    /// </summary>
    private static string[] RunScreens(string startupCommand, string script, Action<string> prepare = null)
    {
        string dataDir = HostRun.NewDataDir();
        try
        {
            File.WriteAllText(Path.Combine(dataDir, "UserCommands.txt"), startupCommand + "\n");
            if (prepare != null)
            {
                prepare(dataDir);
            }
            string output = HostRun.Run(cCloseConsole + script + "quit\n", dataDir);
            return HostRun.Screens(output);
        }
        finally
        {
            Directory.Delete(dataDir, true);
        }
    }

    [Fact]
    public void VanChaseShowsTheVanThatFollowsThePlayerIntoTheLaneATapBelowMovesTo()
    {
        // The intro ends about 3 s in (the boss bar shows the van); the first obstacles come a second
        // later and reach no one before 3 s more. A press below the player moves it one lane down; the
        // van follows a second later, revving. One press moves one lane, even dragged off the road onto
        // the HUD column and released there: a tap below still finds a lane to move to, and the van revs
        // again. The boss bar (512 x 64) is framed, and filled to the van's full health: all but 16 at
        // each end.
        string[] screens = RunScreens("Load VanChase", "wait 3\nscreen\npress 667 150\nwait 0.1\nmove 1278 150\nwait 0.1\n"
            + "release 1278 150\nwait 1.1\nscreen\ntouch 667 150\nwait 1.3\nscreen\n");

        Assert.Contains("label \"The van\"", screens[1]);
        Assert.Contains("sprite PageLegendWorld.BossHealth.RightFrameCap (752,678)-(816,742)", screens[1]);
        Assert.Contains("sprite Healthbar_Middle.png (320,678)-(800,742)", screens[1]);
        Assert.DoesNotContain("sound Rev", screens[1]);
        Assert.Contains("sound Rev", screens[2]);
        Assert.Contains("sound Rev", screens[3]);
    }

    [Fact]
    public void CinematicShowsItsDialogueAfterTwoSecondsAndLeadsOnOnlyOnceItIsClosed()
    {
        string[] screens = RunScreens("Load Cinematic",
            "wait 1\nscreen\nwait 1.5\nscreen\nwait 4\nscreen\n" + cTapDialogueDone + "wait 2.5\nscreen\n");

        const string line = "label \"That van won't chase anyone again. Let's watch it once more.\"";
        Assert.DoesNotContain(line, screens[1]);
        Assert.Contains(line, screens[2]);
        // Its Time (3 s) is over, but the dialogue is still open: no transition yet.
        Assert.Contains(line, screens[3]);
        Assert.DoesNotContain("PageTheaterWorld.CloseButton", screens[3]);
        // Closed: it leads to the theater.
        Assert.DoesNotContain(line, screens[4]);
        Assert.Contains("button PageTheaterWorld.CloseButton", screens[4]);
    }

    [Fact]
    public void TheaterMutesTheMusicWhileTheClipPlaysAndItsCloseButtonGoesBackToTheSavedWorld()
    {
        // A save whose world is the van chase, as winning it leaves; the cinematic leads to the theater.
        Action<string> saveInVanChase = dataDir => HostRun.WriteSave(dataDir, "PlayerData_Online.xml",
            "<LegendSave Version=\"18\"><SavedState>&lt;ArrayOfFPlayerState&gt;&lt;FPlayerState&gt;&lt;SaveVersion&gt;6&lt;/SaveVersion&gt;"
            + "&lt;CurrentWorld&gt;VanChase&lt;/CurrentWorld&gt;&lt;/FPlayerState&gt;&lt;/ArrayOfFPlayerState&gt;</SavedState></LegendSave>");
        string[] screens = RunScreens("Load Cinematic",
            "wait 4\n" + cTapDialogueDone + "wait 2\nscreen\ntap 1238 654\nwait 0.3\nscreen\nwait 5\nscreen\n", saveInVanChase);

        Assert.Contains("button PageTheaterWorld.CloseButton", screens[1]);
        Assert.Contains("sound CinematicTheme volume 0" + Environment.NewLine, screens[1]);
        Assert.Contains("sound CinematicTheme volume 0.2", screens[2]);
        Assert.Contains("label \"The van\"", screens[3]);
    }
}
