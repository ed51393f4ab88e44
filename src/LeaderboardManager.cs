/*
 * Reads leaderboard definitions from the Data/Leaderboards asset, each with platform IDs and
 * player-stat requirements, and reports a score through Unity's Social API when a board's
 * requirements become met. FLeaderboardManager keeps the boards in static state, and Init loads
 * them once. Each board's HasPosted flag is seeded from its requirements at load and again by
 * Sync, and it stops a score from being sent more than once while the requirements stay met.
 */
using System.Xml;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using System;
using StringUtil = BXPCoreUtil.StringUtil;

public class FLeaderboard
{
    public bool HasPosted = false;

    public FLeaderboard()
    {
    }

    public FLeaderboardManager.LeaderboardTypes Type { get; protected set; }

    public string GooglePlayID { get; protected set; }

    public string GameCenterID { get; protected set; }

    public List<FPlayerStatsRequirement> Requirements { get; protected set; }

    public virtual void PostScore()
    {
        if(Type < 0)
            return;

        // TotalGameTime is cast to int before posting.
        FLeaderboardManager.PostToLeaderboard(this, (int)FApp.PlayerStats.TotalGameTime);
    }
    
    public virtual bool LoadXml(XmlElement root)
    {
        // GetAttribute returns an empty string when an attribute is absent, so each missing
        // attribute fails here with a log.
        var name = root.GetAttribute("Name");
        if(string.IsNullOrEmpty(name))
        {
            Debug.LogError("Missing Leaderboard Name!");
            return false;
        }

        GooglePlayID = root.GetAttribute("GooglePlayID");
        if(string.IsNullOrEmpty(GooglePlayID))
        {
            Debug.LogError("Missing leaderboard GooglePlayID");
            return false;
        }

        GameCenterID = root.GetAttribute("GameCenterID");
        if(string.IsNullOrEmpty(GameCenterID))
        {
            Debug.LogError("Missing leaderboard GameCenterID");
            return false;
        }
        
        // Enum.Parse matches the name case-sensitively against the enum members and throws for a
        // name that matches none.
        Type = (FLeaderboardManager.LeaderboardTypes)Enum.Parse(typeof(FLeaderboardManager.LeaderboardTypes), name);

        if(Type < 0)
        {
            Debug.LogError("Wrong Leaderboard Name! No Type associated. Name = " + name);
            return false;
        }
        
        foreach (XmlNode node in root.ChildNodes)
        {
            if (node.NodeType != XmlNodeType.Element) continue;

            XmlElement element = node as XmlElement;
            if(element.Name == "Require")
            {
                var req = FRequirement<FPlayerStats>.CreateFromXml(element, FApp.PlayerStats) as FPlayerStatsRequirement;
                if(req != null)
                {
                    // The list stays null when no requirement parses, and CheckRequirements treats
                    // that as met.
                    if(Requirements == null)
                        Requirements = new List<FPlayerStatsRequirement>();
                    Requirements.Add(req);
                }
            }
        }
        
        return true;
    }

    public void Init()
    {
        // A board whose requirements already hold at load counts as posted, so only a later change
        // to met triggers a post.
        HasPosted = CheckRequirements();
    }

    /// <summary>
    /// Returns true if all requirements are met.
    /// </summary>
    public bool CheckRequirements()
    {
        // Without player stats nothing is met; otherwise every requirement must pass, and the
        // first failure returns false.
        if(FApp.PlayerStats == null)
            return false;

        if(Requirements != null)
        {
            int len = Requirements.Count;
            for (int i = 0; i < len; i++)
            {
                var req = Requirements[i];
                var result = req.Evaluate(FApp.PlayerStats);
                if(!result)
                    return false;
            }
        }


        return true;
    }
}

public class FLeaderboardManager
{
    public enum LeaderboardTypes
    {
        ANY_PERCENT,
        HUNDRED_PERCENT,
        ANY_PERCENT_CLASSIC,
        HUNDRED_PERCENT_CLASSIC
    }
    
    protected static bool mInitialized = false;
    protected static List<FLeaderboard> mLeaderboards = new List<FLeaderboard>();

    public static bool Initialized { get {return mInitialized;}}
    public static List<FLeaderboard> Leaderboards {get {return mLeaderboards;}}
    
    public static void Init()
    {
        // Only the first successful load runs; if the asset fails to load, the flag stays false
        // and a later call tries again.
        if(mInitialized)
            return;
        
        XmlElement root = FUtil.LoadXmlAsset("Data/Leaderboards");
        
        if (root == null)
        {
            Debug.LogError("Failed to load/parse achievement file");
            return;
        }
        
        foreach (XmlNode node in root.ChildNodes)
        {
            // ignore the comments
            if (node.NodeType != XmlNodeType.Element) continue;

            FLeaderboard leaderboard = new FLeaderboard();
            bool successfulLoad = leaderboard.LoadXml(node as XmlElement);
            // A definition with a missing attribute is skipped, and the rest still load.
            if(!successfulLoad)
                continue;

            mLeaderboards.Add(leaderboard);
            leaderboard.Init();
        }
        
        mInitialized = true;
    }

    public static void Sync()
    {
        // Recomputes each flag from the current stats, e.g. after the saved stats change.
        foreach(var leaderboard in Leaderboards)
        {
            leaderboard.Init();
        }
    }
    
    public static void ShowLeaderboardUI()
    {
        Social.ShowLeaderboardUI();
    }

    /// <summary>
    /// This method goes through all leaderboard entries.
    /// If the leaderboard's requirements are met, then it 
    /// tries to post the score.
    /// </summary>
    public static void TryPostToLeaderboard()
    {
        foreach(var leaderboard in mLeaderboards)
        {
            FLog.Log("Trying to post score to: " + leaderboard.Type, true);
            bool passed = leaderboard.CheckRequirements();
            if(passed)
            {
                // Already posted while met: nothing is sent again.
                if(leaderboard.HasPosted)
                {
                    FLog.Log(">>Leaderboard score already posted.", true);
                    continue;
                }

                FLog.Log(">>Leaderboard score posted.", true);
                leaderboard.PostScore();
                leaderboard.HasPosted = true;
            }
            else
            {
                FLog.Log(">>Leaderboard requirements not met.", true);
                // Clearing the flag lets the board post again the next time its requirements
                // become met.
                leaderboard.HasPosted = false;
            }
        }
    }
    
    /// <summary>
    /// Posts to leaderboard
    /// </summary>
    /// <param name="leaderboard"></param>
    /// <param name="seconds">Time in seconds, can be negative.
    /// Will be multiplied by 1000 to become milliseconds.</param>
    public static void PostToLeaderboard(FLeaderboard leaderboard, int seconds)
    {
        int score = seconds;
        //this is a stupid hack, because i'm post seconds. locally we want score as hundredths of a second.
        string board = leaderboard.GooglePlayID;
        // E.g. 90 seconds reports 90000 to the board named by GooglePlayID; the log line formats
        // 90 / 100 = 0.9.
        score *= 1000;
        
        Social.ReportScore(score, board, ScoreReportCallback);
        
        FLog.Log("Reporting leaderboard score for: " + leaderboard.Type + ", score = " + FLoc.GetFormattedTime(seconds / 100f), true);
    }
    
    protected static void ScoreReportCallback(bool success)
    {
        if(success)
            FLog.Log("Score report succeeded!", false);
        else
            FLog.Log("Score report failed!", false);
    }
    
    static Action<bool> asr;
    
    public static void Authenticated()
    {
    }
}
