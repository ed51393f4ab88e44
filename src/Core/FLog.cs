using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Rewrites a line before it is written; forUnityConsole tells whether the line goes to the Unity
/// console (true) or to the log file (false).
/// </summary>
public delegate void FLogUpdateHandler(ref string text, bool forUnityConsole);

/// <summary>
/// Logging facade. Log, Warning and Error write the log file (once Init has opened it) and, unless
/// told otherwise, the Unity console; the Unity* calls write only the Unity console. Every message
/// is also raised through the matching event, whose flag tells whether it went to the Unity console.
/// </summary>
public static class FLog
{
    static StreamWriter mFile;
    static string mFilePath;
    static List<string> mFilePaths = new List<string>();
    static List<KeyValuePair<FLogUpdateHandler, bool>> mUpdateHandlers = new List<KeyValuePair<FLogUpdateHandler, bool>>();
    static readonly object mLock = new object();

    enum Level
    {
        Output,
        Warning,
        Error
    }

    /// <summary>
    /// Set while a line is being handed to the Unity console, so that a log call made from a Unity
    /// log listener (FApp logs every Unity error) goes to the file only instead of looping.
    /// </summary>
    [ThreadStatic]
    static bool mInUnityConsole;

    public static event Action<string, bool> OutputEvent;
    public static event Action<string, bool> WarningEvent;
    public static event Action<string, bool> ErrorEvent;

    /// <summary>
    /// Opens logFilename under the persistent data folder for writing. The previous logs are kept
    /// as name.1.ext (the newest) up to name.(maxLogFiles-1).ext; older ones are deleted.
    /// </summary>
    public static void Init(string logFilename, int maxLogFiles)
    {
        lock (mLock)
        {
            if (mFile != null)
            {
                mFile.Dispose();
                mFile = null;
            }

            string path = Path.Combine(FUtil.PersistentDataPath, logFilename);
            string stem = Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path));
            string ext = Path.GetExtension(path);
            mFilePaths.Clear();
            mFilePaths.Add(path);
            for (int i = maxLogFiles - 1; i >= 1; --i)
            {
                string older = stem + "." + i + ext;
                string newer = (i == 1) ? path : stem + "." + (i - 1) + ext;
                if (File.Exists(older))
                {
                    File.Delete(older);
                }
                if (File.Exists(newer))
                {
                    File.Move(newer, older);
                }
                mFilePaths.Add(older);
            }

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            mFilePath = path;
            mFile = new StreamWriter(path, false);
            mFile.AutoFlush = true;
        }
    }

    public static void Log(string message, bool toUnityConsole = true, UnityEngine.Object context = null)
    {
        Write(Level.Output, message, true, toUnityConsole);
    }

    public static void Warning(string message, bool toUnityConsole = true, UnityEngine.Object context = null)
    {
        Write(Level.Warning, message, true, toUnityConsole);
    }

    public static void Error(string message, bool toUnityConsole = true, UnityEngine.Object context = null)
    {
        Write(Level.Error, message, true, toUnityConsole);
    }

    public static void UnityLog(string message, UnityEngine.Object context = null)
    {
        Write(Level.Output, message, false, true);
    }

    public static void UnityWarning(string message, UnityEngine.Object context = null)
    {
        Write(Level.Warning, message, false, true);
    }

    public static void UnityError(string message, UnityEngine.Object context = null)
    {
        Write(Level.Error, message, false, true);
    }

    /// <summary>
    /// Adds a handler that may rewrite each line. It is given every file line; it is given Unity
    /// console lines only when forUnityConsole is true.
    /// </summary>
    public static void AddUpdateLogHandler(FLogUpdateHandler handler, bool forUnityConsole)
    {
        mUpdateHandlers.Add(new KeyValuePair<FLogUpdateHandler, bool>(handler, forUnityConsole));
    }

    /// <summary>
    /// Adds the paths of the log files that exist (the current one and the kept older ones), for
    /// bug reports.
    /// </summary>
    public static void AddFilenameList(List<string> filenames)
    {
        lock (mLock)
        {
            foreach (string path in mFilePaths)
            {
                if (File.Exists(path))
                {
                    filenames.Add(path);
                }
            }
        }
    }

    static void Write(Level type, string message, bool toFile, bool toUnityConsole)
    {
        if (message == null)
        {
            message = "null";
        }

        if (toFile && mFile != null)
        {
            string line = Update(message, false);
            if (type == Level.Warning)
            {
                line = "WARNING: " + line;
            }
            else if (type == Level.Error)
            {
                line = "ERROR: " + line;
            }
            lock (mLock)
            {
                if (mFile != null)
                {
                    mFile.WriteLine(line);
                }
            }
        }

        bool toConsole = toUnityConsole && !mInUnityConsole;
        if (toConsole)
        {
            string line = Update(message, true);
            mInUnityConsole = true;
            try
            {
                if (type == Level.Warning)
                {
                    Debug.LogWarning(line);
                }
                else if (type == Level.Error)
                {
                    Debug.LogError(line);
                }
                else
                {
                    Debug.Log(line);
                }
            }
            finally
            {
                mInUnityConsole = false;
            }
        }

        Action<string, bool> handler = (type == Level.Warning) ? WarningEvent : (type == Level.Error) ? ErrorEvent : OutputEvent;
        if (handler != null)
        {
            handler(message, toConsole);
        }
    }

    static string Update(string text, bool forUnityConsole)
    {
        for (int i = 0; i < mUpdateHandlers.Count; i++)
        {
            if (!forUnityConsole || mUpdateHandlers[i].Value)
            {
                mUpdateHandlers[i].Key(ref text, forUnityConsole);
            }
        }
        return text;
    }
}
