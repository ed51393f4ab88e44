using System;
using System.Xml;

/// <summary>
/// Something an animation does when it reaches a frame, or a dialogue line when it is shown. In
/// the data a tag is an element named after its AnimTagTypes value, with the frame it fires on
/// (Frame, default 0), whether it fires only in the first pass of a loop (FirstLoopOnly) and the
/// attributes of its subclass, named as their properties.
/// </summary>
public class FAnimTag
{
    public AnimTagTypes TagType { get; protected set; }

    /// <summary>
    /// The frame of the animation the tag fires on.
    /// </summary>
    public int Frame { get; set; }

    public bool FirstLoopOnly { get; protected set; }

    /// <summary>
    /// The tag the element names, or null when its name is no tag type.
    /// </summary>
    public static FAnimTag CreateFromXml(XmlElement element)
    {
        AnimTagTypes type;
        if (element == null || !Enum.TryParse(element.Name, out type))
        {
            return null;
        }

        FAnimTag tag;
        switch (type)
        {
            case AnimTagTypes.CallMethod:           tag = new FAnimTagCallMethod(); break;
            case AnimTagTypes.CompleteQuest:        tag = new FAnimTagCompleteQuest(); break;
            case AnimTagTypes.FillPlayerHealth:     tag = new FAnimTagFillPlayerHealth(); break;
            case AnimTagTypes.GrantQuest:           tag = new FAnimTagGrantQuest(); break;
            case AnimTagTypes.ImpactEffect:         tag = new FAnimTagImpactEffect(); break;
            case AnimTagTypes.MoveToPatrolPoint:    tag = new FAnimTagMoveToPatrolPoint(); break;
            case AnimTagTypes.PlayAnimation:        tag = new FAnimTagPlayAnimation(); break;
            case AnimTagTypes.PlaySound:
            case AnimTagTypes.Sound:                tag = new FAnimTagSound(); break;
            case AnimTagTypes.ProcessMessage:       tag = new FAnimTagProcessMessage(); break;
            case AnimTagTypes.SetAlive:             tag = new FAnimTagSetAlive(); break;
            case AnimTagTypes.Spawn:                tag = new FAnimTagSpawn(); break;
            case AnimTagTypes.SpawnEffect:          tag = new FAnimTagSpawnEffect(); break;
            case AnimTagTypes.TriggerUnit:          tag = new FAnimTagTriggerUnit(); break;
            default:                                tag = new FAnimTag(); break;
        }

        tag.TagType = type;
        tag.LoadXml(element);
        return tag;
    }

    protected virtual void LoadXml(XmlElement element)
    {
        Frame = element.GetAttrib("Frame", 0);
        FirstLoopOnly = element.GetAttrib("FirstLoopOnly", false);
    }
}
