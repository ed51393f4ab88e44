using UnityEngine;

/// <summary>
/// A node showing one atlas element; undocked, it is as large as the element.
/// </summary>
public class FSprite : FNode
{
    protected FAtlasElement mElement;
    protected string mElementName;
    protected bool mFlipX;
    protected bool mFlipY;

    public FSprite() : base(string.Empty)
    {
    }

    public FSprite(string elementName) : this(elementName, elementName)
    {
    }

    public FSprite(string name, string elementName) : base(name)
    {
        SetSprite(elementName);
    }

    public string ElementName
    {
        get { return mElementName; }
    }

    public void SetSprite(string elementName)
    {
        mElementName = elementName;
        mElement = Futile.AtlasManager != null ? Futile.AtlasManager.GetElementWithName(elementName) : null;
        if (mElement == null)
        {
            // An empty name is a sprite with no art (a button with no background); only a name the
            // atlases lack is worth a warning.
            if (!string.IsNullOrEmpty(elementName))
            {
                Debug.LogWarning("FSprite " + Name + ": no atlas element " + elementName);
            }
            return;
        }
        SetNaturalSize(mElement.Size);
    }

    public void FlipSprite(bool flipX, bool flipY)
    {
        mFlipX = flipX;
        mFlipY = flipY;
    }
}
