/*
 * Parses an XML file of World and Default elements into proto worlds keyed by name. It can later
 * initialize them in batches through LoadWorlds and look them up by exact name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

public class FWorldManager
{
    // XML file parsing data
    protected string mFilename;

    // The next world we will assign a unique ID to
    protected int mNextWorldID = 0;

    // The number of worlds loaded the last time we called the LoadWorlds method
    protected int mLoadedWorldCount = 0;

    protected Dictionary<string, FProtoWorld> mProtoWorlds = new Dictionary<string, FProtoWorld>();
    public Dictionary<string, FProtoWorld> ProtoWorlds { get { return mProtoWorlds; } }

    public string DefaultWorldName { get; protected set; }


    public static FWorldManager CreateFromFile(string filename)
    {
        FWorldManager worlds = new FWorldManager();
        worlds.LoadXml(filename);
        return worlds;
    }

    public bool LoadXml(string filename)
    {
        mFilename = filename;

		mBlitMat = Resources.Load<Material>("Materials/BlitMat");

        XmlElement root = FUtil.LoadXmlAsset(filename);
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
            // Only try to parse element type nodes (also avoids comment nodes)
            if (node.NodeType != XmlNodeType.Element)
                continue;

            XmlElement element = node as XmlElement;

            // Parse all the Worlds
            if (element.Name == "World")
            {
                FProtoWorld protoWorld = new FProtoWorld();

                // The ID is taken before parsing, so a World that fails still uses one: three
                // elements with the second failing get IDs 0 and 2.
                int newID = mNextWorldID++;
                if (protoWorld.LoadXml(element, newID) == false)
                    continue;

                // Dictionary.Add throws ArgumentException if two worlds share a Name.
                mProtoWorlds.Add(protoWorld.Name, protoWorld);
            }
            else if (element.Name == "Default")
            {
                // A later Default element overwrites an earlier one.
                DefaultWorldName = element.GetAttrib("Name", DefaultWorldName);
            }
        }

        // Returns true even when no World parsed.
        return true;
    }

    protected Material mBlitMat;

    public IEnumerator LoadWorlds(int count)
    {
        if (mProtoWorlds == null || mProtoWorlds.Count == 0)
        {
            FLog.Warning("mProtoWorlds is null or empty in LoadWorlds!");
            yield break;
        }

        // Initializes the next batch in dictionary enumeration order. The counter advances by the
        // full count: with 5 worlds and count 2, calls cover 0-1, 2-3, then 4, leaving it at 6 so
        // later calls do nothing.
        for (int i = mLoadedWorldCount; i < mLoadedWorldCount + count && i < mProtoWorlds.Count; ++i)
        {
            FProtoWorld protoWorld = mProtoWorlds.ElementAt(i).Value;
            protoWorld.Init();
        }

        mLoadedWorldCount += count;
        // No frame is yielded, so the whole batch runs on the first step of the coroutine.
        yield break;
    }

    public FProtoWorld GetProtoWorld(string name)
    {
		if (string.IsNullOrEmpty(name))
			return null;

		// Exact, case-sensitive key lookup, unlike the case-insensitive scan in the worlds' Init
		// coroutines; null or empty names also return null.
		if (mProtoWorlds.ContainsKey(name) == false)
            return null;

        return mProtoWorlds[name];
    }
}
