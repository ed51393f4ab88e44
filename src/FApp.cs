/*
 * Boots the game and then serves as its static hub for shared managers, crash reporting, config
 * loading and app lifecycle events. The static constructor wires core logging and assembly
 * resolution, then the Init coroutine builds each manager from data assets in a fixed order. Init
 * yields now and then so startup stays responsive, and it raises InitPercentage from 10 to 90
 * along the way. After bootstrap, BootstrapComplete runs PostInit and the startup console
 * commands. PostInit marks init complete, which unlocks DidBecomeActive. Later, WillResignActive
 * and DidBecomeActive share TimeUserMultitaskedOut to measure how long the app was in the
 * background.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using System.Diagnostics;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;
using System.Reflection;
using System.Runtime.Serialization;
using AssemblyCSharp;
using EveryplayDAO;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class FApp
{
	protected static FApp mInstance = null;
	/// <summary>
	/// Per-instance log writer; Init creates the single instance stored in mInstance, which also
	/// acts as the marker that Init has already run.
	/// </summary>
	protected System.IO.StreamWriter mLogFile = null;

	public static FMultiDictionary<string, string> CommandLineParameters;

	public static GameObject UnityEventSystemObject;
	public static EventSystem UnityEventSystem;

	/// <summary>
	/// Started when the class's static fields initialize, so it counts from the first use of FApp
	/// rather than from process launch.
	/// </summary>
	public static Stopwatch TimeSinceStartup = Stopwatch.StartNew();

	/// <summary>
	/// Runs once, before any static member is first used. It routes the core library's console and
	/// file log calls into FLog, then registers the assembly resolver so those paths work before
	/// Init starts.
	/// </summary>
	static FApp()
	{
		FCoreUtil.LogHandler = (msg) => FLog.UnityLog(msg);
		FCoreUtil.LogWarningHandler = (msg) => FLog.UnityWarning(msg);
		FCoreUtil.LogErrorHandler = (msg) => FLog.UnityError(msg);
		FCoreUtil.LogFileHandler = (msg) => FLog.Log(msg);
		FCoreUtil.LogFileWarningHandler = (msg) => FLog.Warning(msg);
		FCoreUtil.LogFileErrorHandler = (msg) => FLog.Error(msg);

		SetupAssemblyInfo();
	}

	/// <summary>
	/// Returns mInstance, which Init assigns partway through its startup sequence.
	/// </summary>
	public static FApp Instance
	{
		get 
		{
			if (mInstance == null)
			{
				Init();
			}
			return mInstance;
		}
	}

	// Managers

	public static FWorldManager WorldManager {get;set;}

	public static FProtoUnitManager ProtoUnitManager {get;set;}
	public static FProtoWeaponManager ProtoWeaponManager {get;set;}
	public static FProtoCollectibleManager ProtoCollectibleManager {get;set;}
	public static FProtoQuestManager ProtoQuestManager {get;set;}
	
	public static FLootTableManager LootTableManager {get;set;}
	public static FDialogueManager DialogManager {get; set;}
	public static FMapMarkerManager MapMarkerManager { get; set; }

	// the current world
	public static FWorld World { get; set; }

	// global stats of player and hero being carried across levels
	public static FPlayerStats PlayerStats  { get; set; }
	
	// save / load data
	public static FPlayerData PlayerData { get; set; }

	// currently can only track one HUD, may have to deal with muliple HUDs one day
	public static FHUD HUD  { get; set; }
	
	// Sound Manager
	public static FSoundManager SoundManager {get; set;}	
	
	// Object Manager
	public static FObjectManager ObjectManager {get; set;}

	// For debugging
	public static FUnityObjectTracker UnityObjectTracker { get; set; }

	// Resources manager
	public static FResourceManager ResourceManager { get; set; }

	// keymapper
	public static FKeymapper Keymapper { get; set; }
	
	// prefab pool
	public static FLazyPrefabPool PrefabPool { get; set; }
	
	// NeedsBootstrap just means we rebuilt the world
	protected static bool mNeedsBootstrap = true;
	public static bool NeedsBootstrap 
	{ 
		get { return mNeedsBootstrap; }
		set { mNeedsBootstrap = value; }
	}

	// For chapter titles on startup
	public static GameObject ChapterTitleCamera { get; protected set; }
	public static UnityEngine.UI.Text ChapterTitle { get; protected set; }
	public static UnityEngine.UI.Text ChapterSubTitle { get; protected set; }
	
	// Add a listener so spatial sound works correctly.
	public static AudioListener Listener { get; set; }

    /// <summary>
    /// Lives under the persistent data path. ParseLocalUserConfig reads it last among the config
    /// sources, and AddDefaultBugReportFiles attaches it to bug reports.
    /// </summary>
    public static string UserConfigFilename { get { return FUtil.PersistentDataPath + "/UserConfig.txt"; } }
    public static string UserCommandsFilename { get { return FUtil.PersistentDataPath + "/UserCommands.txt"; } }

    public static bool QueueShowRequests { get; set; }

    /// <summary>
    /// These are seconds, compared against the TotalSeconds of the time the app spent in the
    /// background.
    /// </summary>
    public const float cTimeMultitaskedOutForProgressRefresh = 60f;
    public const float cTimeMultitaskedOutForPendingReceipts = 30f;
    public const float cTimeMultitaskedOutForStatSession = 300f;

    /// <summary>
    /// DestroyWorld resets Time.timeScale to cDefaultTimeScale so a sped-up world does not carry
    /// its scale into the menu.
    /// </summary>
    public const float cMaxTimeScale = 4f;
    public const float cDefaultTimeScale = 1f;
    public const float cTimeScaleAdjustIncrement = 0.25f;

    /// <summary>
    /// Seconds the resolution confirmation dialog counts down before it fires its default action.
    /// </summary>
    public const int cResolutionCountdownTime = 15;

    /// <summary>
    /// Holds the UTC moment the app lost focus. It is set to DateTime.MaxValue whenever no
    /// background period is pending.
    /// </summary>
    public static DateTime TimeUserMultitaskedOut { get; set; }

    protected static bool mInitComplete = false;
    // Set when the profile had no saved player data at boot; PostInit gets it.
    protected static bool mIsNewPlayer = false;
    /// <summary>
    /// Turns true only at the end of PostInit; DidBecomeActive does nothing before then.
    /// </summary>
    public static bool InitComplete
    {
        get { return mInitComplete; }
    }
   
    /// <summary>
    /// Lets DidBecomeActive tell the first activation, issued by PostInit, apart from real returns
    /// from the background.
    /// </summary>
    protected static bool mFirstDidBecomeActiveCall = true;

	protected static bool mInEditor = false; // to fix some weird effects with input settings change between the editor and webplayer
    public static bool InEditor
    {
        get { return mInEditor; }
        set { mInEditor = value; }
    }

	/// <summary>
	/// Difference between the real clock and the clock UtcNow reports; zero means UtcNow matches
	/// the system clock.
	/// </summary>
	protected static TimeSpan mTimeOffset = new TimeSpan(0); // offsets from now
	public static System.DateTime UtcNow
	{
		get
		{
			// Example: if the setter was given real time plus one hour, mTimeOffset is minus one
			// hour, so this returns real time plus one hour and keeps advancing with the real
			// clock.
			return (System.DateTime.UtcNow.ToUniversalTime() - mTimeOffset).ToUniversalTime();
		}
		set
		{
			mTimeOffset = System.DateTime.UtcNow.ToUniversalTime() - value.ToUniversalTime();
		}
	}

	/// <summary>
	/// Real time of the last startup yield, read by CheckStartupYield to space yields at least half
	/// a second apart.
	/// </summary>
	protected static float mLastStartupYieldTime = 0.0f;
	protected static float mInitPercentage = 0f;
	/// <summary>
	/// Rough startup progress from 0 to 90, raised in steps of 10 by Init.
	/// </summary>
	public static float InitPercentage { get { return mInitPercentage; } }

	/// <summary>
	/// The Conditional attribute drops every call to this method unless DEBUG_STARTUP_TIMING is
	/// defined.
	/// </summary>
	[Conditional("DEBUG_STARTUP_TIMING")]
	public static void StartupTiming(string str)
	{
	}

	/// <summary>
	/// Registered by Init for unhandled exceptions. It acts only when FConfig.FinalCrashDialog is
	/// set: it logs the exception and any inner exception, writes the crash report file, then shows
	/// the exception dialog.
	/// </summary>
	private static void GlobalExceptionHandler(object sender, UnhandledExceptionEventArgs args)
	{
		Exception exception = (Exception)args.ExceptionObject;
		if (FConfig.FinalCrashDialog)
		{
			FLog.UnityLog("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
			FLog.UnityLog("Unhandled Exception: " + exception.Message);
			FLog.UnityLog("callstack:");
			string stack_trace = exception.StackTrace;
			FLog.UnityLog(stack_trace.ToString());
			if (exception.InnerException != null)
			{
				FLog.UnityLog("--------------------------------------------------------------------------------");
				FLog.UnityLog("   Inner Exception: " + exception.InnerException.Message);
				FLog.UnityLog("   Inner exception callstack: " + exception.InnerException.StackTrace);
				FLog.UnityLog("--------------------------------------------------------------------------------");
			}
			FLog.UnityLog("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
			
			// The inner exception text and its trace become empty strings when there is no inner
			// exception, so WriteCrashReport leaves out the inner section.
			WriteCrashReport(exception.Message, exception.StackTrace, FCoreUtil.SafeToString(exception.InnerException), ((exception.InnerException != null) ? FCoreUtil.SafeToString(exception.InnerException.StackTrace) : string.Empty));
			
			FAssert.ShowExceptionDialog(exception.ToString(), exception.StackTrace);
		}
	}

	/// <summary>
	/// Writes one report to the single crash report file, replacing any earlier one.
	/// CheckForCrashReport sends this file on the next boot.
	/// </summary>
	public static void WriteCrashReport(string message, string trace, string innerException, string innerExceptionTrace)
	{
		FileStream fileStream = new FileStream(GetCrashReportFileName(), 
		                                       FileMode.Create,			// Creates a new file, or overwrites an existing one.
		                                       FileAccess.ReadWrite,
		                                       FileShare.Read);			// people can still open the file.
		StreamWriter writer = new StreamWriter(fileStream);
		
		writer.WriteLine("Crash in Version: " + FVersionInfo.GetVersionString());
		writer.WriteLine("Exception: " + message);
		writer.WriteLine("Stack:\n" + trace);
		// The inner exception block is written only when there is inner exception text, so a null
		// or empty value yields a report with just version, message and stack.
		if (!string.IsNullOrEmpty(innerException))
		{
			writer.WriteLine("\n\nInner Exception: " + innerException);
			writer.WriteLine("Inner Exception Stack:\n" + innerExceptionTrace);
		}
		
		writer.Close();
	}
	
	public static string GetCrashReportFileName()
	{
		return FUtil.PersistentDataPath + "/CrashReport.txt";
	}
	
	// -----------------------------------------------------------------------------------
	// -----------------------------------------------------------------------------------
	// -----------------------------------------------------------------------------------
	// -----------------------------------------------------------------------------------
	// -----------------------------------------------------------------------------------
	protected static Assembly GetLoadedAssemblyByShortName(string shortName)
	{
		// Matches on the simple assembly name only, so any loaded version counts, and the first
		// match in load order wins.
		Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
		foreach (Assembly curAsm in assemblies)
		{
			if (curAsm.GetName().Name == shortName)
			{
				return curAsm;
			}
		}
		
		return (null);
	}

	
	/// <summary>
	/// Short assembly name mapped to the already loaded assembly that AssemblyResolver hands out
	/// whenever that name is requested.
	/// </summary>
	protected static Dictionary<string, Assembly> mVersionTolerantAssemblies = new Dictionary<string, Assembly>();

	/// <summary>
	/// A name with no loaded assembly is logged as an error and left out of the registry, so
	/// requests for it fall through to normal resolution.
	/// </summary>
	protected static void AddVersionTolerantAssembly(string shortName)
	{
		Assembly asm = GetLoadedAssemblyByShortName(shortName);
		if (asm == null)
		{
			FLog.UnityError("Could not find loaded assembly with the short name of: " + shortName);
			
			return;
		}
		
		mVersionTolerantAssemblies[shortName] = asm;
	}

	protected static void SetupAssemblyInfo()
	{
        AddVersionTolerantAssembly("BXPCoreUtil");

        // The resolver is attached after the registry is filled, so lookups made through it
        // already see the BXPCoreUtil entry.
        AppDomain.CurrentDomain.AssemblyResolve += (ResolveEventHandler)AssemblyResolver;
	}

	/// <summary>
	/// Called by the runtime when it cannot find an assembly. It strips the requested full name
	/// down to its short name and returns the registered assembly for that name, whatever version
	/// was asked for.
	/// </summary>
	protected static Assembly AssemblyResolver(object sender, ResolveEventArgs args)
	{
		var asn = new AssemblyName(args.Name);
		var assemblyName = asn.Name;
		Assembly source = mVersionTolerantAssemblies.Get(assemblyName);

		return (source);
	}
	
	/// <summary>
	/// Startup coroutine. The mInstance guard ends any run started after the instance was created,
	/// and the remaining steps run in a fixed order because later managers read state that earlier
	/// ones load.
	/// </summary>
	public static IEnumerator Init()
	{
		if (mInstance != null)
		{
			yield break;
		}

        // Installed first so that every file log line written during startup gets a timestamp from
        // UpdateLogHandler.
        FLog.AddUpdateLogHandler(UpdateLogHandler, false);

        // Lowers texture resolution on low-memory devices before any atlas or texture is loaded.
        UpdateTextureQualityFromAvailMem();

        FAssertHandler.Init();
		FAssert.SendReportEvent += SendAssertExceptionReport;
		
		AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(GlobalExceptionHandler);

		// Let this be set up convienently
		FDelayedDestroyQueue.Init();
        FVersionInfo.Init();

        FPluginRelay.Init();

		// Registers FConfig with the config system before ParseConfigs, so that config text
		// processed later has a class to apply settings to.
		FConfigSystem.AddClass(typeof(FConfig));

		// CheckStartupYield returns true at most once per half second of real time, so each of
		// these checks gives up a frame only when enough time has passed.
		if (CheckStartupYield())
		{
			yield return null;
		}
		
		FPhysicsLayers.Init();
		
		AddNodeConstructorInfo();
		FBucketer.Init("Data/Buckets");

		// The instance is created here, so a second Init started from this point on stops at the
		// guard.
		mInstance = new FApp();
		ParseConfigs();

		FConsole.Init();
		FConsoleCore.Output("Data folder: " + FUtil.PersistentDataPath);

		PlayerStats = new FPlayerStats();
		PlayerStats.Init();

		FTagManager.Init();
				
		ProtoCollectibleManager = FProtoCollectibleManager.CreateFromFile("Data/ProtoCollectibles");
		ProtoQuestManager = FProtoQuestManager.CreateFromFile("Data/ProtoQuests");
		
		ProtoWeaponManager = FProtoWeaponManager.CreateFromFile("Data/ProtoWeapons");
		ProtoUnitManager = FProtoUnitManager.CreateFromFile("Data/ProtoUnits");
										
		WorldManager = FWorldManager.CreateFromFile("Data/Worlds");
		if (CheckStartupYield())
		{
			yield return null;
		}

		// Progress is raised only after the prototype managers and the world list have been
		// created from data.
		mInitPercentage = 10;

		if (FConfig.LogFileOn)
		{
			// The log file is opened only when FConfig.LogFileOn is set, and that setting is known
			// only after ParseConfigs has run.
			FLog.Init("Legend.txt", 3);
			FLog.Log("//===================================");
			FLog.Log("//  " + DateTime.Now);
			FLog.Log("//  Version: " + FVersionInfo.GetVersionString());
			FLog.Log("//===================================");
		}

        FLog.Log("Device model: " + SystemInfo.deviceModel);
        FLog.Log("Device name: " + SystemInfo.deviceName);
        FLog.Log("Graphics device type: " + SystemInfo.graphicsDeviceType);
        FLog.Log("Graphics device version: " + SystemInfo.graphicsDeviceVersion);
        FLog.Log("Graphics device name: " + SystemInfo.graphicsDeviceName);
        FLog.Log("Graphics device ID: " + SystemInfo.graphicsDeviceID);
        FLog.Log("Graphics memory size: " + SystemInfo.graphicsMemorySize);
        FLog.Log("Graphics shader level: " + SystemInfo.graphicsShaderLevel);
        FLog.Log("Graphics multithreaded: " + SystemInfo.graphicsMultiThreaded);
        FLog.Log("Screen: " + Screen.currentResolution.width + " x " + Screen.currentResolution.height + "  " + Screen.currentResolution.refreshRate + "Hz" + "  dpi:" + Screen.dpi);
        FLog.Log("OS version: " + SystemInfo.operatingSystem);
        FLog.Log("Processor type: " + SystemInfo.processorType);
        FLog.Log("Processor count: " + SystemInfo.processorCount);
        FLog.Log("Processor frequency: " + SystemInfo.processorFrequency);
        FLog.Log("System Memory: " + SystemInfo.systemMemorySize);

        int qlevel = QualitySettings.GetQualityLevel();
        // The level logged here can change later, because UpdateQualitySettings may force it to 0
        // when memory is short.
        FLog.Log("Quality[" + qlevel + "] = " + QualitySettings.names[qlevel] + "     Note may get overriden later in init!");
        FLog.Log("masterTextureLimit = " + QualitySettings.masterTextureLimit);

     
        // Every Error, Assert or Exception that Unity logs is copied to the game log, with a stack
        // trace built here when Unity supplies none. An Exception also writes the crash report,
        // may show the crash dialog, and quits the application. Warnings are ignored.
        Application.logMessageReceived += (logString, stackTrace, type) =>
        {
            if (type == LogType.Error || type == LogType.Assert || type == LogType.Exception)
            {
                if (string.IsNullOrEmpty(stackTrace))
                {
                    System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();
                    stackTrace = trace.ToString();
                }

                FLog.Error("ERROR: " + logString + " -- " + stackTrace);

                if (type == LogType.Exception)
                {
                    WriteCrashReport(logString, stackTrace, null, null);
                    if (FConfig.FinalCrashDialog)
                    {
                        FAssert.ShowExceptionDialog(logString, stackTrace);
                    }

                    Application.Quit();
                }
            }
            else if (type == LogType.Warning)
            {
            }

        };



        if (CheckStartupYield())
		{
			yield return null;
		}
		
		mInitPercentage = 20;
		
		// World loading is resumed here and between several later stages, and each resumption is
		// awaited before startup goes on.
		yield return FGameUtil.StartCoroutine(WorldManager.LoadWorlds(5));

		// The scene's EventSystem is kept across scene loads so that the UI keeps receiving input
		// after a level change.
		UnityEventSystemObject = GameObject.Find("EventSystem");
		if (UnityEventSystemObject != null)
		{
			GameObject.DontDestroyOnLoad(UnityEventSystemObject);
			UnityEventSystem = UnityEventSystemObject.GetComponent<EventSystem>();
		}

		FGameCircle.Init();

		int targetFPS = 60;

        Application.targetFrameRate = targetFPS;
		FLog.UnityLog("Starting resolution: " + Screen.width + ", " + Screen.height + ",  Screen.fullScreen" + Screen.fullScreen + ", targetFPS=" + targetFPS + ".");

        // Reapplies the current window size and fullscreen state as they are.
        Screen.SetResolution(Screen.width, Screen.height, Screen.fullScreen);



        if (CheckStartupYield())
        {
            yield return null;
        }

        mInitPercentage = 30;

        yield return FGameUtil.StartCoroutine(WorldManager.LoadWorlds(5));

        // A forced locale or language from config wins; an empty value falls back to the one the
        // system reports.
        string locale = FConfig.ForceLocale;
		if (string.IsNullOrEmpty(locale))
		{
			locale = FLoc.SystemLocale;
		}
		
		string language = FConfig.ForceLanguage;
		if (string.IsNullOrEmpty(language))
		{
			language = FLoc.SystemLanguage;
		}

		FLoc.SetLocaleAndLanguage(locale, language);
		

		FColorNames.AddColorsXml("Data/ColorNames");
		FColorNames.Set("Magenta", "FF00FF");

        // Setup Futile
        GameObject futileObject = new GameObject("Futile");
		Object.DontDestroyOnLoad(futileObject);
		futileObject.AddComponent<Futile>();
		
		// Futile is set up with a single resolution level tagged HD and with its origin at the
		// center of the screen.
		FutileParams fparams = new FutileParams(true, true, false, false, ScreenOrientation.LandscapeRight);
        
        fparams.AddResolutionLevel(750.0f, 1.0f, 1.0f, "HD");
		
		fparams.Origin = new Vector2(0.5f,0.5f);
		
		Futile.Instance.Init(fparams);
		
		if (CheckStartupYield())
		{
			yield return null;
		}
		
		// atlases
		bool loadDynamincFontData = FConfigCore.DynamicFonts;
		// Example: with DynamicFonts on and HybridDynamicFonts off, sprite fonts are disabled;
		// with both flags on, sprite fonts stay enabled next to the dynamic ones.
		FFont.SpriteFontsDisabled = FConfigCore.DynamicFonts && !FConfigCore.HybridDynamicFonts;
		
		Futile.IsInAGame = false;
		
		Futile.AtlasManager.LoadAtlas("Atlases/UIAtlas");
		Futile.AtlasManager.LoadAtlas("Atlases/PregameAtlas");
		Futile.AtlasManager.LoadAtlas("Atlases/MainMenuAtlas");


		if (CheckStartupYield())
		{
			yield return null;
		}
		
		mInitPercentage = 40;

		yield return FGameUtil.StartCoroutine(WorldManager.LoadWorlds(10));

		LoadLooseImageXml("Data/LooseImages");
		
		if (CheckStartupYield())
		{
			yield return null;
		}
		
		// fonts
		Futile.AtlasManager.LoadFonts();
		
		
		if (loadDynamincFontData)
		{
			FFont.LoadAllDynamicFonts();
		}

		if (CheckStartupYield())
		{
			yield return null;
		}
		// Two stages are added, UI first and then Debug.
		FStage newStage;
		newStage = new FStage("UI");
		Futile.AddStage(newStage);
		
		newStage = new FStage("Debug");
		Futile.AddStage(newStage);
		if (CheckStartupYield())
		{
			yield return null;
		}
		
		mInitPercentage = 50;

		yield return FGameUtil.StartCoroutine(WorldManager.LoadWorlds(10));

		// The DefaultStyle font at size 24 supplies the Unity font for the chapter titles. If it
		// is missing, the Text components keep the font they already have.
		FFont XMLfont = Futile.AtlasManager.GetFontWithStyleAndSize("DefaultStyle", 24);
		Font unityFont = null;
		if (XMLfont != null)
		{
			unityFont = XMLfont.mUnityFont;
		}

		// Looks up TitleCamera, then Canvas, then the Title and SubTitle texts, skipping any
		// missing step, and hides the camera until a chapter title is needed.
		ChapterTitleCamera = GameObject.Find("TitleCamera");
		if (ChapterTitleCamera != null)
		{
			Transform titleCameraCanvas = ChapterTitleCamera.transform.Find("Canvas");
			if (titleCameraCanvas != null)
			{
                Transform titleText = titleCameraCanvas.transform.Find("Title");
                if (titleText != null)
				{
					ChapterTitle = titleText.GetComponent<UnityEngine.UI.Text>();
					if (unityFont != null && ChapterTitle != null)
					{
						ChapterTitle.font = unityFont;
					}
				}
                titleText = titleCameraCanvas.transform.Find("SubTitle");
                if (titleText != null)
				{
					ChapterSubTitle = titleText.GetComponent<UnityEngine.UI.Text>();
					if (unityFont != null && ChapterSubTitle != null)
					{
						ChapterSubTitle.font = unityFont;
					}
				}
			}
			
			ChapterTitleCamera.SetActive(false);
		}
		
		
        FLog.Log("Beginning social auth. Local user = " + Social.localUser);
        // The Play Games platform is set up and activated before authentication is checked. An
        // already authenticated user goes straight to ProcessAuth; any other user starts a login
        // whose callback reports to ProcessAuth.
        if (Social.localUser != null)
        {
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();


            // Initialize the PlayGamesPlatform before anything else
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.Activate();

            // Handle login success/failure here to proceed with the game.
            if (Social.localUser.authenticated)
            {
                ProcessAuth(true);
            }
            else
            {

                // Attempt login
                Social.Active.localUser.Authenticate(ProcessAuth);
            }
        }




		PrefabPool = FLazyPrefabPool.CreateFromXmlFile("Data/PrefabPool");
		
		if (CheckStartupYield())
		{
			yield return null;
		}
		
		mInitPercentage = 60;

		yield return FGameUtil.StartCoroutine(WorldManager.LoadWorlds(10));

		FLeaderboardManager.Init();
		FAchievementManager.Init();
		FAnalytics.Init();
		
		FUserOptions.Init();
		
		// PlayerData must exist before FProfileManager.Init and PreLoad. ApplyVolumes and
		// ApplySpecialEffects further down also depend on it.
		PlayerData = new FPlayerData();
        FProfileManager.Init();
		mIsNewPlayer = PlayerData.PreLoad() == 0;
		
		if (CheckStartupYield())
		{
			yield return null;
		}
		
		
		if (CheckStartupYield())
		{
			yield return null;
		}
		
		FAnimDefManager.Init();
		
		if (CheckStartupYield())
		{
			yield return null;
		}

		if (CheckStartupYield())
		{
			yield return null;
		}
		
		mInitPercentage = 70;

		yield return FGameUtil.StartCoroutine(WorldManager.LoadWorlds(10));

		UnityObjectTracker = new FUnityObjectTracker();
		ResourceManager = FResourceManager.CreateFromXmlFile("Data/Resources");
		
		if (CheckStartupYield())
		{
			yield return null;
		}
		
		
		if (CheckStartupYield())
		{
			yield return null;
		}
		
		Keymapper = FKeymapper.CreateFromXmlFile("Data/Keymapper");
		if (CheckStartupYield())
		{
			yield return null;
		}
		
		
		SoundManager = FSoundManager.CreateFromXmlFile("Data/SoundSets");
        // Volumes are applied only after the sound manager exists, so the saved settings reach the
        // newly loaded sound sets.
        PlayerData.ApplyVolumes();
        if (CheckStartupYield())
		{
			yield return null;
		}
		
		if (CheckStartupYield())
		{
			yield return null;
		}
		
		LootTableManager = new FLootTableManager();
		LootTableManager.AddLootTables("Data/Loot");
		DialogManager = FDialogueManager.CreateFromFile("Data/Dialogue");
		DialogManager.LoadDialogueIndices();
		MapMarkerManager = FMapMarkerManager.CreateFromFile("Data/MapMarkers");
		
		PlayerStats.ApplySpecialEffects();

		mInitPercentage = 80;

		yield return FGameUtil.StartCoroutine(WorldManager.LoadWorlds(10));

		FLog.UnityLog("PlayerPrefs is located at " + PreviewLabs.PlayerPrefs.GetFilename());
		
		// Uses a HUD object already in the scene if there is one, otherwise takes one from the
		// prefab pool. Either way it is named HUD and kept across scene loads.
		if (HUD == null)
		{
			GameObject hudGO = GameObject.Find("HUD");
			if (hudGO == null)
			{
				hudGO = PrefabPool.GetObject("HUD");
			}
			if (hudGO != null)
			{
				hudGO.name = "HUD";
				Object.DontDestroyOnLoad(hudGO);
				HUD = hudGO.GetComponent<FHUD>();
			}
		}

		if (CheckStartupYield())
		{
			yield return null;
		}

		if (CheckStartupYield())
		{
			yield return null;
		}
		
		// Runs after the HUD and all data managers exist.
		FDebrisTracker.Init(50);

		
		if (CheckStartupYield())
		{
			yield return null;
		}

		mInitPercentage = 90;

		yield return FGameUtil.StartCoroutine(WorldManager.LoadWorlds(20));

        SyncCursorLimits();

		PurgeFiles();
	}

	/// <summary>
	/// Only logs the outcome; startup goes on whether the social login succeeds or fails.
	/// </summary>
	protected static void ProcessAuth(bool success)
	{
        if (success)
        {
            FLog.Log("Social login succeeded!");
        }
        else
        {
            FLog.Warning("Social login failed!");
        }
    }



	
	/// <summary>
	/// Runs once after bootstrap. A new player gets fresh new-item flags that are saved at once,
	/// build notes go to the news manager, and plugins are told that init is done. A crash report
	/// left by the last run is then sent.
	/// </summary>
	public static void PostInit(bool isNewPlayer)
	{
		if (isNewPlayer)
		{
			// fire new user data
			PlayerData.ResetNewThings(true);
			PlayerData.Save();
		}

        XmlElement noteRoot = FUtil.LoadXmlAsset("Data/BuildNotes_FINAL");
        if (noteRoot != null)
        {
            FNewsManager.LoadNewsXML(noteRoot);
        }

        FPluginRelay.Instance.AppInitComplete();
		
		// MaxValue marks that no background period is pending when DidBecomeActive runs.
		TimeUserMultitaskedOut = System.DateTime.MaxValue;
		
		FGibManager.Init();
		
		
		FLog.UnityLog("Checking for crash report...");
		CheckForCrashReport();

		// Must be set before DidBecomeActive, which returns early while init is incomplete.
		mInitComplete = true;
		DidBecomeActive();
	}

	public static void ResetUpgradeableData()
	{
	}

	/// <summary>
	/// Reads config in three steps: the built-in GameConfig resource, then ServerConfig.txt from
	/// streaming assets (outside the editor only), then the user config file. Each source is handed
	/// to FConfigSystem in that order.
	/// </summary>
	public static void ParseConfigs()
	{
		TextAsset configAsset = (TextAsset)Resources.Load("GameConfig", typeof(TextAsset));
		if (configAsset != null)
		{
			FConfigSystem.ProcessString(configAsset.text);
		}
		
		
		if (!Application.isEditor)
		{
			// to be thourough, we parse two files, one that was saved near the exe file, and one in the client save folder
			string configPath = System.IO.Path.Combine(Application.streamingAssetsPath, "ServerConfig.txt");
			string configText = null;
			// On Android the streaming assets sit inside the package, so the file is fetched
			// through WWW and the loop waits until the request finishes.
			if (Application.platform == RuntimePlatform.Android)
			{
				WWW client = new WWW(configPath);
				
				while(!client.isDone)
				{
				}
				
				if(client.error == null)
				{
					configText = client.text;
				}
				else
				{
					FLog.UnityLog("Error reading ServerConfig: " + client.error);
				}
			}
			else
			{
				if (File.Exists(configPath))
				{
					FLog.UnityLog("Parsing config file: " + configPath);
					configText = File.ReadAllText(configPath);
				}
			}
			
			if (configText != null)
			{
				
				FConfigSystem.ProcessString(configText);
			}
			else
			{
				FLog.UnityLog("Config file did not exist: " + configPath);
			}
			
		}
		else
		{
			
			FLog.UnityLog("Not parsing ServerConfig.txt because this is the editor");
		}
		
		ParseLocalUserConfig();
	}
	
	/// <summary>
	/// A missing user config file is not an error; the step is simply skipped.
	/// </summary>
	public static void ParseLocalUserConfig()
	{
		FLog.UnityLog("User config location: " + UserConfigFilename);

        if (File.Exists(UserConfigFilename))
		{
			StreamReader streamReader = new StreamReader(UserConfigFilename);
			FConfigSystem.ProcessString(streamReader.ReadToEnd());
		}
	}
	
	
	/// <summary>
	/// Runs the built-in GameCommands resource first, then the user's command file if it exists,
	/// through the console with the same flag.
	/// </summary>
	public static void ExecuteStartupCommands()
	{
		TextAsset startupCommandAsset = (TextAsset)Resources.Load("GameCommands", typeof(TextAsset));
		if (startupCommandAsset != null)
		{
			FConsoleCore.Execute(startupCommandAsset.text, false);
		}

        if (File.Exists(UserCommandsFilename))
        {
            StreamReader streamReader = new StreamReader(UserCommandsFilename);

            FConsoleCore.Execute(streamReader.ReadToEnd(), false);
        }
	}
	
	/// <summary>
	/// PostInit runs first, so the startup commands see a fully initialized app.
	/// </summary>
	public static void BootstrapComplete()
	{
		PostInit(mIsNewPlayer);
		ExecuteStartupCommands();
	}

	/// <summary>
	/// Rereads all three config sources after a save, so the new values take effect.
	/// </summary>
	public static void ConfigSaved()
	{
		ParseConfigs();
	}
	
	/// <summary>
	/// Removes the main menu page before the world starts loading, and finishes only once
	/// FWorld.Init has completed.
	/// </summary>
	public static IEnumerator CreateWorld(string mapName)
	{
		HUD.RemovePage(HUD.PageLegendMainMenu);
		yield return FGameUtil.StartCoroutine(FWorld.Init(mapName));
	}
	
	/// <summary>
	/// Does nothing when there is no world. Otherwise it resets the time scale and camera clearing,
	/// lets the world release its resources, destroys it, then unloads unused assets and runs a
	/// garbage collection. When pushMainMenu is true and the HUD still exists, it swaps the world
	/// page for the main menu.
	/// </summary>
	public static void DestroyWorld(bool pushMainMenu)
	{
		if (World != null)
		{
			Time.timeScale = cDefaultTimeScale;
            Futile.EnableCameraClearing(true);

            FLog.Log("FApp::DestroyWorld: Calling World.ReleaseStuff.");
			World.ReleaseStuff();
		
			FLog.Log("FApp::DestroyWorld: Destroying world.");
			GameObject.Destroy(World.gameObject);
			
			World = null;
			FAnimationManager.ClearLeastUsedUnits();
			
			Resources.UnloadUnusedAssets();
			
			System.GC.Collect();
			
			if (Futile.Instance != null && pushMainMenu)
			{
				if (Futile.Instance != null)
				{
					// have to check to make sure this wasn't destroyed on the final level load
					if (HUD != null)
					{
						if (HUD.PageLegendWorld != null && HUD.PageLegendWorld.OnStage)
						{
							HUD.RemovePage(HUD.PageLegendWorld);
						}
						
						HUD.PushPage(HUD.PageLegendMainMenu);
					}
				}
			}
		}
	}

	/// <summary>
	/// Records when focus was lost for DidBecomeActive, tells the world, and saves player data at
	/// once, since the app may not get control back.
	/// </summary>
	public static void WillResignActive()
	{
		TimeUserMultitaskedOut = DateTime.UtcNow; // the time now is the time that we lost focus
		
		if (World != null)
		{
			World.WillResignActive();
		}
		
		if (PlayerData != null)
		{
			PlayerData.RealSave(null, true);
		}
	}

	/// <summary>
	/// Clears notifications and the badge, then measures the time spent away. Example: focus lost
	/// at 12:00:00 UTC and regained at 12:01:30 gives 90 seconds. After that the timestamp goes
	/// back to the MaxValue sentinel.
	/// </summary>
	public static void DidBecomeActive()
	{
		FLog.UnityLog("FApp.DidBecomeActive");

        if (!mInitComplete)
        {
            return;
        }

        FNotification.ClearAll();
        FNotification.SetBadgeNumber(0);

        TimeSpan elapsedTimeSpan = DateTime.UtcNow - TimeUserMultitaskedOut;
		FLog.UnityLog("out of app for: " + elapsedTimeSpan.TotalSeconds + " seconds");
		
		if (!mFirstDidBecomeActiveCall && elapsedTimeSpan.TotalSeconds >= cTimeMultitaskedOutForProgressRefresh)
		{
		}

		TimeUserMultitaskedOut = System.DateTime.MaxValue;

        mFirstDidBecomeActiveCall = false;


		SyncCursorLimits();
	}


	public static void TrackScreenView(string screenName)
	{
	}
	
	/// <summary>
	/// Always reports that the internet is reachable.
	/// </summary>
	public static bool IsInternetReachable()
	{
		return true;
	}
	
	public static void TrackEvent(string eventName)
	{
	}
	////////////////////////////////////////////////////////////////////////////
	// save load
	////////////////////////////////////////////////////////////////////////////
	public static void AddNodeConstructorInfo()
	{
	}
	
	////////////////////////////////////////////////////////////////////////////
	// config file parsing
	////////////////////////////////////////////////////////////////////////////
	public static bool LoadLooseImageXml(string filename)
	{
		XmlElement root = FUtil.LoadXmlAsset(filename);
		
		if (root == null)
		{
			FLog.UnityError("Failed to parse LooseImage file.");
			return false;
		}
		
		return LoadLooseImageXml(root);
	}
	
	/// <summary>
	/// Loads every Image child that has a valid Name attribute into the atlas manager, skipping
	/// non-element nodes and other tags. This overload returns true in every case; only the
	/// filename overload returns false, when the asset fails to load.
	/// </summary>
	public static bool LoadLooseImageXml(XmlElement root)
	{
		bool result = true;
		
		foreach (XmlNode node in root.ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element)
			{
				continue;
			}
			
			XmlElement e = (XmlElement)node;
			
			if (node.Name == "Image")
			{
				string name = e.GetAttrib("Name", string.Empty);
				if (FCoreUtil.Valid(name))
				{
					Futile.AtlasManager.LoadImage(name);
				}
			}
		}
		
		return result;
	}
	
	////////////////////////////////////////////////////////////////////////////
	// 
	////////////////////////////////////////////////////////////////////////////
	public static void OutOfSync()
	{
	}

	/// <summary>
	/// Saves the current data before replacing it, so nothing pending is lost, then loads a fresh
	/// FPlayerData from storage.
	/// </summary>
	public static void ReloadPlayerData()
	{
		if (PlayerData != null)
		{
			PlayerData.Save();
		}

		PlayerData = new FPlayerData();
		PlayerData.Load(false);
	}

	//--------------------------------------------------------------------------
	public static void SendAssertExceptionReport(string message, string callstack, bool isException)
	{
		string name, comments;

		bool result = GetAssertExceptionComments(isException, out name, out comments);

		// they cancelled
		
		if (!result)
		{
			return;
		}

		string subjectLine =  string.Format(@"Micro {0} Report -- Map: {1} version: {2} / {3} ({4})",
			isException ? "Crash" : "Assert",
			"<none>",
			FVersionInfo.GetVersionString(),
			FVersionInfo.Branch,
		    System.DateTime.Now.ToString());

		List<string> attachList = new List<string>();

		AddDefaultBugReportFiles(attachList);

		string path = null;
		string zipName = (isException) ? "/CrashReport-" : "/AssertReport-";
		path = FUtil.PersistentDataPath + zipName + System.DateTime.Now.ToString("yyyy-dd-M.HH-mm-sss.fff") + ".zip";

		using (ZipStorer zipper = ZipStorer.Create(path, string.Empty))
		{
			foreach (string fullpath in attachList)
			{
				if (File.Exists(fullpath))
				{
					string filename = Path.GetFileName(fullpath);
					FileStream readStream = new FileStream(fullpath,
					                                       FileMode.Open,			// opens an exisitng one for read only
					                                       FileAccess.Read,		// we just need read permissions.
					                                       FileShare.ReadWrite);
					// The files are stored in the zip without compression.
					zipper.AddStream(ZipStorer.Compression.Store, filename, readStream, System.DateTime.Now, string.Empty);
				}
			}
		}

		// Email is the default. FConfig.BugButtonOpensForum switches the report from email to
		// opening the forum.
		bool mailEmail = true;
		bool openForumThread = false;
		if (FConfig.BugButtonOpensForum)
		{
			mailEmail = !FConfig.BugButtonOpensForum;
			openForumThread = FConfig.BugButtonOpensForum;
		}

		if (mailEmail)
		{
			string body = "From: " + name;
			body += "\n\nComments:\n\n" + comments + "\n\n";
			body += "-------------------------------------------------------\n\n";
			body += message + "\n\n";
			body += callstack;
			body += "\n-------------------------------------------------------\n\n";

			bool isZip = false;
			isZip = File.Exists(path);
			// When the zip was written, only the zip is attached; otherwise each file from the
			// list is attached on its own.
			string[] fullpathList = (isZip) ? new string[] { path } : attachList.ToArray();
			// Uses the interactive composer when the platform offers one, and the direct send path
			// otherwise.
			if (FEmail.CanShowComposer())
			{
				FEmail.ShowComposerWithImageAndFiles(FConfig.BugReportEmail, FConfig.BugReportBCC, subjectLine, body, null, 0.9f, fullpathList, null, null, !isException);
			}
			else
			{
				FEmail.APISendWithImageAndFiles(FConfig.BugReportEmail, FConfig.BugReportBCC, subjectLine, body, null, 0.9f, fullpathList, null, null, !isException);
			}
		}
        if (openForumThread)
        {
            Application.OpenURL("http://example.com/");
        }
	}

	//--------------------------------------------------------------------------
	public static bool GetAssertExceptionComments(bool isException, out string name, out string comments)
	{
		string title;
		if (isException)
		{
			title = "Crash -- Additional Info";
		}
		else
		{
			title = "Assert -- Additional Info";
		}

		return (GetComments(title, false, out name, out comments));
	}

	//--------------------------------------------------------------------------
	public static bool GetComments(string title, bool canCancel, out string name, out string comments)
	{
		string initialName = string.Empty;
		if (PlayerData != null)
		{
			initialName = PlayerData.BugReportName;
		}

		bool result = FAssert.ShowCommentsDialog(title, initialName, canCancel, out name, out comments);
		if (!result)
		{
			return false;
		}

		if (PlayerData != null)
		{
			PlayerData.BugReportName = name;
			PlayerData.Save();
		}

		return true;
	}

	/// <summary>
	/// Adds the log files, the user config path, a fresh timestamped export of the player data, and
	/// up to three of the newest auto-recorded replays. Example: five replay files found gives the
	/// first three in date-descending order.
	/// </summary>
	public static void AddDefaultBugReportFiles(List<string> filenameList)
	{
		FLog.AddFilenameList(filenameList);
		filenameList.Add(UserConfigFilename);

		string title = DateTime.Now.ToString("yyyy-dd-M.HH-mm-ss.fff");
		if (PlayerData != null)
		{
			string playerDataPath = FUtil.PersistentDataPath + "/PlayerData_export" + title + ".xml";
			PlayerData.RealSave(playerDataPath, false);
			filenameList.Add(playerDataPath);
		}

		FileInfo[] fileInfos = FCoreUtil.GetFilesSortedByDateDescending(SavegamePath, "*_AutoRecord*.MicroRecord");
		if (fileInfos != null)
		{
			for (int i = 0; i < 3 && i < fileInfos.Length; ++i)
			{
				FileInfo fileInfo = fileInfos[i];
				filenameList.Add(fileInfo.FullName);
			}
		}
	}

	/// <summary>
	/// A crash report left by the last run is sent once, as a crash report, then taken away.
	/// </summary>
	public static void CheckForCrashReport()
	{
		string crashReportFileName = GetCrashReportFileName();
		if (File.Exists(crashReportFileName))
		{
			// The report text is sent as the message with an empty callstack.
			SendAssertExceptionReport(File.ReadAllText(crashReportFileName), string.Empty, true);
			File.Delete(crashReportFileName);
		}
	}

    /// <summary>
    /// Clamps the saved ShadowQuality into the valid range of quality levels. Example: with 5
    /// levels, 7 becomes 4 and -1 becomes 0. Low memory forces level 0 while init is incomplete, or
    /// below the hard limit at any time. Texture quality is rechecked afterwards.
    /// </summary>
    public static void UpdateQualitySettings()
    {
        int qualityLevel = PlayerData.ShadowQuality;
		if (qualityLevel < 0)
		{
			qualityLevel = 0;
		}
		if (qualityLevel > QualitySettings.names.Length -1)
		{
			qualityLevel = QualitySettings.names.Length - 1;
		}
		
		PerformanceQuality perfQuality;
		if (MemoryIsAProblem(out perfQuality))
		{
			if (!InitComplete || (perfQuality == PerformanceQuality.BelowHardLimit))
			{
				qualityLevel = 0;
				FLog.Log(string.Format("Override Quality[{0}] = {1}", qualityLevel, QualitySettings.names[qualityLevel]));
			}
		}

		QualitySettings.SetQualityLevel(qualityLevel);
		
		int antiAliasing = 0;
		if (PlayerData.EnableAA)
		{
			antiAliasing = 0;
		}
		if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Metal)
		{
			antiAliasing = 0;
		}
		QualitySettings.antiAliasing = antiAliasing;

        // texture limit could have been changed by the user
        UpdateTextureQualityFromAvailMem();
    }
	
	/// <summary>
	/// Applies the resolution saved in player data, but only if it differs from the current one. It
	/// keeps the old mode so the dialog's Revert button can restore and save it, and starts a
	/// countdown that ends in the dialog's default action unless Keep stops it first.
	/// </summary>
	public static void UpdateVideoMode()
	{
		FLog.UnityLog("UpdateVideoMode, Current settings: " + Screen.width + " x " + Screen.height + "@ " + Screen.currentResolution.refreshRate + "Hz " + (Screen.fullScreen ? "Full Screen" : "Windowed"));
		FLog.UnityLog("UpdateVideoMode, New settings: " + PlayerData.ResolutionWidth + " x " + PlayerData.ResolutionHeight + "@ " + PlayerData.RefreshRate + "Hz " + (PlayerData.FullScreen ? "Full Screen" : "Windowed"));
		
		if (!PlayerData.DoesDesiredVideoModeDiffer())
		{
			FLog.UnityLog("UpdateVideoMode, no changes needed");
			return;
		}
		
		FLog.UnityLog("UpdateVideoMode, setting new mode");

		int oldWidth = Screen.width;
		int oldHeight = Screen.height;
		int oldRefreshRate = Screen.currentResolution.refreshRate;
		bool oldFullScreen = Screen.fullScreen;
		
		Screen.SetResolution(PlayerData.ResolutionWidth, PlayerData.ResolutionHeight, PlayerData.FullScreen, PlayerData.RefreshRate);
		
		// The cursor limits are synced one frame later, once the new resolution has taken effect.
		FGameUtil.ExecuteNextFrame(() => SyncCursorLimits());
		
		FPageOkDialog dialog = new FPageOkDialog("OkDialog");
		Coroutine updateCoroutine = FGameUtil.StartCoroutine(UpdateResolutionDialog(dialog));
		dialog.SetupText(FLoc.GetString("Resolution.Title"), (FLoc.Format("Resolution.BodyText", cResolutionCountdownTime)), true, 24.0f);
		dialog.SetupDoubleButton(FLoc.GetString("Resolution.Keep"), () => { FLog.UnityLog("UpdateVideoMode, keeping new resolution"); FGameUtil.StopCoroutine(updateCoroutine); },
			FLoc.GetString("Resolution.Revert"), () => { FLog.UnityLog("UpdateVideoMode, reverting to old resolution"); Screen.SetResolution(oldWidth, oldHeight, oldFullScreen, oldRefreshRate); PlayerData.SetResolution(oldWidth, oldHeight, oldRefreshRate, oldFullScreen, false); PlayerData.Save(); },
			null, null);
		dialog.SetupDefaultKeyActions();
		dialog.SetupFinalize();
		dialog.TransitionStyle = FUIPage.TransitionStyles.Fade;
		dialog.AndroidBackButton = FPageOkDialog.AndroidBackButtonType.Button1; // this is basically a cancel/revert
		
		HUD.PushPage(dialog, true);
	}

	/// <summary>
	/// Counts from cResolutionCountdownTime down to 0 and updates the text once per second. With 15
	/// that is 16 waits of one second, after which it fires Button1, the same action the Android
	/// back button is mapped to.
	/// </summary>
	protected static IEnumerator UpdateResolutionDialog(FPageOkDialog dialog)
	{
		int countdown = cResolutionCountdownTime;
		
		while (countdown >= 0)
		{
			yield return new WaitForSeconds(1);
			
			dialog.SetBodyText(FLoc.Format("Resolution.BodyText", countdown));
			
			--countdown;
		}

		dialog.DoButton1Action();
		
		yield break;
	}

	public static void DoResetData()
	{
		if (!FConfig.BowtiesAreCool || !FConfig.EnsureDefeat)
		{
			return;
		}

	    SoundManager.PlaySoundSet("UIButton");
	}
	
	public static void DoResetOptions()
	{
	    SoundManager.PlaySoundSet("UIButton");
		PlayerData.ClearAllExceptPurchases();
		PlayerData.Save();
	}

	public static void SyncCursorLimits()
	{
	}

	/// <summary>
	/// Waits one frame so the loading screen can appear, destroys the world without pushing the
	/// menu, then runs the given action, if any.
	/// </summary>
	public static IEnumerator QuitGameCoroutine(System.Action afterDestroyAction)
	{
		yield return null; // add an extra frame for the transition stuff
		
		DestroyWorld(false);
		
		if (afterDestroyAction != null)
		{
			afterDestroyAction();
		}
	}
	
	/// <summary>
	/// Does nothing when no world exists. Otherwise, behind a loading screen, it destroys the
	/// world, then clears all UI pages and shows the main menu.
	/// </summary>
	public static void QuitGame()
	{
		if (World == null)
		{
			return;
		}

		HUD.ShowLoadScreen(FLoc.GetString("GenericLoading.Title"), FLoc.GetString("GenericLoading.Body"), 
		                   
		    () =>
			{
		    	FGameUtil.StartCoroutine(QuitGameCoroutine(
					()=>
					{
						HUD.RemoveAllUIPages();
						HUD.PushPage(HUD.PageLegendMainMenu);
					}));
			}
		);
	}
	
	public static void RestartGame()
	{
	}

	//---------------------------------------------------------------------------
	protected static bool CheckStartupYield()
	{
		float curTime = Time.realtimeSinceStartup;
		
		if (curTime - mLastStartupYieldTime < 0.5f)
		{
			return false;
		}
		
		mLastStartupYieldTime = curTime;
		
		return true;
	}

	public static void AddWorldAttachment(FGameObjectWrapper attachGOW)
	{
	}
	
	public static void RemoveWorldAttachment(FGameObjectWrapper gow, bool dispose)
	{
	}

	public static Camera GetWorldCamera()
	{
		if (World != null)
		{
			return World.Camera;
		}

		return null;
	}

	#region SavegameStuff

	public static string SavegamePath
	{
		get
		{
			return FUtil.PersistentDataPath + "/Savegames/";
		}
	}
	
	/// <summary>
	/// Example: "slot1" becomes PersistentDataPath + "/Savegames/slot1.MicroSave".
	/// </summary>
	public static string GetFullSavegamePath(string name)
	{
		return SavegamePath + name + ".MicroSave";
	}

	public static string GetFullRecordGamePath(string name)
	{
		return SavegamePath + name + ".MicroRecord";
	}

	public static void PurgeFiles()
	{
	}

	#region SaveHelper


    [SaveVersion(0)]
    public static class FSaveGameClientInfo
    {
        public static void ClearSaveGameClientInfo()
        {
        }

		public static void SaveClientInfo(FSavegameWriter writer)
        {
        }

        public static void LoadClientInfo(FSavegameReader reader)
        {
        }
        
    }

    #endregion

    #endregion

	/// <summary>
	/// Prefixes file log lines with a UTC timestamp in year-day-month order; Unity console lines
	/// are left unchanged.
	/// </summary>
	protected static void UpdateLogHandler(ref string text, bool forUnityConsole)
	{
		if (forUnityConsole)
		{
			return;
		}

        text = "(" + DateTime.UtcNow.ToString("yyyy-dd-MM HH:mm:ss.fffZ") + ") " + text;
	}

    /// <summary>
    /// Flags the feature as new under a "Feature." key and saves at once.
    /// </summary>
    public static void NewFeatureUnlocked(string featureName)
    {
        PlayerData.SetNewThing("Feature." + featureName, true);
        PlayerData.Save();
    }

    public static void NewAvatarUnlocked(string avatarName)
    {
        PlayerData.SetNewThing("Avatar." + avatarName, true);
        PlayerData.Save();
    }

    /// <summary>
    /// Drops textures to half resolution (masterTextureLimit 1) on low memory, under the same
    /// conditions that UpdateQualitySettings uses for its quality override.
    /// </summary>
    public static void UpdateTextureQualityFromAvailMem()
    {
        PerformanceQuality perfQuality;

        if (MemoryIsAProblem(out perfQuality))
        {
            if (!InitComplete || (perfQuality == PerformanceQuality.BelowHardLimit))
            {
                QualitySettings.masterTextureLimit = 1;
            }
        }
    }




	public enum  PerformanceQuality
	{
		NA,
		OK,
		BelowHardLimit,
		BelowSoftLimit
	}
	
	
	/// <summary>
	/// Unity reports system memory in megabytes, and a value of 0 or less is treated as OK. Because
	/// both thresholds are 900, any value from 1 to 899 is marked BelowHardLimit and returns true.
	/// Example: 512 gives BelowHardLimit.
	/// </summary>
	public static bool MemoryIsAProblem(out PerformanceQuality perfQuality)
	{
		int totalMem = SystemInfo.systemMemorySize;

		int iPadThreshold = 900;
		int hardMemoryLimitThreshold = 900;

        iPadThreshold = 900;
        hardMemoryLimitThreshold = 900;



        if ((totalMem > 0) && (totalMem < iPadThreshold))
        {
            perfQuality = PerformanceQuality.BelowSoftLimit;
            if (totalMem < hardMemoryLimitThreshold)
            {
                perfQuality = PerformanceQuality.BelowHardLimit;
                FLog.Log("Low Memory Detected (below hard limit): " + SystemInfo.systemMemorySize);
            }
			else
			{
				FLog.Log("Low Memory Detected: " + SystemInfo.systemMemorySize);
			}

            return true;
        }



		
		perfQuality = PerformanceQuality.OK;
		return (false);
	}

	/// <summary>
	/// Works out the screen diagonal in inches from pixels and dpi. Example: 1920x1080 at 400 dpi
	/// is 4.8 by 2.7 inches, a diagonal of about 5.5, which is under 6.1 and so counts as small. An
	/// unknown dpi of 0 counts as not small.
	/// </summary>
	protected static bool CalculateOnMobileSmallScreen()
	{
        if (Screen.dpi > 0)
        {
            float incW = Screen.width / Screen.dpi;
            float incH = Screen.height / Screen.dpi;
            float dia = Mathf.Sqrt((incW * incW) + (incH * incH));

            if (dia < 6.1f)
            {
                return true;
            }
        }

        return false;
	}
	
	public static bool OnMobileSmallScreen()
	{
        bool res = CalculateOnMobileSmallScreen();
        
        return res;
	}
	
	/// <summary>
	/// Simply the opposite of the small-screen test, so a device with unknown dpi counts as large.
	/// </summary>
	public static bool OnMobileLargeScreen()
	{
        bool res = CalculateOnMobileSmallScreen();

        return !res;
	}
}
