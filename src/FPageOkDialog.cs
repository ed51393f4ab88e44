/*
 * Builds and runs a modal message dialog: a full-screen collider sits behind a dialog node that
 * holds a background, a title, body text, up to two buttons and an optional model or sprite
 * picture. Callers build it in steps. SetupBackground or SetupText comes first because it creates
 * mDialog and the labels, then optional picture, button, bug/option and key setup, then
 * SetupFinalize before the page is staged. Button releases and the back key run the matching
 * stored callbacks and then transition the dialog out. Return and Escape do the same only when
 * their action is set.
 */
using System;
using UnityEngine;

public class FPageOkDialog : FUIPage
{
	public enum AndroidBackButtonType
	{
		None,
		Button0,
		Button1
	}

	protected const float cTipOffset = 40f;

	/// <summary>
	/// Fixed dialog size used by SetupText; SetupBackground takes its size from the caller instead.
	/// </summary>
	protected static readonly Vector2 cDimensions = new Vector2(828f, 544f);

	/// <summary>
	/// Body label size in the plain layout; SetupModel and SetupSprite also reuse its y, 248, as
	/// the title's vertical span.
	/// </summary>
	protected static readonly Vector2 cBodyDimensions = new Vector2(748f, 248f);

	/// <summary>
	/// Text area beside a picture: SetupModel and SetupSprite use its x to set the body's left edge
	/// 590 + 36 = 626 units in from the dialog's right edge, leaving the body 590 wide.
	/// </summary>
	protected static readonly Vector2 cBodyWithCharacterDimensions = new Vector2(590f, 248f);

	/// <summary>
	/// Set by SetupFinalize; HandleAddedToStage asserts on it so a half-built dialog is reported
	/// when shown.
	/// </summary>
	protected bool mFinalized;

	protected FUICollider mCollider;

	protected FNode mDialog;

	protected FSlicedSprite mBackground;

	protected FSlicedSprite mBackgroundBorder;

	protected FUIButton mButton0;

	protected FUIButton mButton1;

	protected FLabel mTitleLabel;

	protected FLabel mBodyLabel;

	protected FSprite mSpinner;

	protected FNode mVisual;

	protected FUIButton mBugButton;

	protected FUIButton mOptionButton;

	/// <summary>
	/// Multicast handlers for Button0; the public Button0Press accessor and the button setup
	/// methods add to it.
	/// </summary>
	protected event Action mButton0Press;

	protected event Action mButton1Press;

	/// <summary>
	/// Key actions are single assignments in every setup method, so a later setup call replaces an
	/// earlier one; null leaves that key doing nothing.
	/// </summary>
	protected event Action mReturnPress;

	protected event Action mEscapePress;

	/// <summary>
	/// When true, button releases and handled Return or Escape presses play the UIButton sound set;
	/// the constructor turns it on.
	/// </summary>
	public bool PlaySounds
	{
		get;
		set;
	}

	/// <summary>
	/// The constructor sets None, which makes HandleBackKey return false until a caller chooses a
	/// button.
	/// </summary>
	public FPageOkDialog.AndroidBackButtonType AndroidBackButton
	{
		get;
		set;
	}

	public event Action Button0Press
	{
		add
		{
			// Removing before adding keeps a delegate from being registered twice, so subscribing
			// the same handler twice still calls it once per press; removing one that is absent
			// changes nothing.
			this.mButton0Press -= value;
			this.mButton0Press += value;
		}
		remove
		{
			this.mButton0Press -= value;
		}
	}

	public event Action Button1Press
	{
		add
		{
			// Same duplicate-free subscription as Button0Press.
			this.mButton1Press -= value;
			this.mButton1Press += value;
		}
		remove
		{
			this.mButton1Press -= value;
		}
	}

	/// <summary>
	/// Only sets page behaviour; every visible node is created later by the Setup methods.
	/// </summary>
	public FPageOkDialog(string name) : base(name)
	{
		this.Modal = true;
		this.DarkenLower = true;
		this.PlaySounds = true;
		this.AndroidBackButton = FPageOkDialog.AndroidBackButtonType.None;
	}

