using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using Xunit;

// The debug, report and caller-facing jobs through the start (host/), each run in its own process with its
// own data folder: saves and profiles, crash reports, the console, config, screenshots, the bug report,
// the save slots, dialogs and the on-screen keyboard; and the assert report, in-process.
public class DebugTests
{
    private const string cBoot = "wait 3\ntap 667 500\nwait 1\n";

    [Fact]
    public void BugReportIsZippedAndItsNameIsSavedAndReadBackNextStart()
    {
        string dataDir = HostRun.NewDataDir();
        try
        {
            // F11; the name field by mouse and keys; the details field by a finger, through the
            // on-screen keyboard page; then Submit.
            string erase = string.Concat(Enumerable.Repeat("key Backspace\n", 19));
            string output = HostRun.Run(cBoot + "key F11\nwait 1\ntap 600 590\n" + erase + "text Ann\n"
                + "touch 600 300\nwait 1\ntext It broke\nscreen\nkey Return\nwait 0.5\ntap 667 50\nwait 1\nquit\n", dataDir);

            Assert.Contains("label \"It broke\"", HostRun.Screens(output)[1]);
            Assert.Contains("From: Ann", output);
            Assert.Contains("OpenURL: http://example.com", output);
            string zip = Directory.GetFiles(dataDir, "BugReport-*.zip").Single();
            using (ZipArchive archive = ZipFile.OpenRead(zip))
            {
                string[] names = archive.Entries.Select(e => e.Name).ToArray();
                Assert.Contains("Legend.txt", names);
                Assert.Contains(names, n => n.StartsWith("Screenshot ") && n.EndsWith(".jpg"));
                Assert.Contains(names, n => n.StartsWith("PlayerData_export"));
                // The export is plain XML; the saves themselves are compressed and encrypted.
                XmlDocument export = new XmlDocument();
                export.Load(archive.Entries.First(e => e.Name.StartsWith("PlayerData_export")).Open());
                Assert.Equal("LegendSave", export.DocumentElement.Name);
            }
            Assert.Throws<XmlException>(() => new XmlDocument().Load(Path.Combine(dataDir, "PlayerData_Online.xml")));
            Assert.Contains("Active=\"Online\"", HostRun.ReadSave(dataDir, "PlayerProfiles.xml"));

            // The save edited outside the game: its hash no longer matches, and it is still read. The
            // shadow quality and a new thing set in it are written back at the next save.
            string save = HostRun.ReadSave(dataDir, "PlayerData_Online.xml");
            Assert.Contains("<BugReportName>Ann</BugReportName>", save);
            HostRun.WriteSave(dataDir, "PlayerData_Online.xml", save.Replace(">Ann<", ">Bob<").Replace("<BugReportName>",
                "<ShadowQuality>2</ShadowQuality><NewThings><Thing Name=\"Feature.Map\" New=\"True\" /></NewThings><BugReportName>"));
            foreach (string shot in Directory.GetFiles(dataDir, "Screenshot *"))
            {
                File.Delete(shot);
            }

            // Next start: F10 takes a screenshot (a blank JPEG, nothing is drawn here); F11 shows the name.
            output = HostRun.Run(cBoot + "key F10\nwait 0.5\nkey F11\nwait 1\nscreen\npause\nquit\n", dataDir);

            Assert.Contains("does not match its hash", output);
            Assert.Contains("label \"Bob\"", HostRun.Screens(output)[1]);
            save = HostRun.ReadSave(dataDir, "PlayerData_Online.xml");
            Assert.Contains("<ShadowQuality>2</ShadowQuality>", save);
            Assert.Contains("<Thing Name=\"Feature.Map\" New=\"True\" />", save);
            byte[] jpg = File.ReadAllBytes(Directory.GetFiles(dataDir, "Screenshot *.jpg").Single());
            Assert.True(jpg[0] == 0xFF && jpg[1] == 0xD8);
        }
        finally
        {
            Directory.Delete(dataDir, true);
        }
    }

    [Fact]
    public void BugReportOpenedAgainTypesOnlyIntoTheFieldItFocuses()
    {
        // F11 focuses the details; the name field is tapped, then Escape closes. Opened again, the
        // details have the focus and the name field takes no text.
        string output = HostRun.Run(cBoot + "key F11\nwait 1\ntap 600 590\nkey Escape\nwait 1\n"
            + "key F11\nwait 1\ntext xyz\nscreen\nquit\n");

        Assert.Contains("label \"[Enter Name Please]\"", HostRun.Screens(output)[1]);
        Assert.Contains("label \"xyz\"", HostRun.Screens(output)[1]);
    }

