/// <summary>
/// Draws a vertical scrollbar for an FUIScrollList: a gutter sprite, a thumb button parented to the
/// gutter, and optional up and down arrow buttons. While the node is on stage, HandleUpdate runs
/// each frame from Futile's update signal. It polls the list's scroll position and content height,
/// tints each arrow button at its end of travel, and sizes and docks the thumb in proportion to how
/// much of the content is visible. Dragging the thumb turns its position into a scroll position
/// through SetScrollPosition. Presses on the gutter page by one list height. In mobile style the
/// bar fades its alpha toward ShouldBeVisible and the thumb takes no touches.
/// </summary>
public class FUIScrollbar : FNode
{
	/// <summary>
	/// The gutter is tinted white at 80% alpha.
	/// </summary>
	private static readonly UnityEngine.Color cDefaultGutterColor = new UnityEngine.Color(1, 1, 1, 0.8f);
	/// <summary>
	/// With a zero margin the gutter takes the full bar width, and its full height less any arrow
	/// buttons.
	/// </summary>
	private static readonly UnityEngine.Vector2 cDefaultThumbMargin = new UnityEngine.Vector2(0, 0);
	
	public static readonly UnityEngine.Vector2 cDefaultButtonSizeDesktop = new UnityEngine.Vector2(32, 32);
	/// <summary>
	/// GetButtonSize returns this mobile size whichever style an instance uses.
	/// </summary>
	public static readonly UnityEngine.Vector2 cDefaultButtonSizeMobile = new UnityEngine.Vector2(16, 32);
	
	private const string cDefaultGutterSprite = "ScrollBarGutter.png";
	private const string cDefaultThumbSprite = "ScrollBarPip.png";
	private const string cDefaultButtonUpSprite = "ScrollArrowUp.png";
	private const string cDefaultButtonDownSprite = "ScrollArrowDown.png";
	
	/// <summary>
	/// Distance the list scrolls for each tap on an arrow button.
	/// </summary>
	private const float cDefaultButtonScrollAmount = 40;
	/// <summary>
	/// Fade durations are in seconds, and each frame moves alpha by deltaTime divided by the
	/// duration; at 60 fps a 0.25 s fade-in steps about 0.067 per frame.
	/// </summary>
	private const float cScrollBarFadeInDuration = 0.25f;
	private const float cScrollBarFadeOutDuration = 1; 
	
	protected FUIScrollList mList;
	protected FUIButton mButtonUp;
	protected FUIButton mButtonDown;
	protected FUIButton mThumb;
	protected FSlicedSprite mGutter;

	protected UnityEngine.Vector2 mSize = UnityEngine.Vector2.zero;
	protected UnityEngine.Vector2 mButtonSize = UnityEngine.Vector2.zero;
	protected UnityEngine.Vector2 mGutterSize = UnityEngine.Vector2.zero;
	protected UnityEngine.Vector2 mThumbSize = UnityEngine.Vector2.zero;
	protected float mButtonScrollAmount = cDefaultButtonScrollAmount;
	protected UnityEngine.Color mButtonDisabledColor = new UnityEngine.Color(0.3f, 0.3f, 0.3f);
	/// <summary>
	/// Together with mLastScrollNodeSize, this caches what HandleUpdate last saw, so frames where
	/// the list has not changed can skip the relayout.
	/// </summary>
	protected UnityEngine.Vector2 mLastScrollPosition = UnityEngine.Vector2.zero;
	protected UnityEngine.Vector2 mLastScrollNodeSize = UnityEngine.Vector2.zero;
		
	/// <summary>
	/// Set when a refresh must happen on the next HandleUpdate even if the list looks unchanged,
	/// such as after an arrow scroll or being added to stage.
	/// </summary>
	protected bool mUpdateButtons = false;
	protected bool mDragging = false;
	/// <summary>
	/// Where the touch hit the thumb, in thumb-local coordinates.
	/// </summary>
	protected UnityEngine.Vector2 mDragOffset = new UnityEngine.Vector2(0, 0);
	
	protected readonly bool mMobileScrollbarStyle;
	protected FUICollider mGutterCollider;
	
