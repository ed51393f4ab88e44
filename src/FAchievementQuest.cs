using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/*
 * Achievement driven by quest completion. Progress is the fraction of the listed quest ids completed.
 */
public class FAchievementQuest : FAchievement
{
    public List<int> QuestDBIDs = new List<int>();

    public FAchievementQuest() : base()
    {
    }



    public override float GetProgressFraction()
    {
        float count = 0.0f;
        foreach (int q in QuestDBIDs)
        {
            if (FApp.PlayerStats.HasCompletedQuest(q))
                count += 1f;
        }


        // When QuestDBIDs is empty this divides 0 by 0 and returns NaN, but LoadXml only succeeds
        // with at least one id. Two of four quests done gives 0.5.
        return count / QuestDBIDs.Count;
    }


    public override bool LoadXml(XmlElement root)
    {
        if (base.LoadXml(root) == false)
            return false;

        // read the quest ids this achievement depends on
        foreach (XmlNode itemNode in root.ChildNodes)
        {
            XmlElement e = itemNode as XmlElement;
            if (e == null)
                continue;
            if (e.Name == "Quest")
            {
                // -1 marks a missing or unreadable DBID attribute, so such Quest elements add
                // nothing.
                int dbId = e.GetAttrib("DBID", -1);
                if (dbId == -1)
                    // Ignore malformed/empty entries
                    continue;
                QuestDBIDs.Add(dbId);
            }
        }

        // An achievement with no valid quest ids fails to load, and Init then leaves it out of the
        // map.
        return QuestDBIDs.Count > 0;
    }
}
