using System;
using System.Xml;

/// <summary>
/// The FVisualDefinition encapsulates the data needed to create a FNode for use in a visual component.
/// </summary>
public class FVisualDefinition
{
    /// <summary>
    /// The sprite to use, if specified this sprite will be used when AllocateNode is called.
    /// </summary>
    protected string mSprite;

    /// <summary>
    /// The image to use, if specified this image will be used when AllocateNode is called (unless there is also a sprite, then the sprite takes precedence).
    /// </summary>
    protected string mImageName;

    /// <summary>
    /// The goTree to create, if specified the data will be passed to the GOTreeManager when AllocateNode is called.
    /// </summary>
    protected string mGOTreeName;

    /// <summary>
    /// The animation definition to use when a goTree is present.
    /// </summary>
    protected FAnimDef mAnimDef;

    /// <summary>
    /// Gets the goTree name.
    /// </summary>
    /// <value>The name of the GO tree.</value>
    public string GOTreeName { get { return mGOTreeName; } }

    /// <summary>
    /// Gets the animation definition.
    /// </summary>
    /// <value>The animation def.</value>
    public FAnimDef AnimDef { get { return mAnimDef; } }

    /// <summary>
    /// Allocates for XML node.
    /// </summary>
    public static FVisualDefinition AllocateForXmlNode(XmlElement root)
    {
        FVisualDefinition cd = new FVisualDefinition();
        return cd;
    }

    /// <summary>
    /// Adds the constructor info.
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="type">Type.</param>
    public static void AddConstructorInfo(string name, Type type)
    {
    }

    /// <summary>
    /// Creates from XML node.
    /// </summary>
    /// <param name="root">Root.</param>
    public static FVisualDefinition CreateFromXmlNode(XmlElement root)
    {
        // CreateFromXmlNode returns null when allocation or loading fails, so callers must check
        // the result.
        FVisualDefinition vd = AllocateForXmlNode(root);
        if (vd == null)
        {
            return null;
        }

        bool success = vd.LoadXml(root);
        if (!success)
        {
            return null;
        }

        return vd;
    }

    /// <summary>
    /// Returns a copy of this VisualDefinition.
    /// </summary>
    public FVisualDefinition DeepCopy()
    {
        // Strings are immutable and the anim definition is shared by reference, so the copy and
        // this object point to the same FAnimDef.
        return new FVisualDefinition()
        {
            mSprite = this.mSprite,
            mImageName = this.mImageName,
            mGOTreeName = this.mGOTreeName,
            mAnimDef = this.mAnimDef,
        };
    }

    /// <summary>
    /// Loads the XML.
    /// </summary>
    /// <returns><c>true</c>, if XML was loaded, <c>false</c> otherwise.</returns>
    /// <param name="root">Root.</param>
    public bool LoadXml(XmlElement root)
    {
        mSprite = root.GetAttrib<string>("Sprite", string.Empty);
        // The ".png" suffix is added only if it is missing anywhere in the name, so "hero" becomes
        // "hero.png" and "hero.png" is left alone.
        if (mSprite.Valid() && !mSprite.Contains(".png"))
        {
            mSprite += ".png";
        }

        mGOTreeName = root.GetAttrib<string>("GOTreeName", string.Empty);

        // Missing attributes become empty strings, which AllocateNode treats as not set.
        mImageName = root.GetAttrib<string>("Image", string.Empty);

        string animDefName = root.GetAttrib<string>("AnimDef", string.Empty);
        mAnimDef = FAnimDefManager.GetAnimDef(animDefName);
        return true;
    }

    /// <summary>
    /// Sets the visual definition data.
    /// </summary>
    /// <returns><c>true</c>, if data is valid, <c>false</c> otherwise.</returns>
    /// <param name="sprite">Sprite name.</param>
    /// <param name="goTree">GOTree name.</param>
    /// <param name="animDef">AnimDef name.</param>
    /// <param name="imageName">Image name, defaults to empty.</param>
	public bool SetData(string sprite, string goTree, string animDef, string imageName = "")
    {
        mSprite = sprite;
        if (mSprite.Valid() && !mSprite.Contains(".png"))
        {
            mSprite += ".png";
        }

        mGOTreeName = goTree;

        mAnimDef = FAnimDefManager.GetAnimDef(animDef);

        mImageName = imageName;

        return true;
    }

    /// <summary>
    /// Allocates the node.
    /// </summary>
    /// <returns>The node.</returns>
    public FNode AllocateNode()
    {
        FNode node = null;

        // Priority order is GO tree, then sprite, then image; when none is set this returns null.
        if (GOTreeName.Valid())
        {
            // Every call builds a new tree instance, so each node has its own game objects.
            FGOTreeInstance goIns = FGOTreeManager.Build(GOTreeName, null, FRandom.Generic);
            node = new FGameObjectNode(goIns.Base, false, goIns.BasePrefab)
            {
                AnimDef = AnimDef,
                Anchor = goIns.AnchorOffset,
                CanonicalSize = goIns.CanonicalSize,
                sortZ = 0.0f
            };
        }
        else if (mSprite.Valid())
        {
            node = new FSprite(mSprite) { sortZ = 0.0f };
        }
        else if (mImageName.Valid())
        {
            node = new FSprite(mImageName) { sortZ = 0.0f };
        }

        return node;
    }
    
    /// <summary>
    /// Releases the node.
    /// </summary>
    /// <param name="node">Node.</param>
    public static void ReleaseNode(FNode node)
    {
        if (node != null)
        {
			// Tweens are stopped before disposal so none keeps animating a node that no longer
			// exists.
			Go.killAllAbstractTweensWithTarget(node);
            // A node is detached from its parent only while it is on the stage, and is disposed
            // either way.
            if (node.OnStage)
            {
                node.Unparent();
            }
            node.Dispose();
        }
    }

}
