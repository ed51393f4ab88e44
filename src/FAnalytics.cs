/*
 * Builds the event list once from the Data/Analytics XML asset. Each TrySendAnalytics call then
 * sends every event whose requirements have just become met. Init must run first, or the other
 * calls find no events. Sync resets HasPosted from the current player stats, so events that are
 * already satisfied stay unsent.
 */
using System.Xml;
using System.Collections.Generic;
using UnityEngine;
using BXPCoreUtil;

public class FAnalytics
{
    static protected bool mInitialized = false;
    static protected List<FAnalyticEvent> mAnalyticEvents = new List<FAnalyticEvent>();

    public static bool Initialized
    {
        get { return mInitialized; }
    }

    public static void Init()
    {
        if (mInitialized)
            return;

        XmlElement root = FUtil.LoadXmlAsset("Data/Analytics");

        // Initialized stays false after a failed load, so a later Init call tries again.
        if (root == null) { Debug.LogError("Failed to load/parse Analytics file"); return; }

        foreach (XmlNode childNode in root.ChildNodes)
        {
            if (childNode.NodeType != XmlNodeType.Element)
                continue;

            FAnalyticEvent a = new FAnalyticEvent();
            bool success = a.LoadXml(childNode as XmlElement);
            if (!success)
                continue;

            // Elements that fail to load, such as those without Progression1, are left out of the
            // list.
            mAnalyticEvents.Add(a);
            a.Init();
        }

        mInitialized = true;
    }

    public static void Sync()
    {
        foreach (FAnalyticEvent analyticEvent in mAnalyticEvents)
        {
            analyticEvent.Init();
        }
    }

    public static void TrySendAnalytics()
    {
        foreach (FAnalyticEvent analyticEvent in mAnalyticEvents)
        {
            bool meetsRequirements = analyticEvent.CheckRequirements();
            if (meetsRequirements)
            {
                // Met and already posted means there is nothing to send. Unmet clears the flag
                // below, so the event can fire again on its next change to met.
                if (analyticEvent.HasPosted)
                    continue;

                analyticEvent.SendEvent();
                analyticEvent.HasPosted = true;
            }
            else 
            {
                analyticEvent.HasPosted = false;
            }
        }
    }

    public static void SendCustomDesignEvent(string name)
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(name);
    }

    public static void Authenticated()
    {
    }
}
