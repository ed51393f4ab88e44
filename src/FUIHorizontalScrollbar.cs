/*
 * A horizontal scrollbar node that mirrors and controls an FUIScrollList. HandleUpdate is
 * registered while the node is on stage. Each frame it checks whether the list's scroll x or
 * scroll node width has changed, or whether a refresh was requested. If so, it recolors any arrow
 * buttons and sizes and places the thumb to match how much of the content is visible. Dragging the
 * thumb maps its position back into a list scroll position. The mobile style is fixed to true in
 * the constructor, so the arrow buttons and gutter collider are never built and the bar fades in
 * or out according to ShouldBeVisible.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/**
 *  A UI Scrollbar for FUIScrollList.
 */
public class FUIHorizontalScrollbar : FNode
{
    /**
     * @param name The scrollbar name.
     * @param list The FUIScrollList for this scrollbar to control.
     * @param size The size of the entire scrollbar.
     */
    public FUIHorizontalScrollbar(string name, FUIScrollList list, Vector2 size) : base(name)
    {
        // A scrollbar needs a list; HandleUpdate and the handlers also check for null, but
        // construction asserts on it.
        FAssert.That(list != null, "list == null");

        mList = list;
        mSize = size;

        // The field is readonly and is set only here, so with the value true the desktop-only
        // blocks below never run and mButtonLeft, mButtonRight and mGutterCollider stay null.
        mMobileScrollbarStyle = true;

        // Must be set before CalculateGutterSize, which subtracts the button width in desktop
        // style.
        mButtonSize = FUIHorizontalScrollbar.cDefaultButtonSizeMobile;

        CalculateGutterSize();

        // The thumb starts square at the gutter's height and is widened later by HandleUpdate.
        // With size (200, 16) and zero margins, the gutter is (200, 16) and the thumb starts at
        // (16, 16).
        mThumbSize = new Vector2(mGutterSize.y, mGutterSize.y);
        mButtonScrollAmount = FUIHorizontalScrollbar.cDefaultButtonScrollAmount;

        mGutter = new FSlicedSprite(FUIHorizontalScrollbar.cDefaultGutterSprite);
        mGutter.SetParent(this);
        mGutter.Color = FUIHorizontalScrollbar.cDefaultGutterColor;
        mGutter.DockInside(this, InnerDock.Center, mGutterSize, 0, 0);

        if (!mMobileScrollbarStyle)
        {
            mGutterCollider = new FUICollider("GutterCollider", manuallyActivated : false);
            mGutterCollider.SetParent(mGutter);
            mGutterCollider.AddSignalPress(HandleGutterPress);
            mGutterCollider.ExpandToFill(mGutter, 0f, 0f);
        }

        if (!mMobileScrollbarStyle)
        {
            mButtonLeft = new FUIButton(Name + "ButtonLeft");
            mButtonLeft.SetParent(this);
            mButtonLeft.SetBackground(FUIHorizontalScrollbar.cDefaultButtonLeftSprite);
            mButtonLeft.AddHandleTap(HandleButtonLeft);
            mButtonLeft.DockInside(this, InnerDock.LeftCenter, mButtonSize, 0, 0);

            mButtonRight = new FUIButton(Name + "ButtonRight");
            mButtonRight.SetParent(this);
            mButtonRight.SetBackground(FUIHorizontalScrollbar.cDefaultButtonRightSprite);
            mButtonRight.AddHandleTap(HandleButtonRight);
            mButtonRight.DockInside(this, InnerDock.RightCenter, mButtonSize, 0, 0);
        }

        mThumb = new FUIButton(Name + "Thumb");
        mThumb.SetParent(mGutter);
        mThumb.SetBackground(FUIHorizontalScrollbar.cDefaultThumbSprite);
        mThumb.AddHandleTap(HandleThumbTap);
        mThumb.AddHandleMove(HandleThumbMove);
        mThumb.AddHandleRelease(HandleThumbRelease);
        mThumb.AddHandleCancel(HandleThumbCancel);
        mThumb.DockInside(mGutter, InnerDock.Center, mThumbSize, 0, 0);

        if(mMobileScrollbarStyle)
        {
            // With its collider disabled in mobile style, the thumb only shows the scroll position
            // rather than taking touches.
            mThumb.Collider.Enabled = false;
        }
    }


	public bool UseMobileScrollbarStyle
	{
		get
		{
			return mMobileScrollbarStyle;
		}
	}

    /**
     *  @return The scroll list that this scrollbar is controlling.
     */
    public FUIScrollList List
    {
        get
        {
            return mList;
        }
    }

    /**
     * @return The color of the buttons when disabled.
     */
    public Color ButtonDisabledColor
    {
        get
        {
            return mButtonDisabledColor;
        }

        set
        {
            mButtonDisabledColor = value;
        }
    }


