// Save files: plain UTF-8 XML text at the given path, taken under the persistent data folder
// unless it is rooted. With hash, a file name.sha1 beside it holds the SHA-1 of the text (40 hex
// digits); with backup, the previous file is kept as name.bak; with atomic, the text is written to
// name.tmp first and then moved over the file. The compress and encrypt flags are accepted and the
// text is stored as it stands, so the files stay readable.
using System;
using System.IO;
using System.Text;
using System.Xml;

/// <summary>
/// One save file of the game: Save writes it, Load reads it back. Writes are done when Save
/// returns, so SaveInProgess is false between calls.
/// </summary>
public class FSaveFile
{
    protected string mPath;
    protected bool mHash;
    protected bool mBackup;
    protected bool mAtomic;
    protected string mData;

    /// <summary>
    /// Raised when a loaded file does not match its stored hash (it was edited outside the game).
    /// </summary>
    public static event Action BadHashEvent;

    public FSaveFile(string filename, bool compress, bool hash, bool backup = false, bool encrypt = false, bool atomic = false)
    {
        mPath = Path.IsPathRooted(filename) ? filename : Path.Combine(FUtil.PersistentDataPath, filename);
        mHash = hash;
        mBackup = backup;
        mAtomic = atomic;
    }

    public bool SaveInProgess
    {
        get { return false; }
    }

    /// <summary>
    /// The text read by Load, or null when there was no file.
    /// </summary>
    public string DataAsUTF8String
    {
        get { return mData; }
    }

    /// <summary>
    /// Reads the file; raises BadHashEvent when a hash is kept and the text does not match it.
    /// </summary>
    public void Load()
    {
        mData = null;
        if (!File.Exists(mPath))
        {
            return;
        }
        mData = File.ReadAllText(mPath, Encoding.UTF8);
        if (mHash && File.Exists(HashPath) && File.ReadAllText(HashPath).Trim() != FCoreUtil.SHA1HashToString(mData))
        {
            FLog.Warning("Save file does not match its hash: " + mPath);
            if (BadHashEvent != null)
            {
                BadHashEvent();
            }
        }
    }

    public void Save(XmlElement root)
    {
        Save(root.ConvertDocToString());
    }

    public void Save(string data)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(mPath));
        if (mBackup && File.Exists(mPath))
        {
            File.Copy(mPath, mPath + ".bak", true);
        }
        if (mAtomic)
        {
            string tempPath = mPath + ".tmp";
            File.WriteAllText(tempPath, data, new UTF8Encoding(false));
            if (File.Exists(mPath))
            {
                File.Delete(mPath);
            }
            File.Move(tempPath, mPath);
        }
        else
        {
            File.WriteAllText(mPath, data, new UTF8Encoding(false));
        }
        if (mHash)
        {
            File.WriteAllText(HashPath, FCoreUtil.SHA1HashToString(data));
        }
        mData = data;
    }

    /// <summary>
    /// Deletes the file with its hash and backup.
    /// </summary>
    public void Delete()
    {
        foreach (string path in new string[] { mPath, HashPath, mPath + ".bak" })
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        mData = null;
    }

    protected string HashPath
    {
        get { return mPath + ".sha1"; }
    }
}
