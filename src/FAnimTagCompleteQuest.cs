using System.Xml;

/// <summary>
/// Completes the quest with database ID DBID and drops its reward.
/// </summary>
public class FAnimTagCompleteQuest : FAnimTag
{
    public int DBID { get; protected set; }

    protected override void LoadXml(XmlElement element)
    {
        base.LoadXml(element);
        DBID = element.GetAttrib("DBID", -1);
    }
}
