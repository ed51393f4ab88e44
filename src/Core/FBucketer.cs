// Buckets file (Resources/Data/Buckets.xml), read by Init:
//   <Buckets>
//     <Bucket Name="A"/>
//   </Buckets>
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Puts the player in one of the buckets listed in data, for trying variants of the game on
/// groups of players.
/// </summary>
public static class FBucketer
{
    /// <summary>
    /// The player's bucket, or null when no buckets are listed.
    /// </summary>
    public static string Bucket { get; private set; }

    /// <summary>
    /// Reads the buckets file at path under Resources (format at the top of this file) and picks
    /// one bucket at random.
    /// </summary>
    public static void Init(string path)
    {
        XmlElement root = FUtil.LoadXmlAsset(path);
        if (root == null)
        {
            return;
        }
        List<string> names = new List<string>();
        foreach (XmlElement element in root.Elements())
        {
            string name = element.GetAttrib("Name");
            if (name.Valid())
            {
                names.Add(name);
            }
        }
        Bucket = FRandom.Generic.GetRandomElement(names);
        if (Bucket != null)
        {
            FLog.Log("Bucket: " + Bucket);
        }
    }
}
