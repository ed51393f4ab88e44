/*
 * Holds process-wide settings as static fields with built-in defaults, most reachable through
 * get/set properties that add nothing. A few setters also push the new value out at once. Turning
 * Music off fades music through the sound manager, ConsoleAlpha and ConsoleHeight forward to the
 * HUD when one exists, and AllConsoleOutput makes FConsole rewire its log subscription. Player
 * colours are six-hex-digit strings in four groups of four, each indexed 0 to 3.
 */
using System.Security.Cryptography;
using UnityEngine;

public class FConfig : FConfigCore
{
    public static bool UseSteam = false;
    /// <summary>
    /// Private and only reachable through Music, so every change passes through its fade logic.
    /// </summary>
    private static bool mMusic = true;
    public static bool BugButtonOpensForum = true;
    protected static int mGetScoresCacheSeconds = 30;

    /// <summary>
    /// mAntialias and mBitDepth are public, so a direct write and a write through Antialias or
    /// BitDepth reach the same value.
    /// </summary>
    public static int mAntialias = -1;
    public static int mBitDepth = -1;
    public static float MatchmakingWaitTime = 300.0f;
    public static float JoinServerWaitTime = 20.0f;
    /// <summary>
    /// Protected, so a subclass writing these fields directly bypasses the HUD update done in the
    /// ConsoleAlpha and ConsoleHeight setters.
    /// </summary>
    protected static float mConsoleAlpha = 1.0f;
    protected static float mConsoleHeight = 0.4f;       // Percent of screen that will be used for console
    /// <summary>
    /// Contains a {0} slot in the currentUser query value, so it is a composite format string whose
    /// slot takes the user value.
    /// </summary>
    public static string LeaderboardsUri = "http://www.example.com/leaderboards?currentUser={0}";

    protected static bool mAllConsoleOutput = false;
    public static string DefaultServerSteamID = "";
    public static bool FinalCrashDialog = false;
    public static bool DropZonePrototype = false;
    public static bool LoadGamePaused = false;
    public static bool BowtiesAreCool = false;
    public static bool EnsureDefeat = false;
    public static bool KillCam = false;
    /// <summary>
    /// FacilitatorIP, MasterServerIP and their ports start as null and -1, and nothing in this
    /// class assigns them.
    /// </summary>
    public static string FacilitatorIP = null;
    public static string MasterServerIP = null;
    public static int FacilitatorPort = -1;
    public static int MasterServerPort = -1;
    public static bool AlwaysUseNAT = true;
    public static string BugReportEmail = "playtest@studio.example";
    public static string BugReportBCC = "bugtracker@mail.example";
    public static string HackyMetaAddress = "http://meta.example:8080/";
    /// <summary>
    /// The start of the item grant server's address; an item link adds "?id=...&app=...&r=..." to it.
    /// </summary>
    public static string ItemGrantAddress = "https://items.dordelin.com/grant/";
    public static int GameServerPort = 4895;
    public static bool Pregame3DTest = true;
    public static int CommandQueueLimit = -1;
    public static bool AttacksClearsAP = true;
    public static bool TestNewUnitSelection = false;
    /// <summary>
    /// GameServerAddress and GameServerClientGuid likewise start as null here.
    /// </summary>
    public static string GameServerAddress = null;
    public static string GameServerClientGuid = null;

    /// <summary>
    /// Hex strings with no leading '#'. The B group starts equal to this group, and each slot 0 to
    /// 3 also has two UI variants below.
    /// </summary>
    protected static string mPlayerColor0 = "ffff8f";
    protected static string mPlayerColor1 = "2f2ff8";
    protected static string mPlayerColor2 = "f81f1f";
    protected static string mPlayerColor3 = "66FF66";

    protected static string mPlayerColorB0 = "ffff8f";
    protected static string mPlayerColorB1 = "2f2ff8";
    protected static string mPlayerColorB2 = "f81f1f";
    protected static string mPlayerColorB3 = "66FF66";

    protected static string mPlayerColor0UIColor1 = "e9f100";    
    protected static string mPlayerColor1UIColor1 = "04c5f1";
    protected static string mPlayerColor2UIColor1 = "fc1500";
    protected static string mPlayerColor3UIColor1 = "00fc54";
       
    protected static string mPlayerColor0UIColor2 = "ffffca";
    protected static string mPlayerColor1UIColor2 = "76e4fc";
    protected static string mPlayerColor2UIColor2 = "ff89a5";
    protected static string mPlayerColor3UIColor2 = "b6f1b4";

    // --------------
    
    public static bool Music
	{
		get { return mMusic; }
		// Setting false fades the music out through the sound manager before storing. Setting true
		// only stores the flag and starts nothing here. With no sound manager yet, the flag is
		// still stored.
		set
		{
			if (FApp.SoundManager != null && !value) {
				FApp.SoundManager.FadeOutMusic(1.0f);
			}
			mMusic = value; 
		}
	}

    public static Fix64 AutoObjectDiffInterval
    {
        // No initializer, so it starts at Fix64's default value.
        get;
        set;
    }

