using System.Collections.Generic;
using System.IO;

/// <summary>
/// Watches files for changes while the game runs; Shutdown stops every watcher on quit.
/// </summary>
public static class FFileWatcher
{
    static readonly List<FileSystemWatcher> mWatchers = new List<FileSystemWatcher>();

    public static void Shutdown()
    {
        foreach (FileSystemWatcher watcher in mWatchers)
        {
            watcher.EnableRaisingEvents = false;
            watcher.Dispose();
        }
        mWatchers.Clear();
    }
}
