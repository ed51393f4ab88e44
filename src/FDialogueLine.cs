/*
 * Holds one parsed dialogue line: a speaker key, a text key, a flag and its animation tags. Its
 * getters return the localized speaker and text, or an empty string when the key is null or empty.
 */
using System.Linq;
using System.Collections.Generic;
using InfiniteSpace;
using BXPCoreUtil;

public class FDialogueLine
{
    public FDialogueLine() {}
    
    public string Speaker { get; set; }

    /// <summary>
    /// Takes the part after the last dot, e.g. "Crew.Pilot" gives "Pilot"; a key with no dot comes
    /// back whole.
    /// </summary>
    public string      SpeakerName { get { return !FCoreUtil.Valid(Speaker) ? string.Empty : Speaker.Split('.').Last(); } }
    public string   LocSpeaker { get { return !FCoreUtil.Valid(Speaker) ? string.Empty : FLoc.GetString(Speaker, false); } }

    public string Line { get; set; }
    public string LocLine { get { return !FCoreUtil.Valid(Line) ? string.Empty :   FLoc.GetString(Line, false); } }

    public bool RunTagsFirst { get; set; }

    public List<FAnimTag> Tags  { get; set; }
    
    public void EvaluateTags(IAnimTagResponder TagResponder)
    {
        for (int i = 0; i < Tags.Count; ++i)
            TagResponder.FireTag(Tags[i], -1);
    }
}
