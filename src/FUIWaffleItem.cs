/*
 * Shows one waffle slot of a collectible grid, drawn with the HUDEggo sprites: when collected, the
 * icon, or its selected variant; otherwise a gray 1-based number. Both children are attached in
 * the constructor, and the closing UpdateStatus call keeps only the one that matches the flags. A
 * release reports the slot index to the owner's callback, but only for collected waffles.
 */
using System;
using UnityEngine;

public class FUIWaffleItem : FUIScrollListItem 
{
    protected FUICollider mCollider;
    protected FSprite mIcon;
    protected FLabel mLabel;
    /// <summary>
    /// Called with Index on release of a collected waffle; it may be null.
    /// </summary>
    protected Action<int> mOnRelease;

    public FUIWaffleItem (int index, bool collected, bool selected, Action<int> onRelease)
    {
        Index = index;
        Name = "Waffle." + Index;
        Collected = collected;
        Selected = selected;

        mOnRelease = onRelease;

        mCollider = new FUICollider (Name + ".Collider");
        mCollider.SetParent (this);
        mCollider.AddSignalRelease (HandleRelease, 40f);
        mCollider.ExpandToFill (this);

        mIcon = new FSprite (Name + ".StateIcon", "HUDEggo.png");
        mIcon.ExpandToFill (this);
        mIcon.SetParent (this);

        // The number is 1-based, so index 9 reads "10".
        mLabel = new FLabel (Name + ".Title", "DefaultStyle", Convert.ToString (index + 1), 24);
        mLabel.ShrinkToFitContainer (true);
        mLabel.Color = FColorNames.Get ("DarkGray");
        mLabel.ExpandToFill (this);
        mLabel.SetParent (this);

        Layout ();
        MarkDirtyRecursive ();
        // Sets the initial display from the constructor flags, so it must run after both children
        // exist.
        UpdateStatus (Collected, Selected);
    }

    public int Index { get; protected set; }
    public bool Collected { get; protected set; }
    public bool Selected { get; protected set; }

    /// <summary>
    /// Passes the scroll list's container collider on to this item's collider.
    /// </summary>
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
        // Releases on uncollected waffles do nothing; otherwise the button sound plays before the
        // callback.
        if (!Collected)
            return;

        FApp.SoundManager.PlaySoundSet ("UIButton");

        if (mOnRelease != null)
            mOnRelease (Index);
    }

    public void UpdateStatus (bool collected, bool selected)
    {
        Collected = collected;
        Selected = selected;

        // Collected waffles show only the icon, uncollected ones only their number; selection
        // changes only the sprite.
        if (Collected)
        {
            mIcon.SetParent (this);

            if (Selected)
            {
                mIcon.SetSprite ("HUDEggo.Selected.png");
            }
            else
            {
                mIcon.SetSprite ("HUDEggo.png");
            }

            mLabel.Unparent ();
        }
        else
        {
            mIcon.Unparent ();
            mLabel.SetParent (this);
        }
    }
}
