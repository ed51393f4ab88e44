using System.Xml;

/// <summary>
/// Calls the responder's method named MethodName.
/// </summary>
public class FAnimTagCallMethod : FAnimTag
{
    public string MethodName { get; protected set; }

    protected override void LoadXml(XmlElement element)
    {
        base.LoadXml(element);
        MethodName = element.GetAttrib("MethodName", string.Empty);
    }
}
