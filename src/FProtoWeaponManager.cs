/*
 * Loads ProtoWeapon elements from an XML asset into a dictionary keyed by exact weapon Name and
 * answers lookups by name. It must be filled before FProtoUnit loading resolves alternate weapons.
 */
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

// Loads data from an xml file describing the known 'ProtoWeapons'.
public class FProtoWeaponManager
{
    protected string mFilename = null;
    protected Dictionary<string, FProtoWeapon> mProtoWeapons = new Dictionary<string, FProtoWeapon>();

    public FProtoWeaponManager()
    {
    }

    /// <summary>
    /// Exposes the live dictionary, so callers can add or remove weapons directly.
    /// </summary>
    public Dictionary<string, FProtoWeapon> ProtoWeapons { get { return mProtoWeapons; } }

    /// <summary>
    /// LoadXml's result is discarded, so a manager is returned even when the file failed to load.
    /// </summary>
    public static FProtoWeaponManager CreateFromFile(string filename)
    {
        var protoWeaponManager = new FProtoWeaponManager();
        protoWeaponManager.LoadXml(filename);

        return protoWeaponManager;
    }

    public bool LoadXml(string filename)
    {
        mFilename = filename;
        var root = FUtil.LoadXmlAsset(filename);
        if (root == null)
        {
            FLog.UnityError("Failed to parse Resources file.");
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
            if (element.Name == "ProtoWeapon")
            {
                var protoWeapon = new FProtoWeapon();
                bool success = protoWeapon.LoadXml(element);
                // The first weapon that fails ends the pass with false. Weapons loaded before it
                // remain, and later ones are never read.
                if (!success)
                {
                    return false;
                }

                // Dictionary.Add throws if two weapons share a Name.
                mProtoWeapons.Add(protoWeapon.Name, protoWeapon);
            }
        }

        return true;
    }

    /// <summary>
    /// Lookup is case-sensitive; an empty or unknown name returns null.
    /// </summary>
    public FProtoWeapon GetProtoWeapon(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }

        if (!mProtoWeapons.ContainsKey(name))
        {
            return null;
        }

        return mProtoWeapons[name];
    }
}
