/*
 * Shows a modal pause menu with a full-screen collider, a centred 600 by 700 background with a
 * localized title, and a vertical stack of quit, sound-effects and music buttons. The constructor
 * builds and wires the nodes, LayoutPage sizes and stacks them, and HandleAddedToStage animates
 * the dialog in and refreshes the toggle labels from the sound manager. Touching the backdrop or
 * pressing Escape asks the HUD's world page to hide the menu; quitting goes through a yes/no
 * dialog before the world is destroyed.
 */
using System;
using UnityEngine;

public class FPagePause : FUIPage
{
	/// <summary>
	/// Background size; LayoutPage derives the title and button-stack areas from it.
	/// </summary>
	public static readonly Vector2 cSize = new Vector2(600f, 700f);

	public static readonly Vector2 cTextButtonSize = new Vector2(500f, 72f);

	protected FUICollider mCollider;

	protected FNode mDialog;

	protected FSlicedSprite mBackground;

	protected FLabel mTitleText;

	protected FNodeStack mButtonStack;

	protected FUIButton mSoundFXButton;

	protected FUIButton mMusicButton;

	protected FUIButton mQuitButton;

	protected FUIButton mConsoleButton;

	protected FUIButton mBugButton;

	public FPagePause(string name) : base(name)
	{
		this.Modal = true;
		this.DarkenLower = true;
		this.TransitionStyle = FUIPage.TransitionStyles.Scale;
		// Only creates and wires nodes here; all positions and sizes come from LayoutPage.
		this.mCollider = new FUICollider("Pause", false);
		this.mCollider.AddSignalPress(new Action<FUICollider, FTouch>(this.HandleScreenCollider));
		this.mCollider.SetParent(this);
		this.mDialog = new FNode("DialogPause");
		this.mDialog.SetParent(this);
		this.mBackground = new FSlicedSprite(base.Name + ".Background", "Dialog003.png", -1f);
		this.mBackground.SetParent(this.mDialog);
		this.mTitleText = new FLabel(base.Name + ".Title", "DefaultStyle", FLoc.GetString("Paused"), 64f, true, true, false);
		this.mTitleText.Color = Color.red;
		this.mTitleText.SetParent(this.mBackground);
		this.mButtonStack = new FNodeStack(base.Name + ".PauseButtons", FNodeStack.Modes.Vertical, 16f);
		this.mButtonStack.SetParent(this.mBackground);
		this.mQuitButton = new FUIButton(base.Name + ".QuitButton");
		this.mQuitButton.SetText(FLoc.GetString("QuitGameButton"), "DefaultStyle", 32f, 0f);
		this.mQuitButton.AddHandleRelease(new Action<FUIButton, FTouch>(this.HandleQuitButton));
		this.mSoundFXButton = new FUIButton(base.Name + ".SoundFXButton");
		this.mSoundFXButton.SetText(FLoc.GetString("SoundFXButtonOn"), "DefaultStyle", 32f, 0f);
		this.mSoundFXButton.AddHandleRelease(new Action<FUIButton, FTouch>(this.HandleSoundFXButton));
		this.mMusicButton = new FUIButton(base.Name + ".MusicButton");
		this.mMusicButton.SetText(FLoc.GetString("MusicButtonOn"), "DefaultStyle", 32f, 0f);
		this.mMusicButton.AddHandleRelease(new Action<FUIButton, FTouch>(this.HandleMusicButton));
	}

	public override void LayoutPage()
	{
		base.LayoutPage();
		this.mCollider.DockInside(this, InnerDock.Middle, Futile.Screen.Size, 0f, 0f);
		this.mDialog.DockInside(this, InnerDock.Middle, Futile.Screen.Size, 0f, 0f);
		this.mBackground.DockInside(this.mDialog, InnerDock.Middle, FPagePause.cSize, 0f, 0f);
		float margin = 24f;
		Vector2 titleSize = new Vector2(FPagePause.cSize.x - margin * 2f, 64f);
		this.mTitleText.DockInside(this.mBackground, InnerDock.TopCenter, titleSize, 0f, -margin);
		// With a 24 margin the stack is 600 - 48 = 552 wide and 700 - 72 - 64 = 564 high: the
		// background less three margins and the 64-high title row.
		Vector2 stackSize = new Vector2(FPagePause.cSize.x - margin * 2f, FPagePause.cSize.y - margin * 3f - titleSize.y);
		this.mButtonStack.DockInside(this.mBackground, InnerDock.BottomCenter, stackSize, 0f, margin);
		// The stack is cleared and refilled on every layout, in the order quit, sound FX, music.
		this.mButtonStack.ClearStack(false);
		this.mButtonStack.StackChild(this.mQuitButton, FPagePause.cTextButtonSize, default(Vector2));
		this.mButtonStack.StackChild(this.mSoundFXButton, FPagePause.cTextButtonSize, default(Vector2));
		this.mButtonStack.StackChild(this.mMusicButton, FPagePause.cTextButtonSize, default(Vector2));
		this.MarkDirtyRecursive();
	}

