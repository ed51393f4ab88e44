/*
 * Implements a horizontal slider: a sliced bar sprite that fills the node and a draggable button
 * on top of it. The value lives in mValue within MinValue..MaxValue, and the button's x is a
 * linear map of NormalizedValue across the bar width less the button width. Dragging the button
 * writes NormalizedValue, which re-clamps and may quantize the value. It then reports the value
 * per move or once on release or cancel, as ContinuousUpdates chooses. The button moves only once
 * both SetSliderBar and SetSliderButton have created their nodes.
 */
using System;

public class FUISliderBar : FDimNode
{
	protected FSlicedSprite mSliderBarSprite;	
	protected FUIButton mSliderButton;
	protected UnityEngine.Color mSliderBarColor;
	protected UnityEngine.Color mSliderButtonColor;
	
	/// <summary>
	/// The value is clamped only when written through SetSliderValue or NormalizedValue; changing
	/// MinValue or MaxValue later does not re-clamp it.
	/// </summary>
	protected float mValue;
	
	public float MinValue;
	public float MaxValue = 1.0f;
	/// <summary>
	/// Quantizing is off unless the step exceeds FMath.Epsilon, so the default -1 disables it.
	/// </summary>
	public float QuantizeStep = -1;
	/// <summary>
	/// True reports the value on every drag move; false reports it once when the drag ends.
	/// </summary>
	public bool ContinuousUpdates = true;
	
	protected bool mDragging;
	protected UnityEngine.Vector2 mButtonDragOffset = new UnityEngine.Vector2(0, 0);
	
	public FUISliderBar(string name)
	{
		if (!String.IsNullOrEmpty(name))
		{
			// The prefix is added only for a non-empty name; otherwise the node keeps its base
			// name.
			Name = "SliderBar" + name;
		}
		
		mSliderBarColor = UnityEngine.Color.white;
		mSliderButtonColor = UnityEngine.Color.white;
		
		mValue = 0;
	}
	
	public float NormalizedValue
	{
		get 
		{
			// Example: with Min 0, Max 10 and value 2.5 this is 0.25; the result is clamped to
			// 0..1.
			float normalized = (mValue - MinValue) / (MaxValue - MinValue);
			
			if (normalized < 0) return 0;
			if (normalized > 1) return 1;
			return normalized;
		}
		set 
		{ 
			float normalized;
			
			if (value < 0) normalized = 0;
			else if (value > 1) normalized = 1;
			else normalized = value;
			
			mValue = UnityEngine.Mathf.Lerp(MinValue, MaxValue, normalized);
			
			if (QuantizeStep > FMath.Epsilon)
			{
				// Example: Min 0, Max 10, step 3 and input 0.5 give 5, then Round(5/3) = 2, so 6,
				// kept within Min..Max.
				mValue = UnityEngine.Mathf.Clamp(UnityEngine.Mathf.Round(mValue / QuantizeStep) * QuantizeStep, MinValue, MaxValue);
			}
			
			UpdateSliderButtonPos();
		}
	}
	
	public float GetSliderValue()
	{
		return mValue;
	}
	
	public void SetSliderValue(float value)
	{
		// Unlike NormalizedValue, this neither quantizes nor raises the value-changed event.
		mValue = UnityEngine.Mathf.Clamp(value, MinValue, MaxValue);
		
		UpdateSliderButtonPos();
	}
	
	public UnityEngine.Color SliderBarColor
	{
		get { return mSliderBarColor; }
		set 
		{ 
			mSliderBarColor = value; 
			
			if (mSliderBarSprite != null)
			{
				mSliderBarSprite.Color = value;
			}
		}
	}
	
	public UnityEngine.Color SliderButtonColor
	{
		get { return mSliderButtonColor; }
		set 
		{
			mSliderButtonColor = value;
			
			if (mSliderButton != null)
			{
				mSliderButton.Color = value;
			}
		}
	}
	
	public void SetSliderBar(string barSpriteName)
	{
		if (!String.IsNullOrEmpty(barSpriteName))
		{
			if (mSliderBarSprite == null)
			{
				mSliderBarSprite = new FSlicedSprite(barSpriteName);
				mSliderBarSprite.SetParent(this);
				// Reusing the sprite on later calls keeps its size and parenting, and only swaps
				// the image.
				mSliderBarSprite.ExpandToFill(this);
			}
			else 
			{
				mSliderBarSprite.SetSprite(barSpriteName);
			}
			
			mSliderBarSprite.Color = mSliderBarColor;
		}
	}
	
