// Save files: UTF-8 XML text at the given path, taken under the persistent data folder unless it
// is rooted. With compress, the text is stored gzip-compressed; with encrypt, the stored bytes are
// encrypted with AES (CBC) under the key kept here, the random IV written before them; without
// either the file is the plain text. With hash, a file name.sha1 beside it holds the SHA-1 of the
// text (40 hex digits); with backup, the previous file is kept as name.bak; with atomic, the file
// is written to name.tmp first and then moved over the file.
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

/// <summary>
/// One save file of the game: Save writes it, Load reads it back. Writes are done when Save
/// returns, so SaveInProgess is false between calls.
/// </summary>
public class FSaveFile
{
    protected static readonly byte[] sKey = Encoding.ASCII.GetBytes("FSaveFile-AES-256-key-of-core-01");

    protected string mPath;
    protected bool mCompress;
    protected bool mEncrypt;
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
        mCompress = compress;
        mEncrypt = encrypt;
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
    /// Reads the file, decrypting and decompressing it as its flags say; raises BadHashEvent when a
    /// hash is kept and the text does not match it. A file that does not decrypt or decompress is
    /// unreadable: its name.bak is read in its place where there is one, else there is no data.
    /// </summary>
    public void Load()
    {
        mData = null;
        if (!File.Exists(mPath))
        {
            return;
        }
        mData = Read(mPath);
        if (mData == null)
        {
            // The hash is the file's own, so the backup's text is not checked against it.
            if (File.Exists(mPath + ".bak"))
            {
                mData = Read(mPath + ".bak");
            }
            return;
        }
        if (mHash && File.Exists(HashPath) && File.ReadAllText(HashPath).Trim() != FCoreUtil.SHA1HashToString(mData))
        {
            FLog.Warning("Save file does not match its hash: " + mPath);
            if (BadHashEvent != null)
            {
                BadHashEvent();
            }
        }
    }

    /// <summary>
    /// The text of the file at path, or null, with a warning, when it does not decrypt or decompress.
    /// </summary>
    protected string Read(string path)
    {
        byte[] bytes = File.ReadAllBytes(path);
        try
        {
            if (mEncrypt)
            {
                using (Aes aes = Aes.Create())
                {
                    aes.Key = sKey;
                    bytes = aes.DecryptCbc(new ReadOnlySpan<byte>(bytes, 16, bytes.Length - 16), new ReadOnlySpan<byte>(bytes, 0, 16));
                }
            }
            if (mCompress)
            {
                using (MemoryStream output = new MemoryStream())
                {
                    using (GZipStream gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
                    {
                        gzip.CopyTo(output);
                    }
                    bytes = output.ToArray();
                }
            }
        }
        catch (Exception ex)
        {
            FLog.Warning("Save file can't be read: " + path + ": " + ex.Message);
            return null;
        }
        return Encoding.UTF8.GetString(bytes);
    }

    public void Save(XmlElement root)
    {
        Save(root.ConvertDocToString());
    }

    public void Save(string data)
    {
        byte[] bytes = new UTF8Encoding(false).GetBytes(data);
        if (mCompress)
        {
            using (MemoryStream output = new MemoryStream())
            {
                using (GZipStream gzip = new GZipStream(output, CompressionLevel.Optimal, true))
                {
                    gzip.Write(bytes, 0, bytes.Length);
                }
                bytes = output.ToArray();
            }
        }
        if (mEncrypt)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = sKey;
                bytes = FCoreUtil.Concat(aes.IV, aes.EncryptCbc(bytes, aes.IV));
            }
        }
        Directory.CreateDirectory(Path.GetDirectoryName(mPath));
        if (mBackup && File.Exists(mPath))
        {
            File.Copy(mPath, mPath + ".bak", true);
        }
        if (mAtomic)
        {
            string tempPath = mPath + ".tmp";
            File.WriteAllBytes(tempPath, bytes);
            if (File.Exists(mPath))
            {
                File.Delete(mPath);
            }
            File.Move(tempPath, mPath);
        }
        else
        {
            File.WriteAllBytes(mPath, bytes);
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
