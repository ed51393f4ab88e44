// Default key map (Resources/Data/Keymapper.xml), read by CreateFromXmlFile:
//   <Keymapper>
//     <Action Name="Pause" Key="Escape"/>
//   </Keymapper>
// Key is a UnityEngine.KeyCode name.
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// The default keys of the game's actions, from data.
/// </summary>
public class FKeymapper
{
    protected Dictionary<string, KeyCode> mKeys = new Dictionary<string, KeyCode>();

    /// <summary>
    /// Reads the key map at path under Resources (format at the top of this file); a missing file
    /// gives an empty map, and unknown key names are skipped with a warning.
    /// </summary>
    public static FKeymapper CreateFromXmlFile(string path)
    {
        FKeymapper mapper = new FKeymapper();
        XmlElement root = FUtil.LoadXmlAsset(path);
        if (root != null)
        {
            foreach (XmlElement element in root.Elements())
            {
                string name = element.GetAttrib("Name");
                KeyCode key;
                if (!name.Valid())
                {
                    continue;
                }
                if (FEnum.TryParse(element.GetAttrib("Key", string.Empty), out key))
                {
                    mapper.mKeys[name] = key;
                }
                else
                {
                    FLog.UnityWarning("Keymapper: unknown key for " + name);
                }
            }
        }
        return mapper;
    }
}
