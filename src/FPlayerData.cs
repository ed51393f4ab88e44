using System.Xml;
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using UnityEngine;

using BXPCoreUtil;

public class FPlayerData
{
  public static int CurrentVersion = 18;

  public static float DefaultEffectVolume = 0.5f;
  public static float DefaultMusicVolume = 0.2f;
  public static float DefaultDoubleTapTimeout = 0.5f;
  public static float DefaultPopupTimeout = 0.4f;
  public static float DefaultPopupDistanceLimit = 40;
  public static float DefaultPushScrollAreaSize = 2;
  public static bool DefaultPushScroll = true;
  public static float DefaultKeyScrollSpeed = 0.5f;
  public static float DefaultKeyScrollAcceleration = 0.5f;
  public static float DefaultMouseScrollSpeed = 0.5f;
  public static float DefaultMouseScrollAcceleration = 0.5f;
  public static bool DefaultPushScrollDuringDragSelect = false;
  public static bool DefaultForceDrag = true;
  public static bool DefaultAllowZoom = false;

  public static int DefaultShadowQuality = 4;
  public static int DefaultResolutionWidth = 1080;
  public static int DefaultResolutionHeight = 1920;
  public static int DefaultRefreshRate = 60;

  public static int cConsoleCommandLimit = 25;
  public static int cBugReportNameMaxLength = 32;



  protected int mVersion = 0;
  protected FSaveFile mSaveFile;
  protected string mFilename;

  public bool BlockSaves = false;
  
  public string Filename
  {
    get => mFilename;
    set
    {
      // Go ahead and recreate the save file since we're changing the name.
      mFilename = value;
      // Recreating the save file needs an active profile; assigning Filename before
      // FProfileManager has one would fail.
      mSaveFile = new FSaveFile(Filename, true, true, FProfileManager.ActiveProfile.IsDefault, true, true);
    }
  }
  
  public float EffectVolume { get; set; }
  public float MusicVolume { get; set; }
  public float DoubleTapTimeout { get; set; }
  public float PopupTimeout { get; set; }
  public DateTime InstalledDateTime { get; set; }
  public Guid PlayerGuid { get; set; }
  public int TipIndex { get; set; }
  public int LastNewsItemSeen { get; set; }
  public int HighestBuildNumberSeen { get; set; }
  public float PushScrollAreaSize { get; set; }
  public bool PushScroll { get; set; }
  public float KeyScrollSpeed { get; set; }
  public float KeyScrollAcceleration { get; set; }
  public float MouseScrollSpeed { get; set; }
  public float MouseScrollAcceleration { get; set; }
  public bool ForceDrag { get; set; }
  public bool AllowZoom { get; set; }
  public string[] PermanentUnlocks { get; protected set; }

  protected XmlDocument mLoadedXmlDoc;

  protected int mShadowQuality = DefaultShadowQuality;
  protected int mResolutionWidth = DefaultResolutionWidth;
  protected int mResolutionHeight = DefaultResolutionHeight;
  protected int mRefreshRate = DefaultRefreshRate;
  // Default to fullscreen for PC to get desired "small bezel inside screen" look
  protected bool mFullScreen = true;
  protected bool mConstrainCursor = true;
  protected bool mEnableAA = true;
  protected bool mEnableBloom = true;
  protected bool mEnableSSAO = true;
  protected bool mEnableGibs = true;

  public int ShadowQuality
  {
    get => mShadowQuality;
    set
    {
      // Applies at once, unlike SetShadowQuality, which only applies when asked.
      mShadowQuality = value;
      FApp.UpdateQualitySettings();
    }
  }
  public int ResolutionWidth => mResolutionWidth;
  public int ResolutionHeight => mResolutionHeight;
  public int RefreshRate => mRefreshRate;
  public bool FullScreen => mFullScreen;
  public bool ConstrainCursor => mConstrainCursor;
  public bool EnableAA => mEnableAA;
  public bool EnableBloom => mEnableBloom;
  public bool EnableSSAO => mEnableSSAO;
  public bool EnableGibs 
  {
    get => mEnableGibs; set => mEnableGibs = value;
  }

