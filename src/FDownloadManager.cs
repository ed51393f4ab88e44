using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

public class FDownloadEntry : MonoBehaviour
{
    /// <summary>
    /// Succeeded returns whether the data was usable; with several handlers, only the last one's
    /// return value decides whether the data is cached.
    /// </summary>
    public event SuccessHandler Succeeded;
    public event FailedHandler Failed;

    public delegate bool SuccessHandler(FDownloadEntry downloadEntry);
    public delegate void FailedHandler(FDownloadEntry downloadEntry, string errorMessage);

    /// <summary>
    /// Only one of mDownloader (cache reads) and mHTTPRequest (network) is set, as chosen by
    /// FromCache.
    /// </summary>
    protected WWW mDownloader;
    protected HTTP.Request mHTTPRequest;

    protected string mOriginalURL;

    public string OriginalURL { get { return mOriginalURL; } }
    public string URL { get { return mDownloader.url; } }

    public float CacheTTL { get; set; }
    public bool FromCache { get; set; }

    /// <summary>
    /// Returns null when a network response never arrived.
    /// </summary>
    public byte[] Bytes
    {
        get
        {
            if (FromCache)
                return mDownloader.bytes;
            if (mHTTPRequest.response == null)
                return null;
            return mHTTPRequest.response.Bytes;
        }
    }

    public Texture2D MakeTexture2D()
    {
        if (FromCache)
            return mDownloader.textureNonReadable;

        if (mHTTPRequest.response == null)
            return null;

        // LoadImage resizes the 4x4 texture to the size of the decoded image.
        Texture2D t = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        t.LoadImage(Bytes);

        return t;
    }

    public static FDownloadEntry Create(string url, string originalURL, bool saveToCache, float cacheTTL, bool fromCache)
    {
        GameObject go = new GameObject("zDownloadEntry(" + url + ")");
        // DontDestroyOnLoad keeps the download running across scene loads; the object removes
        // itself when its coroutine ends.
        DontDestroyOnLoad(go);

        FDownloadEntry downloadEntry = go.AddComponent<FDownloadEntry>();

        if (fromCache)
        {
            downloadEntry.mDownloader = new WWW(url);
        }
        else
        {
            downloadEntry.mHTTPRequest = new HTTP.Request("GET", url);
            downloadEntry.mHTTPRequest.Send();
        }

        downloadEntry.mOriginalURL = originalURL;

        downloadEntry.CacheTTL = cacheTTL;
        downloadEntry.FromCache = fromCache;

        downloadEntry.StartCoroutine(downloadEntry.InternalWait(saveToCache));

        return downloadEntry;
    }
    
    /// <summary>
    /// A network exception or any status other than 200 becomes the error text; a 404, for example,
    /// gives "404". DownloadURL passes saveToCache as false for cache reads, so only network
    /// results reach SaveToCache.
    /// </summary>
    protected IEnumerator InternalWait(bool saveToCache)
    {
        string error = null;
        
        if (FromCache)
        {
            yield return mDownloader;
            error = mDownloader.error;
        }
        else
        {
            while (!mHTTPRequest.isDone)
                yield return null;

            if (mHTTPRequest.exception != null)
            {
                error = mHTTPRequest.exception.ToString();
            }
            else if (mHTTPRequest.response.status != 200)
            {
                error = mHTTPRequest.response.status.ToString();
            }
        }

        // Exactly one of Failed or Succeeded fires, and the object is destroyed afterwards either
        // way.
        if (error != null)
        {
            if (Failed != null)
                Failed(this, error);
        }
        else
        {
            bool success = true;
            if (Succeeded != null)
                success = Succeeded(this);

            // Saving is skipped when a handler returns false, so data a handler rejects is not
            // cached.
            if (saveToCache && success)
                FDownloadManager.SaveToCache(mOriginalURL, Bytes, CacheTTL);
        }

        Destroy(gameObject);
    }

    public void Cancel()
    {
        // Stopping the coroutine before destroying the object means neither event fires and
        // nothing is cached.
        StopAllCoroutines();
        Destroy(gameObject);
    }
}

/// <summary>
/// One cached file: its name under CacheDirectory, the URL it came from, and its times, which are
/// stored in XML as UTC file-time numbers.
/// </summary>
public class FDownloadCacheEntry
{
    public string OriginalURL;
    public string Filename;

    public DateTime LastAccess;
    public DateTime Created;
    public float TTL = -1f; // time until entry expires (a stale entry would already be cleaned out of the db though), -1 means permanent

    public string FullFilename { get { return FDownloadManager.CacheDirectory + Filename; } }