	/// <summary>
	/// Builds the dialog from caller-supplied assets and sizes, including Button0, instead of
	/// SetupText's fixed layout. The border, title and body are created only for non-empty strings,
	/// so later calls that use mTitleLabel or mBodyLabel (SetupModel, SetupSprite, SetTitleText,
	/// SetBodyText) need those texts supplied here.
	/// </summary>
	public void SetupBackground(string background, string backgroundBorder, Vector2 size, string titleText, Vector2 titleTextSize, Vector2 titleTextOffset, string bodyText, Vector2 bodyTextSize, Vector2 bodyTextOffset, string buttonText, string buttonBackground, Vector2 buttonSize, Vector2 buttonOffset, Action buttonPress, Action returnPress, Action escapePress)
	{
		// The collider is docked at full screen size, while the dialog node below gets only the
		// requested size.
		this.mCollider = new FUICollider("OkDialog", false);
		this.mCollider.SetParent(this);
		this.mCollider.DockInside(this, InnerDock.Middle, Futile.Screen.Size, 0f, 0f);
		this.mDialog = new FNode("DialogOk");
		this.mDialog.SetParent(this);
		this.mDialog.DockInside(this, InnerDock.Middle, size, 0f, 0f);
		this.mBackground = new FSlicedSprite(background, -1f);
		this.mBackground.SetParent(this.mDialog);
		this.mBackground.DockInside(this.mDialog, InnerDock.Middle, size, 0f, 0f);
		if (!string.IsNullOrEmpty(backgroundBorder))
		{
			this.mBackgroundBorder = new FSlicedSprite(base.Name + ".BackgroundBorder", backgroundBorder, -1f);
			this.mBackgroundBorder.SetParent(this.mDialog);
			this.mBackgroundBorder.DockInside(this.mDialog, InnerDock.Middle, size, 0f, 0f);
		}
		if (!string.IsNullOrEmpty(titleText))
		{
			this.mTitleLabel = new FLabel("DefaultStyle", titleText, 64f, true, true, false);
			this.mTitleLabel.SetParent(this.mDialog);
			this.mTitleLabel.Color = Color.red;
			this.mTitleLabel.DockInside(this.mDialog, InnerDock.TopCenter, titleTextSize, titleTextOffset);
		}
		if (!string.IsNullOrEmpty(bodyText))
		{
			this.mBodyLabel = new FLabel("OKDialogBody", "DefaultStyle", bodyText, 48f, true, true, false);
			this.mBodyLabel.SetParent(this.mDialog);
			this.mBodyLabel.Color = Color.red;
			this.mBodyLabel.ClipAndWrap(true);
			this.mBodyLabel.DockInside(this.mDialog, InnerDock.BottomCenter, bodyTextSize, bodyTextOffset);
		}
		this.mButton0 = new FUIButton("Button0");
		this.mButton0.SetParent(this.mDialog);
		this.mButton0.SetBackground(buttonBackground);
		this.mButton0.SetForegroundColor(FUI.Colors.UITitle);
		this.mButton0.SetText(buttonText, "DefaultStyle", 32f, 14f);
		this.mButton0.AddHandleRelease(new Action<FUIButton, FTouch>(this.HandleButton0Release));
		this.mButton0.DockInside(this.mDialog, InnerDock.BottomCenter, buttonSize, buttonOffset);
		// Added rather than assigned, so handlers subscribed earlier through Button0Press stay
		// registered.
		if (buttonPress != null)
		{
			this.mButton0Press += buttonPress;
		}
		this.mReturnPress = returnPress;
		this.mEscapePress = escapePress;
		// The bug and option buttons are created and wired here but not parented or placed until
		// SetupBugAndOptionButton.
		this.mBugButton = new FUIButton("OkDialogBugButton");
		this.mBugButton.SetBackground("UIButtonBug.png");
		this.mBugButton.AddHandleRelease(new Action<FUIButton, FTouch>(this.HandleBugButton));
		this.mOptionButton = new FUIButton("OkDialogOptionButton");
		this.mOptionButton.SetBackground("UIButtonOptions.png");
		this.mOptionButton.AddHandleRelease(new Action<FUIButton, FTouch>(this.HandleOptionButton));
	}