  protected event Action mNewThingsChangedEvent;
  public void AddNewThingsChangedEvent(Action action)
  {
    // Removing first theoretically prevents double-add in case we call this twice due to some order-of-operations problem.
    mNewThingsChangedEvent -= action;
    mNewThingsChangedEvent += action;
  }
  public void RemoveNewThingsChangedEvent(Action action)
  {
    mNewThingsChangedEvent -= action;
  }

  protected Dictionary<string, bool> mNewThings = new Dictionary<string, bool>();
  public Dictionary<string, bool> NewThings => mNewThings;

  protected List<string> mConsoleCommands = new List<string>();
  public List<string> ConsoleCommands => mConsoleCommands;

  public bool HasLoaded { get; set; } = false;
  public bool NeedSave { get; set; } = false;
  public bool QueuedSave { get; set; } = false;

  public string BugReportName { get; set; }
  public string EmailAddress { get; set; }

  public void PreInit()
  {
    InstalledDateTime = DateTime.MinValue;
    PlayerGuid = Guid.Empty;
    Filename = FProfileManager.ActiveProfile.LocalFilename;
  }

  public void Init(bool fromLoad)
  {
    mVersion = CurrentVersion;

    if (!fromLoad)
      PreInit();

    EffectVolume = DefaultEffectVolume;
    MusicVolume = DefaultMusicVolume;
    BugReportName = "[Enter Name Please]";

    DoubleTapTimeout = DefaultDoubleTapTimeout;
    PopupTimeout = DefaultPopupTimeout;
    
    TipIndex = 0;
    LastNewsItemSeen = -1;
    HighestBuildNumberSeen = -1;

    PushScrollAreaSize = DefaultPushScrollAreaSize;
    PushScroll = DefaultPushScroll;
    KeyScrollSpeed = DefaultKeyScrollSpeed;
    KeyScrollAcceleration = DefaultKeyScrollAcceleration;
    MouseScrollSpeed = DefaultMouseScrollSpeed;
    MouseScrollAcceleration = DefaultMouseScrollAcceleration;

    mShadowQuality = DefaultShadowQuality;
    mResolutionWidth = DefaultResolutionWidth;
    mResolutionHeight = DefaultResolutionHeight;
    mRefreshRate = DefaultRefreshRate;
    mFullScreen = true;
    mConstrainCursor = false;
    mEnableAA = true;
    mEnableBloom = true;
    mEnableSSAO = true;
    mEnableGibs = true;

    ForceDrag = DefaultForceDrag;
    AllowZoom = DefaultAllowZoom;

    PermanentUnlocks = new string[0];

    ResetNewThings();

    mConsoleCommands.Clear();

    EmailAddress = string.Empty;

    if (!fromLoad)
      Save();
  }

  public void Save()
  {
    NeedSave = true;
  }

