using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// One sprite-sheet animation, read from an &lt;Anim&gt; element of the animation definitions
/// (see FAnimDefManager), with the tags that fire on its frames.
/// </summary>
public class FAnimEntry
{
    /// <summary>
    /// The direction an animation is authored for. Facings turn clockwise from North (1) to West
    /// (4); the other spellings, upper case as map data is read, name the same values.
    /// </summary>
    public enum AnimFacing
    {
        None = 0,
        Invalid = None,
        Undefined = None,
        North = 1,
        NORTH = North,
        UP = North,
        East = 2,
        EAST = East,
        RIGHT = East,
        Right = East,
        South = 3,
        SOUTH = South,
        DOWN = South,
        Down = South,
        Forward = South,
        West = 4,
        WEST = West,
        LEFT = West,
        SW = 5
    }

    protected List<FAnimTag> mTags = new List<FAnimTag>();

    public string Name { get; protected set; }
    public AnimFacing Facing { get; protected set; }
    public string SpriteSheet { get; protected set; }
    public int FrameStart { get; protected set; }
    public int FrameEnd { get; protected set; }
    public int Loops { get; protected set; }
    public bool Reversed { get; protected set; }
    public int FPS { get; protected set; }
    public float LoopInterval { get; protected set; }
    public bool FlipX { get; protected set; }
    public bool FlipY { get; protected set; }
    public float Rotation { get; protected set; }

    /// <summary>
    /// Reads the entry of animation type typeName; its tags are its child elements. Facing is
    /// any spelling of AnimFacing, in any case.
    /// </summary>
    public bool LoadXml(XmlElement element, string typeName)
    {
        string facing = element.GetAttrib("Facing", "None");
        AnimFacing parsedFacing;
        if (!Enum.TryParse(facing, true, out parsedFacing))
        {
            FLog.UnityError("Unknown facing '" + facing + "' in animation " + typeName + ".");
            return false;
        }

        Facing = parsedFacing;
        // The name keys the built animation per unit, so by default it tells the facings apart.
        Name = element.GetAttrib("Name", typeName + "_" + facing);
        SpriteSheet = element.GetAttrib("SpriteSheet", typeName);
        FrameStart = element.GetAttrib("FrameStart", -1);
        FrameEnd = element.GetAttrib("FrameEnd", -1);
        Loops = element.GetAttrib("Loops", 1);
        Reversed = element.GetAttrib("Reversed", false);
        FPS = element.GetAttrib("FPS", 12);
        LoopInterval = element.GetAttrib("LoopInterval", 0f);
        FlipX = element.GetAttrib("FlipX", false);
        FlipY = element.GetAttrib("FlipY", false);
        Rotation = element.GetAttrib("Rotation", 0f);

        foreach (XmlNode node in element.ChildNodes)
        {
            FAnimTag tag = FAnimTag.CreateFromXml(node as XmlElement);
            if (tag != null)
            {
                mTags.Add(tag);
            }
            else if (node.NodeType == XmlNodeType.Element)
            {
                FLog.UnityWarning("Unknown animation tag '" + node.Name + "' in animation " + Name + ".");
            }
        }
        return true;
    }

    /// <summary>
    /// Moves tags set past the built frames onto the nearest frame that exists.
    /// </summary>
    public void ClampTagFrames(int minFrame, int maxFrame)
    {
        for (int i = 0; i < mTags.Count; i++)
        {
            mTags[i].Frame = Math.Max(minFrame, Math.Min(maxFrame, mTags[i].Frame));
        }
    }

    /// <summary>
    /// Fires at the responder the tags set on frame, skipping FirstLoopOnly tags after the first
    /// pass of a loop.
    /// </summary>
    public void EvaluateTags(int frame, int numFrames, int actionID, IAnimTagResponder responder, bool firstLoop)
    {
        if (responder == null || frame < 0 || frame >= numFrames)
        {
            return;
        }

        for (int i = 0; i < mTags.Count; i++)
        {
            FAnimTag tag = mTags[i];
            if (tag.Frame == frame && (firstLoop || !tag.FirstLoopOnly))
            {
                responder.FireTag(tag, actionID);
            }
        }
    }
}
