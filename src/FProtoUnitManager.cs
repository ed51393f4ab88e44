/*
 * Loads ProtoUnit elements from an XML asset into a dictionary keyed by unit Name and serves
 * lookups by name or by tag. Every element consumes the next numeric ID whether or not it loads,
 * and PostLoadFixup runs on each stored unit after a pass. Units resolve their alternate weapons
 * while loading, so FApp.ProtoWeaponManager must be filled first.
 */
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Loads data from an xml file describing the known 'ProtoUnits'.
public class FProtoUnitManager
{
    /// <summary>
    /// Incremented for every ProtoUnit element, even failed ones, so IDs can have gaps. If the
    /// second of three fails, the stored units get 0 and 2.
    /// </summary>
    protected int mNextID = 0;
    protected string mFilename = null;
    protected Dictionary<string, FProtoUnit> mProtoUnits = new Dictionary<string, FProtoUnit>();

    public FProtoUnitManager()
    {
    }

    /// <summary>
    /// The LoadXml result is discarded, so a failed load still yields a manager, possibly empty.
    /// </summary>
    public static FProtoUnitManager CreateFromFile(string filename)
    {
        var protoUnitManager = new FProtoUnitManager();
        protoUnitManager.LoadXml(filename);

        return protoUnitManager;
    }

    public bool LoadXml(string filename)
    {
        mFilename = filename;
        var root = FUtil.LoadXmlAsset(filename);
        if (root == null)
        {
            FLog.UnityError("Failed to parse ProtoUnits file '" + mFilename + "'.");
            return false;
        }

        return LoadXml(root);
    }

    public bool LoadXml(XmlElement root)
    {
        foreach (XmlNode node in root.ChildNodes)
        {
            if (node.NodeType != XmlNodeType.Element)
                continue;

            var element = (XmlElement)node;
            if (element.Name == "ProtoUnit")
            {
                var protoUnit = new FProtoUnit();
                bool success = protoUnit.LoadXml(element, mNextID);
                ++mNextID;

                if (!success)
                {
                    continue;
                }
                // Dictionary.Add throws if this Name is already a key.
                mProtoUnits.Add(protoUnit.Name, protoUnit);
            }
        }

        foreach (var protoUnit in mProtoUnits.Values)
        {
            protoUnit.PostLoadFixup();
        }

        return true;
    }

    /// <summary>
    /// Replaces an existing entry only; an unknown name is ignored. The key stays name even if
    /// unit.Name differs.
    /// </summary>
    public void UpdateProtoUnit(string name, FProtoUnit unit)
    {
        if (!mProtoUnits.ContainsKey(name))
        {
            return;
        }

        mProtoUnits[name] = unit;
    }

    /// <summary>
    /// Scans every key instead of hashing, so each call takes time linear in the number of units.
    /// With caseSensitive false, names differing only in case match whichever key the dictionary
    /// enumerates first.
    /// </summary>
    public FProtoUnit GetProtoUnit(string name, bool caseSensitive = true)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }

        // Case insensitivity is needed for the command console, menu editor ...
        var keys = mProtoUnits.Keys;
        foreach (string key in keys)
        {
            if (string.Equals(name, key, caseSensitive ? System.StringComparison.Ordinal : System.StringComparison.OrdinalIgnoreCase))
            {
                return mProtoUnits[key];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns a new array, empty when no unit carries the tag, in dictionary enumeration order.
    /// </summary>
    public FProtoUnit[] GetProtoUnitsWithTag(string tag)
    {
        return mProtoUnits.Values.Where(p => p.IsTag(tag)).ToArray();
    }
}
