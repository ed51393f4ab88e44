using System.Xml;

/// <summary>
/// Plays the animation type Name on the unit.
/// </summary>
public class FAnimTagPlayAnimation : FAnimTag
{
    public string Name { get; protected set; }

    protected override void LoadXml(XmlElement element)
    {
        base.LoadXml(element);
        Name = element.GetAttrib("Name", string.Empty);
    }
}
