/*
 * Turns a list entry into a button that reports its stored index to a callback on release.
 * Initialize can be called again to reuse the item: the button and selection sprite are made only
 * once, while the size, backgrounds and callback are updated. Select swaps the button art between
 * the normal and selected backgrounds and shows a slightly larger square behind the button while
 * selected.
 */
using System;
using UnityEngine;

public class FUIScrollListItemButton : FUIScrollListItem
{
    protected FUIButton mButton;
    /// <summary>
    /// Stays -1 until Initialize and is the value passed to the callback.
    /// </summary>
    protected int mIndex = -1;
    protected System.Action<int, FTouch> mButtonAction;
    protected bool mSelected;
    protected FSprite mSelectionBackground;

    protected Vector2 mVisualSize = Vector2.zero;
    protected Vector2 mMargin = Vector2.zero;
    protected string mBackground = string.Empty;
    protected string mSelectedBackground = string.Empty;

    public FUIScrollListItemButton(string name)
    {
        Name = name;
    }

    public FUIButton Button 
    {
        get { return mButton; }
    }

    public int Index 
    {
        get { return mIndex; }
    }

    public FUICollider Collider 
    {
        get { return mButton.Collider; }
    }

    public virtual bool Initialize(
        int index,
        Vector2 size,
        Vector2 margin,
        string background,
        string selectedBackground,
        System.Action<int, FTouch> buttonAction)
    {
        mIndex = index;
        ItemSize = size;
        mMargin = margin;
        // Visual size is the item size less the margin on both sides; e.g. 100 by 60 with a 5 by 5
        // margin gives 90 by 50.
        mVisualSize = new Vector2(size.x - (2.0f * margin.x), size.y - (2.0f * margin.y));

        if (buttonAction != null)
        {
            // Removing before adding keeps the same callback from being attached twice when
            // Initialize is called again.
            mButtonAction -= buttonAction;
            mButtonAction += buttonAction;
        }

        mBackground = background;
        mSelectedBackground = selectedBackground;

        if (mSelectionBackground == null)
        {
            mSelectionBackground = new FSprite("BlackSquare.png");
            mSelectionBackground.SetParent(this);
        }
        // The selection square overhangs the item by 6 units on each side; e.g. a 100 by 60 item
        // gets a 112 by 72 square, hidden until Select(true).
        mSelectionBackground.DockInside(this, CenterDock.Center, mItemSize.x + 12.0f, mItemSize.y + 12.0f);
        mSelectionBackground.Visible = false;

        // Button name is the item name with the index from the first Initialize appended.
        bool createButton = mButton == null;
        if (createButton)
        {
            // The index from this first call stays in the button name even if later calls pass
            // another index.
            mButton = new FUIButton(Name + index);
            mButton.SetParent(this);
        }
        if (!string.IsNullOrEmpty(mBackground))
        {
            mButton.SetBackground(mBackground);
        }
        mButton.DockInside(this, CenterDock.Center, ItemSize);

        // The release handler is attached only when the button is created, so re-initialising
        // doesn't stack handlers.
        if (createButton)
        {
            mButton.AddHandleRelease(HandleButton);
        }
        mButton.ScalePressed = 1.0f;

        return true;
    }

    public override void SetParentContainerCollider(FUICollider parentCollider)
    {
        if (mButton != null && mButton.Collider != null)
        {
            mButton.Collider.SetParentContainerCollider(parentCollider);
        }
    }

    public override void Select(bool v, bool force = false)
    {
        if (mButton == null)
        {
            return;
        }

        // Repeating the current state is skipped unless force is set, which lets a caller reapply
        // the art.
        if (v == mSelected && !force)
        {
            return;
        }

        // Selecting with no selected background falls back to the normal background when one is
        // set.
        if (v && !string.IsNullOrEmpty(mSelectedBackground))
        {
            mButton.SetBackground(mSelectedBackground);
        }
        else if(!string.IsNullOrEmpty(mBackground))
        {
            mButton.SetBackground(mBackground);
        }

        mSelected = v;

        if (mSelectionBackground != null)
        {
            mSelectionBackground.Visible = mSelected;
        }

        MarkDirtyRecursive();
    }

    protected void HandleButton(FUIButton button, FTouch touch)
    {
        if (mButtonAction != null)
        {
            // The index stored at Initialize lets one callback serve every item in the list.
            mButtonAction(mIndex, touch);
        }
    }

    public override bool IsMouseOver()
    {
        if (mButton != null && mButton.Collider.ContainsPoint(Futile.GetMousePosition(), null))
        {
            return true;
        }

        return false;
    }

    public override bool IsMouseOver(Vector2 mousePos)
    {
        if (mButton != null && mButton.Collider.ContainsPoint(mousePos, null))
        {
            return true;
        }
        
        return false;
    }

    public static Vector2 cNewTextSize = new Vector2(72, 40);
    public static Vector2 cQualityIconSize = new Vector2(36, 36);
    public static Vector2 cQualityIconOffset = new Vector2(8, 8);
}