	/// <summary>
	/// Fixed-layout alternative to SetupBackground: an 828 by 544 dialog whose title and body are
	/// always created, even from empty strings, and no buttons, which come from SetupSingleButton
	/// or SetupDoubleButton afterwards.
	/// </summary>
	public void SetupText(string titleText, string bodyText, bool useMarkup = true, float bodyPtSize = 48f)
	{
		this.mCollider = new FUICollider("OkDialog", false);
		this.mCollider.SetParent(this);
		this.mCollider.DockInside(this, InnerDock.Middle, Futile.Screen.Size, 0f, 0f);
		this.mDialog = new FNode("DialogOk");
		this.mDialog.SetParent(this);
		this.mDialog.DockInside(this, InnerDock.Middle, FPageOkDialog.cDimensions, 0f, 0f);
		this.mBackground = new FSlicedSprite("Dialog002.png", -1f);
		this.mBackground.SetParent(this.mDialog);
		this.mBackground.DockInside(this.mDialog, InnerDock.Middle, FPageOkDialog.cDimensions, 0f, 0f);
		this.mTitleLabel = new FLabel("DefaultStyle", titleText, 64f, true, useMarkup, false);
		this.mTitleLabel.SetParent(this.mDialog);
		this.mTitleLabel.Color = Color.red;
		// The title spans the dialog width less 128 (828 - 128 = 700) by 96 high, offset 32 down
		// from the top centre.
		this.mTitleLabel.DockInside(this.mDialog, InnerDock.TopCenter, FPageOkDialog.cDimensions.x - 128f, 96f, 0f, -32f);
		this.mBodyLabel = new FLabel("OKDialogBody", "DefaultStyle", bodyText, bodyPtSize, true, useMarkup, false);
		this.mBodyLabel.SetParent(this.mDialog);
		this.mBodyLabel.Color = Color.red;
		this.mBodyLabel.ClipAndWrap(true);
		// The body is docked outside the title, below it, at 748 by 248, so the title's placement
		// decides where the body starts.
		this.mBodyLabel.DockOutside(this.mTitleLabel, OuterDock.Below, FPageOkDialog.cBodyDimensions, 0f, 0f);
		this.mBugButton = new FUIButton("OkDialogBugButton");
		this.mBugButton.SetBackground("UIButtonBug.png");
		this.mBugButton.AddHandleRelease(new Action<FUIButton, FTouch>(this.HandleBugButton));
		this.mOptionButton = new FUIButton("OkDialogOptionButton");
		this.mOptionButton.SetBackground("UIButtonOptions.png");
		this.mOptionButton.AddHandleRelease(new Action<FUIButton, FTouch>(this.HandleOptionButton));
	}

	/// <summary>
	/// Places an allocated visual at the dialog's left and re-docks title and body into the area on
	/// the right. It needs mDialog, mTitleLabel and mBodyLabel from an earlier setup call. A null
	/// definition or failed allocation only asserts and leaves the layout unchanged.
	/// </summary>
	public void SetupModel(FVisualDefinition vd, string animation = "Idle")
	{
		FAssert.That(vd != null, "SetupModel called with null FVisualDefinition!");
		if (vd != null)
		{
			this.mVisual = vd.AllocateNode();
			FAssert.That(this.mVisual != null, "No visual create for itemtype: " + vd.GOTreeName);
			if (this.mVisual != null)
			{
				this.mVisual.SetParent(this.mDialog);
				FGameObjectNode fGameObjectNode = this.mVisual as FGameObjectNode;
				// A game-object node gets a 205 by 205 box 32 in from the left; any other node
				// gets 160 by 330, 44 in.
				float visualWidth = (fGameObjectNode == null) ? 160 : 205;
				float visualOffset = (fGameObjectNode == null) ? 44 : 32;
				float visualHeight = (fGameObjectNode == null) ? 330 : 205;
				this.mVisual.DockInside(this.mDialog, InnerDock.Left, visualWidth, visualHeight, visualOffset, 0f);
				// Horizontally the title runs from 718 (590 + 128) to 36 units in from the
				// dialog's right edge, so it is 682 wide; vertically it is pinned to the dialog's
				// top with a 248-unit span.
				this.mTitleLabel.DockCustom(this.mDialog, HorizSide.Right, -FPageOkDialog.cBodyWithCharacterDimensions.x - 128f, this.mDialog, HorizSide.Right, -36f, this.mDialog, VertSide.Top, FPageOkDialog.cBodyDimensions.y, this.mDialog, VertSide.Top, 0f);
				// The body runs from 626 (590 + 36) to 36 in from the right edge, exactly 590
				// wide, and is anchored to the title's top with a 248-unit span, so it moves with
				// the title.
				this.mBodyLabel.DockCustom(this.mDialog, HorizSide.Right, -FPageOkDialog.cBodyWithCharacterDimensions.x - 36f, this.mDialog, HorizSide.Right, -36f, this.mTitleLabel, VertSide.Top, 0f, this.mTitleLabel, VertSide.Top, -FPageOkDialog.cBodyWithCharacterDimensions.y);
			}
		}
	}