  public void RealSave(string toBackupFilename = null, bool blockUntilDone=false)
  {
    // Saving before a load has finished would overwrite the stored file with Init defaults.
    if (!HasLoaded)
      return;

    if (BlockSaves)
      return;

    // If we have a backup filename, we are trying to back up to internal storage,
    // so we want to do it regardless of whether a save is in progress.
    // If there is not a backup filename, we are trying to do a normal save,
    // and we need to not skip it if a save is in progress.
    if (toBackupFilename == null && mSaveFile.SaveInProgess)
    {
      QueuedSave = true;
      return;
    }

    QueuedSave = false;

    // RealSave writes no PlayerGuid, so each start finds none and HandleInstall makes a new one.
    XmlElement root =
        FCoreUtil.CreateXmlDoc("LegendSave", "Version", CurrentVersion);

    root.AddChild("EffectVolume", EffectVolume);
    root.AddChild("MusicVolume", MusicVolume);

    root.AddChild("BugReportName", BugReportName);
    root.AddChild("EmailAddress", EmailAddress);

    root.AddChild("ResolutionWidth", ResolutionWidth);
    root.AddChild("ResolutionHeight", ResolutionHeight);
    root.AddChild("RefreshRate", RefreshRate);
    root.AddChild("FullScreen", FullScreen);
    root.AddChild("ConstrainCursor", ConstrainCursor);

    root.AddChild("InstalledDateTime", InstalledDateTime);

    XmlElement newThings = root.AddChild("NewThings");
    foreach (KeyValuePair<string, bool> thing in mNewThings)
      newThings.AddChild("Thing", null, "Name", thing.Key, "New", thing.Value);

    root.AddChild("DoubleTapTimeout", DoubleTapTimeout);
    root.AddChild("PopupTimeout", PopupTimeout);

    root.AddChild("TipIndex", TipIndex);
    root.AddChild("LastNewsItemSeen", LastNewsItemSeen);
    root.AddChild("HighestBuildNumberSeen", HighestBuildNumberSeen);

    root.AddChild("PushScroll", PushScroll);
    root.AddChild("PushScrollAreaSize", PushScrollAreaSize);
    root.AddChild("KeyScrollSpeed", KeyScrollSpeed);
    root.AddChild("KeyScrollAcceleration", KeyScrollAcceleration);
    root.AddChild("MouseScrollSpeed", MouseScrollSpeed);
    root.AddChild("MouseScrollAcceleration", MouseScrollAcceleration);

    root.AddChild("ShadowQuality", ShadowQuality);
    root.AddChild("EnableAA", EnableAA);
    root.AddChild("EnableBloom", EnableBloom);
    root.AddChild("EnableSSAO", EnableSSAO);
    root.AddChild("EnableGibs", EnableGibs);

    root.AddChild("ForceDrag", ForceDrag);
    root.AddChild("AllowZoom", AllowZoom);

    root.AddChild("SavedState", FApp.PlayerStats.Serialize());

    // Joined with '|', so an unlock name containing '|' splits into two on load.
    root.AddChild("PermanentUnlocks", string.Join("|", PermanentUnlocks));

    SaveConsoleCommands(root);

    // Backups always block until written and leave NeedSave untouched, so a backup does not count
    // as the real save.
    if (toBackupFilename == null)
    {
      mSaveFile.Save(root);

      if(blockUntilDone)
      {
        // Busy-waits on the calling thread; this only ends if SaveInProgess is cleared by
        // something other than this thread.
        while (mSaveFile.SaveInProgess)
        {
          // NOTE: We need to block until save is done!
        }
      }
    }
    else
    {
      FSaveFile saveFile = new FSaveFile(toBackupFilename, false, false);
      saveFile.Save(root.ConvertDocToString());
      while (saveFile.SaveInProgess)
      {
        // NOTE: We need to block until save is done!
      }
    }

    // NeedSave is cleared once the write has been started, not when it finishes.
    if(toBackupFilename == null)
      NeedSave = false;
  }

  public int PreLoad()
  {
    PreInit();

    mSaveFile.Load();
    string data = mSaveFile.DataAsUTF8String;

    int version = 0;

    if (data != null)
    {
      mLoadedXmlDoc = new XmlDocument();

      try
      {
        mLoadedXmlDoc.LoadXml(data);
      
        XmlElement root = mLoadedXmlDoc.DocumentElement;

        if (root == null)
          FLog.UnityError($"Failed to load/parse player data");
        else
          version = PreLoadXml(root);
      }
      catch (Exception ex)
      {
        FLog.UnityError($"Failed to load/parse player data: {ex}");
      }
    }
    else
    {
      // This tells us we have to generate a new GUID and install date
      HandleInstall();
    }

    // Returns 0 when there is no file or it cannot be parsed.
    return version;   // Caller may use to/not to trigger a resave with new stuff
  }