    /// <summary>
    /// Controls the fade in mobile style; CalculateGutterSize resets it, to false in mobile style.
    /// </summary>
    public bool ShouldBeVisible { get; set;}

    /**
     *  @return The default button size.
     */
    public static Vector2 GetButtonSize()
    {
        // Returns the mobile size whatever style the instance uses.
        return FUIHorizontalScrollbar.cDefaultButtonSizeMobile;
    }

    /**
     * Updates scrollbar size and recalculates related var.
     * @param size The new size of the scrollbar.
     */
    public void UpdateSize(Vector2 size)
    {
        // This does not set mUpdateButtons, so the thumb is only re-fitted to the new gutter once
        // the list's scroll x or width changes.
        mSize = size;
        CalculateGutterSize();
        if (mGutter != null)
        {
            mGutter.DockInside(this, InnerDock.Center, mGutterSize, 0, 0);
        }
    }


    /// <summary>
    /// The gutter is the bar's size minus the margins on both sides, and in desktop style minus
    /// both arrow buttons. A bar 200 wide with 32-wide buttons gives a 136-wide gutter in desktop
    /// style and 200 in mobile style.
    /// </summary>
    protected void CalculateGutterSize()
	{
		if(!mMobileScrollbarStyle)
		{
	       mGutterSize = new Vector2(mSize.x - FUIHorizontalScrollbar.cDefaultThumbMargin.x * 2 - mButtonSize.x * 2, mSize.y - FUIHorizontalScrollbar.cDefaultThumbMargin.y * 2);
		   ShouldBeVisible = true;
		}
		else
		{
		   mGutterSize = new Vector2(mSize.x - FUIHorizontalScrollbar.cDefaultThumbMargin.x * 2, mSize.y - FUIHorizontalScrollbar.cDefaultThumbMargin.y * 2);
		   ShouldBeVisible = false;
		}
	}

    public override void HandleAddedToStage()
    {
        base.HandleAddedToStage();

        // Removing first avoids a double registration if the node is added to the stage again;
        // mUpdateButtons forces a full refresh on the next frame.
        Futile.Instance.RemoveSignalUpdate(HandleUpdate);
        Futile.Instance.AddSignalUpdate(HandleUpdate);
        mUpdateButtons = true;
    }

    public override void HandleRemovedFromStage()
    {
        base.HandleRemovedFromStage();

        // Unregisters so a node that is off stage does not keep updating.
        Futile.Instance.RemoveSignalUpdate(HandleUpdate);
    }

    protected override void HandleUpdate()
    {
        base.HandleUpdate();

        if (mList == null)
        {
            return;
        }

		if(mMobileScrollbarStyle)
		{
			if(ShouldBeVisible && Alpha < 1.0f)
			{
				// Alpha moves by deltaTime divided by the duration, so a full fade in takes 0.25 s
				// and a full fade out takes 1 s. At about 60 fps, each frame adds roughly 0.067
				// while fading in.
				float newAlpha = Mathf.Min(Alpha + Time.deltaTime / cScrollBarFadeInDuration, 1.0f);
				Alpha = newAlpha;
			}
			else if(ShouldBeVisible == false && Alpha > 0.0f)
			{
				float newAlpha = Mathf.Max(Alpha - Time.deltaTime / cScrollBarFadeOutDuration, 0.0f);
				Alpha = newAlpha;
			}
		}

        // Did our list move/scroll?
        if (!mUpdateButtons)
        {
            // Only the x axis is compared. If neither the scroll x nor the scroll node width has
            // moved by more than epsilon, the frame is skipped.
            if (Mathf.Abs(mLastScrollPosition.x - mList.ScrollPosition.x) < Mathf.Epsilon && Mathf.Abs(mLastScrollNodeSize.x - mList.ScrollNodeWidth) < Mathf.Epsilon)
            {
                return;
            }
        }
        // These last-seen values feed the change check above on the next frame.
        mLastScrollPosition = mList.ScrollPosition;
        mLastScrollNodeSize.x = mList.ScrollNodeWidth;

        mUpdateButtons = false;

        // Update buttons to reflect max/min scroll position.
        if (mButtonLeft != null)
        {
            // Both buttons are null in mobile style, so the recoloring is skipped there.
            if (mList.IsAtLeft())
            {
                mButtonLeft.Color = mButtonDisabledColor;
            }
            else
            {
                mButtonLeft.Color = Color.white;
            }
        }

        if (mButtonRight != null)
        {
            if (mList.IsAtRight())
            {
                mButtonRight.Color = mButtonDisabledColor;
            }
            else
            {
                mButtonRight.Color = Color.white;
            }
        }

        // Update thumb based on right/left scroll position.
        if (mThumb != null && mList.ScrollNodeWidth > 0 && !mDragging)
        {
            // How many times will the ScrollNode fit into the ListSize?
            float scrollToListRatio = mList.Width / mList.ScrollNodeWidth;

            // The whole list fits, fill the gutter and hide the scrollbar.
            if (scrollToListRatio >= 1.0f)
			{
				// When the content fits, the thumb fills the gutter and the whole scrollbar is
				// hidden.
				mThumbSize.x = mGutterSize.x;
				mThumb.DockInside(mGutter, InnerDock.Center, mThumbSize, 0, 0);
                this.Visible = false;
			}
            else
            {
				this.Visible = true;

                // With a ratio of 0.25 and a 200-wide gutter, the thumb is 50 wide.
                mThumbSize.x = scrollToListRatio * mGutterSize.x;    // Adjust the Thumb to reflect this ratio.

                // Map our scroll node min & max to 0 & 1 respectively (for calculating scrollbar position).
                float scrollMin = -(mList.ScrollNodeWidth - mList.Width) / 2;
                // Worked example with list width 100 and node width 400: scrollMin is -150. A
                // clamped scroll x of -150 gives 0 and x = 150 gives 0.75. Dividing by the full
                // node width keeps the offset between 0 and 150, which is the gutter minus the
                // thumb (200 - 50).
                float normalizedScrollPosition = (Mathf.Clamp(mList.ScrollPosition.x, mList.GetMinScrollX(), mList.GetMaxScrollX()) - scrollMin) / mList.ScrollNodeWidth;

                // Use our normalized scroll position to figure out where the Thumb's x position should be.
                float scrollbarThumbPosition = normalizedScrollPosition * mGutterSize.x;

                // The offset is measured leftward from the gutter's right edge, so a normalized
                // value of 0 puts the thumb at the right.
                mThumb.DockInside(mGutter, InnerDock.RightCenter, mThumbSize, -scrollbarThumbPosition, 0);
            }
        }

        // Marks this node and its children dirty so the new colors, sizes and positions are
        // redrawn.
        MarkDirtyRecursive();
    }