    [Fact]
    public void UserConfigAndUserCommandsRunAtStartAndBadLinesAreReported()
    {
        string dataDir = HostRun.NewDataDir();
        try
        {
            File.WriteAllText(Path.Combine(dataDir, "UserConfig.txt"), "LogFileOn=false\nMusic=false\nNoSuchKey=1\nnot a setting\n");
            File.WriteAllText(Path.Combine(dataDir, "UserCommands.txt"), "Config Music\nLoad NoSuchWorld\nBogus 1\n");

            string output = HostRun.Run("wait 3\nquit\n", dataDir);

            Assert.Contains("Music = False", output);
            Assert.Contains("Unknown config setting: NoSuchKey", output);
            Assert.Contains("Config line is not Name=Value: not a setting", output);
            Assert.Contains("Tried to load a world that does not exist: NoSuchWorld", output);
            Assert.Contains("Unknown command: Bogus", output);
            Assert.False(File.Exists(Path.Combine(dataDir, "Legend.txt")));
        }
        finally
        {
            Directory.Delete(dataDir, true);
        }
    }

    [Fact]
    public void LoadOpensTheConsoleWhereACommandIsTypedAndItsSavesButtonOpensTheSaveSlots()
    {
        string dataDir = HostRun.NewDataDir();
        try
        {
            File.WriteAllText(Path.Combine(dataDir, "UserCommands.txt"), "Load Default\n");

            // The console's command line; its Saves button; in the save slots, New save, then Normal.
            string[] screens = HostRun.Screens(HostRun.Run("wait 5\ntap 400 550\ntext ChangeCharacter Nobody\nkey Return\nwait 0.5\nscreen\n"
                + "tap 872 710\nwait 1\ntap 667 555\nwait 1\ntap 815 200\nwait 1\nscreen\nkey Escape\nwait 1\nscreen\nquit\n", dataDir));

            Assert.Contains("label \"Invalid character name.\"", screens[1]);
            Assert.Contains("PageSaveSlots.SaveSlot_0", screens[2]);
            Assert.DoesNotContain("PanelConsole", screens[2]);
            Assert.DoesNotContain("PageSaveSlots", screens[3]);
            Assert.Contains("<Command Name=\"ChangeCharacter Nobody\" />", HostRun.ReadSave(dataDir, "PlayerData_Online.xml"));
        }
        finally
        {
            Directory.Delete(dataDir, true);
        }
    }

    [Fact]
    public void AnExceptionWritesACrashReportAndQuits()
    {
        // A save whose saved state is not XML: reading it at boot throws.
        string dataDir = HostRun.NewDataDir();
        try
        {
            HostRun.WriteSave(dataDir, "PlayerData_Online.xml", "<LegendSave Version=\"18\"><SavedState>not a saved state</SavedState></LegendSave>");

            string output = HostRun.Run("wait 3\nscreen\nquit\n", dataDir);

            Assert.Contains("Exception: XmlException", File.ReadAllText(Path.Combine(dataDir, "CrashReport.txt")));
            Assert.DoesNotContain("> screen", output);
        }
        finally
        {
            Directory.Delete(dataDir, true);
        }
    }

    [Fact]
    public void OldSaveSlotsAreDroppedWithAnOkDialogAndAYesNoDialogTakesReturnAndTheBackKey()
    {
        string dataDir = HostRun.NewDataDir();
        try
        {
            HostRun.WriteSave(dataDir, "PlayerData_Online.xml", "<LegendSave Version=\"18\"><SavedState>"
                + "&lt;ArrayOfFPlayerState&gt;&lt;FPlayerState&gt;&lt;SaveVersion&gt;5&lt;/SaveVersion&gt;&lt;/FPlayerState&gt;&lt;/ArrayOfFPlayerState&gt;"
                + "</SavedState></LegendSave>");

            // OK on the old-saves dialog; then Options, Reset save, and Return in its Yes/No dialog; again,
            // and the back key (Escape) presses its No.
            string[] screens = HostRun.Screens(HostRun.Run("wait 3\nscreen\ntap 667 200\nwait 1\ntap 667 500\nwait 1\ntap 1254 670\nwait 1\n"
                + "tap 667 137\nwait 1\nscreen\nkey Return\nwait 1\nscreen\ntap 667 137\nwait 1\nkey Escape\nwait 1\nscreen\nquit\n", dataDir));

            Assert.Contains("label \"Old saves\"", screens[1]);
            Assert.DoesNotContain("Old saves", screens[2]);
            Assert.Contains("button Button0 \"No\"", screens[2]);
            Assert.DoesNotContain("button Button0", screens[3]);
            Assert.DoesNotContain("button Button0", screens[4]);
        }
        finally
        {
            Directory.Delete(dataDir, true);
        }
    }

    [Fact]
    public void AFailedAssertWritesAnAssertReportZip()
    {
        // In-process: no assert of the game can be reached from the start on purpose. The game's own init
        // wires the report handler before its first yield.
        string dataDir = HostRun.NewDataDir();
        string oldDataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        try
        {
            File.WriteAllText(Path.Combine(dataDir, "UserConfig.txt"), "Music=false\n");
            FApp.Init().MoveNext();

            FAssert.Fail("Test assert");

            string zip = Directory.GetFiles(dataDir, "AssertReport-*.zip").Single();
            using (ZipArchive archive = ZipFile.OpenRead(zip))
            {
                Assert.Contains(archive.Entries, e => e.Name == "UserConfig.txt");
            }
        }
        finally
        {
            FAssert.SendReportEvent -= FApp.SendAssertExceptionReport;
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", oldDataDir);
            Directory.Delete(dataDir, true);
        }
    }