  // If called with split == true, we are splitting up the loading of the playerdata:
  // 1. PreLoad
  // 2. Other stuff in frunner that depends on loading
  // 3. Call Load with split == true to load the rest of the stuff
  public void Load(bool split)
  {
    if(!split)
      PreLoad();

    // Init resets every field to defaults first, so keys missing from the XML keep defaults; with
    // a loaded document it skips PreInit so the GUID and install date found by PreLoad survive.
    Init(mLoadedXmlDoc != null);

    HasLoaded = true;
    
    // A document that failed to parse is still non-null here, so fields stay at defaults but Init
    // already ran with fromLoad true and nothing is saved.
    if ((mLoadedXmlDoc != null) && (mLoadedXmlDoc.DocumentElement != null))
      LoadXml(mLoadedXmlDoc.DocumentElement);

    ForceOptions();

    // Drops the parsed document so a later Load(true) without PreLoad runs Init(false) and resets.
    mLoadedXmlDoc = null;

    // The stored resolution is replaced by what the screen actually has, so the XML values only
    // matter until this point.
    UpdateResolutionFromCurrent();
    FApp.UpdateQualitySettings();
  }

  public int PreLoadXml(XmlElement root)
  {
    // Missing Version attribute reads as 0 here but as CurrentVersion in LoadXml.
    int version = root.GetAttrib("Version", 0);

    InstalledDateTime = root.GetChildValue("InstalledDateTime", DateTime.MinValue, DateTimeKind.Unspecified);
    string guidStr = root.GetChildValue("PlayerGuid", null);

    // We split out the player guid bits so we can:
    // - Ensure we have some kind of player Guid before we go set up states before loading the player data.
    // - Bail early if we haven't done an install
    if (guidStr != null)
      PlayerGuid = new Guid(guidStr);

    // Either value missing counts as not installed; HandleInstall only fills the missing one and
    // keeps the other.
    if (InstalledDateTime == DateTime.MinValue || PlayerGuid == Guid.Empty)
      HandleInstall();

    return version;
  }

