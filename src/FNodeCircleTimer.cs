/*
 * Draws a countdown from an optional background sprite, a radial wipe and a label, all docked
 * centred at the given size. Nothing updates until Setup supplies a positive duration and a
 * callback that returns the remaining time. From then on, each update while on stage sets the wipe
 * to remaining divided by duration and the label to the remaining time rounded up.
 */
using System;
using UnityEngine;

public class FNodeCircleTimer : FNode
{
    protected FSprite mBackground;
    protected FRadialWipeSprite mForeground;
	protected FLabel mText;

	protected Fix64 mDuration = Fix64.Zero;

	protected Func<Fix64> mGetRemaining;

	protected bool mShowTimerSprite;

    public FNodeCircleTimer(string name, Vector2 size, string backgroundSprite, string foregroundSprite, string font, float pointSize, bool showTimerText) : base(name)
    {
        if( !string.IsNullOrEmpty(backgroundSprite))
        {
            mBackground = new FSprite(backgroundSprite);
            mBackground.SetParent(this);
            mBackground.DockInside(this, InnerDock.Center, size);
        }

        if( !string.IsNullOrEmpty(foregroundSprite))
        {
            mForeground = new FRadialWipeSprite(foregroundSprite);
            mForeground.SetParent(this);
            mForeground.DockInside(this, InnerDock.Center, size);
        }

		if(showTimerText)
        {
            mText = new FLabel(font, "0", pointSize);
            mText.SetParent(this);
            mText.Color = Color.white;
            mText.DockInside(this, InnerDock.Center, size);
        }
    }

    public override void HandleAddedToStage()
    {
        base.HandleAddedToStage();
        // Removing before adding keeps the update from being registered twice if the node is added
        // to the stage again.
        Futile.Instance.RemoveSignalUpdate(HandleUpdate);
        Futile.Instance.AddSignalUpdate(HandleUpdate);
    }

    public override void HandleRemovedFromStage()
    {
        base.HandleRemovedFromStage();
        Futile.Instance.RemoveSignalUpdate(HandleUpdate);
    }

    /// <summary>
    /// Example: a duration of 10 with 2.3 remaining gives a wipe of 0.23 and the label "3".
    /// </summary>
    protected override void HandleUpdate()
    {
        base.HandleUpdate();
        if( mDuration > Fix64.Zero )
        {
			var progress = GetRemaining() / mDuration;

			if(mForeground != null)
			{
				mForeground.percentage = (float)progress;
			}
			
			if(mText != null)
			{
				mText.Text = Fix64.CeilToInt(GetRemaining()).ToString();
			}
        }
    }

	/// <summary>
	/// Returns false and keeps the previous settings when duration is below Fix64.Epsilon or
	/// getRemaining is null.
	/// </summary>
	public bool Setup(Fix64 duration, Func<Fix64> getRemaining)
	{
		if(duration < Fix64.Epsilon || getRemaining == null)
			return false;

		mDuration = duration;
		mGetRemaining = getRemaining;

		return true;
	}

	protected Fix64 GetRemaining()
	{
		if(mGetRemaining == null)
		{
			FAssert.Fail("GetRemaining function not specified");
			return Fix64.Zero;
		}
		return mGetRemaining();
	}
}