	public FUIScrollbar (string name, FUIScrollList list, UnityEngine.Vector2 size) : base(name)
	{
		FAssert.That(list != null, "list == null");
		mList = list;
		mSize = size;


			// The style flag is readonly, so this is the only place it is set; it decides the
			// gutter size and which child nodes get built.
			mMobileScrollbarStyle = true;
			mButtonSize = cDefaultButtonSizeMobile;
		
		
		// Runs after mButtonSize is set, because in desktop style the gutter height subtracts two
		// button heights.
		CalculateGutterSize();
		
		// The thumb starts square at the gutter width; HandleUpdate replaces its height once the
		// list has content.
		mThumbSize = new UnityEngine.Vector2(mGutterSize.x, mGutterSize.x);
		mButtonScrollAmount = cDefaultButtonScrollAmount;
		
		mGutter = new FSlicedSprite(cDefaultGutterSprite);
		mGutter.SetParent(this);
		mGutter.Color = cDefaultGutterColor;
		
		// Sizes.
		mGutter.DockInside(this, InnerDock.Center, mGutterSize, 0, 0);
		
		// The gutter collider, used for paging, exists only in desktop style, so HandleGutterPress
		// never fires in mobile style.
		if (!mMobileScrollbarStyle)
		{
			mGutterCollider = new FUICollider("GutterCollider", false);
			mGutterCollider.SetParent(mGutter);
			mGutterCollider.AddSignalPress(HandleGutterPress);
			mGutterCollider.ExpandToFill(mGutter, 0, 0);
		}
		
		if (!mMobileScrollbarStyle)
		{
			mButtonUp = new FUIButton(Name + "ButtonUp");
			mButtonUp.SetParent(this);
			mButtonUp.SetBackground(cDefaultButtonUpSprite);
			mButtonUp.AddHandleTap(HandleButtonUp);
			mButtonUp.DockInside(this, InnerDock.Top, mButtonSize, 0, 0);
			
			mButtonDown = new FUIButton(Name + "ButtonDown");
			mButtonDown.SetParent(this);
			mButtonDown.SetBackground(cDefaultButtonDownSprite);
			mButtonDown.AddHandleTap(HandleButtonDown);
			mButtonDown.DockInside(this, InnerDock.Bottom, mButtonSize, 0, 0);
		}
		
		mThumb = new FUIButton(Name + "Thumb");
		// Parenting the thumb to the gutter makes its docking and Position relative to the gutter,
		// not to the whole bar.
		mThumb.SetParent(mGutter);
		mThumb.SetBackground(cDefaultThumbSprite);
		mThumb.AddHandleTap(HandleThumbTap);
		mThumb.AddHandleMove(HandleThumbMove);
		mThumb.AddHandleRelease(HandleThumbRelease);
		mThumb.AddHandleCancel(HandleThumbCancel);
		mThumb.DockInside(mGutter, InnerDock.Center, mThumbSize, 0, 0);		
		
		if (this.UseMobileScrollbarStyle)
		{
			// In mobile style the thumb only shows position and cannot be dragged.
			mThumb.Collider.Enabled = false;
		}
	}

	public bool UseMobileScrollbarStyle
	{
		get { return mMobileScrollbarStyle; }
	}
	public FUIScrollList List
	{
		get { return mList; }
	}
	public UnityEngine.Color ButtonDisabledColor
	{
		get { return mButtonDisabledColor; }
		set { mButtonDisabledColor = value; }
	}

	/// <summary>
	/// In mobile style HandleUpdate fades toward this flag; CalculateGutterSize overwrites it on
	/// each call.
	/// </summary>
	public bool ShouldBeVisible { get; set; }
	
	
	public static UnityEngine.Vector2 GetButtonSize() { return cDefaultButtonSizeMobile; }

		/// <summary>
		/// Re-docks the gutter at the new size but leaves the thumb alone; the thumb is resized
		/// only when HandleUpdate next sees the list change.
		/// </summary>
		public void UpdateSize(UnityEngine.Vector2 size)
		{
				mSize = size;
				this.CalculateGutterSize();

				if (this.mGutter != null)
				{
						this.mGutter.DockInside(this, InnerDock.Center, this.mGutterSize, 0f, 0f);
				}
		}


	protected void CalculateGutterSize()
	{
		if (!this.mMobileScrollbarStyle)
		{
			// Example: size (16, 300) with 32-high buttons gives a gutter of 16 by 300 − 64 = 236.
			mGutterSize = new UnityEngine.Vector2(mSize.x - cDefaultThumbMargin.x * 2, mSize.y - mButtonSize.y * 2 - cDefaultThumbMargin.y * 2);
			
			ShouldBeVisible = true;
		}
		else
		{
			mGutterSize = new UnityEngine.Vector2(mSize.x - cDefaultThumbMargin.x * 2, mSize.y - cDefaultThumbMargin.y * 2);

				// Resetting to false makes a mobile bar fade out after each resize until a caller
				// sets ShouldBeVisible again.
				ShouldBeVisible = false;
		}
	}

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
		
