/*
 * Implements a button whose Checked state flips on each enabled touch release. When checked it
 * shows mForeground; otherwise it shows mForegroundUnchecked. Its press, release and cancel
 * overrides tint and scale the unchecked foreground along with the background and foreground.
 * Setting Checked to a new value updates visibility and raises mHandleCheckedChanged. A new button
 * starts out checked.
 */
using System;

public class FUIToggleButton : FUIButton
{
	protected FSlicedSprite mForegroundUnchecked;
	protected bool mChecked;
	
	public FUIToggleButton() : this(String.Empty){}	
	public FUIToggleButton(string name) : base(name)
	{
		// Until SetForegroundUnchecked runs, only the normal foreground's visibility is switched.
		mChecked = true;
	}
	
	public bool Checked
	{
		get { return mChecked; }
		set 
		{ 
			// Setting the same value is a no-op and raises no event.
			if (mChecked == value) { return; }
			
			mChecked = value; 
			
			SetToggleVisibility();			
			
			if (mHandleCheckedChanged != null) 
			{
				mHandleCheckedChanged(this);
			}
		}
	}
	
	public void SetText(string text, string font, float pointSize, bool labelOnLeft, float offset = 0.0f)
	{
		base.SetText(text, font, pointSize, 3);
		
		// mLabel is created by the base SetText, so SetText has to run before SetTextColor as
		// well.
		float textWidth = mLabel.TextWidth;
		
		if (labelOnLeft)
		{
			// The label spans its text width beside the button's left edge, shifted by offset, and
			// fills the button's height.
			mLabel.DockCustom(this, HorizSide.Left, -textWidth + offset, this,
			                         HorizSide.Left, offset, this, VertSide.Bottom, 0, this, VertSide.Top, 0);
		}
		else
		{
			mLabel.DockCustom(this, HorizSide.Right, offset, this,
			                         HorizSide.Right, textWidth + offset, this, VertSide.Bottom, 0, this, VertSide.Top, 0);
		}
	}
	
	public void SetTextColor(UnityEngine.Color col)
	{
		mLabel.Color = col;
	}
	
	public void SetForegroundUnchecked(string foreground)
	{
		if (!String.IsNullOrEmpty(foreground))
		{
			if (mForegroundUnchecked == null)
			{
				mForegroundUnchecked = new FSlicedSprite(foreground);
				mForegroundUnchecked.SetParent(this);
				mForegroundUnchecked.ExpandToFill(this);	
			}
			else 
			{
				mForegroundUnchecked.SetSprite(foreground);
			}
			
			// The unchecked foreground takes the normal foreground tint, so both states look alike
			// apart from the image.
			mForegroundUnchecked.Color = ForegroundColorNormal;
			SetToggleVisibility();			
		}
	}
	
	public void SetToggleVisibility()
	{
		if (mChecked)
		{
			if (mForeground != null)
			{
				mForeground.Visible = true;
			}			
			
			if (mForegroundUnchecked != null)
			{
				mForegroundUnchecked.Visible = false;
			}
		}
		else 
		{
			if (mForeground != null)
			{
				mForeground.Visible = false;
			}			
			
			if (mForegroundUnchecked != null)
			{
				mForegroundUnchecked.Visible = true;
			}
		}
	}
	
	public override void HandleTouchBegin(FUICollider button, FTouch touch)
	{
		if (!mEnabled)
		{
			CheckHandleDisabled(touch);
			return;
		}
		
		// A press tweens the background, foreground and unchecked foreground to their pressed
		// color and scale.
		GoTweenConfig configOriginal = new GoTweenConfig().colorProp("Color", BackgroundColorPressed);
		
		if (mBackground != null)
		{
			Go.to(mBackground, TweenTime, configOriginal);
			
			Go.to(mBackground, TweenTime, new GoTweenConfig().floatProp("Scale", ScalePressed));
		}
			
		GoTweenConfig configForeground = new GoTweenConfig().colorProp("Color", ForegroundColorPressed);			
		
		if (mForeground != null)
		{
			Go.to(mForeground, TweenTime, configForeground);
			
			Go.to(mForeground, TweenTime, new GoTweenConfig().floatProp("Scale", ScalePressed));
		}
		
		if (mForegroundUnchecked != null)
		{
			Go.to(mForegroundUnchecked, TweenTime, configForeground);
			
			Go.to(mForegroundUnchecked, TweenTime, new GoTweenConfig().floatProp("Scale", ScalePressed));
		}
		
		// The tap callback fires after the press tweens have started.
		CheckHandleTap(touch);
	}
	
	public override void HandleTouchRelease(FUICollider button, FTouch touch)
	{
		if (!mEnabled) 
		{
			return;
		}		
		// The flip happens on release rather than press, so a cancelled touch leaves the state
		// unchanged.
		Checked = !Checked;
		SetToggleVisibility();
		
		TweenToNormal();
		
		CheckHandleRelease(touch);
	}
	
	public override void HandleTouchCancel(FUICollider button, FTouch touch)
	{
		if (!mEnabled) 
		{
			return;
		}
		
		TweenToNormal();
		
		CheckHandleCancel(touch);
	}
	
	protected override void TweenToNormal()
	{		
		GoTweenConfig configOriginal = new GoTweenConfig().colorProp("Color", BackgroundColorNormal);			
		
		if (mBackground != null)
		{
			// Pending press tweens are killed first so they cannot overwrite the return to normal.
			Go.killAllTweensWithTarget(mBackground);
			
			Go.to(mBackground, TweenTime, configOriginal);
			
			Go.to(mBackground, TweenTime, new GoTweenConfig().floatProp("Scale", ScaleNormal));
		}
		
		GoTweenConfig configForeground = new GoTweenConfig().colorProp("Color", ForegroundColorNormal);
		
		if (mForeground != null)
		{
			Go.killAllTweensWithTarget(mForeground);
			
			Go.to(mForeground, TweenTime, configForeground);
			
			Go.to(mForeground, TweenTime, new GoTweenConfig().floatProp("Scale", ScaleNormal));
		}
		
		if (mForegroundUnchecked != null)
		{
			Go.killAllTweensWithTarget(mForegroundUnchecked);
			
			Go.to(mForegroundUnchecked, TweenTime, configForeground);
			
			Go.to(mForegroundUnchecked, TweenTime, new GoTweenConfig().floatProp("Scale", ScaleNormal));
		}
	}
	
	protected event Action<FUIToggleButton> mHandleCheckedChanged;
}