	/// <summary>
	/// Builds a layered picture 48 in and 48 down from the top-left, creating back, main and fore
	/// sprites in that order, each at spriteSize; an empty name skips its layer. It then re-docks
	/// the labels exactly as SetupModel does, so mDialog and both labels must already exist.
	/// </summary>
	public void SetupSprite(string mainSprite, string backSprite, string foreSprite, Vector2 spriteSize)
	{
		this.mVisual = new FNode();
		this.mVisual.SetParent(this.mDialog);
		this.mVisual.DockInside(this.mDialog, InnerDock.TopLeft, spriteSize, 48f, -48f);
		if (!string.IsNullOrEmpty(backSprite))
		{
			FSprite backLayer = new FSprite(backSprite);
			backLayer.SetParent(this.mVisual);
			backLayer.DockInside(this.mVisual, InnerDock.Middle, spriteSize, 0f, 0f);
		}
		if (!string.IsNullOrEmpty(mainSprite))
		{
			FSprite mainLayer = new FSprite(mainSprite);
			mainLayer.SetParent(this.mVisual);
			mainLayer.DockInside(this.mVisual, InnerDock.Middle, spriteSize, 0f, 0f);
		}
		if (!string.IsNullOrEmpty(foreSprite))
		{
			FSprite foreLayer = new FSprite(foreSprite);
			foreLayer.SetParent(this.mVisual);
			foreLayer.DockInside(this.mVisual, InnerDock.Middle, spriteSize, 0f, 0f);
		}
		this.mTitleLabel.DockCustom(this.mDialog, HorizSide.Right, -FPageOkDialog.cBodyWithCharacterDimensions.x - 128f, this.mDialog, HorizSide.Right, -36f, this.mDialog, VertSide.Top, FPageOkDialog.cBodyDimensions.y, this.mDialog, VertSide.Top, 0f);
		this.mBodyLabel.DockCustom(this.mDialog, HorizSide.Right, -FPageOkDialog.cBodyWithCharacterDimensions.x - 36f, this.mDialog, HorizSide.Right, -36f, this.mTitleLabel, VertSide.Top, 0f, this.mTitleLabel, VertSide.Top, -FPageOkDialog.cBodyWithCharacterDimensions.y);
	}

	/// <summary>
	/// Adds one 200 by 96 button centred 48 up from the bottom, wired to Button0's handlers;
	/// without mDialog it only asserts.
	/// </summary>
	public void SetupSingleButton(string buttonText, float width, Action press, Action returnPress, Action escapePress)
	{
		FAssert.That(this.mDialog != null, "SetupSingleButton called with null mDialog!");
		if (this.mDialog != null)
		{
			this.mButton0 = new FUIButton("Button0");
			this.mButton0.SetParent(this.mDialog);
			this.mButton0.SetBackground("BlackSquare.png");
			this.mButton0.SetText(buttonText, "DefaultStyle", 32f, 0f);
			this.mButton0.AddHandleRelease(new Action<FUIButton, FTouch>(this.HandleButton0Release));
			this.mButton0.DockInside(this.mDialog, InnerDock.BottomCenter, 200f, 96f, 0f, 48f);
			if (press != null)
			{
				this.mButton0Press += press;
			}
			this.mReturnPress = returnPress;
			this.mEscapePress = escapePress;
		}
	}

	/// <summary>
	/// Places two 200 by 96 buttons 48 up at horizontal offsets +148 and -148 from centre. Their
	/// centres are 296 apart, leaving a 96-unit gap (296 - 200).
	/// </summary>
	public void SetupDoubleButton(string buttonText0, Action press0, string buttonText1, Action press1, Action returnPress, Action escapePress)
	{
		FAssert.That(this.mDialog != null, "SetupSingleButton called with null mDialog!");
		if (this.mDialog != null)
		{
			this.mButton0 = new FUIButton("Button0");
			this.mButton0.SetParent(this.mDialog);
			this.mButton0.SetBackground("BlackSquare.png");
			this.mButton0.SetText(buttonText0, "DefaultStyle", 32f, 0f);
			this.mButton0.AddHandleRelease(new Action<FUIButton, FTouch>(this.HandleButton0Release));
			this.mButton0.DockInside(this.mDialog, InnerDock.BottomCenter, 200f, 96f, 148f, 48f);
			if (press0 != null)
			{
				this.mButton0Press += press0;
			}
			this.mButton1 = new FUIButton("Button0");
			this.mButton1.SetParent(this.mDialog);
			this.mButton1.SetBackground("BlackSquare.png");
			this.mButton1.SetText(buttonText1, "DefaultStyle", 32f, 0f);
			this.mButton1.AddHandleRelease(new Action<FUIButton, FTouch>(this.HandleButton1Release));
			this.mButton1.DockInside(this.mDialog, InnerDock.BottomCenter, 200f, 96f, -148f, 48f);
			if (press1 != null)
			{
				this.mButton1Press += press1;
			}
			this.mReturnPress = returnPress;
			this.mEscapePress = escapePress;
		}
	}