    public static FDownloadCacheEntry CreateFromXml(XmlElement root)
    {
        FDownloadCacheEntry entry = new FDownloadCacheEntry();

        bool success = entry.LoadFromXml(root);
        if (!success)
            return null;

        return entry;
    }

    /// <summary>
    /// Fails when Filename or OriginalURL is missing, when the file is gone, or when either
    /// timestamp is not a number. A false return drops the entry, so the next WriteCacheDB leaves
    /// it out.
    /// </summary>
    public bool LoadFromXml(XmlElement root)
    {
        Filename = root.GetAttribute("Filename");
        if (string.IsNullOrEmpty(Filename))
            return false;

        OriginalURL = root.GetAttribute("OriginalURL");
        if (!File.Exists(FullFilename))
        {
            Debug.LogError("File '" + Filename + "' in download cache db for '" + OriginalURL + "' but was not found, purging from db");
            return false;
        }

        if (string.IsNullOrEmpty(OriginalURL))
            return false;

        long fileTime;
        if (!long.TryParse(root.GetAttribute("LastAccess"), out fileTime))
            return false;
        LastAccess = DateTime.FromFileTimeUtc(fileTime);

        if (!long.TryParse(root.GetAttribute("Created"), out fileTime))
            return false;
        Created = DateTime.FromFileTimeUtc(fileTime);

        // A missing or unreadable TTL is given -1 as the default.
        TTL = FParse.ParseLong(root.GetAttribute("TTL"), -1);

        return true;
    }

    public void WriteToXml(XmlElement node)
    {
        node.SetAttribute("OriginalURL", OriginalURL);
        node.SetAttribute("Filename", Filename);

        node.SetAttribute("LastAccess", this.LastAccess.ToFileTimeUtc().ToString());

        node.SetAttribute("Created", this.Created.ToFileTimeUtc().ToString());

        node.SetAttribute("TTL", TTL.ToString("R"));
    }

    /// <summary>
    /// TTL counts seconds from Created. Example: TTL 3600 with Created two hours ago gives 7200
    /// &gt; 3600, so the entry is expired; a TTL of -1 never expires.
    /// </summary>
    public bool IsExpired
    {
        get
        {
            if (TTL < 0)
                return false;

            double ellapsed = (DateTime.UtcNow - Created).TotalSeconds;

            if (ellapsed > TTL)
                return true;

            return false;
        }
    }

    /// <summary>
    /// Also checks that the file still exists, since it can be deleted without the db changing.
    /// </summary>
    public bool IsValid
    {
        get
        {
            if (IsExpired)
                return false;

            if (!File.Exists(FullFilename))
                return false;

            return true;
        }
    }
}

public class FDownloadManager
{
    /// <summary>
    /// Keyed by original URL, so each URL has at most one cached file.
    /// </summary>
    protected static Dictionary<string, FDownloadCacheEntry> mCacheEntries = new Dictionary<string, FDownloadCacheEntry>();

    protected static string mFilename;
    protected static string mCacheDirectory;

    public static string CacheDirectory { get { return mCacheDirectory; } }

    /// <summary>
    /// Must run before any other call, because CacheDirectory and the db path are null until then.
    /// Writing right after reading saves the db without the entries that failed to load or had
    /// expired.
    /// </summary>
    public static void Init()
    {
        mCacheDirectory = FUtil.PersistentDataPath + "/DownloadCache/";

        try
        {
            Directory.CreateDirectory(mCacheDirectory);
        }
        catch (Exception e)
        {
            Debug.LogError("could not create cache directory: " + e);
        }

        mFilename = FUtil.PersistentDataPath + "/DownloadCache.xml";

        ReadCacheDB();
        WriteCacheDB();
    }

    public static void ReadCacheDB()
    {
        mCacheEntries.Clear();

        XmlDocument doc = new XmlDocument();
        // With no resolver, the XML is parsed without fetching external DTDs or entities.
        doc.XmlResolver = null;
        try
        {
            // A missing db file leaves the cache empty without logging; other errors are logged
            // and keep the entries read before the error.
            doc.Load(mFilename);
            XmlElement root = doc.DocumentElement;
            if (root != null)
                LoadCacheDBXml(root);
        }
        catch (FileNotFoundException)
        {
        }
        catch (Exception e)
        {
            Debug.LogError("Failed to load/parse download cache db: " + e);
        }
    }

