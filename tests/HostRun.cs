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

        string output;
        using (Process process = Process.Start(StartInfo(dataDir, "\"" + scriptPath + "\"")))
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
    /// The start with its arguments (a script, or none to read standard input) on the data folder, its
    /// output read by the caller.
    /// </summary>
    public static ProcessStartInfo StartInfo(string dataDir, string arguments)
    {
        ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + typeof(Program).Assembly.Location + "\" " + arguments);
        info.UseShellExecute = false;
        info.RedirectStandardOutput = true;
        info.Environment["GAME_DATA_DIR"] = dataDir;
        return info;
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
        FSaveFile save = GameSave(dataDir, name);
        save.Load();
        return save.DataAsUTF8String;
    }

    /// <summary>
    /// Writes a save file into the data folder as the game writes it, leaving its hash file as it is.
    /// </summary>
    public static void WriteSave(string dataDir, string name, string text)
    {
        GameSave(dataDir, name).Save(text);
    }

    /// <summary>
    /// A save file of the data folder with the game's flags: compressed, encrypted, atomic; no hash kept.
    /// </summary>
    private static FSaveFile GameSave(string dataDir, string name)
    {
        return new FSaveFile(Path.Combine(dataDir, name), true, false, false, true, true);
    }
}