		// Removing before adding keeps the handler from being registered twice if the node is
		// added to stage more than once.
		Futile.Instance.RemoveSignalUpdate(HandleUpdate);
		Futile.Instance.AddSignalUpdate(HandleUpdate);
		
		// Forces a full refresh on the first update after joining the stage.
		mUpdateButtons = true;
	}
	
	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();
		
		Futile.Instance.RemoveSignalUpdate(HandleUpdate);
	}

	protected override void HandleUpdate()
	{
		base.HandleUpdate();
		
		if (mList == null) 
		{
			return;
		}

		if (this.mMobileScrollbarStyle)
		{
			if (this.ShouldBeVisible)
			{
				if (this.Alpha < 1)
				{
					// Alpha is clamped to 1 going up here, and to 0 going down in the branch
					// below.
					float alpha = UnityEngine.Mathf.Min(this.Alpha + (UnityEngine.Time.deltaTime / FUIScrollbar.cScrollBarFadeInDuration), 1);
					this.Alpha = alpha;
				}
			}
			else
			{
				if (this.Alpha > 0)
				{
					float alpha = UnityEngine.Mathf.Max(this.Alpha - (UnityEngine.Time.deltaTime / FUIScrollbar.cScrollBarFadeOutDuration), 0);
					this.Alpha = alpha;
				}
			}
		}

		if (!mUpdateButtons)
		{
			// When neither the vertical scroll position nor the content height has moved by more
			// than Epsilon, there is nothing to relayout.
			if (UnityEngine.Mathf.Abs(mLastScrollPosition.y - mList.ScrollPosition.y) < UnityEngine.Mathf.Epsilon && 
			    UnityEngine.Mathf.Abs(mLastScrollNodeSize.y - mList.ScrollNodeHeight) < UnityEngine.Mathf.Epsilon)
			{
				return;
			}
		}
		
		mLastScrollPosition = mList.ScrollPosition;
		mLastScrollNodeSize.y = mList.ScrollNodeHeight;
		
		mUpdateButtons = false;
		
		if (mButtonUp != null)
		{
			if (mList.IsAtTop())
			{
				mButtonUp.Color = mButtonDisabledColor;
			}
			else
			{
				mButtonUp.Color =  UnityEngine.Color.white;
			}
		}
		
		if (mButtonDown != null)
		{	
			if (mList.IsAtBottom())
			{
				mButtonDown.Color = mButtonDisabledColor;
			}
			else
			{
				mButtonDown.Color = UnityEngine.Color.white;
			}
		}
		
		// The height check guards the division below against an empty list.
		if (mThumb != null && mList.ScrollNodeHeight > 0)
		{
			// While dragging, HandleThumbMove places the thumb itself, so it is not repositioned
			// here.
			if (!mDragging)
			{
				// The visible fraction of the content: a 200-high list over 800 of content gives
				// 0.25, and a thumb a quarter of the gutter height.
				float fraction = mList.Height / mList.ScrollNodeHeight;
				
				if (fraction >= 1.0f)
				{
					mThumbSize.y = mGutterSize.y;						
					mThumb.DockInside(mGutter, InnerDock.Center, mThumbSize, 0, 0);
					// When all the content fits, the whole scrollbar is hidden.
					Visible = false;
				}
				else
				{
					Visible = true;

						mThumbSize.y = fraction * mGutterSize.y;

					// Worked example: content 800, list 200, gutter 236, so moveableHeight = -300
					// and the thumb is 59 high. A scroll y of -300 gives a top offset of 0; a y of
					// 300 gives 600/800 = 0.75, an offset of -177, and a thumb bottom at 236.
					float moveableHeight = -(mList.ScrollNodeHeight - mList.Height) / 2;
						// Clamping to the list's scroll range keeps overscroll from pushing the
						// thumb out of the gutter.
						float thumbHeight = (UnityEngine.Mathf.Clamp(mList.ScrollPosition.y, mList.GetMinScrollY(), mList.GetMaxScrollY()) - moveableHeight) / mList.ScrollNodeHeight;
						
						float dockableHeight = thumbHeight * mGutterSize.y;

					mThumb.DockInside(mGutter, InnerDock.Top, mThumbSize, 0, -dockableHeight);
				}
			}
		}
		
		// Marks this node and its children to redraw after their colors and docking changed.
		MarkDirtyRecursive();
	}

	protected void HandleButtonUp(FUIButton button, FTouch touch)
	{
		if (mList != null && !mList.IsAtTop())
		{
			// The click sound plays only when a scroll actually happens, not when the button is
			// already at its end.
			FApp.SoundManager.PlaySoundSet("UIButton");
			mList.ScrollUp(mButtonScrollAmount);
			mUpdateButtons = true;
		}
	}
	
	protected void HandleButtonDown(FUIButton button, FTouch touch)
	{			
		if (mList != null && !mList.IsAtBottom())
		{
			FApp.SoundManager.PlaySoundSet("UIButton");
			mList.ScrollDown(mButtonScrollAmount);
			mUpdateButtons = true;
		}
	}
	
	protected void HandleThumbTap(FUIButton button, FTouch touch)
	{					
		if (mList == null || mThumb == null) {
			return;
		}
		
		// Stored so that later moves keep the same grip point on the thumb instead of jumping its
		// origin to the touch.
		mDragOffset = mThumb.GlobalToLocal(touch.Position);		
		mDragging = true;
	}

	public void PageUp()
	{
		if (mList != null && !mList.IsAtTop())
		{
			// One page is one list height.
			mList.ScrollUp(mList.Height);
		}
	}

	public void PageDown()
	{
		if (mList != null && !mList.IsAtBottom())
		{
			mList.ScrollDown(mList.Height);
		}
	}
	
	protected void HandleGutterPress(FUICollider collider, FTouch touch)
	{					
		if (this.mThumb != null)
		{
			UnityEngine.Vector2 localPosition = this.GlobalToLocal(touch.Position);
			
			// A press above the thumb's top pages up, a press below its bottom pages down, and a
			// press on the thumb does nothing.
			if (localPosition.y > this.mThumb.Extents.yMax)
			{
				this.PageUp();
			}
			else
			{
				if (localPosition.y < this.mThumb.Extents.yMin)
				{
					this.PageDown();
				}
			}
		}
	}
	
	protected void HandleThumbMove(FUIButton button, FTouch touch)
	{
		if (mList == null || mThumb == null) { return; }
		if (!mDragging) {return;}
		// Prevents a zero-range drag mapping when the gutter has no height.
		if (mGutterSize.y < UnityEngine.Mathf.Epsilon) { return; }
		
		// A minimum scroll of zero is taken as nothing to scroll, and the drag is dropped.
		if (mList.GetMinScrollY() == 0.0f)
		{
			mDragging = false;
			return;
		}
		
		UnityEngine.Vector2 thumbPos = GlobalToLocal(touch.Position);		
		UnityEngine.Vector2 relativePos = thumbPos - mDragOffset;
		// These bounds keep the thumb's centre inside the gutter: with gutter 236 and thumb 59
		// they are +88.5 and -88.5, and the top maps to fraction 0, the first scroll position.
		float upBound = mGutterSize.y / 2.0f - mThumbSize.y / 2.0f;
		float downBound = -mGutterSize.y / 2.0f + mThumbSize.y / 2.0f;
		relativePos.x = 0;		
		relativePos.y = UnityEngine.Mathf.Clamp(relativePos.y, downBound, upBound);									
		mThumb.Position = relativePos;

		// Amount down scroll area.
		float fraction = 1.0f - (relativePos.y - downBound) / (upBound - downBound);

		// List can scroll a negative amount.
		float value = fraction * (mList.GetMaxScrollY() - mList.GetMinScrollY()) + mList.GetMinScrollY();

		// The list may clamp this, so the thumb is re-docked below from the position the list
		// actually took.
		mList.SetScrollPosition(new UnityEngine.Vector2(0, value));

		// Now set the thumb from the list position, not the relativePos calculated above.
		// This occurs because the drag moves the entire thumb, and we only prevent it from over traveling.
		// Here, we set it from the list's position so it's clamped in the exact same way as when the user
		// scrolls with the wheel/mouse.
		float moveableHeight = -(mList.ScrollNodeHeight - mList.Height) / 2;
		float thumbHeight = (mList.ScrollPosition.y - moveableHeight) / mList.ScrollNodeHeight;
		float dockableHeight = thumbHeight * mGutterSize.y;
		
		mThumb.DockInside(mGutter, InnerDock.Top, mThumbSize, 0, -dockableHeight);
	}
	
	protected void HandleThumbRelease(FUIButton button, FTouch touch)
	{
		// Clearing the flag lets HandleUpdate resume placing the thumb from the list.
		mDragging = false;
	}
	
	protected void HandleThumbCancel(FUIButton button, FTouch touch)
	{
		// A cancel ends the drag in the same way as a release.
		mDragging = false;		
	}
}
