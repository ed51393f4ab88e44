/*
 * Modal loading screen showing a background image, title, body text, rotating spinner, a rotating
 * tip and an optional cancel button. When the transition in completes, it calls OnFullyVisible. If
 * CoroutineToWaitFor is set, it also starts that coroutine together with a watcher that pops this
 * page from the HUD once the coroutine ends. The Title and Body setters push their values into the
 * labels as they change. The cancel button stays attached to the background only while a cancel
 * action is set.
 */
using System;
using System.Collections;
using UnityEngine;

public class FPageLoad : FUIPage
{
	protected FPageOkDialog mWaitDialog;

	protected FUICollider mBackgroundCollider;
	protected FNode mDialog;
	protected FSprite mBackground;
	protected FLabel mTitleLabel;
	protected FLabel mBodyLabel;
	protected FLabel mTipLabel;
	protected FSprite mSpinner;

	protected FSlicedSprite mInnerBackground;
	protected FUIButton mCancelButton;
	protected Action mCancelButtonAction;

	public Action OnFullyVisible { get; set; }
	
	protected string mTitle = string.Empty;
	public string Title
	{
		get { return mTitle; }
		set
		{
			mTitle = value;
			if (mTitleLabel != null)
			{
				mTitleLabel.Text = mTitle;
			}
		}
	}

	protected string mBody = string.Empty;
	public string Body
	{
		get
		{
			return mBody;
		}
		set
		{
			mBody = value;
			if (mBodyLabel != null)
			{
				mBodyLabel.Text = mBody;
			}
		}
	}

	/// <summary>
	/// Set this before the page is shown; the watcher clears it when the coroutine finishes.
	/// </summary>
	public IEnumerator CoroutineToWaitFor = null;

	public FPageLoad(string name) : base(name)
	{
		SetDefaultTransitionInRight();
		Modal = true;

		mBackgroundCollider = new FUICollider("PageLoadCollider");
		mBackgroundCollider.SetParent(this);

		mDialog = new FNode("PageLoadDialog");
		mDialog.SetParent(this);

		mBackground = new FSprite("Backgrounds/AppLoad");
		mBackground.SetParent(mDialog);

		mTitleLabel = new FLabel("DefaultStyle", mTitle, 72.0f, true, true);
		mTitleLabel.Color = FUI.Colors.UITitle;
		mTitleLabel.Justify(FNode.Sides.Center, FNode.Sides.Middle);
		mTitleLabel.SetParent(mDialog);

		mSpinner = new FSprite("Spinner.png");
		mSpinner.Color = FColorNames.Get("UIEmphasis");
		mSpinner.SetParent(mDialog);

		mTipLabel = new FLabel("DefaultStyle", string.Empty, 36.0f, true, true);
		mTipLabel.Color = FUI.Colors.UIEmphasis;
		mTipLabel.SetParent(mDialog);

		mBodyLabel = new FLabel("DefaultStyle", mBody, 96.0f, true, true);
		mBodyLabel.Color = FUI.Colors.UITitle;
		mBodyLabel.Justify(FNode.Sides.Center, FNode.Sides.Middle);
		mBodyLabel.Wrap = true;
		mBodyLabel.SetParent(mBackground);

		mCancelButton = new FUIButton("Cancel");
		mCancelButton.SetBackground("ButtonClose.png");
		mCancelButton.SetForegroundColor(FColorNames.Get("UITitle"));
		mCancelButton.SetText(FLoc.GetString("CancelButton"), "DefaultStyle", 48.0f, 14.0f);
		mCancelButton.SetParent(mBackground);
		mCancelButton.AddHandleRelease(HandleCancelButtonRelease);
	}

