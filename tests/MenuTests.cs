using System.IO;
using Xunit;

// The main menu, its options and the services behind them: the start (host/) run in its own process with
// a script, as a player drives it.
public class MenuTests
{
    /// <summary>
    /// Skips the intro and opens Options (top right). Its buttons, top to bottom, are at y 577 Achievements,
    /// 489 Leaderboards, 401 About, 313 Sound, 225 Music, 137 Reset save.
    /// </summary>
    private const string cOpenOptions = "wait 3\ntap 667 500\nwait 1\ntap 1254 670\nwait 1\n";

    [Fact]
    public void BootSignsInAndLogsTheVersionThenTheMainMenuPlaysItsMusicOpensTheShowOptionsAndStart()
    {
        // Watch the show (top left), Options, a tap outside Options closes it, then Start (it blinks, and
        // takes taps while off).
        string output = HostRun.Run("wait 3\ntap 667 500\nwait 1\ntap 140 660\ntap 1254 670\nscreen\ntap 16 16\nwait 1\n" +
            "tap 200 205\nwait 1\nscreen\nquit\n");
        string[] screens = HostRun.Screens(output);

        Assert.Contains("Version: 1.0.0 (1) -- release BUILD_FINAL (1)", output);
        Assert.Contains("Social login succeeded!", output);
        Assert.Contains("OpenURL: http://m.vqs.com", output);
        Assert.Contains("button PagePregameOptions.ResetSaveButton \"Reset save\"", screens[1]);
        Assert.Contains("sound MenuTheme volume 0.2", screens[1]);
        Assert.Contains("sound Success volume 0.5", screens[1]);
        Assert.Contains("label \"Choose a game\"", screens[2]);
        Assert.DoesNotContain("PagePregameOptions", screens[2]);
    }

    [Fact]
    public void OptionsShowAchievementsLeaderboardsAndTheAboutPageThatEscapeAndCloseShut()
    {
        string output = HostRun.Run(cOpenOptions + "tap 667 577\ntap 667 489\ntap 667 401\nwait 1\nscreen\n" +
            "key Escape\nwait 1\nscreen\ntap 667 401\nwait 1\ntap 915 627\ntap 305 627\nwait 1\nscreen\nquit\n");
        string[] screens = HostRun.Screens(output);

        Assert.Contains("Social: show achievements", screens[0]);
        Assert.Contains("Social: show leaderboards", screens[0]);
        Assert.Contains("label \"About this game\"", screens[1]);
        Assert.Contains("button PageAbout.LinkedPageButton \"Licences\"", screens[1]);
        Assert.DoesNotContain("About this game", screens[2]);
        Assert.Contains("PagePregameOptions.AboutButton", screens[2]);
        Assert.Contains("OpenURL: http://studio.example/software-licenses/", screens[2]);
        Assert.DoesNotContain("About this game", screens[3]);
    }

    [Fact]
    public void SoundAndMusicTogglesAreKeptByTheSaveOnPauseAndComeBackAtTheirDefaults()
    {
        string dataDir = HostRun.NewDataDir();
        string first = HostRun.Run(cOpenOptions + "tap 667 313\ntap 667 225\nscreen\npause\nresume\nquit\n", dataDir);
        string[] second = HostRun.Screens(HostRun.Run(cOpenOptions + "screen\ntap 667 313\ntap 667 225\nscreen\nquit\n", dataDir));
        Directory.Delete(dataDir, true);

        Assert.Contains("\"Sound: off\"", first);
        Assert.Contains("out of app for:", first);
        // Effects off: the Options button of the second run is silent, and the music plays at 0.
        Assert.Contains("\"Sound: off\"", second[1]);
        Assert.Contains("\"Music: off\"", second[1]);
        Assert.DoesNotContain("sound Success", second[1]);
        Assert.DoesNotContain("sound MenuTheme volume 0.2", second[1]);
        Assert.Contains("\"Sound: on\"", second[2]);
        Assert.Contains("sound Button volume 0.5", second[2]);
        Assert.Contains("sound MenuTheme volume 0.2", second[2]);
    }

    [Fact]
    public void ResetSaveKeepsTheSaveOnNoAndWipesItOnYes()
    {
        string dataDir = HostRun.NewDataDir();
        string save = "PlayerData_Online.xml";
        HostRun.WriteSave(dataDir, save, "<LegendSave Version='18'><SavedState>&lt;ArrayOfFPlayerState&gt;&lt;FPlayerState/&gt;&lt;/ArrayOfFPlayerState&gt;</SavedState></LegendSave>");

        HostRun.Run(cOpenOptions + "tap 667 137\nwait 1\nscreen\ntap 519 199\nwait 1\npause\nquit\n", dataDir);
        string afterNo = HostRun.ReadSave(dataDir, save);
        string output = HostRun.Run(cOpenOptions + "tap 667 137\nwait 1\nscreen\ntap 815 199\nwait 1\npause\nquit\n", dataDir);
        string afterYes = HostRun.ReadSave(dataDir, save);
        Directory.Delete(dataDir, true);

        Assert.Contains("label \"Delete this save and start again? This cannot be undone.\"", output);
        Assert.Contains("&lt;FPlayerState&gt;", afterNo);
        Assert.DoesNotContain("FPlayerState&gt;", afterYes);
    }
}