	public override void TransitionOut()
	{
		base.TransitionOut(this.mDialog);
	}

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
		// Kills leftover tweens on the dialog so a page reopened mid-transition starts its
		// transition-in from a clean state.
		Go.killAllAbstractTweensWithTarget(this.mDialog);
		base.TransitionIn(this.mDialog);
		// Labels are refreshed on every show from the sound manager's current volumes.
		this.SyncButtonText();
	}

	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();
		Go.killAllAbstractTweensWithTarget(this.mDialog);
	}

	/// <summary>
	/// Any volume above zero reads as on; exactly zero reads as off.
	/// </summary>
	protected void SyncButtonText()
	{
		if (this.mSoundFXButton != null)
		{
			if (FApp.SoundManager.EffectVolume > 0f)
			{
				this.mSoundFXButton.SetText(FLoc.GetString("SoundFXButtonOn"));
			}
			else
			{
				this.mSoundFXButton.SetText(FLoc.GetString("SoundFXButtonOff"));
			}
		}
		if (this.mMusicButton != null)
		{
			if (FApp.SoundManager.MusicVolume > 0f)
			{
				this.mMusicButton.SetText(FLoc.GetString("MusicButtonOn"));
			}
			else
			{
				this.mMusicButton.SetText(FLoc.GetString("MusicButtonOff"));
			}
		}
	}

	/// <summary>
	/// Escape is consumed (returns true) even when there is no world page to hide the menu; every
	/// other input returns false.
	/// </summary>
	public override bool HandleInput(float deltaTime)
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (FApp.HUD.PageLegendWorld != null)
			{
				FApp.HUD.PageLegendWorld.HidePauseMenu();
			}
			return true;
		}
		return false;
	}

	protected void HandleResumeButton(FUIButton button, FTouch touch)
	{
		this.Resume();
	}

	protected void Resume()
	{
		if (FApp.HUD.PageLegendWorld != null)
		{
			FApp.HUD.PageLegendWorld.HidePauseMenu();
		}
	}

	protected void HandleQuitButton(FUIButton button, FTouch touch)
	{
		FApp.SoundManager.PlaySoundSet("UIButton");
		// The confirmation dialog maps the back key to Button1.
		FApp.HUD.OpenYesNoDialog(FLoc.GetString("Pause.QuitGame.Title"), FLoc.GetString("Pause.QuitGame.Details"), FLoc.GetString("YesButton"), delegate
		{
			this.ConfirmMainMenu(-1);
		}, FLoc.GetString("NoButton"), null, delegate
		{
			this.ConfirmMainMenu(-1);
		}, null, FUIPage.TransitionStyles.Right, FPageOkDialog.AndroidBackButtonType.Button1);
	}

	/// <summary>
	/// With no world it only plays the sound and the pause page stays up; otherwise player stats
	/// are reset before the world is destroyed, then the dialog transitions out.
	/// </summary>
	protected void ConfirmMainMenu(int foo)
	{
		FApp.SoundManager.PlaySoundSet("UIButton");
		if (FApp.World == null)
		{
			return;
		}
		FApp.PlayerStats.Reset();
		FApp.DestroyWorld(true);
		base.TransitionOut(this.mDialog);
	}

	/// <summary>
	/// Toggles between zero and the default, not the previous level: for example 0.3 becomes 0, and
	/// 0 becomes DefaultEffectVolume. The value goes to both the live sound manager and the player
	/// data.
	/// </summary>
	protected void HandleSoundFXButton(FUIButton button, FTouch touch)
	{
		float volume = FPlayerData.DefaultEffectVolume;
		if (FApp.SoundManager.EffectVolume > 0f)
		{
			volume = 0f;
		}
		FApp.SoundManager.EffectVolume = volume;
		FApp.PlayerData.EffectVolume = volume;
		FApp.SoundManager.PlaySoundSet("UIButton");
		this.SyncButtonText();
	}

	/// <summary>
	/// Same zero/default toggle for music, using DefaultMusicVolume.
	/// </summary>
	protected void HandleMusicButton(FUIButton button, FTouch touch)
	{
		float volume = FPlayerData.DefaultMusicVolume;
		if (FApp.SoundManager.MusicVolume > 0f)
		{
			volume = 0f;
		}
		FApp.SoundManager.MusicVolume = volume;
		FApp.PlayerData.MusicVolume = volume;
		FApp.SoundManager.PlaySoundSet("UIButton");
		this.SyncButtonText();
	}

	protected void HandleConsoleButton(FUIButton button, FTouch touch)
	{
		FApp.SoundManager.PlaySoundSet("UIButton");
		FApp.HUD.PageDebug.ToggleConsole();
	}

	protected void HandleBugButton(FUIButton button, FTouch touch)
	{
		FPluginRelay.ReportBug();
	}

	public void HandleScreenCollider(FUICollider collider, FTouch touch)
	{
		this.Resume();
	}

	/// <summary>
	/// Hides only the dialog node while on stage; ScreenShotOff shows it again, and off stage both
	/// calls do nothing.
	/// </summary>
	public void ScreenShotOn()
	{
		if (base.OnStage)
		{
			this.mDialog.Visible = false;
		}
	}

	public void ScreenShotOff()
	{
		if (base.OnStage)
		{
			this.mDialog.Visible = true;
		}
	}
}
