using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using InfiniteSpace;
using BXPCoreUtil;

public class FDialogSet
{
    protected List<FDialogueLine> mLines = new List<FDialogueLine>();

    public FDialogSet(string world, string unit)
    {
        World = world;
        Unit  = unit;
    }
    
    public string World { get; protected set; }
    
    public string Unit { get; protected set; }
    
    public List<FDialogueLine> Lines { get { return mLines; } }

    public List<FPlayerStatsRequirement> Requirements { get; protected set; }

    /// <summary>
    /// Only Dialogue and Require children are read; a Dialogue with an empty Text is dropped, so
    /// Lines may hold fewer entries than the file has.
    /// </summary>
    public bool LoadXML(XmlElement root)
    {
        if(root == null)
            return false;

        foreach (XmlNode node in root.ChildNodes)
        {
            if (node.NodeType != XmlNodeType.Element)
                continue;

            XmlElement element = node as XmlElement;
            if (element.Name == "Dialogue")
            {
                string line = element.GetAttrib<string>("Text", string.Empty);
                if (!FCoreUtil.Valid(line))
                    continue;

                string speaker = element.GetAttrib<string>("Speaker", string.Empty);

                // Speaker may be empty; LocSpeaker and SpeakerName then return an empty string.
                bool RunTagsFirst = element.GetAttrib<bool>("RunTagsFirst", false);

                FDialogueLine newLine = new FDialogueLine { Line = line, Speaker = speaker, RunTagsFirst = RunTagsFirst };
                newLine.Tags = new List<FAnimTag>();
                foreach (XmlNode def in element.ChildNodes)
                {
                    if (def.NodeType != XmlNodeType.Element)
                        continue;
                    // Child elements that CreateFromXml cannot turn into a tag are skipped rather
                    // than failing the whole line.
                    FAnimTag act = FAnimTag.CreateFromXml(def as XmlElement);
                    if (act == null)
                        continue;

                    newLine.Tags.Add(act);
                }

                mLines.Add(newLine);
            }
            else if(element.Name == "Require")
            {
                // Requirements stays null when the set has no usable Require element, and the
                // manager uses that null to tell plain sets from gated ones.
                FPlayerStatsRequirement req = FRequirement<FPlayerStats>.CreateFromXml(element, FApp.PlayerStats) as FPlayerStatsRequirement;
                if(req != null)
                {
                    if(Requirements == null)
                        Requirements = new List<FPlayerStatsRequirement>();
                    Requirements.Add(req);
                }
            }
        }

        // Always true for a non-null root, even if no line was read, so an empty set can still be
        // added.
        return true;
    }

