using System.Xml;

/// <summary>
/// Plays the sound set SoundSetName, or the voice-over set SoundSetNameVO when given.
/// </summary>
public class FAnimTagSound : FAnimTag
{
    public string SoundSetName { get; protected set; }

    public string SoundSetNameVO { get; protected set; }

    protected override void LoadXml(XmlElement element)
    {
        base.LoadXml(element);
        SoundSetName = element.GetAttrib("SoundSetName", string.Empty);
        SoundSetNameVO = element.GetAttrib("SoundSetNameVO", string.Empty);
    }
}