    /* Event handlers. */
    protected void HandleButtonLeft(FUIButton button, FTouch touch)
    {
        // Nothing happens at the left end. Otherwise the list steps left by mButtonScrollAmount
        // (40 by default), and mUpdateButtons forces a recolor next frame.
        if (mList == null || mList.IsAtLeft())
        {
            return;
        }

        FApp.SoundManager.PlaySoundSet("UIButton");

        mList.ScrollLeft(mButtonScrollAmount);
        mUpdateButtons = true;
    }

    protected void HandleButtonRight(FUIButton button, FTouch touch)
    {
        if (mList == null || mList.IsAtRight())
        {
            return;
        }

        FApp.SoundManager.PlaySoundSet("UIButton");

        mList.ScrollRight(mButtonScrollAmount);
        mUpdateButtons = true;
    }

    protected void HandleThumbTap(FUIButton button, FTouch touch)
    {
        if (mList == null || mThumb == null)
        {
            return;
        }

        // Stores where in the thumb the touch landed; HandleThumbMove subtracts it so the thumb
        // does not jump to center under the finger.
        mDragOffset = mThumb.GlobalToLocal(touch.Position);
        mDragging = true;
    }

    public void PageRight()
    {
        if (mList == null || mList.IsAtRight())
            return;

        // Pages by one visible list width.
        mList.ScrollRight(mList.Width);
    }

    public void PageLeft()
    {
        if (mList == null || mList.IsAtLeft())
            return;

        mList.ScrollLeft(mList.Width);
    }

    protected void HandleGutterPress(FUICollider collider, FTouch touch)
    {
        if(mThumb != null)
        {
            // A press on the gutter beyond either side of the thumb pages the list toward that
            // side; a press on the thumb itself does nothing here.
            Vector2 localTouchPos = GlobalToLocal(touch.Position);
            if(localTouchPos.x > mThumb.Extents.xMax)
            {
                PageRight();
            }
            else if(localTouchPos.x < mThumb.Extents.xMin)
            {
                PageLeft();
            }
        }
    }