    // The save slots' delete: the slot left keeps its saved progress.
    [Fact]
    public void DeletingOneOfTwoSaveSlotsKeepsTheOthersSavedProgress()
    {
        string dataDir = HostRun.NewDataDir();
        try
        {
            File.WriteAllText(Path.Combine(dataDir, "UserCommands.txt"), "Load Default\n");

            // Saves, New save, Classic; going to the background saves the play so far into it. Then New
            // save, Normal, and the Normal slot's delete, Yes.
            string[] screens = HostRun.Screens(HostRun.Run("wait 5\ntap 872 710\nwait 1\ntap 667 555\nwait 1\ntap 519 200\nwait 1\n"
                + "pause\nresume\ntap 667 439\nwait 1\ntap 815 200\nwait 1\ntap 877 439\nwait 1\ntap 815 200\nwait 1\nscreen\nquit\n", dataDir));

            Assert.Contains("SaveSlot_00 \"Classic", screens[1]);
            Assert.DoesNotContain("0:00:00", screens[1]);
            Assert.DoesNotContain("SaveSlot_1", screens[1]);
        }
        finally
        {
            Directory.Delete(dataDir, true);
        }
    }

    // A save that can't be read: its backup is read, or it counts as missing; the start goes on.
    [Fact]
    public void AnUnreadableSaveIsReadFromItsBackupOrCountsAsMissingAndCrashesNoStart()
    {
        string dataDir = HostRun.NewDataDir();
        try
        {
            // The coin at (4,2) is picked up, and leaving the Hall saves it.
            HostRun.Run(PlayTests.cStartNormalGame + "tap 560 281\nwait 2\n" + PlayTests.cLeaveHall + "quit\n", dataDir);
            // The player data cut short, with its good copy as its .bak; the profiles as plain text, as
            // before the saves were encrypted, with no .bak.
            string playerData = Path.Combine(dataDir, "PlayerData_Online.xml");
            File.Copy(playerData, playerData + ".bak");
            byte[] bytes = File.ReadAllBytes(playerData);
            File.WriteAllBytes(playerData, bytes.Take(bytes.Length / 2).ToArray());
            string profiles = Path.Combine(dataDir, "PlayerProfiles.xml");
            File.WriteAllText(profiles, HostRun.ReadSave(dataDir, "PlayerProfiles.xml"));
            File.Delete(profiles + ".bak");

            // The main menu; Start, Normal, and out of the Hall again, which saves.
            string output = HostRun.Run(cBoot + "screen\ntap 200 205\nwait 0.5\ntap 667 615\nwait 3\n"
                + PlayTests.cLeaveHall + "quit\n", dataDir);

            Assert.False(File.Exists(Path.Combine(dataDir, "CrashReport.txt")));
            Assert.Contains("button PageMainMenu.OptionsButton", HostRun.Screens(output)[1]);
            Assert.Contains("Default|Room_0|Coin|4,2", HostRun.ReadSave(dataDir, "PlayerData_Online.xml"));
            Assert.Contains("Save file can't be read", output);
        }
        finally
        {
            Directory.Delete(dataDir, true);
        }
    }

    [Fact]
    public void AProfilesFileWhoseEntryLacksItsSaveTimeStillStartsTheGame()
    {
        string dataDir = HostRun.NewDataDir();
        try
        {
            HostRun.WriteSave(dataDir, "PlayerProfiles.xml", "<Profiles Active=\"Online\"><Profile Name=\"Online\"><Online Emulate=\"False\" />"
                + "<LocalFilename>PlayerData_Online.xml</LocalFilename></Profile></Profiles>");

            string output = HostRun.Run(cBoot + "screen\nquit\n", dataDir);

            Assert.False(File.Exists(Path.Combine(dataDir, "CrashReport.txt")));
            Assert.Contains("button PageMainMenu.OptionsButton", HostRun.Screens(output)[1]);
        }
        finally
        {
            Directory.Delete(dataDir, true);
        }
    }

    [Fact]
    public void ACrashReportIsZippedAtTheNextStartAndNotAgain()
    {
        // A crash report left by the last run, as the game writes it.
        string dataDir = HostRun.NewDataDir();
        try
        {
            File.WriteAllText(Path.Combine(dataDir, "CrashReport.txt"), "Crash in Version: 1\nException: NullReferenceException\nStack:\n");

            HostRun.Run("wait 3\nquit\n", dataDir);
            Assert.Single(Directory.GetFiles(dataDir, "CrashReport-*.zip"));
            Assert.False(File.Exists(Path.Combine(dataDir, "CrashReport.txt")));

            HostRun.Run("wait 3\nquit\n", dataDir);
            Assert.Single(Directory.GetFiles(dataDir, "CrashReport-*.zip"));
        }
        finally
        {
            Directory.Delete(dataDir, true);
        }
    }
}
