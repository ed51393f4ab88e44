// Colour names file (Resources/Data/ColorNames.xml), read by AddColorsXml:
//   <ColorNames>
//     <Color Name="LegendRed" Hex="C0201C"/>
//   </ColorNames>
// Hex is RRGGBB or RRGGBBAA (see FUtil.ColorFromHex). A later entry replaces an earlier one.
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Named colours, read from data and set in code.
/// </summary>
public static class FColorNames
{
    static Dictionary<string, Color> mColors = new Dictionary<string, Color>();

    /// <summary>
    /// The colour of that name; an unknown name gives magenta, so it stands out, and logs a
    /// warning.
    /// </summary>
    public static Color Get(string name)
    {
        Color color;
        if (name != null && mColors.TryGetValue(name, out color))
        {
            return color;
        }
        FLog.UnityWarning("Unknown colour name: " + name);
        return new Color(1.0f, 0.0f, 1.0f, 1.0f);
    }

    public static void Set(string name, string hex)
    {
        mColors[name] = FUtil.ColorFromHex(hex);
    }

    /// <summary>
    /// Adds the colours of the names file at path under Resources (format at the top of this file).
    /// </summary>
    public static void AddColorsXml(string path)
    {
        XmlElement root = FUtil.LoadXmlAsset(path);
        if (root == null)
        {
            FLog.UnityWarning("Colour names file not found: " + path);
            return;
        }
        foreach (XmlElement element in root.Elements())
        {
            string name = element.GetAttrib("Name");
            if (name.Valid())
            {
                Set(name, element.GetAttrib("Hex", string.Empty));
            }
        }
    }
}
