using System.Xml;

/// <summary>
/// Triggers the unit named Name.
/// </summary>
public class FAnimTagTriggerUnit : FAnimTag
{
    public string Name { get; protected set; }

    protected override void LoadXml(XmlElement element)
    {
        base.LoadXml(element);
        Name = element.GetAttrib("Name", string.Empty);
    }
}
