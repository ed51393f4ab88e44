using System.Xml;

/// <summary>
/// What loot nodes ask of the manager that loads them: the node an element names, the result a
/// leaf element describes, and another table's root for Include.
/// </summary>
public interface ILootTableManager<TStats, TDesc>
{
    /// <summary>
    /// Null when no table has that name.
    /// </summary>
    FLootNode<TStats, TDesc> GetRootNode(string name);

    /// <summary>
    /// Null when the element names no node.
    /// </summary>
    FLootNode<TStats, TDesc> AllocateNodeForXmlElement(XmlElement xmlNode);

    TDesc GetResultForXmlElement(XmlElement xmlNode);
}
