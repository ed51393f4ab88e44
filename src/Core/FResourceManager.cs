// Resource list (Resources/Data/Resources.xml), read by CreateFromXmlFile:
//   <Resources>
//     <Resource Name="Logo" Path="Textures/Logo"/>
//   </Resources>
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Resource paths under Resources by name, from data.
/// </summary>
public class FResourceManager
{
    protected Dictionary<string, string> mPaths = new Dictionary<string, string>();

    /// <summary>
    /// Reads the list at path under Resources (format at the top of this file); a missing file
    /// gives an empty list.
    /// </summary>
    public static FResourceManager CreateFromXmlFile(string path)
    {
        FResourceManager manager = new FResourceManager();
        XmlElement root = FUtil.LoadXmlAsset(path);
        if (root != null)
        {
            foreach (XmlElement element in root.Elements())
            {
                string name = element.GetAttrib("Name");
                if (name.Valid())
                {
                    manager.mPaths[name] = element.GetAttrib("Path", name);
                }
            }
        }
        return manager;
    }
}
