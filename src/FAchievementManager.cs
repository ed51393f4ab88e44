using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System;

public class FAchievementManager
{


    public static bool Initialized
    {
        get
        {
            return mInitialized;
        }
    }


    /// <summary>
    /// Runs only once, and only after a successful load. If the data file fails to parse,
    /// mInitialized stays false and a later call tries again.
    /// </summary>
    public static void Init()
    {
        if (mInitialized == true)
            return;

        XmlElement xmlRoot = FUtil.LoadXmlAsset("Data/Achievements");
        if (xmlRoot == null)
        {
            Debug.LogError("Failed to load/parse achievement file");
            return;
        }

        foreach (XmlNode child in xmlRoot.ChildNodes)
        {
            if (child.NodeType != XmlNodeType.Element)
                continue;

            // allocate a node of the correct type
            FAchievement achievementNode = FAchievement.AllocateNodeForXmlNode(child);
            if (achievementNode == null)
            {
                Debug.Log("unknown achievement type: " + child.Name);
                continue;
            }

            // load in the node from the xml element
            bool success = achievementNode.LoadXml(child as XmlElement);
            if (success == false)
                continue;

            // do any post-load fixups
            achievementNode.PostLoad();

            // add to map
            mAchievements.Add(achievementNode.Name, achievementNode);
        }

        mInitialized = true;
    }

    protected static void ProcessAuth(bool success, string message = "")
    {
        if (success == true)
        {
            FLog.Log("Social login succeeded!", false);

            // Let's sync up achievements.
            Authenticated();
        }
        else
        {
            FLog.Warning("Social login failed! " + message, false);
        }
    }


    public static void ShowAchievementsUI()
    {
        // We're only showing the TV/other platform game center UI if we're already logged in. (Avoid
        // having it pop a login window behind our UI.)
        if (Social.localUser.authenticated == false)
            return;

        Social.ShowAchievementsUI();
    }

    /* 
     * Call this after logging in to synchronize achievement progress
     * with services.
     */
    public static void SyncAchievements()
    {
        // we won't do anything unless we're logged in.
        if (Social.localUser.authenticated == false)
            return;

        // Each achievement reports its own progress and comes back through ReportProgress, which
        // checks authentication again.
        foreach (KeyValuePair<string, FAchievement> entry in mAchievements)
        {
            FAchievement achievement = entry.Value;
            achievement.ReportProgress();
        }
    }


    public static void DumpAchievementProgress()
    {
        foreach (KeyValuePair<string, FAchievement> entry in mAchievements)
        {
            FAchievement achievement = entry.Value;
            FLog.Log("Progress for achievement: " + achievement.Name + " : " + achievement.GetProgressFraction(), true);
        }
    }


    /// <summary>
    /// Returns null for an unknown name and never throws on a missing key.
    /// </summary>
    public static FAchievement GetByName(string achievementName)
    {
        FAchievement rv = null;
        mAchievements.TryGetValue(achievementName, out rv);
        return rv;
    }


    /*
     * Force immediate synchronization for a single achievement.
     */

    public static void SyncByName(string achievementName)
    {
        FAchievement achievement = FAchievementManager.GetByName(achievementName);
        if (achievement == null)
            return;
        achievement.ReportProgress();
    }


    /* 
     * Called from individual achievements to report progress. The Google Play
     * id is used as the achievement id for the platform call.
     */
    public static void ReportProgress(string googlePlayID, string gameCenterID, float fractionComplete)
    {
        // if we're not logged in, we can't sync
        if (Social.localUser.authenticated == false)
            return;

        // report progress as a percentage.
        float percentComplete = 100.0f * fractionComplete;
        // Only the Google Play id goes to the platform call; the Game Center id appears only in
        // the log.
        string achievementID = googlePlayID;
        // The result is ignored, so a failed report is not retried until the next sync.
        Social.ReportProgress(achievementID, percentComplete, delegate (bool success) { });

        FLog.Log("Reporting achievement progress for: " + googlePlayID + " : " + gameCenterID 
            + ", progress = " + fractionComplete, true);
    }

    public static void Authenticated()
    {
        SyncAchievements();
    }


    public static void ResetAchievements()
    {
    }



    protected static Dictionary<string, FAchievement> mAchievements = new Dictionary<string, FAchievement>();
    protected static bool mInitialized = false;

    private static Action<bool> mAuthCallback;

    // maps game achievement ids to platform achievement ids
    protected static Dictionary<string, string> mIdMap = new Dictionary<string, string>();
}