  public int LoadXml(XmlElement root)
  {
    mVersion = root.GetAttrib("Version", CurrentVersion);

    EffectVolume = root.GetChildValue("EffectVolume", DefaultEffectVolume);
    MusicVolume = root.GetChildValue("MusicVolume", DefaultMusicVolume);

    InstalledDateTime = root.GetChildValue("InstalledDateTime", DateTime.MinValue, DateTimeKind.Unspecified);
    string guidStr = root.GetChildValue("PlayerGuid", null);
    if (guidStr != null)
      PlayerGuid = new Guid(guidStr);

    if (InstalledDateTime == DateTime.MinValue || PlayerGuid == Guid.Empty)
      HandleInstall();

    EmailAddress = root.GetChildValue("EmailAddress", EmailAddress);
    BugReportName = root.GetChildValue("BugReportName", BugReportName);

    // Replaces the dictionary instance, so outside references taken from NewThings before loading
    // go stale.
    mNewThings = root.GetChildDictBool("NewThings", "Thing", "New", false);

    DoubleTapTimeout = root.GetChildValue("DoubleTapTimeout", DefaultDoubleTapTimeout);
    PopupTimeout = root.GetChildValue("PopupTimeout", DefaultPopupTimeout);

    TipIndex = root.GetChildValue("TipIndex", 0);
    LastNewsItemSeen = root.GetChildValue("LastNewsItemSeen", -1);    // -1 so we get unused news on first startup.
    HighestBuildNumberSeen = root.GetChildValue("HighestBuildNumberSeen", -1);        // -1 so we get unused news on first startup.

    PushScroll = root.GetChildValue("PushScroll", true);
    // Saves older than version 6 ignore any stored PushScrollAreaSize.
    if(mVersion < 6)
      PushScrollAreaSize = DefaultPushScrollAreaSize;       // We need to preset this - so when Upgrade makes it visible, the value is valid.
    else
      PushScrollAreaSize = root.GetChildValue("PushScrollAreaSize", DefaultPushScrollAreaSize);
    KeyScrollSpeed = root.GetChildValue("KeyScrollSpeed", DefaultKeyScrollSpeed);
    KeyScrollAcceleration = root.GetChildValue("KeyScrollAcceleration", DefaultKeyScrollAcceleration);
    MouseScrollSpeed = root.GetChildValue("MouseScrollSpeed", DefaultMouseScrollSpeed);
    MouseScrollAcceleration = root.GetChildValue("MouseScrollAcceleration", DefaultMouseScrollAcceleration);

    mShadowQuality = root.GetChildValue("ShadowQuality", DefaultShadowQuality);
    mResolutionWidth = root.GetChildValue("ResolutionWidth", DefaultResolutionWidth);
    mResolutionHeight = root.GetChildValue("ResolutionHeight", DefaultResolutionHeight);
    mRefreshRate = root.GetChildValue("RefreshRate", DefaultRefreshRate);
    // Default the Window version to false in case the player is running in windowed mode as we go to load the player
    // and where we are currently running native screen resolution fullscreen mode so we don't go nuts on first launch
    // eg player has Dell XPS or similar
    mFullScreen = root.GetChildValue("FullScreen", false);
    mConstrainCursor = root.GetChildValue("ConstrainCursor", false);
    mEnableAA = root.GetChildValue("EnableAA", true);
    mEnableBloom = root.GetChildValue("EnableBloom", true);
    mEnableSSAO = root.GetChildValue("EnableSSAO", true);
    mEnableGibs = root.GetChildValue("EnableGibs", true);

    ForceDrag = root.GetChildValue("ForceDrag", DefaultForceDrag);
    AllowZoom = root.GetChildValue("AllowZoom", DefaultAllowZoom);

    var permKeys = root.GetChildValue("PermanentUnlocks", string.Empty);
    // An empty or missing value leaves the empty array that Init set.
    if (permKeys.Valid())
      PermanentUnlocks = permKeys.Split('|');

    // Appends to the list Init cleared; duplicates and more than cConsoleCommandLimit entries are
    // kept as stored.
    LoadConsoleCommands(root);

    // If PlayerStats is not yet created, saved state is skipped silently.
    if (FApp.PlayerStats != null)
      FApp.PlayerStats.Deserialize(root.GetChildValue("SavedState", string.Empty));

    return mVersion;
  }

  public void AddPermanentUnlock(string name)
  {
    if (PermanentUnlocks == null)
      PermanentUnlocks = new string[0];

    var list = PermanentUnlocks.ToList();
    if (list.Contains(name))
      return;

    list.Add(name);

    PermanentUnlocks = list.ToArray();
  }

  // For low priority stuff where we don't care if we cached it in a local file or not.
  public void SaveGenericKey(string name, string value)
  {
    PreviewLabs.PlayerPrefs.SetString(name, value);
  }
  public string LoadGenericKey(string name, string defaultValue)
  {
    return PreviewLabs.PlayerPrefs.GetString(name, defaultValue);
  }
  
  public void ForceOptions()
  {
    ApplyVolumes();
  }

  public void ApplyVolumes()
  {
    if (FApp.SoundManager != null)
    {
      FApp.SoundManager.EffectVolume = EffectVolume;
      FApp.SoundManager.MusicVolume = MusicVolume;
    }
  }

  public void ClearAllExceptPurchases()
  {
    PreviewLabs.PlayerPrefs.DeleteAll();

    // Init(false) calls PreInit, which blanks the GUID and install date; they are copied here and
    // put back after so the install identity survives a wipe.
    DateTime tempInstalled = InstalledDateTime;
    Guid tempGuid = PlayerGuid;

    Init(false);
    ForceOptions();

    FApp.ResetUpgradeableData();

    InstalledDateTime = tempInstalled;
    PlayerGuid = tempGuid;

    // Only marks NeedSave; the write happens later through RealSave.
    Save();
  }


