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
        return Repeat("tap " + x + " " + y + "\nwait 0.6\nscreen\n", count);
    }

    /// <summary>
    /// The commands, count times.
    /// </summary>
    private static string Repeat(string commands, int count)
    {
        return string.Concat(Enumerable.Repeat(commands, count));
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
        // The librarian's last words over the bar at zero (its frame without fill), then, once they are
        // closed, the encounter ends: bar gone, fanfare.
        Assert.Contains(screens, s => s.Contains("label \"Shh... fine. The library is yours.\"") &&
            s.Contains("BossHealth.LeftFrameCap") && !s.Contains("BossHealth.LeftFillCap"));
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

    [Fact]
    public void TheScientistTheGuardsAndTheNestEastOfTheArmoryAreBeatenInTurn()
    {
        // Through the Library as above, then past the gunman (its fight ends as the player leaves) into the
        // Lab, the Grove and the Nest, 11, 13 and 11 tiles wide on rows 1-8: tile (x,y) is at screen pixel
        // (560 + (x-cx)*94, 375 + (y-4.5)*94), cx 32 in the Lab and 56 in the Nest; in the Grove the camera
        // follows the player by up to half a tile either side of cx 44.3.
        // The Lab: the scientist drops in at (32,6) between benches at (31,6) and (34,6); the player taps
        // (33,6) and (32,6) in turn (a hit when it is there, else a step that pins it against a bench) until it
        // has taken 11 hits in three stages, between which it pushes the player down and turns its switches
        // back on by remote, and jumps away.
        string lab = "tap 936 375\nwait 5\ntap 936 375\nwait 3\n" +
            Repeat("tap 654 516\nwait 0.3\ntap 560 516\nwait 0.3\nscreen\n", 36);
        // The Grove, by the Lab's door at (37,7), with Nancy (picked at (871,483)), whose hits break the
        // guards' shields: walked to the brain at (45,5), she takes the guard at (45,7) while all stand on
        // their ring; walked to (45,3), she goes to (49,5) once the four have crossed to their posts and
        // takes those at (49,4) and (49,6); walked back, she takes the guard at (41,5), then the last at
        // (49,5) down to 1 HP before it charges. The helicopter's rope and the bear carry it off.
        string grove = "wait 6\ntap 1278 206\nwait 1\ntap 871 483\nwait 0.5\ntap 871 483\nwait 1\ntap 1030 609\nwait 12.9\n" +
            "tap 628 609\nwait 0.35\nscreen\ntap 628 609\nwait 4.85\ntap 990 422\nwait 2\n" +
            Repeat("tap 990 328\nwait 0.5\n", 2) + Repeat("tap 990 516\nwait 0.5\n", 2) + "wait 1.8\n" +
            "tap 290 422\nwait 1\ntap 290 422\nwait 0.3\ntap 1040 422\nwait 1.7\ntap 1000 422\nwait 0.5\ntap 1000 422\n" +
            Repeat("wait 0.5\nscreen\n", 26);
        // The Nest, by the Grove's door at (50,7): the player is walked under the boss at (55,7) and hits the
        // switch at (53,7), whose laser under the boss hurts it, five times (taps on it come through only
        // between the boss's hit scenes); the eggs fall on rows 2-4, away from the player.
        string nest = "tap 700 422\nwait 2\ntap 1077 609\nwait 3\n" +
            Repeat("tap 278 609\nwait 0.4\ntap 278 609\nwait 0.4\nscreen\n", 40);
        string[] screens = RunScreens("wait 1\ntap 936 375\nwait 7\n" + Taps(466, 469, 3) + Taps(466, 281, 3) +
            Taps(842, 375, 8) + lab + grove + nest);

        // Each fight shows its boss's bar to BossTheme, and once won the bar goes as the fanfare plays.
        string[] names = { "The scientist", "The guards", "The nest" };
        int[] starts = names.Select(name => Array.FindIndex(screens, s => s.Contains("label \"" + name + "\""))).ToArray();
        for (int i = 0; i < names.Length; i++)
        {
            Assert.True(starts[i] > (i == 0 ? 0 : starts[i - 1]), names[i]);
            Assert.Contains("sound BossTheme", screens[starts[i]]);
            int end = i + 1 < names.Length ? starts[i + 1] : screens.Length;
            Assert.Contains(screens.Skip(starts[i]).Take(end - starts[i]),
                s => s.Contains("sound FanfareTheme") && !s.Contains("label \"" + names[i] + "\""));
        }
    }
}
