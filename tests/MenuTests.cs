using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using Xunit;

// The main menu, its options and the services behind them: the start (host/) run in its own process with
// a script, as a player drives it. What is reported when a collectible is added runs in-process, as no
// menu reaches a collectible.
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

// Adding a collectible reports achievement progress, posts leaderboard scores and sends analytics events
// for the requirements it newly meets (Data/Achievements, Leaderboards, Analytics), with the game's own
// managers in this process.
[Collection("Rules")]
public class MenuReportingTests
{
    [Fact]
    public void AddingCollectiblesReportsProgressScoresAndEventsOnlyWhenNewlyMet()
    {
        FPlayerStats oldStats = FApp.PlayerStats;
        FProtoCollectibleManager oldProtos = FApp.ProtoCollectibleManager;
        List<string> events = new List<string>();
        Application.LogCallback log = (text, stack, type) => events.Add(text);
        try
        {
            FApp.ProtoCollectibleManager = new FProtoCollectibleManager();
            FApp.ProtoCollectibleManager.LoadXml(RulesAnimationTests.Xml("<ProtoCollectibles>" +
                "<ProtoCollectible Name='Gnome1' Type='Gnome' DBID='0'/><ProtoCollectible Name='Heart1' Type='HeartPiece' DBID='100'/></ProtoCollectibles>"));
            FPlayerStats stats = new FPlayerStats();
            stats.Init();
            FApp.PlayerStats = stats;
            Social.localUser.Authenticate(null);
            FAchievementManager.Init();
            FLeaderboardManager.Init();
            FAnalytics.Init();
            stats.AddSaveSlot();
            stats.SwitchSaveSlot(0);
            stats.TotalGameTime = 95;
            Application.logMessageReceived += log;

            stats.AddCollectible(0);
            Assert.Equal(100.0, Social.ReportedProgress["achievement_first_gnome"]);
            Assert.Equal(0.0, Social.ReportedProgress["achievement_first_heart_piece"]);
            Assert.Equal(new[] { "GameAnalytics progression event: Complete Collectibles:Gnome:First score 0" }, events.FindAll(e => e.StartsWith("GameAnalytics")));
            Assert.False(Social.ReportedScores.ContainsKey("leaderboard_hundred_percent"));

            events.Clear();
            stats.AddCollectible(100);
            Assert.Equal(100.0, Social.ReportedProgress["achievement_first_heart_piece"]);
            Assert.Equal(95000, Social.ReportedScores["leaderboard_hundred_percent"]);
            Assert.Equal(new[] { "GameAnalytics progression event: Complete Collectibles:All: score 100" }, events.FindAll(e => e.StartsWith("GameAnalytics")));
        }
        finally
        {
            Application.logMessageReceived -= log;
            FApp.PlayerStats = oldStats;
            FApp.ProtoCollectibleManager = oldProtos;
        }
    }
}