  public bool IsNewThing(string thingName)
  {
    if (thingName == null)
      return false;

    if (!mNewThings.TryGetValue(thingName, out bool v))
      return false;

    return v;
  }
  /// <summary>
  /// Counts keys containing subString whatever their value; an empty subString counts every key.
  /// </summary>
  public int GetNumberNewThings(string subString)
  {
    int count = 0;

    foreach(var kv in mNewThings)
    {
      if(kv.Key.Contains(subString))
        count++;
    }

    return count;
  }
  public void ResetNewThings(bool clear=true)
  {
    if (mNewThings == null)
      mNewThings = new Dictionary<string, bool>();
    else if (clear)
      mNewThings.Clear();
  }
  /// <summary>
  /// The event fires only when the flag actually changes; setting false removes the key rather than
  /// storing false.
  /// </summary>
  public void SetNewThing(string name, bool v)
  {
    if (v)
    {
      if (IsNewThing(name))
        return;
      mNewThings[name] = true;
    }
    else
    {
      if (!IsNewThing(name))
        return;
      mNewThings.Remove(name);
    }

    mNewThingsChangedEvent?.Invoke();
  }

  protected string BuildJSONUnlockSnippet(Dictionary<string, bool> unlockDict)
  {
    StringBuilder sb = new StringBuilder();

    sb.Append("[");

    bool added = false;

    // Val being bool is definitely a little clunky but it's most similar to player prefs approach that might get taken by iOS and kind consistant with PC data
    foreach (var kv in unlockDict)
    {
      if (!kv.Value) 
        continue;

      sb.Append("\"");
      sb.Append(kv.Key);
      sb.Append("\",");

      added = true;
    }

    // Drops the trailing comma; with no entries the result is "[]".
    if (added)
      sb.Length--;

    sb.Append("]");

    return sb.ToString();
  }

  protected void HandleInstall()
  {
    // NOTE: Importantly we do NOT want to clear PlayerGuid here, because that's preserved across
    //       local wipes and such, tying this install to an install date and a session using PlayerGuid.
    //
    //       HOWEVER make sure you include it in all your local bug reports / send to email bug reports
    //       otherwise you basically have no recourse. SO make sure the Play Test Report saving process 
    //       only saves everything due to a stomp.

    if(PlayerGuid == Guid.Empty)
      PlayerGuid = FCoreUtil.GenerateRandomGuid();

    // DateTime.MinValue is the marker for no install date, so it must never be a real stored
    // value.
    if (InstalledDateTime == DateTime.MinValue)
      InstalledDateTime = DateTime.UtcNow;

    // This way we don't get the wait-to-do-the-report visualizer until after the game is loaded fresh for the first time
    FGameUtil.StartCoroutine(WaitToReportInstall());
  }

  public IEnumerator WaitToReportInstall()
  {
    int failsafeCount = 10;

    // Waits at most 10 frames for a build number, then waits without limit for FApp.InitComplete.
    while (FVersionInfo.CoreBuildNumber < 0 && failsafeCount > 0)
    {
      yield return null;
      failsafeCount--;
    }

    while (!FApp.InitComplete)
    {
      yield return null;
    }
  }

  public float GetRandomSubsetScore(byte[] randomizer = null)
  {
    byte[] guidBytes = PlayerGuid.ToByteArray();

    // With a randomizer, the GUID bytes are replaced by a SHA-1 of GUID plus randomizer, so each
    // randomizer gives the same player an independent but stable score; without one, every caller
    // shares the same score.
    if(randomizer != null)
      guidBytes = FCoreUtil.SHA1Hash(FCoreUtil.Concat(guidBytes, randomizer));

    // here we have a 4.29B value to render down to 0-1, so divide by the
    // max uint32 to get it into 0-1 range
    uint value = BitConverter.ToUInt32(guidBytes, 0);

    float score = (float)value / (float)UInt32.MaxValue;

    // We (hopefully) won't get exactly 1.0 here, but would be our fault due to rounding probably
    // plus like 1 / 4.29 billion odds anywho
    return score;
  }

