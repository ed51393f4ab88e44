using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// The FUserOptions class stores and saves the users preferences, such as keyboard mappings
/// </summary>
public class FUserOptions
{
	/// <summary>
	/// The filename for the save data
	/// </summary>
	protected const string sProfilesFilename = "PlayerOptions.xml";
	
	/// <summary>
	/// Reference to the SaveFile for this user's options file
	/// </summary>
	protected static FSaveFile sSaveFile = null;
	
	/// <summary>
	/// Mapping of actions (as described in FInputManager) to actual KeyCode instances
	/// </summary>
	protected static Dictionary<string, KeyCode> mUserKeymapping = new Dictionary<string, KeyCode>();
	
	private FUserOptions()
	{
	}
	
	/// <summary>
	/// Gets the current user's keyboard mapping
	/// </summary>
	public static Dictionary<string, KeyCode> UserKeymapping
	{
		get { return mUserKeymapping; }
	}
	
	/// <summary>
	/// Initializes the player options/preferences and loads the local data cache
	/// </summary>
	public static void Init()
	{
		// Init must run before any change is saved, because Save writes through this save file
		// without a null check.
		sSaveFile = new FSaveFile(sProfilesFilename, true, true, true, true, true);
		sSaveFile.Load();
		
		string data = sSaveFile.DataAsUTF8String;

		// A missing or unreadable file leaves the current mapping untouched, which is empty at
		// startup.
		if (data == null)
		{
			return;
		}

		XmlDocument doc = new XmlDocument();
		// Clearing the resolver stops the parser from fetching external entities or DTDs named in
		// the file.
		doc.XmlResolver = null;
		try
		{
			doc.LoadXml(data);
			XmlElement root = doc.DocumentElement;
			if (root == null)
			{
				FLog.UnityError("Failed to load/parse player options");
				return;
			}

			// Any exception while parsing is logged and swallowed, so a corrupt file never stops
			// startup.
			Load(root);
		}
		catch (Exception ex)
		{
			FLog.UnityError("Failed to load/parse player options: " + ex.ToString());
		}
	}
	
	/// <summary>
	/// Accepts a new keyboard mapping and saves the change to the filesystem
	/// </summary>
	/// <param name="mapping">New keyboard mapping between input action and KeyCode</param>
	public static void ChangeUserKeymapping(Dictionary<string, KeyCode> mapping)
	{
		if (mapping != null)
		{
			// The caller's dictionary is stored by reference, so later edits to it change the live
			// mapping without saving.
			mUserKeymapping = mapping;
			Save();
		}
	}

	/// <summary>
	/// Clears the user's current keyboard mapping and resort to defaults
	/// </summary>
	public static void ClearUserKeymapping()
	{
		// The dictionary is cleared in place, so anyone holding it through UserKeymapping sees it
		// empty too.
		mUserKeymapping.Clear();
		Save();
	}

	/// <summary>
	/// Determines if a specific action was defined in the user's keyboard mapping
	/// </summary>
	/// <param name="action">Action name (as described in FInputManager)</param>
	/// <returns>True if action is defined in user's mapping</returns>
	public static bool IsActionDefinedByUser(string action)
	{
		if (!action.Valid())
		{
			return false;
		}
		// An action mapped to KeyCode.None counts as not defined by the user.
		if ((UserKeymapping == null) || !UserKeymapping.ContainsKey(action) || (UserKeymapping[action] == KeyCode.None))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Saves the player options into a local cache and then into the save file system
	/// </summary>
	protected static void Save()
	{
		XmlElement root = FCoreUtil.CreateXmlDoc("Options");

		// save the keyboard map
		root.AppendChild(SaveKeymap(root.OwnerDocument));

		// save
		sSaveFile.Save(root);
	}

	/// <summary>
	/// Loads the player options from a local cache populates the real preferences
	/// </summary>
	/// <param name="root">XmlElement root</param>
	protected static void Load(XmlElement root)
	{
		foreach (XmlNode node in root.ChildNodes)
		{
			XmlElement elem = node as XmlElement;
			if (elem == null)
			{
				continue;
			}
			if (node.Name == "Keymap")
			{
				LoadKeymap(elem);
			}
		}
	}

	/// <summary>
	/// Loads the player keyboard mapping from a local cache populates the real preferences
	/// </summary>
	/// <param name="root">XmlElement root</param>
	protected static void LoadKeymap(XmlElement root)
	{
		// The mapping is replaced, not merged, whenever a Keymap element is read; if several
		// exist, only the last one is kept.
		mUserKeymapping.Clear();
		
		foreach (XmlNode node in root.ChildNodes)
		{
			XmlElement elem = node as XmlElement;
			if (elem == null)
			{
				continue;
			}
			if (node.Name == "Action")
			{
				string nameAttrib = elem.GetAttrib("Name", string.Empty);
				string keyAttrib = elem.GetAttrib("Key", string.Empty);
				
				if (!nameAttrib.Valid())
				{
					FLog.UnityWarning("User Keymapping has an action defined with no Name");
					continue;
				}
				// The first entry for an action wins; later duplicates are skipped with a warning.
				if (mUserKeymapping.ContainsKey(nameAttrib))
				{
					FLog.UnityWarning("User Keymapping already has Action (" + nameAttrib + ") defined");
					continue;
				}
				if (!keyAttrib.Valid())
				{
					FLog.UnityWarning("User Keymapping Action (" + nameAttrib + ") has an invalid Key");
					continue;
				}
				
				KeyCode key = KeyCode.None;
				// Names that do not parse as a KeyCode are skipped, so one bad entry does not drop
				// the rest of the map.
				if (!FEnum.TryParse(keyAttrib, out key))
				{
					FLog.UnityWarning("User Keymapping Action (" + nameAttrib + ") could not find KeyCode (" + keyAttrib + ")");
					continue;
				}
				
				mUserKeymapping.Add(nameAttrib, key);
			}
		}
	}

	/// <summary>
	/// Saves the player keyboard mapping into a local cache 
	/// </summary>
	/// <returns>XmlElement that should be tagged as "Keymap", including all Actions</returns>
	/// <param name="doc">XmlDocument used to create the XmlElement</param>
	public static XmlElement SaveKeymap(XmlDocument doc)
	{
		XmlElement root = doc.CreateElement("Keymap");
		
		foreach (KeyValuePair<string, KeyCode> item in mUserKeymapping)
		{
			// Keys are written by enum name, which is the form LoadKeymap parses back.
			root.AddChild("Action", string.Empty,
				"Name", item.Key,
				"Key", item.Value
			);
		}
		
		return root;
	}
}
