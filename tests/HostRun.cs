using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

// The in-process tests share the engine stand-in and the game's static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the start (host/) in its own process, as a player would, with a script of input commands and a
/// data folder of its own (GAME_DATA_DIR), and gives back what it printed.
/// </summary>
public static class HostRun
{
    /// <summary>
    /// How long a run may take before it counts as hung: it is then ended and its test fails.
    /// </summary>
    private const int cTimeLimitMs = 120000;

    /// <summary>
    /// A new empty data folder; the caller may put files in it (UserCommands.txt, saves) before a run.
    /// </summary>
    public static string NewDataDir()
    {
        string dataDir = Path.Combine(Path.GetTempPath(), "GameTests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataDir);
        return dataDir;
    }

    /// <summary>
    /// Runs the script (one command a line) against the data folder, or against a new one that is deleted
    /// afterwards when none is given.
    /// </summary>
    public static string Run(string script, string dataDir = null)
    {
        bool ownDataDir = dataDir == null;
        if (ownDataDir)
        {
            dataDir = NewDataDir();
        }
        string scriptPath = Path.Combine(dataDir, "script-" + Guid.NewGuid().ToString("N") + ".txt");
        File.WriteAllText(scriptPath, script);

        ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + typeof(Program).Assembly.Location + "\" \"" + scriptPath + "\"");
        info.UseShellExecute = false;
        info.RedirectStandardOutput = true;
        info.Environment["GAME_DATA_DIR"] = dataDir;
        string output;
        using (Process process = Process.Start(info))
        {
            Task<string> read = process.StandardOutput.ReadToEndAsync();
            if (!process.WaitForExit(cTimeLimitMs))
            {
                process.Kill();
                process.WaitForExit();
                Assert.Fail("The start did not end within " + cTimeLimitMs / 1000 + " s and was ended.");
            }
            output = read.Result;
        }
        File.Delete(scriptPath);
        if (ownDataDir)
        {
            Directory.Delete(dataDir, true);
        }
        return output;
    }

    /// <summary>
    /// The output cut at each `screen` command: [0] is what was printed before the first listing,
    /// [i] the i-th listing with what was printed after it.
    /// </summary>
    public static string[] Screens(string output)
    {
        return output.Split(new[] { "> screen" }, StringSplitOptions.None);
    }

    /// <summary>
    /// A save file of the data folder as the game reads it (compressed and encrypted), or null when missing.
    /// </summary>
    public static string ReadSave(string dataDir, string name)
    {
        FSaveFile save = new FSaveFile(Path.Combine(dataDir, name), true, false, false, true, true);
        save.Load();
        return save.DataAsUTF8String;
    }

    /// <summary>
    /// Writes a save file into the data folder as the game writes it, leaving its hash file as it is.
    /// </summary>
    public static void WriteSave(string dataDir, string name, string text)
    {
        new FSaveFile(Path.Combine(dataDir, name), true, false, false, true, true).Save(text);
    }
}
