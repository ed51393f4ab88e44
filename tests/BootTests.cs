using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// The boot job: the start (host/) run in its own process, with its own data folder and a script, reaches
// the main menu.
public class BootTests
{
    [Fact]
    public void StartReachesMainMenuAndListsStartButton()
    {
        string dataDir = Path.Combine(Path.GetTempPath(), "BootTests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataDir);
        string script = Path.Combine(dataDir, "boot.txt");
        // The tap skips the intro. The Start button blinks (0.35 s), so the screen is looked at three times.
        File.WriteAllText(script, "wait 3\ntap 667 500\nwait 1\nscreen\nwait 0.2\nscreen\nwait 0.2\nscreen\nquit\n");

        ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + typeof(Program).Assembly.Location + "\" \"" + script + "\"");
        info.UseShellExecute = false;
        info.RedirectStandardOutput = true;
        info.Environment["GAME_DATA_DIR"] = dataDir;
        string output;
        using (Process process = Process.Start(info))
        {
            output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
        }
        Directory.Delete(dataDir, true);

        Assert.Contains("button PageMainMenu.NewGameButton \"Start\"", output);
    }
}
