using System;
using System.IO;
using System.Linq;
using Xunit;

// The Bosses world through the start (host/), loaded by the console command Load in UserCommands.txt
// (its Start is the Landing's arrival tile (2,5)); each script first taps the console's Close button.
// Each 9 x 7 room is shown centred on its middle tile (4 east of its west wall, row 5): tile (x,y) is at
// screen pixel (560 + (x-mid)*94, 375 + (y-5)*94). Taps go on after a fight's enemy is gone: on the
// dialogue they move it on, in the world they walk.
public class BossesTests
{
    private const string cCloseConsole = "wait 0.5\ntap 72 710\n";

    /// <summary>
    /// The command "tap X Y", then "wait 0.6" and a screen listing, count times.
    /// </summary>
    private static string Taps(int x, int y, int count)
    {
        return string.Concat(Enumerable.Repeat("tap " + x + " " + y + "\nwait 0.6\nscreen\n", count));
    }

    private static string[] RunScreens(string script)
    {
        string dataDir = HostRun.NewDataDir();
        try
        {
            File.WriteAllText(Path.Combine(dataDir, "UserCommands.txt"), "Load Bosses\n");
            return HostRun.Screens(HostRun.Run(cCloseConsole + script + "quit\n", dataDir));
        }
        finally
        {
            Directory.Delete(dataDir, true);
        }
    }

    [Fact]
    public void TheLibraryAndTheGunmanAreBeatenInTurnAndTheGunmansLastWordsLeadToTheEnding()
    {
        // Into the Library (its middle tile is (13,5)): the bookworms at (12,6) and (12,4), then the
        // librarian at (16,5), whose last words heal; then straight on east into the Armory (middle
        // (22,5)), where the gunman at (24,6) stands behind its blockers and takes 20 hits in four stages.
        string[] screens = RunScreens("wait 1\ntap 936 375\nwait 7\n" + Taps(466, 469, 3) + Taps(466, 281, 3) +
            Taps(842, 375, 8) + "tap 936 375\nwait 9\nscreen\n" + Taps(748, 469, 40) + "wait 12\nscreen\n");

        Assert.Contains("label \"The library\"", screens[1]);
        Assert.Contains("sound BossTheme", screens[1]);
        // The librarian's last words, then, once they are closed, the encounter ends: bar gone, fanfare.
        Assert.Contains(screens, s => s.Contains("label \"Shh... fine. The library is yours.\""));
        Assert.Contains(screens, s => s.Contains("sound FanfareTheme") && !s.Contains("label \"The library\"") && !s.Contains("Shh"));
        // The gunman's fight keeps its music though the library's win brings back the level's 6 s later.
        int gunman = Array.FindIndex(screens, s => s.Contains("label \"The gunman\""));
        Assert.Contains("sound BossTheme", screens[gunman]);
        // Beaten: the bar goes with the fanfare as its last words come, whose close starts the ending.
        Assert.Contains(screens, s => s.Contains("label \"Out of grenades... This was never the way down.\"") &&
            s.Contains("sound FanfareTheme") && !s.Contains("label \"The gunman\""));
        Assert.Contains("sound CinematicTheme", screens[screens.Length - 1]);
    }

    [Fact]
    public void TheVanIntroFromTheLandingLeadsIntoTheVanChase()
    {
        // The entry at the Landing's (1,3) leads to the van intro: Mike's two lines, each closed with
        // Done (a first tap types it out), then he rides off with the van behind him into the van chase.
        string[] screens = RunScreens("tap 278 187\nwait 6\nscreen\ntap 939 366\nwait 0.5\ntap 939 366\nwait 4\n" +
            "tap 939 366\nwait 0.5\ntap 939 366\nwait 9\nscreen\n");

        Assert.Contains("label \"Do you hear that engine?\"", screens[1]);
        Assert.Contains("label \"The van\"", screens[2]);
    }
}