    /// <summary>
    /// All requirements must pass; with no player stats it is false, with no requirements it is
    /// true.
    /// </summary>
    public bool CheckRequirements()
    {
        if(FApp.PlayerStats == null)
            return false;

        if(Requirements != null)
        {
            int len = Requirements.Count;
            for(int i = 0; i < len; i++)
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

/// <summary>
/// This class parses dialog.xml and allows retrieval of dialog for an object
/// ie, a portal and it's leading to region.
/// Dialog can be multi-tiered per object, ie the first time you interact with 
/// a portal, you get one set of dialog, the next time you get a slightly different
/// set of dialog, etc.
/// </summary>


public class FDialogueManager
{
    protected string mFilename;
    protected List<FDialogSet> mDialogueSets = new List<FDialogSet>();
    
    /// <summary>
    /// Map of World_UnitName to dialog set index
    /// </summary>
    protected Dictionary<string, int> mDialogueIndices = new Dictionary<string, int>();

    /// <summary>
    /// ctor
    /// </summary>
    public FDialogueManager()
    {
    }

    /// <summary>
    /// Returns all dialog sets managed by this dialog manager
    /// </summary>
    public List <FDialogSet> DialogueSets { get { return mDialogueSets; } }

    /// <summary>
    /// Creates a dialog manager, loads dialog.xml
    /// </summary>
    /// <param name="filename">The dialogue xml file to load</param>
    public static FDialogueManager CreateFromFile(string filename)
    {
        FDialogueManager manager = new FDialogueManager();
        manager.LoadXml(filename);
        return manager;
    }

    /// <summary>
    /// Load dialog from xml
    /// </summary>
    /// <param name="filename">Dialog filename to load</param>
    /// <returns>bool if successful</returns>
    public bool LoadXml(string filename)
    {
        mFilename = filename;
        XmlElement devRoot = FUtil.LoadXmlAsset(filename);
        
        if (devRoot == null)
        {
            FLog.UnityError("Failed to parse Resources file.");
            return false;
        }

        return LoadXml(devRoot);
    }

    /// <summary>
    /// Load every DialogueSet element under the given root
    /// </summary>
    /// <param name="root">Root element of the dialog xml</param>
    /// <returns>bool if successful</returns>
    public bool LoadXml(XmlElement root)
    {
        // Sets without a Unit are skipped; World may be empty, which makes the set match every
        // world.
        foreach (XmlNode node in root.ChildNodes)
        {
            if (node.NodeType != XmlNodeType.Element)
                continue;

            XmlElement element = node as XmlElement;
            if (element.Name == "DialogueSet")
            {
                string world = element.GetAttrib<string>("World", string.Empty);
                string unit = element.GetAttrib<string>("Unit", string.Empty);
                if (!FCoreUtil.Valid(unit))
                    continue;

                FDialogSet set = new FDialogSet(world, unit);
                if (!set.LoadXML(element))
                    continue;

                // Sets are appended in file order, and that order decides which set is picked by
                // index and which gated set wins.
                DialogueSets.Add(set);
            }
        }

        return true;
    }
    
    /// <summary>
    /// Saves your place in a dialog tree
    /// </summary>
    public void SaveDialogueIndices()
    {
        if (FApp.PlayerStats == null) return;

        // Each entry is stored as "key|index", e.g. "World1_Portal|2", and read back by
        // LoadDialogueIndices.
        FApp.PlayerStats.DialogueIndices = new List<string>();

        // This is hella clunky, but it appears that
        // Unity does not have its shit together enough to 
        // deal with serializing a dictionary, ie List<KeyValuePair<string, int>>
        foreach (var kvp in mDialogueIndices)
        {
            FApp.PlayerStats.DialogueIndices.Add(kvp.Key + "|" + kvp.Value);
        }
    }

    /// <summary>
    /// Loads your place in a dialog tree
    /// </summary>
    public void LoadDialogueIndices()
    {
        if (FApp.PlayerStats == null) return;

        mDialogueIndices.Clear();

        // This is hella clunky, but it appears that
        // Unity does not have its shit together enough to 
        // deal with serializing a dictionary, ie List<KeyValuePair<string, int>>
        foreach (var dialogInfo in FApp.PlayerStats.DialogueIndices)
        {
            var splitItem = dialogInfo.Split('|');
            // Entries without a separator are skipped; a non-numeric index makes int.Parse throw.
            if (splitItem.Length < 2) continue;
            mDialogueIndices[splitItem[0]] = int.Parse(splitItem[1]);
        }
    }

    public FDialogueLine GetDialogLine(string worldName, string unitName, int index = 0)
    {
        // index is not range-checked, so a value outside the line count throws.
        FDialogueLine[] lines = GetDialogLines(worldName, unitName);
        if (lines == null) return null;
        return lines[index];
    }

    public FDialogueLine[] GetDialogLines(string worldName, string unitName, bool incrementUsage = false)
    {
        if (!FCoreUtil.Valid(unitName)) return null;
        // Plain sets have no requirements; gated sets are kept only while all their requirements
        // pass.
        var sets = (from s in mDialogueSets where (!FCoreUtil.Valid(s.World) || s.World == worldName) && s.Unit == unitName && s.Requirements == null select s).ToArray();
        var setsReq = (from s in mDialogueSets where (!FCoreUtil.Valid(s.World) || s.World == worldName) && s.Unit == unitName && s.Requirements != null && s.CheckRequirements() select s).ToArray();

        FDialogSet set = null;

        // A passing gated set always takes priority, and the first one in file order is used with
        // no index tracking.
        if (setsReq.Length == 0)
        {
            if (sets.Length == 0)
            {
                return null;
            }

            int index = 0;
            // The key uses the requested world name, so the same unit in two worlds keeps separate
            // progress.
            var key = string.Format("{0}_{1}", worldName, unitName);
            if (mDialogueIndices.ContainsKey(key))
            {
                // The stored index can grow past the last set; clamping keeps showing the last
                // set, e.g. index 5 with 3 sets gives set 2.
                index = Mathf.Min(mDialogueIndices[key], sets.Length - 1);
            }
            else
            {
                mDialogueIndices[key] = 0;
            }

            // The increment happens after the index was read, so this call returns the current set
            // and the next call returns the following one.
            if (incrementUsage)
            {
                // Sets are intended to progress as a player plays 
                // With each successive call, increment the index
                mDialogueIndices[key]++;
            }
            set = sets[index];
        }
        else
            set = setsReq[0];

        if(set == null)
            return null;

        return set.Lines.ToArray();
    }

    /// <summary>
    /// Reset our dialogue counter, such as when you do a level up
    /// </summary>
    public void ResetDialogueIndices()
    {
        mDialogueIndices.Clear();
    }
}