	/// <summary>
	/// Parents and docks the buttons made by SetupBackground or SetupText into the top-right corner
	/// as 72-unit squares: bug 16 in, option 104 in (16 + 72 + 16). Before either of those calls
	/// the fields are null and nothing is placed.
	/// </summary>
	public void SetupBugAndOptionButton()
	{
		if (this.mBugButton != null)
		{
			this.mBugButton.SetParent(this.mDialog);
			this.mBugButton.DockInside(this.mDialog, InnerDock.TopRight, new Vector2(72f, 72f), -16f, -16f);
		}
		if (this.mOptionButton != null)
		{
			this.mOptionButton.SetParent(this.mDialog);
			this.mOptionButton.DockInside(this.mDialog, InnerDock.TopRight, new Vector2(72f, 72f), -104f, -16f);
		}
	}

	protected void HandleBugButton(FUIButton button, FTouch touch)
	{
		// The dialog stays open; only the plugin relay's bug report is started.
		FPluginRelay.ReportBug();
	}

	protected void HandleOptionButton(FUIButton button, FTouch touch)
	{
	}

	/// <summary>
	/// Copies the current button delegates, so it must run after button callbacks are set.
	/// Delegates are immutable, so handlers added later through Button0Press or Button1Press are
	/// not picked up. With no Button1 handler, Escape stays null.
	/// </summary>
	public void SetupDefaultKeyActions()
	{
		this.mReturnPress = this.mButton0Press;
		this.mEscapePress = this.mButton1Press;
	}

	/// <summary>
	/// Replaces both key actions at once; null for either disables that key's close-and-callback
	/// path.
	/// </summary>
	public void SetupKeyActions(Action returnPress, Action escapePress)
	{
		FAssert.That(this.mDialog != null, "SetupKeyActions called with null mDialog!");
		if (this.mDialog != null)
		{
			this.mReturnPress = returnPress;
			this.mEscapePress = escapePress;
		}
	}

	protected void HandleScreenPress(FUICollider collider, FTouch touch)
	{
		this.Flash();
	}

	protected void Flash()
	{
		if (this.mButton0 != null && this.mButton0.OnStage)
		{
			this.mButton0.Flash();
		}
	}