	public void SetSliderButton(string buttonBackground, float width, float height)
	{	
		if (!String.IsNullOrEmpty(buttonBackground))
		{
			if (mSliderButton == null)
			{
				mSliderButton = new FUIButton(Name + "Button");
				mSliderButton.AddHandleTap(HandleButtonTap);
				mSliderButton.AddHandleMove(HandleButtonMove);
				mSliderButton.AddHandleRelease(HandleButtonRelease);
				mSliderButton.AddHandleCancel(HandleButtonCancel);
				mSliderButton.SetParent(this);
				// Size and docking are set only when the button is first created; later calls
				// change just the background and color.
				mSliderButton.DockInside(this, InnerDock.Center, width, height);
			}		
			mSliderButton.SetBackground(buttonBackground);
			mSliderButton.Color = mSliderButtonColor;
		}
	}
	
	public override void SelfResizeExtents()
	{
		base.SelfResizeExtents();
		
		// Re-places the button after the node resizes, since its position range depends on Width.
		UpdateSliderButtonPos();
	}
	
	protected void UpdateSliderButtonPos()
	{
		if (mSliderBarSprite == null) return;
		if (mSliderButton == null) return;
		
		// Example: width 200 and button 40 give bounds of ±80, so a normalized 0.25 puts the
		// button at x = -40.
		float upBound = (Width - mSliderButton.Width) * 0.5f;
		float downBound = upBound * -1;		
		float newX = UnityEngine.Mathf.Lerp(downBound, upBound, NormalizedValue);
		
		mSliderButton.Position = new UnityEngine.Vector3(newX, 0);
	}
	
	protected void HandleButtonTap(FUIButton button, FTouch touch)
	{	
		if (mSliderButton == null) return;
		
		mButtonDragOffset = mSliderButton.GlobalToLocal(touch.Position);		
		mDragging = true;
	}
	
	protected void HandleButtonMove(FUIButton button, FTouch touch)
	{
		if (mSliderBarSprite == null) return;
		if (mSliderButton == null) return;
		
		if (mDragging)
		{
			UnityEngine.Vector2 touchPos = GlobalToLocal(touch.Position);		
			UnityEngine.Vector2 relativePos = touchPos - mButtonDragOffset;
			// The drag bounds use the bar sprite's width, while UpdateSliderButtonPos uses the
			// node Width.
			float upBound = (mSliderBarSprite.Width - mSliderButton.Width) * 0.5f;
			float downBound = upBound * -1;
			relativePos.x = UnityEngine.Mathf.Clamp(relativePos.x, downBound, upBound);
			relativePos.y = 0;			
			mSliderButton.Position = relativePos;
			
			// Skips the value update when the button is as wide as the bar, which would divide by
			// zero.
			if (UnityEngine.Mathf.Abs(upBound - downBound) > FMath.Epsilon)
			{
				// The setter may quantize and then calls UpdateSliderButtonPos, so the button
				// snaps to the stored value rather than staying at the raw touch x.
				NormalizedValue = (relativePos.x - downBound) / (upBound - downBound);
				
				if (ContinuousUpdates)
				{
					if (mHandleSliderValueChanged != null)
					{
						mHandleSliderValueChanged(this, mValue);
					}
				}
			}
		}
	}
	
	protected void HandleButtonRelease(FUIButton button, FTouch touch)
	{		
		mDragging = false;
		
		if (!ContinuousUpdates)
		{
			if (mHandleSliderValueChanged != null)
			{
				mHandleSliderValueChanged(this, mValue);
			}
		}
	}
	
	protected void HandleButtonCancel(FUIButton button, FTouch touch)
	{
		mDragging = false;
		
		if (!ContinuousUpdates)
		{
			if (mHandleSliderValueChanged != null)
			{
				mHandleSliderValueChanged(this, mValue);
			}
		}
	}	
	
	protected event Action<FUISliderBar, float> mHandleSliderValueChanged;
	
	public void AddHandleSliderValueChanged(Action<FUISliderBar, float> d) 
	{ 
		// Removing first keeps the same delegate from being subscribed twice.
		mHandleSliderValueChanged -= d;
		mHandleSliderValueChanged += d; 
	}

	public void RemoveHandleSliderValueChanged(Action<FUISliderBar, float> d)
	{
		mHandleSliderValueChanged -= d;
	}		
}