    public static bool LoadCacheDBXml(XmlElement root)
    {
        foreach (XmlNode node in root.ChildNodes)
        {
            if (node.NodeType != XmlNodeType.Element)
                continue;

            // parse cache entry
            FDownloadCacheEntry newEntry = FDownloadCacheEntry.CreateFromXml(node as XmlElement);

            if (newEntry != null)
            {
                bool needAdd = true;

                // An expired entry is dropped only if its file could be deleted. If deletion
                // throws, the entry stays in memory, but IsValid still refuses to serve it.
                if (newEntry.IsExpired)
                {
                    try
                    {
                        File.Delete(newEntry.FullFilename);
                        needAdd = false;
                    }
                    catch (Exception e)
                    {
                        Debug.Log("could not delete " + newEntry.FullFilename + " from cache: " + e);
                    }
                }

                // Dictionary.Add throws on a URL listed twice, which ends the loop; ReadCacheDB
                // then logs the exception.
                if (needAdd)
                    mCacheEntries.Add(newEntry.OriginalURL, newEntry);
            }
        }

        return true;
    }

    /// <summary>
    /// Rewrites the whole db from the dictionary; SaveToCache calls this on every save.
    /// </summary>
    public static void WriteCacheDB()
    {
        XmlDocument doc = new XmlDocument();
        XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", null, null);
        doc.AppendChild(xmldecl);

        XmlElement rootNode = doc.CreateElement("DownloadCache");
        doc.AppendChild(rootNode);

        foreach (KeyValuePair<string, FDownloadCacheEntry> kvp in mCacheEntries)
        {
            XmlElement node = doc.CreateElement("Entry");
            kvp.Value.WriteToXml(node);

            rootNode.AppendChild(node);
        }

        doc.Save(mFilename);
    }

    public static FDownloadCacheEntry GetCacheEntry(string url)
    {
        FDownloadCacheEntry entry;
        if (mCacheEntries.TryGetValue(url, out entry))
            return entry;
        return null;
    }

    /// <summary>
    /// Deletes the file and the in-memory entry but does not write the db. Until the next
    /// WriteCacheDB, a reload drops the entry because its file is missing.
    /// </summary>
    public static void RemoveCacheEntry(string url)
    {
        FDownloadCacheEntry entry;
        if (mCacheEntries.TryGetValue(url, out entry))
        {
            mCacheEntries.Remove(url);
            if (File.Exists(entry.FullFilename))
                File.Delete(entry.FullFilename);
        }
    }

    public static bool IsInCache(string url)
    {
        return mCacheEntries.ContainsKey(url);
    }

    /// <summary>
    /// A cached copy is served only if loadFromCache is set and the entry is unexpired with its
    /// file present. Otherwise the URL is fetched and, if saveToCache is set, stored for cacheTTL
    /// seconds, where -1 keeps it permanently.
    /// </summary>
    public static FDownloadEntry DownloadURL(string url, bool saveToCache, bool loadFromCache, float cacheTTL = -1f)
    {
        if (loadFromCache)
        {
            FDownloadCacheEntry entry = GetCacheEntry(url);
            if (entry != null && entry.IsValid)
                return FDownloadEntry.Create("file://" + entry.FullFilename, url, false, 0, true); // URL prefix indicates some kind of offline url for Unity3D WWW
        }

        return FDownloadEntry.Create(url, url, saveToCache, cacheTTL, false);
    }

    /// <summary>
    /// Reusing an existing entry's filename makes a new download overwrite the old file instead of
    /// adding a second one.
    /// </summary>
    public static void SaveToCache(string originalURL, byte[] bytes, float cacheTTL)
    {
        FDownloadCacheEntry entry = GetCacheEntry(originalURL);

        string filename;
        if (entry != null)
            filename = entry.Filename;
        else
            filename = Guid.NewGuid().ToString();

        string fullFilename = CacheDirectory + filename;

        try
        {
            // FileMode.Create truncates an existing file before writing.
            using (FileStream fs = new FileStream(fullFilename, FileMode.Create, FileAccess.Write))
            {
                fs.Write(bytes, 0, bytes.Length);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("could not save cache file for: " + originalURL + " (" + e + ")");
            // On a write error the db is left unchanged, so a new URL gets no entry.
            return;
        }

        if (entry == null)
        {
            entry = new FDownloadCacheEntry();
            entry.Filename = filename;
            entry.OriginalURL = originalURL;

            mCacheEntries.Add(originalURL, entry);
        }
        // Created is reset on each save, so the TTL counts from the latest download.
        entry.Created = DateTime.UtcNow;
        entry.TTL = cacheTTL;
        entry.LastAccess = DateTime.Now;
        WriteCacheDB();
    }
}
