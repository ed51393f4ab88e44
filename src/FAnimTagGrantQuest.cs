using System.Xml;

/// <summary>
/// Starts the quest with database ID DBID.
/// </summary>
public class FAnimTagGrantQuest : FAnimTag
{
    public int DBID { get; protected set; }

    protected override void LoadXml(XmlElement element)
    {
        base.LoadXml(element);
        DBID = element.GetAttrib("DBID", -1);
    }
}
