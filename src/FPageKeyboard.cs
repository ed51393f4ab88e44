/*
 * Wraps Unity's TouchScreenKeyboard in a page whose dialog box mirrors the typed text.
 * OpenKeyboard stores the callback, default text, placeholder and options, then pushes the page;
 * HandleAddedToStage reads those stored values to open the native keyboard. HandleUpdate polls the
 * keyboard each frame. Cancel or done ends the session through FinishKeyboard, which reads the
 * text, deactivates the keyboard, calls the callback with emoji stripped and transitions out. A
 * release on the full-screen collider queues the same cancel path on the dialog's action list.
 * HandleRemovedFromStage clears the callback and texts, so OpenKeyboard must run before each push.
 */
using System;
using UnityEngine;

// Code for PageKeyboard.
public class FPageKeyboard : FUIPage
{
	protected static readonly Vector2 cDialogSize = new Vector2(600.0f, 200.0f);
	protected static readonly Vector2 cDialogOffset = new Vector2(0.0f, 40.0f);

	protected static readonly Vector2 cEntryTextSize = new Vector2(560.0f, 60.0f);
	protected static readonly Vector2 cEntryTextOffset = new Vector2(0.0f, -20.0f);
	protected const float cEntryTextPointSize = 48.0f;

	protected static readonly Vector2 cInstructionTextSize = new Vector2(560.0f, 36.0f);
	protected static readonly Vector2 cInstructionTextOffset = new Vector2(0.0f, 20.0f);
	protected const float cInstructionTextPointSize = 24.0f;

	protected FUICollider mScreenCollider;
	protected FUICollider mCollider;

	protected FNode mDialog;
	protected FSlicedSprite mBackground;
	protected FLabel mEntryText;
	protected FLabel mInstructionText;

	protected Action<bool, string> OnKeyboardFinish;
	protected FKeyboardOptions mKeyboardOptions;

	/// <summary>
	/// This is non-null only while a native keyboard session is open; HandleUpdate polls only in
	/// that case.
	/// </summary>
	protected TouchScreenKeyboard mKeyboard = null;
	protected string mDefaultText = string.Empty;
	protected string mPlaceholderText = string.Empty;

	public FPageKeyboard() : base("PageKeyboard")
	{
		TransitionDialogInEaseType = GoEaseType.ExpoOut;
		TransitionDialogOutEaseType = GoEaseType.SineIn;

		TransitionDialogInTime = 0.5f;
		TransitionDialogOutTime = 0.1f;

		TransitionFadeInTime = 0.25f;
		TransitionFadeOutTime = 0.1f;

		TransitionStyle = TransitionStyles.Bottom;

		mScreenCollider = new FUICollider("ScreenCollider");
		mScreenCollider.AddSignalRelease(HandleScreenColliderRelease, 40.0f);
		mScreenCollider.SetParent(this);

		mCollider = new FUICollider("DialogCollider");
		mCollider.AddSignalRelease(HandleColliderRelease, 40.0f);
		mCollider.SetParent(this);

		mDialog = new FNode("DialogRoot");
		mDialog.SetParent(this);

		mBackground = new FSlicedSprite("Background", "UIBox001.png");
		mBackground.SetParent(mDialog);

		mEntryText = new FLabel("EntryText", "DefaultStyle", string.Empty, cEntryTextPointSize, true, true);
		mEntryText.SetParent(mBackground);

		mInstructionText = new FLabel("InstructionText", "DefaultStyle", string.Empty, cInstructionTextPointSize, true, true);
		mInstructionText.SetParent(mBackground);
	}

	public override void LayoutPage()
	{
		base.LayoutPage();

		mScreenCollider.DockInside(this, InnerDock.BottomLeft, Futile.Screen.Size, 0.0f, 0.0f);
		mCollider.DockInside(this, InnerDock.BottomCenter, cDialogSize, cDialogOffset);
			
		mDialog.DockInside(this, InnerDock.BottomCenter, Futile.Screen.Size, 0.0f, 0.0f);
		mBackground.DockInside(mDialog, InnerDock.BottomCenter, cDialogSize, cDialogOffset);

		mEntryText.DockInside(mBackground, InnerDock.TopCenter, cEntryTextSize, cEntryTextOffset);
		mInstructionText.DockInside(mBackground, InnerDock.BottomCenter, cInstructionTextSize, cInstructionTextOffset);

		MarkDirtyRecursive();
	}