    /// <summary>
    /// These auto-properties have no initializer, so they start at false or null.
    /// </summary>
    public static bool LogFileOn { get; set; }
    public static bool ColorBlindFPSGraph { get; set; }
    public static string ForceLocale { get; set; }
    public static string ForceLanguage { get; set; }
    public static bool ShowRestart { get; set; }
    
    /************************************************************************/
    // Methods
    /************************************************************************/

    public FConfig()
    {}
	
	
    /// <summary>
    /// Backed by mGetScoresCacheSeconds, default 30. There is no range check, so zero or negative
    /// values are stored as given.
    /// </summary>
    public static int GetScoresCacheSeconds
    {
        set
        {
            mGetScoresCacheSeconds = value;
        }
        get
        {
            return mGetScoresCacheSeconds;
        }
    }

    public static int Antialias
    {
        get { return mAntialias; }
        set { mAntialias = value; }
    }

    public static int BitDepth
    {
        get { return mBitDepth; }
        set {
            mBitDepth = value;
            if( mBitDepth == 16 ) {
            }
            else if( mBitDepth == 32 ) {
            }
        }
    }
    
    public static float ConsoleAlpha
    {
        get { return mConsoleAlpha; }
        // The field is stored even without a HUD, but a HUD created later gets no value from this
        // setter.
        set {
            mConsoleAlpha = value;
            if( FApp.HUD != null ) {
                FApp.HUD.SetConsoleAlpha( value );
            }
        }
    }

    public static float ConsoleHeight
    {
        get { return mConsoleHeight; }
        // As with ConsoleAlpha, the HUD call is skipped when no HUD exists yet, while the stored
        // value still changes.
        set {
            mConsoleHeight = value;
            if( FApp.HUD != null ) {
                FApp.HUD.SetConsoleHeight( value );
            }
        }
    }

    public static bool AllConsoleOutput
    {
        get {
            return mAllConsoleOutput;
        }
        // Stores first, because FConsole.AllConsoleOutputChanged reads this property to decide
        // whether to reattach its FLog output handler.
        set {
            mAllConsoleOutput = value;
            FConsole.AllConsoleOutputChanged();
        }
    }

    /// <summary>
    /// All player colour accessors are plain pass-throughs with no format check, so any string,
    /// including null, is stored.
    /// </summary>
    public static string PlayerColor0
    {
        get
        {
            return mPlayerColor0;
        }
        set
        {
            mPlayerColor0 = value;
        }
    }
    public static string PlayerColor1
    {
        get
        {
            return mPlayerColor1;
        }
        set
        {
            mPlayerColor1 = value;
        }
    }
    public static string PlayerColor2
    {
        get
        {
            return mPlayerColor2;
        }
        set
        {
            mPlayerColor2 = value;
        }
    }
    public static string PlayerColor3
    {
        get
        {
            return mPlayerColor3;
        }
        set
        {
            mPlayerColor3 = value;
        }
    }

    public static string PlayerColorB0
    {
        get
        {
            return mPlayerColorB0;
        }
        set
        {
            mPlayerColorB0 = value;
        }
    }
    public static string PlayerColorB1
    {
        get
        {
            return mPlayerColorB1;
        }
        set
        {
            mPlayerColorB1 = value;
        }
    }
    public static string PlayerColorB2
    {
        get
        {
            return mPlayerColorB2;
        }
        set
        {
            mPlayerColorB2 = value;
        }
    }
    public static string PlayerColorB3
    {
        get
        {
            return mPlayerColorB3;
        }
        set
        {
            mPlayerColorB3 = value;
        }
    }

    public static string PlayerColor0UIColor1
    {
        get
        {
            return mPlayerColor0UIColor1;
        }
        set
        {
            mPlayerColor0UIColor1 = value;
        }
    }
    public static string PlayerColor1UIColor1
    {
        get
        {
            return mPlayerColor1UIColor1;
        }
        set
        {
            mPlayerColor1UIColor1 = value;
        }
    }
    public static string PlayerColor2UIColor1
    {
        get
        {
            return mPlayerColor2UIColor1;
        }
        set
        {
            mPlayerColor2UIColor1 = value;
        }
    }
    public static string PlayerColor3UIColor1
    {
        get
        {
            return mPlayerColor3UIColor1;
        }
        set
        {
            mPlayerColor3UIColor1 = value;
        }
    }

    public static string PlayerColor0UIColor2
    {
        get
        {
            return mPlayerColor0UIColor2;
        }
        set
        {
            mPlayerColor0UIColor2 = value;
        }
    }
    public static string PlayerColor1UIColor2
    {
        get
        {
            return mPlayerColor1UIColor2;
        }
        set
        {
            mPlayerColor1UIColor2 = value;
        }
    }
    public static string PlayerColor2UIColor2
    {
        get
        {
            return mPlayerColor2UIColor2;
        }
        set
        {
            mPlayerColor2UIColor2 = value;
        }
    }
    public static string PlayerColor3UIColor2
    {
        get
        {
            return mPlayerColor3UIColor2;
        }
        set
        {
            mPlayerColor3UIColor2 = value;
        }
    }

    /// <summary>
    /// Public fields with no initializer, so both start false.
    /// </summary>
    public static bool EnableLeaderboards;

    public static bool PNGScreenshots;
}
