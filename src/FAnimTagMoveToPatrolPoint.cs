using System.Xml;

/// <summary>
/// Sends the unit to its patrol point number Index.
/// </summary>
public class FAnimTagMoveToPatrolPoint : FAnimTag
{
    public int Index { get; protected set; }

    protected override void LoadXml(XmlElement element)
    {
        base.LoadXml(element);
        Index = element.GetAttrib("Index", 0);
    }
}
