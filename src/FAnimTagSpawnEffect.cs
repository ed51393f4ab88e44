using System.Xml;

/// <summary>
/// Spawns the effect animation Name at the unit.
/// </summary>
public class FAnimTagSpawnEffect : FAnimTag
{
    public string Name { get; protected set; }

    protected override void LoadXml(XmlElement element)
    {
        base.LoadXml(element);
        Name = element.GetAttrib("Name", string.Empty);
    }
}
