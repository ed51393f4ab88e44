/*
 * Loads a progression analytics event from an XML element, along with optional player-stat
 * requirements read from its Require children, and sends it to GameAnalytics as a completed
 * progression. The requirements are checked against FApp.PlayerStats. HasPosted records whether
 * the event counts as already sent, and FAnalytics sets and reads it.
 */
using System.Xml;
using UnityEngine;
using System.Collections.Generic;

public class FAnalyticEvent
{
    /// <summary>
    /// Set by Init and by FAnalytics.TrySendAnalytics. While true, the event is not sent again
    /// until its requirements fail and then pass once more.
    /// </summary>
    public bool HasPosted = false;

    public string Progression1 { get; protected set; }
    public string Progression2 { get; protected set; }
    public string Progression3 { get; protected set; }
    public int Score { get; protected set; }

    public List<FPlayerStatsRequirement> Requirements { get; protected set; }

    public virtual void SendEvent()
    {
        GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, Progression1, Progression2, Progression3, Score);
    }

    public virtual bool LoadXml(XmlElement root)
    {
        // The current property values act as defaults, so on a fresh instance a missing attribute
        // leaves null or 0. Only Progression1 is mandatory.
        Progression1 = FXmlElementExtensions.GetAttrib(root, "Progression1", Progression1);
        if (string.IsNullOrEmpty(Progression1)) { Debug.LogError("Missing AnalyticEvent Progression1"); return false; }

        Progression2 = FXmlElementExtensions.GetAttrib(root, "Progression2", Progression2);
        Progression3 = FXmlElementExtensions.GetAttrib(root, "Progression3", Progression3);
        Score        = FXmlElementExtensions.GetAttrib(root, "Score", Score);

        foreach (XmlNode childNode in root.ChildNodes)
        {
            if (childNode.NodeType != XmlNodeType.Element)
                continue;

            XmlElement childEl = childNode as XmlElement;
            if (childEl.Name == "Require")
            {
                // A Require child that does not build into an FPlayerStatsRequirement is skipped.
                // The list stays null when no requirement loads.
                FPlayerStatsRequirement r = FRequirement<FPlayerStats>.CreateFromXml(childEl, FApp.PlayerStats) as FPlayerStatsRequirement;
                if (r != null)
                {
                    if (Requirements == null)
                        Requirements = new List<FPlayerStatsRequirement>();

                    Requirements.Add(r);
                }
            }
        }

        return true;
    }

    public void Init()
    {
        // Requirements that already hold here mark the event as posted, so only a later change
        // from failing to passing sends it.
        HasPosted = CheckRequirements();
    }

    public bool CheckRequirements()
    {
        if (FApp.PlayerStats == null)
            return false;

        // With no requirements, the event passes whenever player stats exist.
        if (Requirements != null)
        {
            int requireCount = Requirements.Count;
            for (int r = 0; r < requireCount; r++)
            {
                bool passed = Requirements[r].Evaluate(FApp.PlayerStats);
                if (passed == false)
                    return false;
            }
        }

        return true;
    }
	
}
