/*
 * Loads named loot tables from XML and evaluates them against player stats to produce loot
 * descriptions. Each FLootTable owns an And root node that parses the table's element.
 * FLootTableManager is the factory the nodes call back into: it maps element names to node types,
 * builds FLootDesc results, hands out other tables' roots by name and allocates requirements
 * through the player stats.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using StringUtil = BXPCoreUtil.StringUtil;

public class FLootTable
{
    public string Name;
    /// <summary>
    /// The root is bound to FApp.LootTableManager when the table is constructed, so that manager
    /// must exist before any table is created.
    /// </summary>
    public FLootNode<FPlayerStats, FLootDesc> Root = new FLootNodeAnd<FPlayerStats,FLootDesc>(FApp.LootTableManager);

    public FLootTable()
    {

    }

    public void Evaluate(FPlayerStats stats, List<FLootDesc> resultItems, FRandom random)
    {
        Root.Evaluate(stats, resultItems, random);
    }

    // loading --------------------------------------------------------------------
    public bool LoadXml(XmlElement xmlRoot)
    {
        // A missing Name gives an empty string, which still becomes a dictionary key.
        Name = xmlRoot.GetAttribute("Name");

        var result = Root.LoadXml(xmlRoot);
        return result;
    }
}

//////////////////////////////////////////////////////////////////////
/// class FLootDesc
/// This class describes a result in the loot machine.
//////////////////////////////////////////////////////////////////////
public class FLootDesc
{
    public FLootDesc(XmlElement element)
    {
        // Missing attributes default to an empty name and a DBID of -1.
        Name = element.GetAttrib<string>("Name", string.Empty);
        DBID = element.GetAttrib<int>("DBID", -1);
    }

    public string Name { get; set; }
    public int DBID { get; set; }
}

//////////////////////////////////////////////////////////////////////
/// class FLootTableManager
/// This class manages a macro-hierarchy of loot machines.
/// Each loot machine has an entry point.
//////////////////////////////////////////////////////////////////////
public class FLootTableManager : ILootTableManager<FPlayerStats, FLootDesc>, IRequirementManager<FPlayerStats>
{
    // data
    protected Dictionary<string, FLootTable> mLootTables = new Dictionary<string, FLootTable>();
    
    // accessors
    public Dictionary<string, FLootTable> LootTables
    {
        get { return mLootTables; }
    }

    /// <summary>
    /// Loads an xml resource for this loot table.  Then calls LoadXml() on root.
    /// </summary>
    public bool AddLootTables(string filename)
    {
        XmlElement root = FUtil.LoadXmlAsset(filename);
        if (root == null)
        {
            return false;
        }
        
        // LoadXml clears the existing tables first, so each call replaces them rather than adding
        // to them. This returns true whenever the file parsed, whatever the tables' own results.
        LoadXml(root);
        return true;
    }

    /// <summary>
    /// Parse each child of this node looking for a "LootTable".
    /// Then passes to LootTable.LoadXml()
    /// </summary>
    public bool LoadXml(XmlElement root)
    {
        bool result = true;
        mLootTables.Clear();

        foreach (XmlNode node in root.ChildNodes)
        {
            if (node.NodeType != XmlNodeType.Element)
            {
                continue;
            }

            FLootTable lootTable = new FLootTable();
            bool thisResult = lootTable.LoadXml(node as XmlElement);
            if (thisResult)
            {
                // The first table with a name wins; later duplicates are logged and dropped
                // without marking the load as failed.
                if (mLootTables.ContainsKey(lootTable.Name))
                {
                    FLog.UnityError("Duplicate loot table name: " + lootTable.Name);
                    continue;
                }

                mLootTables.Add(lootTable.Name, lootTable);
            }
            else
            {
                // A table that fails to parse makes the result false, but parsing continues with
                // the remaining elements.
                result = false;
            }
        }
        
        return result;
    }

    /// <summary>
    /// Returns the specified loot table, null otherwise
    /// </summary>
    public FLootTable GetLootTable(string name)
    {
        FLootTable lootTable;
        if (mLootTables.TryGetValue(name, out lootTable))
        {
            return lootTable;
        }

        return null;
    }

    /// <summary>
    /// Clears all loot tables.
    /// </summary>
    public void Clear()
    {
        mLootTables.Clear();
    }

    /// <summary>
    /// ILootTableManager interface
    /// </summary>
    public FLootNode<FPlayerStats, FLootDesc> GetRootNode(string name)
    {
        // Returns null for an unknown name instead of throwing.
        FLootTable lootTable = GetLootTable(name);
        if (lootTable == null)
        {
            return null;
        }

        return lootTable.Root;
    }

    /// <summary>
    /// ILootTableManager interface
    /// </summary>
    public FLootNode<FPlayerStats, FLootDesc> AllocateNodeForXmlElement(XmlElement xmlNode)
    {
        // LootDesc and Result both become result nodes; an unrecognized element name returns null.
        if (xmlNode.Name == "LootDesc")
        {
            return new FLootNodeResult<FPlayerStats, FLootDesc>(this);
        }

        if (xmlNode.Name == "Result")
        {
            return new FLootNodeResult<FPlayerStats, FLootDesc>(this);
        }

        if (xmlNode.Name == "Empty")
        {
            return new FLootNodeEmpty<FPlayerStats, FLootDesc>(this);
        }

        if (xmlNode.Name == "And")
        {
            return new FLootNodeAnd<FPlayerStats, FLootDesc>(this);
        }
        
        if (xmlNode.Name == "Or")
        {
            return new FLootNodeOr<FPlayerStats, FLootDesc>(this);
        }

        if (xmlNode.Name == "Include")
        {
            return new FLootNodeInclude<FPlayerStats, FLootDesc>(this);
        }

        return null;

    }
    
    /// <summary>
    /// ILootTableManager interface
    /// </summary>
    public FLootDesc GetResultForXmlElement(XmlElement xmlNode)
    {
        // Each call builds a new description from the element's attributes.
        return new FLootDesc(xmlNode);
    }
    
    // BEGIN: IRequirementManager "conformance"
    public FRequirement<FPlayerStats> AllocateRequirementForXmlElement(XmlElement element)
    {
        // Needs FApp.PlayerStats to be set while parsing.
        return FApp.PlayerStats.AllocateRequirementForXmlElement(element);
    }
    // END
}