	protected override void HandleUpdate()
	{
		base.HandleUpdate();

		// update the mobile bits.

		if (mKeyboard != null)
		{
			// Cancel is checked before done, so a keyboard reporting both counts as cancelled.
			if (mKeyboard.wasCanceled == true)
			{
				FinishKeyboard(false);
			}
			else if (mKeyboard.done == true)
			{
				FinishKeyboard(true);
			}
			else
			{
				// While typing continues, the label shows the text with emoji stripped; the raw
				// text stays in the keyboard.
				mEntryText.Text = FCoreUtil.StripEmoji(mKeyboard.text);
			}

			// Added to keep the app in full screen if the soft keyboard accessed the exit button (if enabled)
			AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			// This runs on every frame while a keyboard is open and calls the current Android
			// activity's no-argument enableImmersiveSticky method through JNI.
			AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			IntPtr enableImmersiveStickyMethodId = AndroidJNIHelper.GetMethodID(currentActivity.GetRawClass(), "enableImmersiveSticky", "()V");
			AndroidJNI.CallVoidMethod(currentActivity.GetRawObject(), enableImmersiveStickyMethodId, new jvalue[0]);
		}
	}

	public void OpenKeyboard(Action<bool, string> onFinishCallback, FKeyboardOptions options, string text = "", string placeholderText = "")
	{
		OnKeyboardFinish = onFinishCallback;
		mDefaultText = text;
		mPlaceholderText = placeholderText;
		mKeyboardOptions = options;

		// The stored callback and options are consumed in HandleAddedToStage of the page pushed
		// here.
		FApp.HUD.PushPage(FApp.HUD.PageKeyboard, true);
	}

	protected void FinishKeyboard(bool didFinish)
	{
		string finalString = string.Empty;
		if (mKeyboard != null)
		{
			// The text is read before the keyboard is deactivated and released. With no keyboard
			// open, the callback receives an empty string.
			finalString = mKeyboard.text;
			mKeyboard.active = false;
			mKeyboard = null;
		}

		if (OnKeyboardFinish != null)
		{
			// A cancel still passes along whatever was typed; only didFinish tells the caller
			// whether to accept it.
			OnKeyboardFinish(didFinish, FCoreUtil.StripEmoji(finalString));
		}

		TransitionOut();
	}

	public void DisableCollider()
	{
	}

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();

		// mKeyboardOptions is dereferenced here, so OpenKeyboard must have supplied it before the
		// push.
		mKeyboard = TouchScreenKeyboard.Open(mDefaultText, mKeyboardOptions.KeyboardType, mKeyboardOptions.Autocorrect, mKeyboardOptions.Multiline, mKeyboardOptions.Secure, false, mPlaceholderText);
		LayoutPage();
		TransitionIn(mDialog);
		FApp.SoundManager.PlaySoundSet("UI_CardMenu_Open");
	}

	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();

		if (mKeyboard != null)
		{
			// This closes the native keyboard if the page leaves the stage by a path other than
			// FinishKeyboard.
			mKeyboard.active = false;
		}
		mKeyboard = null;
		// Clearing the callback here means a session ended by removal never reports back to the
		// caller.
		OnKeyboardFinish = null;
		mDefaultText = string.Empty;
		mPlaceholderText = string.Empty;
		FApp.SoundManager.PlaySoundSet("UI_CardMenu_Close");
	}

	public override void TransitionOut()
	{
		TransitionOut(mDialog);
	}

	public void VoidCloseKeyboard()
	{
		FinishKeyboard(false);
	}

	public override bool HandleBackKey()
	{
		// The back key transitions out without going through FinishKeyboard, so the callback is
		// not called on this path.
		TransitionOut();
		return true;
	}

	protected void HandleScreenColliderRelease(FUICollider collider, FTouch touch)
	{
		DoClose();
	}

	protected void HandleColliderRelease(FUICollider collider, FTouch touch)
	{
	}
	
	public void DoClose()
	{
		// The close is run as an action on mDialog rather than called directly, so it goes through
		// the dialog's action queue.
		FEntityActionSequence seq1 = new FEntityActionSequence(
			new FEntityActionCallMethod(VoidCloseKeyboard, true)
		);
		mDialog.AddAction(seq1);
	}
}
