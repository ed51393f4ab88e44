/*
 * Downloads, caches and parses a news XML file into sorted news items, build notes and config
 * strings. Init must run first. After that, each DidBecomeActive loads any cached copy, then
 * starts a download when the cache is missing or older than SecondsBetweenDownloads and no
 * download is in flight. A finished download is parsed through DownloadSucceeded, and
 * ClearHandlers drops the pending entry so the next activation can download again. LoadNewsXML
 * walks the root's News, BuildNotes and Configs sections. It keeps only the elements whose filter
 * attributes ShouldLoad accepts for this platform, build, language and branch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

// ---------------------------------------------------------------------------------------------------
// FNewsManager
// ---------------------------------------------------------------------------------------------------
public class FNewsManager
{
    /// <summary>
    /// Set only by Init; until then DidBecomeActive does nothing.
    /// </summary>
    protected static bool mInitialized = false;
    /// <summary>
    /// Null until the first parse, then replaced by a fresh list on each LoadNewsXML call and kept
    /// sorted by descending ID.
    /// </summary>
    protected static List<FNewsItem> mNewsItems = null;
    /// <summary>
    /// Kept sorted by descending CoreBuildNumber. It is cleared only when a parsed file contains a
    /// BuildNotes section, so a file without one leaves the previous notes in place.
    /// </summary>
    protected static List<FBuildNotes> mBuildNotes = new List<FBuildNotes>();
    /// <summary>
    /// The download in flight; while it is non-null, DidBecomeActive starts no other download.
    /// </summary>
    protected static FDownloadEntry mDownloadEntry = null;
    /// <summary>
    /// Minimum age in seconds of the cached copy before a new download is started.
    /// </summary>
    protected static float SecondsBetweenDownloads = 300f;  // 5 minutes
    /// <summary>
    /// Passed both to the cache lookups and to DownloadURL.
    /// </summary>
    protected static string mServerNewsFileName;
    private static FDownloadEntry.SuccessHandler OnDownloadSucceededEvent;
    private static FDownloadEntry.FailedHandler OnDownloadFailedEvent;

    private static FDownloadEntry.SuccessHandler OnSubURLDownloadSucceededEvent;
    private static FDownloadEntry.FailedHandler OnSubURLDownloadFailedEvent;

    public static List<FBuildNotes> BuildNotes
    {
        get
        {
            return mBuildNotes;
        }
    }

    public static void Init()
    {
        mInitialized = true;

        ServerURLUpdated();
    }

    public static void ServerURLUpdated()
    {
    }


    public static int GetNumNewsItems()
    {
        if (mNewsItems != null)
        {
            return mNewsItems.Count;
        }
        return 0;
    }

    public static FNewsItem GetNewsItem(int itemIndex)
    {
        if (mNewsItems != null && itemIndex >= 0 && itemIndex < mNewsItems.Count)
        {
            return mNewsItems[itemIndex];
        }
        return null;
    }

    /// <summary>
    /// Counts items whose ID is strictly greater than lastNewsItemIDSeen and reports whether any of
    /// them is a popup. Example: IDs 7, 5, 3 with lastNewsItemIDSeen 4 give 2 unseen items. Before
    /// any parse the outputs stay 0 and false.
    /// </summary>
    public static void GetUnseenNewsItemData(int lastNewsItemIDSeen, out int numUnseenItems, out bool haveUnseenPopupItem)
    {
        numUnseenItems = 0;
        haveUnseenPopupItem = false;
        if (mNewsItems != null)
        {
            for (int i = 0; i < mNewsItems.Count; i++)
            {
                if (mNewsItems[i].ID > lastNewsItemIDSeen)
                {
                    numUnseenItems++;
                    if (mNewsItems[i].Popup)
                    {
                        haveUnseenPopupItem = true;
                    }
                }
            }
        }    
    }

    /// <summary>
    /// Returns -1 when no items are loaded, so an item with ID 0 or more counts as newer than that
    /// value.
    /// </summary>
    public static int GetMaxNewsItemID()
    {
        int maxID = -1;
        if (mNewsItems != null)
        {
            for (int i = 0; i < mNewsItems.Count; i++)
            {
                if (mNewsItems[i].ID > maxID)
                {
                    maxID = mNewsItems[i].ID;
                }
            }
        }
        return maxID;
    }

    /// <summary>
    /// Unsubscribes from the pending download and forgets it, which lets a later DidBecomeActive
    /// start a new one.
    /// </summary>
    protected static void ClearHandlers()
    {
		if(mDownloadEntry != null)
		{
			mDownloadEntry.Succeeded -= DownloadSucceeded;
			mDownloadEntry.Failed -= DownloadFailed;
			mDownloadEntry = null;
		}
    }

    public static void DidBecomeActive()
    {
        if (!mInitialized)
        {
            return;
        }
        bool shouldDownload = true;
        // A cached copy is parsed first, so items are available without waiting for the network.
        if (FDownloadManager.IsInCache(mServerNewsFileName))
        {
            // parse into mNewsItems
            FDownloadCacheEntry entry = FDownloadManager.GetCacheEntry(mServerNewsFileName);
            if(entry != null) {
                try {
                    LoadNewsXMLFromFile(entry.FullFilename);
                } 
                catch(XmlException e) {
                    // A cached file that is not well-formed XML is removed from the cache.
                    FLog.UnityLog("Error parsing cached new file entry (invalidating): " + e.Message, null);
                    FDownloadManager.RemoveCacheEntry(mServerNewsFileName);
                }

                // download again only once the cached copy is old enough
                if ((DateTime.UtcNow - entry.Created).TotalSeconds < SecondsBetweenDownloads)
                {
                    // Example: a copy created 120 seconds ago gives 120 < 300, so no download
                    // starts; at 400 seconds a new download is requested.
                    shouldDownload = false;
                }
            }
        }
        // No new request is made while a previous download is still pending.
        if (shouldDownload && mDownloadEntry == null)
        {
            FLog.UnityLog("News file download: " + mServerNewsFileName);
            mDownloadEntry = FDownloadManager.DownloadURL(mServerNewsFileName, true, false);
            // Handlers are attached only when the download manager returns an entry. A null result
            // leaves mDownloadEntry null, so the next activation tries again.
            if (mDownloadEntry != null)
            {
                mDownloadEntry.Succeeded += DownloadSucceeded;
                mDownloadEntry.Failed += DownloadFailed;
            }
        }
    }

    /// <summary>
    /// Dropping the handlers means a download that completes while the app is inactive is not
    /// parsed here.
    /// </summary>
    public static void WillResignActive()
    {
        ClearHandlers();
    }

    /// <summary>
    /// Parses the downloaded bytes and returns false only when they are not well-formed XML; the
    /// log for that case says the file is not cached. A null entry returns true without parsing.
    /// The pending entry is cleared either way.
    /// </summary>
    protected static bool DownloadSucceeded(FDownloadEntry entry)
    {
        var shouldCache = true;
        if(entry != null) {
            try {
                LoadNewsXMLFromDownloadEntry(entry);
            }
            catch(XmlException e) {
                FLog.UnityError("Error parsing downloaded news file (not caching): " + e.Message, null);
                shouldCache = false;
            }
        }
        ClearHandlers();
        return shouldCache;
    }

    /// <summary>
    /// A failed download only clears the pending entry, so the next DidBecomeActive can try again,
    /// subject to the cache age check.
    /// </summary>
    protected static void DownloadFailed(FDownloadEntry entry, string errorMessage)
    {
        ClearHandlers();
    }

    /// <summary>
    /// Decodes the bytes as UTF-8 and parses them. XmlException is not caught here and reaches
    /// DownloadSucceeded. A null entry or null bytes leave the current items untouched.
    /// </summary>
    public static void LoadNewsXMLFromDownloadEntry(FDownloadEntry entry)
    {
        if (entry != null)
        {
            byte[] byteArray = entry.Bytes;
            if (byteArray != null)
            {
                string decoded = System.Text.Encoding.UTF8.GetString(byteArray);
                if (decoded != null)
                {
                    XmlDocument doc = new XmlDocument();
                    // A null resolver stops the parser from fetching external DTDs or entities
                    // referenced by the downloaded text.
                    doc.XmlResolver = null;
                    doc.LoadXml(decoded);
                    XmlElement root = doc.DocumentElement;
                    if (root != null)
                    {
                        LoadNewsXML(root);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A missing file is ignored and other non-XML errors are logged. XmlException is rethrown so
    /// DidBecomeActive can remove the bad cache entry.
    /// </summary>
    public static void LoadNewsXMLFromFile(string fileName)
    {
        var doc = new XmlDocument();
        doc.XmlResolver = null;
        try
        {
            doc.Load(fileName);
            XmlElement root = doc.DocumentElement;
            if (root != null)
            {
                LoadNewsXML(root);
            }
        }
        catch (FileNotFoundException)
        {
            // this is ok
        }
        catch (XmlException)
        {
            // handled by caller
            throw;
        }
        catch (Exception ex)
        {
            FLog.UnityError("Failed to load/parse news items file: " + ex.ToString(), null);
        }
    }

    /// <summary>
    /// Replaces mNewsItems before reading, so a null root leaves an empty list rather than the
    /// previous items. Each top-level section is matched by name case-insensitively and must itself
    /// pass ShouldLoad; elements with other names are ignored.
    /// </summary>
    public static void LoadNewsXML(XmlElement root)
    {
        mNewsItems = new List<FNewsItem>();
        if(root == null) {
            return;
        }

        foreach (XmlNode node in root.ChildNodes)
        {
            if (node.NodeType != XmlNodeType.Element)
                continue;

            var newsElement = node as XmlElement;

            if (!ShouldLoad(newsElement))
                continue;

            if (String.Compare(newsElement.Name, "News", StringComparison.OrdinalIgnoreCase) == 0)
            {
                foreach (XmlNode itemNode in newsElement.ChildNodes)
                {
                    if (itemNode.NodeType != XmlNodeType.Element)
                        continue;
                    XmlElement itemElement = itemNode as XmlElement;
                    if (!ShouldLoad(itemElement))
                        continue;
                    FNewsItem item = new FNewsItem();
                    // A missing ID defaults to -1 and a missing Popup to false.
                    item.ID = itemElement.GetAttrib("ID", -1);
                    item.Title = itemElement.GetAttribute("Title");
                    item.Description = itemElement.GetAttribute("Description");
                    item.URL = itemElement.GetAttribute("URL");
                    item.Popup = itemElement.GetAttrib("Popup", false);
                    // The first child whose Language equals the desired, UI or short UI language
                    // replaces the title and description, even with empty values. Its URL falls
                    // back to the base URL when the child has none.
                    foreach (XmlNode childNode in itemElement.ChildNodes)
                    {
                        if (childNode.NodeType != XmlNodeType.Element)
                            continue;
                        XmlElement localeElement = childNode as XmlElement;
                        string locale = localeElement.GetAttrib("Language");
                        if (locale == FLoc.DesiredLanguage || locale == FLoc.UILanguage || locale == FLoc.UILanguageShort)
                        {
                            item.Title = localeElement.GetAttribute("Title");
                            item.Description = localeElement.GetAttribute("Description");
                            item.URL = localeElement.GetAttrib("URL", item.URL);
                            break;
                        }
                    }

                    // Items with no title after localisation are dropped. Insertion keeps IDs
                    // descending and places a new item after existing ones with the same ID.
                    // Example: IDs 9, 5, 3 plus a new 5: the loop stops at 3, so pos is 2 and the
                    // list becomes 9, 5, 5, 3.
                    if (!String.IsNullOrEmpty(item.Title))
                    {
                        int pos = 0;
                        for (int i = 0; i < mNewsItems.Count; i++)
                        {
                            if (item.ID > mNewsItems[i].ID)
                            {
                                break;
                            }
                            pos++;
                        }
                        mNewsItems.Insert(pos, item);
                    }
                }
            }
            else if (String.Compare(newsElement.Name, "BuildNotes", StringComparison.OrdinalIgnoreCase) == 0)
            {
                mBuildNotes.Clear();
                foreach (XmlElement buildNoteElement in newsElement.Elements())
                {
                    if (!ShouldLoad(buildNoteElement))
                        continue;
                    FBuildNotes buildNote = new FBuildNotes();
                    buildNote.Text = buildNoteElement.InnerText;
                    // A missing BuildNumber defaults to -1 and a missing DateTime to
                    // DateTime.MinValue.
                    buildNote.CoreBuildNumber = buildNoteElement.GetAttrib("BuildNumber", -1);
                    buildNote.DateTime = buildNoteElement.GetAttrib("DateTime", DateTime.MinValue);

                    // Uses the same descending insertion as the news items, keyed on
                    // CoreBuildNumber.
                    int pos = 0;
                    for (int i = 0; i < mBuildNotes.Count; i++)
                    {
                        if (buildNote.CoreBuildNumber > mBuildNotes[i].CoreBuildNumber)
                        {
                            break;
                        }
                        pos++;
                    }
                    mBuildNotes.Insert(pos, buildNote);
                }
            }
            else if (String.Compare(newsElement.Name, "Configs", StringComparison.OrdinalIgnoreCase) == 0)
            {
                foreach (XmlNode node2 in newsElement.ChildNodes)
                {
                    if (node2.NodeType != XmlNodeType.Element)
                        continue;
                    XmlElement buildNoteElement = node2 as XmlElement;
                    if (!ShouldLoad(buildNoteElement))
                        continue;
                    // Entries without a Name are skipped. With a Value the string passed on is
                    // "Name=Value", otherwise just the name. Example: Name "a" with Value "1"
                    // produces "a=1".
                    string cn = buildNoteElement.GetAttrib("Name");
                    if (String.IsNullOrEmpty(cn))
                        continue;
                    string cv = buildNoteElement.GetAttrib("Value");
                    string ca = cn;
                    if (!String.IsNullOrEmpty(cv))
                    {
                        ca += "=";
                        ca += cv;
                    }
                    FLog.UnityLog("config from news: " + ca);
                    FConfigSystem.ProcessString(ca);
                }
            }
        }
    }

    /// <summary>
    /// Elements with no Platform attribute pass. Otherwise the value is split on commas and
    /// semicolons, and each part is trimmed and lowercased. The element passes when any part is
    /// "android" or "play"; for example, " iOS; Android" passes.
    /// </summary>
    public static bool IsPlatformOk(XmlElement root)
    {
        string platform = root.GetAttrib("Platform");
        if (string.IsNullOrEmpty(platform))
        {
            return true;
        }

        string[] platforms = { ",", ";" };
        string[] platformArray = platform.Split(platforms, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < platformArray.Length; i++)
        {
            string platformStr = platformArray[i].Trim();
            platformStr = platformStr.ToLower();
            if (platformStr == "android")
            {
                return true;
            }         
            if (platformStr == "play")
            {
                return true;
            }         
        }
        return false;
    }

    /// <summary>
    /// Passes when MinVersion is absent or parses to a negative number (-1 is the fallback given to
    /// FParse.ParseInt), and the latter case is logged. Otherwise the core build number must be at
    /// least that value.
    /// </summary>
    public static bool IsMinVersionOk(XmlElement root)
    {
        string minVersion = root.GetAttrib("MinVersion");
        if (string.IsNullOrEmpty(minVersion))
        {
            return true;
        }
        int minBuildNumber = FParse.ParseInt(minVersion, -1);
        if (minBuildNumber < 0)
        {
            FLog.UnityError("could not parse minVersion: " + minVersion);
            return true;
        }
        if (FVersionInfo.CoreBuildNumber >= minBuildNumber)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Passes when CoreBuildNumber is at most MaxVersion, handling absent or unparseable values the
    /// same way as IsMinVersionOk.
    /// </summary>
    public static bool IsMaxVersionOk(XmlElement root)
    {
        string maxVersion = root.GetAttrib("MaxVersion");
        if (string.IsNullOrEmpty(maxVersion))
        {
            return true;
        }

        int maxBuildNumber = FParse.ParseInt(maxVersion, -1);
        if (maxBuildNumber < 0)
        {
            FLog.UnityError("could not parse maxVersion: " + maxVersion);
            return true;
        }

        if (FVersionInfo.CoreBuildNumber <= maxBuildNumber)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Compares the attribute with the UI culture's two-letter ISO code using an exact,
    /// case-sensitive match; an absent attribute allows any language.
    /// </summary>
    public static bool IsLanguageOk(XmlElement root)
    {
        string language = root.GetAttrib("Language");
        if (string.IsNullOrEmpty(language))
        {
            return true;
        }
        if (FLoc.UICulture.TwoLetterISOLanguageName == language)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Requires an exact match of BuildVariant against the running build's variant; an absent
    /// attribute allows any variant.
    /// </summary>
    public static bool IsBuildVariantOk(XmlElement root)
    {
        string buildVariant = root.GetAttrib("BuildVariant");
        if (string.IsNullOrEmpty(buildVariant))
        {
            return true;
        }
        if (FVersionInfo.BuildVariant == buildVariant)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Branch is matched case-insensitively; an absent attribute allows any branch.
    /// </summary>
    public static bool IsBranchOk(XmlElement root)
    {
        string branch = root.GetAttrib("Branch");
        if (string.IsNullOrEmpty(branch))
        {
            return true;
        }
        if (string.Compare(FVersionInfo.Branch, branch, StringComparison.OrdinalIgnoreCase) == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// An element loads only when every filter passes. Each filter treats a missing attribute as a
    /// pass, so an element carrying none of these attributes always loads.
    /// </summary>
    public static bool ShouldLoad(XmlElement root)
    {
        if (!IsPlatformOk(root))
        {
            return false;
        }

        if (!IsMinVersionOk(root))
        {
            return false;
        }

        if (!IsMaxVersionOk(root))
        {
            return false;
        }

        if (!IsLanguageOk(root))
        {
            return false;
        }

        if (!IsBuildVariantOk(root))
        {
            return false;
        }

        if (!IsBranchOk(root))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns -1 when no build notes are loaded.
    /// </summary>
    public static int GetHighestBuildNumber()
    {
        int buildNumber = -1;
        foreach (FBuildNotes buildNote in mBuildNotes)
        {
            buildNumber = Math.Max(buildNote.CoreBuildNumber, buildNumber);
        }
        return buildNumber;
    }
}
