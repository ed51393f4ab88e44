/*
 * Shows one inventory entry as an icon with a drop-shadow label and reports the entry's details
 * text when it is released. The constructor attaches both the icon and the label and does not call
 * UpdateStatus, so Collected starts false while both are still shown. UpdateStatus later swaps the
 * icon sprite, sets the label text, or hides both when the item is not collected.
 */
using System;
using UnityEngine;

public class FUIInventoryItem : FUIScrollListItem 
{
    protected FUICollider mCollider;
    protected FSprite mIcon;
    protected FLabelDropshadow mLabel;
    /// <summary>
    /// Gets Details, not Index, on release; it may be null.
    /// </summary>
    protected Action<string> mOnRelease;

    public FUIInventoryItem (int index, string icon, string labelText, string details, Action<string> onRelease)
    {
        Index = index;
        Details = details;
        Name = "InventoryItem." + Index;

        mOnRelease = onRelease;

        mCollider = new FUICollider (Name + ".Collider");
        mCollider.SetParent (this);
        mCollider.AddSignalRelease (HandleRelease, 40f);
        mCollider.ExpandToFill (this);

        FAtlasElement el = Futile.AtlasManager.GetElementWithName (icon);

        // An icon name that is missing from the atlas falls back to the black square sprite.
        if (el == null)
        {
            icon = "BlackSquare.png";
        }

        // Main sprite.
        mIcon = new FSprite (Name + ".StateIcon", icon);
        mIcon.ExpandToFill (this);
        mIcon.SetParent (this);

        mLabel = new FLabelDropshadow (Name + ".Title", "DefaultStyle", labelText, 24);
        mLabel.ShrinkToFitContainer (true);
        mLabel.ExpandToFill (this);
        mLabel.SetParent (this);

        Layout ();
        MarkDirtyRecursive ();
    }

    public int Index { get; protected set; }
    public string Details { get; protected set; }
    public bool Collected { get; protected set; }
    public bool Selected { get; protected set; }

    public override void SetParentContainerCollider (FUICollider parentCollider)
    {
        if (mCollider != null)
            mCollider.SetParentContainerCollider (parentCollider);
    }

    public void Layout ()
    {
    }

    protected void HandleRelease (FUICollider collider, FTouch touch)
    {
        // Items with null or empty details ignore releases, so they neither play a sound nor call
        // back.
        if (string.IsNullOrEmpty (Details))
            return;

        FApp.SoundManager.PlaySoundSet ("UIButton");

        if (mOnRelease != null)
            mOnRelease (Details);
    }

    /// <summary>
    /// The sprite name is the icon base name with a suffix: "Key" becomes "Key.png", or
    /// "Key.Selected.png" when selected.
    /// </summary>
    public virtual void UpdateStatus (bool collected, string icon, string labelText, bool selected)
    {
        Collected = collected;
        Selected = selected;

        if (Collected)
        {
            mIcon.SetParent (this);

            if (Selected)
            {
                mIcon.SetSprite (icon + ".Selected.png");
            }
            else
            {
                mIcon.SetSprite (icon + ".png");
            }

            mLabel.SetParent (this);
            mLabel.Text = labelText;
        }
        else
        {
            // An uncollected item shows neither the icon nor the label.
            mIcon.Unparent ();
            mLabel.Unparent ();
        }
    }
}