	public override void LayoutPage()
	{
		base.LayoutPage();
		mBackgroundCollider.DockInside(this, InnerDock.MiddleCenter, Futile.Screen.Size, 0.0f, 0.0f);
		mDialog.DockInside(this, InnerDock.MiddleCenter, Futile.Screen.Size, 0.0f, 0.0f);
		// The background is sized 16:9 from the screen height: a height of 720 gives 1280 × 720.
		mBackground.DockInside(mDialog, InnerDock.MiddleCenter, new Vector2(Futile.Screen.Height * 16.0f / 9.0f, Futile.Screen.Height), 0.0f, 0.0f);
		mTitleLabel.DockInside(mDialog, InnerDock.TopCenter, FUI.Screens.LetterboxSize, 0.0f, 0.0f);
		mSpinner.DockInside(mDialog, InnerDock.BottomRight, 64, 64, -10, 0);
		// This rotates the spinner 360 degrees every 1.5 seconds on repeat. The action is added
		// again on each LayoutPage call.
		mSpinner.AddAction(new FEntityActionRepeat(-1, new FEntityActionTweenPropertyByFloat(1.5f, "Rotation", 360.0f)));
		mTipLabel.DockInside(mDialog, InnerDock.BottomCenter, Futile.Screen.Width, 150, 0, 0);
		mBodyLabel.DockInside(mBackground, InnerDock.MiddleCenter, Futile.Screen.Width * 0.75f, FUI.Screens.ScreenHeightMinusLetterboxes, 0.0f, -32.0f);
		// The button sits 200 units below the background's center.
		mCancelButton.DockInside(mBackground, InnerDock.MiddleCenter, 200, 96, 0, -200.0f);
		UpdateCancelButton();
	}

	/// <summary>
	/// The button is hidden by removing it from the node tree, not by toggling visibility, so it
	/// cannot receive touches while there is no action.
	/// </summary>
	protected void UpdateCancelButton()
	{
		if (mCancelButtonAction == null)
		{
			mCancelButton.Unparent();
		}
		else
		{
			mCancelButton.SetParent(mBackground);
		}
		mCancelButton.MarkDirtyRecursive();
	}

	public void TurnOffCancelButton()
	{
		mCancelButtonAction = null;
		UpdateCancelButton();
	}

	public void TurnOnCancelButton(Action cancelAction)
	{
		mCancelButtonAction = cancelAction;
		UpdateCancelButton();
	}

	protected void HandleCancelButtonRelease(FUIButton button, FTouch touch)
	{
		if (mCancelButtonAction != null)
		{
			mCancelButtonAction();
		}
	}

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
		// Clearing the page's actions first drops any tip-change chain left from an earlier
		// showing, so only one ten-second chain runs.
		RemoveAllActions();
		SetupWaitForNextTip();
		TransitionIn(mDialog);
	}

	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();
		if (mWaitDialog != null)
		{
			mWaitDialog = null;
		}
	}

	protected override void OnCompleteTransitionIn(AbstractGoTween tween)
	{
		base.OnCompleteTransitionIn(tween);
		if (OnFullyVisible != null)
		{
			OnFullyVisible();
		}
		if (CoroutineToWaitFor != null)
		{
			WaitForCoroutine(CoroutineToWaitFor);
		}
	}

	/// <summary>
	/// The method reschedules itself, queuing another call after 10 seconds. When no tip is
	/// returned, the label keeps its previous text.
	/// </summary>
	protected void SetupWaitForNextTip()
	{
		FTip tip = FTipManager.GetRandomTip();
		if (tip != null)
		{
			mTipLabel.Text = tip.Details;
		}

		FEntityActionSequence changeTip = new FEntityActionSequence(
			new FEntityActionDelay(10.0f),
			new FEntityActionCallMethod(SetupWaitForNextTip)
			);
		AddAction(changeTip);
	}

	public void WaitForCoroutine(IEnumerator coroutineToStart)
	{
		// The work coroutine runs on this page, while the watcher runs through FGameUtil.
		Coroutine coroutine = StartCoroutine(coroutineToStart);
		FGameUtil.StartCoroutine(DoWaitForCoroutine(coroutine));
	}
	
	protected IEnumerator DoWaitForCoroutine(Coroutine coroutine)
	{
		// In Unity, yielding a Coroutine suspends the watcher until that coroutine has finished.
		yield return coroutine;
		CoroutineToWaitFor = null;

		// coroutine done, so pop off the page
		FApp.HUD.PopPage(this, false);
	}

}
