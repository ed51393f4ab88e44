using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The animations of one visual, by animation type ID, read from an &lt;AnimDef&gt; element (see
/// FAnimDefManager).
/// </summary>
public class FAnimDef
{
    protected Dictionary<int, FAnimSet> mAnimSets = new Dictionary<int, FAnimSet>();

    public string Name { get; protected set; }

    /// <summary>
    /// Its animations stop while the world's logic is paused.
    /// </summary>
    public bool LogicDriven { get; protected set; }

    public FAnimSet GetAnimSet(int animType)
    {
        FAnimSet animSet;
        mAnimSets.TryGetValue(animType, out animSet);
        return animSet;
    }

    public bool HasAnim(int animType)
    {
        return mAnimSets.ContainsKey(animType);
    }

    /// <summary>
    /// One of the type's entries picked at random (random may be null for the shared one); null
    /// when the type has none.
    /// </summary>
    public FAnimEntry SelectForType(int animType, FRandom random)
    {
        FAnimSet animSet = GetAnimSet(animType);
        if (animSet == null || animSet.Entries.Count == 0)
        {
            return null;
        }
        return (random ?? FRandom.Generic).GetRandomElement(animSet.Entries);
    }

    /// <summary>
    /// Reads Name, LogicDriven and the &lt;Anim&gt; children; false when one of them fails.
    /// </summary>
    public bool LoadXml(XmlElement element)
    {
        Name = element.GetAttrib("Name", string.Empty);
        LogicDriven = element.GetAttrib("LogicDriven", false);

        bool result = true;
        foreach (XmlNode node in element.ChildNodes)
        {
            XmlElement animElement = node as XmlElement;
            if (animElement == null || animElement.Name != "Anim")
            {
                continue;
            }

            string typeName = animElement.GetAttrib("Type", string.Empty);
            FAnimEntry entry = new FAnimEntry();
            if (!FCoreUtil.Valid(typeName) || !entry.LoadXml(animElement, typeName))
            {
                FLog.UnityError("Animation definition " + Name + " has an animation with no type or bad data.");
                result = false;
                continue;
            }

            int animType = FAnimDefManager.AddAnimType(typeName);
            FAnimSet animSet = GetAnimSet(animType);
            if (animSet == null)
            {
                animSet = new FAnimSet();
                mAnimSets.Add(animType, animSet);
            }
            animSet.AddEntry(entry);
        }
        return result;
    }
}
