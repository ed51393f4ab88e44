using System.Xml;

/// <summary>
/// Sends the unit the message Name with Data.
/// </summary>
public class FAnimTagProcessMessage : FAnimTag
{
    public string Name { get; protected set; }

    public string Data { get; protected set; }

    protected override void LoadXml(XmlElement element)
    {
        base.LoadXml(element);
        Name = element.GetAttrib("Name", string.Empty);
        Data = element.GetAttrib("Data", string.Empty);
    }
}