    protected void HandleThumbMove(FUIButton button, FTouch touch)
    {
        if (mList == null || mThumb == null)
        {
            return;
        }

        if (!mDragging)
        {
            return;
        }

        // Thumb must be collapsed because mGutterSize.x is 0, bail.
        if (mGutterSize.x < Mathf.Epsilon)
        {
            return;
        }

        // Scroll minimum of 0, bail.
        if (mList.GetMinScrollX() == 0)
        {
            // Also ends the drag, so HandleUpdate resumes positioning the thumb.
            mDragging = false;
            return;
        }

        Vector2 touchPos = GlobalToLocal(touch.Position);

        // Only x matters; y is zeroed below.
        var newThumbPos = touchPos - mDragOffset;


        // Max and min our thumb positions so that they don't go off the scrollbar gutter.
        float maxThumbPosition = mGutterSize.x / 2.0f + mThumbSize.x / 2.0f;
        // With a 200-wide gutter and a 50-wide thumb, the thumb center is clamped to the range
        // -125 to 125.
        float minThumbPosition = -mGutterSize.x / 2.0f - mThumbSize.x / 2.0f;

        newThumbPos.x = Mathf.Clamp(newThumbPos.x, minThumbPosition, maxThumbPosition);
        newThumbPos.y = 0;
        mThumb.Position = newThumbPos;

        // Normalized [0, 1] position of the thumb.
        float normalizedThumbPosition = (newThumbPos.x - maxThumbPosition) / (minThumbPosition - maxThumbPosition);
        float newScrollPosition = normalizedThumbPosition * (mList.GetMaxScrollX() - mList.GetMinScrollX()) + mList.GetMinScrollX();
        mList.SetScrollPosition(new Vector2(newScrollPosition, 0));

        // Update thumb position so we clamp.
        float scrollMin = -(mList.ScrollNodeWidth - mList.Width) / 2.0f;
        // Recomputes the thumb's position from the list's clamped scroll x, as HandleUpdate does,
        // replacing the raw position set above.
        float normalizedScrollPosition = (Mathf.Clamp(mList.ScrollPosition.x, mList.GetMinScrollX(), mList.GetMaxScrollX()) - scrollMin) / mList.ScrollNodeWidth;
        float scrollbarThumbPosition = normalizedScrollPosition * mGutterSize.x;

		mThumb.DockInside(mGutter, InnerDock.RightCenter, mThumbSize, -scrollbarThumbPosition, 0);
	}

    protected void HandleThumbRelease(FUIButton button, FTouch touch)
    {
        // Releasing or cancelling ends the drag, which lets HandleUpdate position the thumb again.
        mDragging = false;
    }

    protected void HandleThumbCancel(FUIButton button, FTouch touch)
    {
        mDragging = false;
    }

    /* Members. */
    protected FUIScrollList mList;

    protected FUIButton mButtonLeft;
    protected FUIButton mButtonRight;
    protected FUIButton mThumb;
    protected FSlicedSprite mGutter;

    protected Vector2 mSize = Vector2.zero;
    protected Vector2 mButtonSize = Vector2.zero;
    protected Vector2 mGutterSize = Vector2.zero;
    protected Vector2 mThumbSize = Vector2.zero;
    /// <summary>
    /// Distance the list moves for each arrow-button tap.
    /// </summary>
    protected float mButtonScrollAmount = cDefaultButtonScrollAmount;
    /// <summary>
    /// Color applied to an arrow button when the list is already at that end.
    /// </summary>
    protected Color mButtonDisabledColor = new Color(0.3f, 0.3f, 0.3f);

    /// <summary>
    /// When true, the next HandleUpdate refreshes even if the list has not moved.
    /// </summary>
    protected bool mUpdateButtons = false;

    protected Vector2 mLastScrollPosition = Vector2.zero;
    /// <summary>
    /// Only x is used; it holds the last seen scroll node width.
    /// </summary>
    protected Vector2 mLastScrollNodeSize = Vector2.zero;

    protected bool mDragging = false;
    protected Vector2 mDragOffset = new Vector2(0.0f, 0.0f);

    protected readonly bool mMobileScrollbarStyle = false;

    protected FUICollider mGutterCollider;

    private static readonly Color cDefaultGutterColor = new Color(1.0f, 1.0f, 1.0f, 0.8f);

    /// <summary>
    /// Zero margins make the gutter the same size as the bar in mobile style.
    /// </summary>
    private static readonly Vector2 cDefaultThumbMargin = new Vector2(0.0f, 0.0f);
    public static readonly Vector2 cDefaultButtonSizeDesktop = new Vector2(32, 32);
    public static readonly Vector2 cDefaultButtonSizeMobile = new Vector2(32.0f, 16.0f);

    private const string cDefaultGutterSprite = "ScrollBarGutter.png";
    private const string cDefaultThumbSprite = "ScrollBarPip.png";
    private const string cDefaultButtonLeftSprite = "ScrollArrowLeft.png";
    private const string cDefaultButtonRightSprite = "ScrollArrowRight.png";

    private const float cDefaultButtonScrollAmount = 40.0f;

	/// <summary>
	/// Fade durations in seconds, used to scale Time.deltaTime in HandleUpdate.
	/// </summary>
	private const float cScrollBarFadeInDuration = 0.25f;
	private const float cScrollBarFadeOutDuration = 1.0f;

}
