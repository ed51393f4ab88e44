using System.Xml;

/// <summary>
/// Makes the unit alive or dead.
/// </summary>
public class FAnimTagSetAlive : FAnimTag
{
    public bool Alive { get; protected set; }

    protected override void LoadXml(XmlElement element)
    {
        base.LoadXml(element);
        Alive = element.GetAttrib("Alive", true);
    }
}
