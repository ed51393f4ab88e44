/*
 * Shows one heart-piece slot in a grid, as the heart icon once collected or as a gray 1-based
 * number before that. The constructor attaches both children and then calls UpdateStatus, which
 * keeps only the one that matches Collected. Unlike the other collectible items, it takes no
 * callback and has no selected sprite.
 */
using System;
using UnityEngine;

public class FUIHeartPieceItem : FUIScrollListItem 
{
    protected FUICollider mCollider;
    protected FSprite mIcon;
    protected FLabel mLabel;

    public FUIHeartPieceItem (int index, bool collected)
    {
        Index = index;
        Name = "HeartPiece." + Index;
        Collected = collected;

        mCollider = new FUICollider (Name + ".Collider");
        mCollider.SetParent (this);
        mCollider.AddSignalRelease (HandleRelease, 40f);
        mCollider.ExpandToFill (this);

        mIcon = new FSprite (Name + ".StateIcon", "HUDHeartPiece.png");
        mIcon.ExpandToFill (this);
        mIcon.SetParent (this);

        // Text is index + 1, so the first piece is labelled "1".
        mLabel = new FLabel (Name + ".Title", "DefaultStyle", Convert.ToString (index + 1), 24);
        mLabel.ShrinkToFitContainer (true);
        mLabel.Color = FColorNames.Get ("DarkGray");
        mLabel.ExpandToFill (this);
        mLabel.SetParent (this);

        Layout ();
        MarkDirtyRecursive ();
        // Detaches the child that does not match the initial collected flag.
        UpdateStatus (Collected);
    }

    public int Index { get; protected set; }
    public bool Collected { get; protected set; }
    public bool IsSelected { get; protected set; }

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
    }

    /// <summary>
    /// Only records the selection flag; the icon does not change.
    /// </summary>
    public override void Select (bool v, bool force = false)
    {
        IsSelected = v;
    }

    public void UpdateStatus (bool collected)
    {
        Collected = collected;

        // The icon and the number label are never attached at the same time after this runs.
        if (Collected)
        {
            mIcon.SetParent (this);
            mLabel.Unparent ();
        }
        else
        {
            mIcon.Unparent ();
            mLabel.SetParent (this);
        }
    }
}
