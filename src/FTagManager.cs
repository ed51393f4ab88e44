/*
 * A static registry that gives each tag name a sequential integer ID. Init creates the table and
 * registers "All" and "None" first, so after a fresh start they get IDs 0 and 1. Every other
 * method needs Init to have run first, because mTags is null until then. Tag names can be added
 * from an XML asset, where each child element's Name attribute becomes a tag. Clear empties the
 * registry, resets the ID counter and runs Init again.
 */
using System.Collections.Generic;
using System.Xml;
using BXPCoreUtil;

public class FTagManager
{
	protected static Dictionary<string, FTag> mTags;
	protected static int mNextTagID;

	/// <summary>
	/// Both stay -1 until Init registers "All" and "None".
	/// </summary>
	protected static int mAllTagID = -1;
	protected static int mNoneTagID = -1;


	public FTagManager()
	{
	}


	public static int AllTagID
	{
		get
		{
			return mAllTagID;
		}
	}


	public static int NoneTagID
	{
		get
		{
			return mNoneTagID;
		}
	}


	public static void Init()
	{
		/* Already initialized. */
		if (mTags != null)
		{
			// A second Init keeps the existing table and IDs and only logs an error.
			FLog.Error("FTagManager::Init: Error, mTags is already allocated.");
			return;
		}

		mTags = new Dictionary<string, FTag>();

		/* Add "All" Tag. */
		mAllTagID = GetOrCreateTagID("All");

		/* Add "None" Tag. */
		mNoneTagID = GetOrCreateTagID("None");
	}


	/// <summary>
	/// Returns false when the asset cannot be parsed; otherwise returns LoadXml's result.
	/// </summary>
	public static bool AddTags(string filename)
	{
		XmlElement root = FUtil.LoadXmlAsset(filename);
		if (root == null)
		{
			FLog.UnityError("Failed to parse Tags file.");
			return false;
		}

		return LoadXml(root);
	}


	/// <summary>
	/// Elements without a Name, or with an empty one, are skipped quietly. Names that already
	/// exist, including "All" and "None", make the result false, but loading goes on with the
	/// remaining elements.
	/// </summary>
	public static bool LoadXml(XmlElement root)
	{
		/* Initialize flag. */
		bool result = true;

		/* Iterate children. */
		foreach (XmlNode child in root.ChildNodes)
		{
			/* Skip invalid node types. */
			if (child.NodeType != XmlNodeType.Element)
			{
				continue;
			}

			XmlElement childElem = child as XmlElement;

			/* Get Name attribute. */
			string name = childElem.GetAttrib("Name", string.Empty);
			if (string.IsNullOrEmpty(name))
			{
				continue;
			}

			/* No duplicates. */
			if (GetTagID(name) >= 0)
			{
				FLog.Error("FTagManager::LoadXML: '" + name + "' already exists.");
				result = false;
				continue;
			}

			/* Create Tag ID. */
			GetOrCreateTagID(name);
		}

		/* Success? */
		return result;
	}


	/// <summary>
	/// Searches all entries one by one, because the dictionary is keyed by name; returns null when
	/// no tag has that ID.
	/// </summary>
	public static string GetTagName(int id)
	{
		foreach (KeyValuePair<string, FTag> entry in mTags)
		{
			if (entry.Value.ID == id)
			{
				FTag value = entry.Value;
				return value.Name;
			}
		}

		return null;
	}


	/// <summary>
	/// Returns -1 for a null name or an unknown name; it never creates a tag.
	/// </summary>
	public static int GetTagID(string name)
	{
		if (name == null)
		{
			return -1;
		}

		FTag tagOut;
		if (mTags.TryGetValue(name, out tagOut))
		{
			return tagOut.ID;
		}

		return -1;
	}


	/// <summary>
	/// IDs come from mNextTagID, which only Clear resets. After Init the next new tag gets 2, then
	/// 3, and so on.
	/// </summary>
	public static int GetOrCreateTagID(string name)
	{
		FTag tagOut;
		if (mTags.TryGetValue(name, out tagOut))
		{
			return tagOut.ID;
		}

		/* Does not exist, so create it! */
		tagOut = new FTag();
		tagOut.Name = name;
		tagOut.ID = mNextTagID;
		mTags.Add(tagOut.Name, tagOut);
		mNextTagID++;
		return tagOut.ID;
	}


	public static void Clear()
	{
		mTags = null;
		mNextTagID = 0;
		mAllTagID = -1;
		mNoneTagID = -1;

		Init();
	}
}