	/// <summary>
	/// Marks the node tree dirty and records that setup is done; call it once after all Setup
	/// methods and before the page is shown.
	/// </summary>
	public void SetupFinalize()
	{
		this.MarkDirtyRecursive();
		this.mFinalized = true;
	}

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
		FAssert.That(this.mFinalized, base.Name + " OkDialog is not finalized before being added to stage.");
		// Only mDialog is animated in; the full-screen collider is not part of the transition.
		base.TransitionIn(this.mDialog);
	}

	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();
	}

	protected override void HandleUpdate()
	{
		base.HandleUpdate();
		// Return takes precedence: if both keys go down in the same frame, only the Return path
		// runs.
		if (Input.GetKeyDown(KeyCode.Return))
		{
			this.HandleReturnKeyPress();
		}
		else if (Input.GetKeyDown(KeyCode.Escape))
		{
			this.HandleEscapeKeyPress();
		}
	}

	public void Close()
	{
		// Transitions out without running any button or key callback.
		base.TransitionOut(this.mDialog);
	}

	/// <summary>
	/// The back key presses the button AndroidBackButton names; a dialog whose Escape has its own
	/// action leaves the key to it.
	/// </summary>
	public override bool HandleBackKey()
	{
		if (this.mEscapePress != null || this.AndroidBackButton == FPageOkDialog.AndroidBackButtonType.None)
		{
			return false;
		}
		if (this.AndroidBackButton == FPageOkDialog.AndroidBackButtonType.Button0)
		{
			this.DoButton0Action();
		}
		else
		{
			this.DoButton1Action();
		}
		return true;
	}

	protected void HandleButton0Release(FUIButton button, FTouch touch)
	{
		if (this.PlaySounds)
		{
			FApp.SoundManager.PlaySoundSet("UIButton");
		}
		this.DoButton0Action();
	}

	/// <summary>
	/// Runs every Button0 handler and then transitions out, even when none are registered; this is
	/// also the path HandleBackKey uses, which plays no sound.
	/// </summary>
	public void DoButton0Action()
	{
		if (this.mButton0Press != null)
		{
			this.mButton0Press();
		}
		base.TransitionOut(this.mDialog);
	}

	/// <summary>
	/// Unlike a button release, this does nothing at all (no sound, no close) when no return action
	/// is set.
	/// </summary>
	protected void HandleReturnKeyPress()
	{
		if (this.mReturnPress != null)
		{
			if (this.PlaySounds)
			{
				FApp.SoundManager.PlaySoundSet("UIButton");
			}
			this.mReturnPress();
			base.TransitionOut(this.mDialog);
		}
	}

	protected void HandleButton1Release(FUIButton button, FTouch touch)
	{
		if (this.PlaySounds)
		{
			FApp.SoundManager.PlaySoundSet("UIButton");
		}
		this.DoButton1Action();
	}

	/// <summary>
	/// Mirrors DoButton0Action for the second button's handlers.
	/// </summary>
	public void DoButton1Action()
	{
		if (this.mButton1Press != null)
		{
			this.mButton1Press();
		}
		base.TransitionOut(this.mDialog);
	}

	/// <summary>
	/// Same rules as the Return path, for the escape action.
	/// </summary>
	protected void HandleEscapeKeyPress()
	{
		if (this.mEscapePress != null)
		{
			if (this.PlaySounds)
			{
				FApp.SoundManager.PlaySoundSet("UIButton");
			}
			this.mEscapePress();
			base.TransitionOut(this.mDialog);
		}
	}

	/// <summary>
	/// Requires mButton0 from an earlier setup call.
	/// </summary>
	public void SetButton0Text(string text)
	{
		this.mButton0.SetText(text);
	}

	public void SetButton1Background(string background)
	{
		if (this.mButton1 != null)
		{
			this.mButton1.SetBackground(background);
		}
	}

	/// <summary>
	/// Requires mBodyLabel from an earlier setup call; SetTitleText likewise needs mTitleLabel.
	/// </summary>
	public void SetBodyText(string text)
	{
		this.mBodyLabel.Text = text;
	}

	public void SetTitleText(string text)
	{
		this.mTitleLabel.Text = text;
	}

	/// <summary>
	/// Creates at most one spinner, 64 units wide and centred horizontally. Its vertical offset is
	/// 192 when Button0 exists and is visible, otherwise 128, giving anchors 224 and 160 rather
	/// than 160 and 96 from the top.
	/// </summary>
	public void TurnOnSpinner()
	{
		if (this.mSpinner == null)
		{
			this.mSpinner = new FSprite("Spinner.png");
			this.mSpinner.SetParent(this.mDialog);
			this.mSpinner.Color = FUI.Colors.UIEmphasisDark;
			int spinnerOffset = (this.mButton0 != null && this.mButton0.Visible) ? 192 : 128;
			this.mSpinner.DockCustom(this.mDialog, HorizSide.Center, -32f, this.mDialog, HorizSide.Center, 32f, this.mDialog, VertSide.Top, 32 + spinnerOffset, this.mDialog, VertSide.Top, -32 + spinnerOffset);
			// Repeats a linear 360-degree turn over 1.5 seconds, with -1 passed as the repeat
			// count.
			this.mSpinner.AddAction(new FEntityActionRepeat(-1, new FEntityActionTweenPropertyByFloat(1.5f, "Rotation", 360f, GoEaseType.Linear)));
		}
	}

	public void TurnOffSpinner()
	{
		// Clearing the field lets a later TurnOnSpinner create a fresh spinner.
		FNode.Cleanup(this.mSpinner);
		this.mSpinner = null;
	}

	/// <summary>
	/// Visibility and enabled state change together; TurnOnSpinner reads Visible, so hiding Button0
	/// before turning the spinner on changes where it is placed.
	/// </summary>
	public void SetButton0Visible(bool visible)
	{
		if (this.mButton0 != null)
		{
			this.mButton0.Visible = visible;
			this.mButton0.Enable(visible, false);
		}
	}
}
