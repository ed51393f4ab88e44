using System.Collections.Generic;

/// <summary>
/// Values a unit keeps across visits (a mirror's turns, say), saved with the player state under
/// the unit's "World|Room|Unit|x,y" identifier. The values are a public list so that the XML
/// serializer writes them.
/// </summary>
public class SavedUnitInfoDesc
{
    /// <summary>
    /// One key and its value.
    /// </summary>
    public class Entry
    {
        public string Key;
        public string Value;
    }

    public SavedUnitInfoDesc()
    {
        UnitIdentifier = string.Empty;
        Values = new List<Entry>();
    }

    public SavedUnitInfoDesc(SavedUnitInfoDesc other)
    {
        UnitIdentifier = other.UnitIdentifier;
        Values = other.Values.ConvertAll(e => new Entry { Key = e.Key, Value = e.Value });
    }

    public string UnitIdentifier { get; set; }

    public List<Entry> Values { get; set; }

    /// <summary>
    /// The empty string when the key was never set.
    /// </summary>
    public string GetValue(string key)
    {
        Entry entry = Values.Find(e => e.Key == key);
        return entry != null ? entry.Value : string.Empty;
    }

    public void Set(string key, string value)
    {
        Entry entry = Values.Find(e => e.Key == key);
        if (entry == null)
        {
            entry = new Entry { Key = key };
            Values.Add(entry);
        }
        entry.Value = value;
    }
}