  public bool IsInRandomSubset(float percent, byte[] randomizer = null)
  {
    // percent is on a 0-100 scale: IsInRandomSubset(10) is true when the score is below 0.1, so
    // about one player in ten; 0 or less never matches.
    if (GetRandomSubsetScore(randomizer) < 0.01f * percent)
      return true;

    return false;
  }

  [System.Diagnostics.Conditional("DEBUG_PLAYER_SAVE_DATA")]
  public void PDLog(string str)
  {
    // Also silent while saves are blocked; the whole call is compiled out unless
    // DEBUG_PLAYER_SAVE_DATA is defined.
    if(BlockSaves)
      return;

    FLog.Log("PLAYER SAVE DATA: " + str);
  }

  public void AddConsoleCommand(string command)
  {
    // Don't repeat the last command
    if(mConsoleCommands.Count > 0 && mConsoleCommands[mConsoleCommands.Count - 1] == command)
      return;

    mConsoleCommands.Add(command);

    // Keeps the newest cConsoleCommandLimit (25) entries by dropping the oldest.
    if(mConsoleCommands.Count > cConsoleCommandLimit)
      mConsoleCommands.RemoveAt(0);
  }

  protected void SaveConsoleCommands(XmlElement root)
  {
    XmlElement childNode = root.AddChild("ConsoleCommands");

    for(var i = 0; i < mConsoleCommands.Count; ++i)
    {
      childNode.AddChild("Command", null, "Name", mConsoleCommands[i]);
    }
  }

  protected void LoadConsoleCommands(XmlElement root)
  {
    var cmdNode = root.GetChild("ConsoleCommands");
    if (cmdNode == null)
      return;

    foreach (XmlNode node in cmdNode.ChildNodes)
    {
      // Skips whitespace and comment nodes among the children.
      if (node.NodeType != XmlNodeType.Element)
        continue;

      XmlElement elem = node as XmlElement;

      string name = elem.GetAttrib("Name");
      if (name == null)
        continue;

      mConsoleCommands.Add(name);
    }
  }

  public void SetFullScreen(bool fs, bool apply)
  {
    mFullScreen = fs;

    if(apply)
      FApp.UpdateVideoMode();
  }

  public void SetConstrainCursor(bool v, bool apply)
  {
    mConstrainCursor = v;

    if(apply)
      FApp.UpdateVideoMode();
  }

  public void SetResolution(int width, int height, int refreshRate, bool fullScreen, bool apply)
  {
    mResolutionWidth = width;
    mResolutionHeight = height;
    mRefreshRate = refreshRate;
    mFullScreen = fullScreen;

    if(apply)
      FApp.UpdateVideoMode();
  }

  public void UpdateResolutionFromCurrent()
  {
    mResolutionWidth = Screen.width;
    mResolutionHeight = Screen.height;
    mRefreshRate = Screen.currentResolution.refreshRate;
    mFullScreen = Screen.fullScreen;
  }

  public bool DoesDesiredVideoModeDiffer()
  {
    // Compares against the live screen; any field that differs means UpdateVideoMode is needed.
    if (Screen.fullScreen != FullScreen)
      return true;
    if (Screen.width != ResolutionWidth)
      return true;
    if (Screen.height != ResolutionHeight)
      return true;
    if (Screen.currentResolution.refreshRate != RefreshRate)
      return true;

    return false;
  }

  public void SetEnableAA(bool aa, bool apply)
  {
    mEnableAA = aa;

    if(apply)
      FApp.UpdateQualitySettings();
  }

  public void SetEnableBloom(bool bloom, bool apply)
  {
    mEnableBloom = bloom;

    if(apply)
      FApp.UpdateQualitySettings();
  }

  public void SetShadowQuality(int quality, bool apply)
  {
    mShadowQuality = quality;

    if(apply)
      FApp.UpdateQualitySettings();
  }

  public void SetEnableSSAO(bool ssao, bool apply)
  {
    mEnableSSAO = ssao;

    if(apply)
      FApp.UpdateQualitySettings();
  }

  public enum Currency
  {
    None,
    Money,
    Credits,
  }
}
