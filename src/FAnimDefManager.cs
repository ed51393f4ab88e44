using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The animation definitions, loaded by Init from Resources/Data/AnimDefs.xml:
/// <code>
/// &lt;AnimDefs&gt;
///   &lt;AnimDef Name="Hero" LogicDriven="false"&gt;
///     &lt;Anim Type="Walk" Facing="South" SpriteSheet="Walk_South" FrameStart="0" FrameEnd="3"
///           FPS="12" Loops="1" Reversed="false" LoopInterval="0" FlipX="false" FlipY="false"
///           Rotation="0" Name="Walk_South"&gt;
///       &lt;PlaySound Frame="1" SoundSetName="Step"/&gt;
///     &lt;/Anim&gt;
///   &lt;/AnimDef&gt;
/// &lt;/AnimDefs&gt;
/// </code>
/// An AnimDef's Name is the visual name units and effects ask for; its sprite sheets are
/// Resources/SpriteSheets/&lt;Name&gt;/&lt;SpriteSheet&gt;. Each Anim is one entry of the animation
/// type Type; only Type is required. Facing (any AnimFacing spelling, default None = any facing),
/// SpriteSheet (default the type), FrameStart/FrameEnd (default -1, the sheet's first and last
/// sprite), FPS (default 12), Loops (copies of the frames, default 1) and Name (default
/// Type_Facing, unique within the definition) are optional. Several entries of one type and
/// facing are variants picked at random. The children of an Anim are its tags (see FAnimTag).
/// Type names get IDs in the order they are first met, "Idle" always being 0.
/// </summary>
public static class FAnimDefManager
{
    public const string cAnimDefsPath = "Data/AnimDefs";

    private static Dictionary<string, FAnimDef> mAnimDefs = new Dictionary<string, FAnimDef>();
    private static Dictionary<string, int> mAnimTypeIDs = new Dictionary<string, int>();
    private static List<string> mAnimTypeNames = new List<string>();

    public static void Init()
    {
        mAnimDefs.Clear();
        mAnimTypeIDs.Clear();
        mAnimTypeNames.Clear();
        AddAnimType("Idle");

        XmlElement root = FUtil.LoadXmlAsset(cAnimDefsPath);
        if (root == null)
        {
            FLog.UnityError("No animation definitions at " + cAnimDefsPath + "; units will be invisible.");
            return;
        }
        LoadXml(root);
    }

    /// <summary>
    /// Adds the &lt;AnimDef&gt; children of root; a definition whose name is already known is
    /// dropped.
    /// </summary>
    public static void LoadXml(XmlElement root)
    {
        foreach (XmlNode node in root.ChildNodes)
        {
            XmlElement element = node as XmlElement;
            if (element == null || element.Name != "AnimDef")
            {
                continue;
            }

            FAnimDef animDef = new FAnimDef();
            animDef.LoadXml(element);
            if (mAnimDefs.ContainsKey(animDef.Name))
            {
                FLog.UnityError("Duplicate animation definition: " + animDef.Name);
                continue;
            }
            mAnimDefs.Add(animDef.Name, animDef);
        }
    }

    /// <summary>
    /// Null when there is no definition of that name.
    /// </summary>
    public static FAnimDef GetAnimDef(string name)
    {
        FAnimDef animDef = null;
        if (name != null)
        {
            mAnimDefs.TryGetValue(name, out animDef);
        }
        return animDef;
    }

    /// <summary>
    /// -1 for a type no definition has.
    /// </summary>
    public static int GetAnimTypeID(string name)
    {
        int id;
        if (name == null || !mAnimTypeIDs.TryGetValue(name, out id))
        {
            return -1;
        }
        return id;
    }

    /// <summary>
    /// The empty string for an unknown ID.
    /// </summary>
    public static string GetAnimTypeByID(int id)
    {
        if (id < 0 || id >= mAnimTypeNames.Count)
        {
            return string.Empty;
        }
        return mAnimTypeNames[id];
    }

    /// <summary>
    /// The ID of the type name, given a new one when the name is new.
    /// </summary>
    public static int AddAnimType(string name)
    {
        int id = GetAnimTypeID(name);
        if (id < 0)
        {
            id = mAnimTypeNames.Count;
            mAnimTypeNames.Add(name);
            mAnimTypeIDs.Add(name, id);
        }
        return id;
    }
}
