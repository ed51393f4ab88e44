/*
 * Modal options dialog: a full-screen collider that closes the dialog when pressed, and a centred
 * panel holding a title and a vertical stack of buttons for achievements, leaderboards, about,
 * sound effects, music and save reset. The constructor only creates and wires widgets; LayoutPage
 * sizes and stacks them. Each time the page reaches the stage it tweens the panel in and refreshes
 * the sound and music labels. Handlers act on global app services (sound manager, player data and
 * stats, HUD pages, the social platform) and play a click or fail sound.
 */
using UnityEngine;

public class FPagePregameOptions : FUIPage
{
	/// <summary>
	/// Panel size; LayoutPage derives the title and stack sizes from it.
	/// </summary>
	public static readonly Vector2 cSize = new Vector2(600f, 700f);

	/// <summary>
	/// Each stacked button is 500 by 72, narrower than the 552-wide stack LayoutPage computes.
	/// </summary>
	public static readonly Vector2 cTextButtonSize = new Vector2(500f, 72f);

	protected FUICollider mCollider;

	protected FNode mDialog;

	protected FSlicedSprite mBackground;

	protected FLabel mTitleText;

	protected FNodeStack mButtonStack;

	protected FUIButton mSoundFXButton;

	protected FUIButton mMusicButton;

	protected FUIButton mAboutButton;

	protected FUIButton mAchievementsButton;

	protected FUIButton mLeaderboardButton;

	protected FUIButton mConsoleButton;

	protected FUIButton mResetSaveButton;

	protected FSprite mPGSIcon_Leaderboards;

	protected FSprite mPGSIcon_Achievements;

	public FPagePregameOptions(string name) : base(name)
	{
		Modal = true;
		DarkenLower = true;
		TransitionStyle = FUIPage.TransitionStyles.Scale;
		// Parented before mDialog, so the panel draws over it; a press on it closes the dialog
		// through HandleScreenCollider.
		mCollider = new FUICollider("Pause", false);
		mCollider.AddSignalPress(HandleScreenCollider);
		mCollider.SetParent(this);
		mDialog = new FNode("DialogPause");
		mDialog.SetParent(this);
		mBackground = new FSlicedSprite(Name + ".Background", "Dialog003.png", -1f);
		mBackground.SetParent(mDialog);
		mTitleText = new FLabel(Name + ".Title", "DefaultStyle", FLoc.GetString("Options"), 64f);
		mTitleText.Color = Color.red;
		mTitleText.SetParent(mBackground);
		mButtonStack = new FNodeStack(Name + ".PauseButtons", FNodeStack.Modes.TOP_TO_BOTTOM, 16f);
		mButtonStack.SetParent(mBackground);
		// Buttons are not parented here; LayoutPage places them through the stack.
		mAboutButton = new FUIButton(Name + ".AboutButton");
		mAboutButton.SetText(FLoc.GetString("AboutButton"), "DefaultStyle", 32f, 0f);
		mAboutButton.AddHandleRelease(HandleAboutButton);
		mLeaderboardButton = new FUIButton(Name + ".LeaderboardButton");
		mLeaderboardButton.SetText(FLoc.GetString("LeaderboardButton"), "DefaultStyle", 32f, 0f);
		mLeaderboardButton.AddHandleRelease(HandleLeaderboardButton);
		mAchievementsButton = new FUIButton(Name + ".AchievementsButton");
		mAchievementsButton.SetText(FLoc.GetString("AchievementsButton"), "DefaultStyle", 32f, 0f);
		mAchievementsButton.AddHandleRelease(HandleAchievementsButton);
		// Both icons share one texture; each is a child of its button so it moves with it.
		mPGSIcon_Leaderboards = new FSprite(Name + ".PGSIcon_Leaderboards", "PGS_Icon.png");
		mPGSIcon_Leaderboards.SetParent(mLeaderboardButton);
		mPGSIcon_Achievements = new FSprite(Name + ".PGSIcon_Achievements", "PGS_Icon.png");
		mPGSIcon_Achievements.SetParent(mAchievementsButton);
		mSoundFXButton = new FUIButton(Name + ".SoundFXButton");
		mSoundFXButton.SetText(FLoc.GetString("SoundFXButtonOn"), "DefaultStyle", 32f, 0f);
		mSoundFXButton.AddHandleRelease(HandleSoundFXButton);
		mMusicButton = new FUIButton(Name + ".MusicButton");
		mMusicButton.SetText(FLoc.GetString("MusicButtonOn"), "DefaultStyle", 32f, 0f);
		mMusicButton.AddHandleRelease(HandleMusicButton);
		mResetSaveButton = new FUIButton(Name + ".ResetSaveButton");
		mResetSaveButton.SetText(FLoc.GetString("ResetSaveButton"), "DefaultStyle", 32f, 0f);
		mResetSaveButton.Color = FColorNames.Get("LegendRed");
		mResetSaveButton.AddHandleRelease(HandleResetSaveButton);
	}

	public override void LayoutPage()
	{
		base.LayoutPage();
		mCollider.DockInside(this, FNode.InnerDock.CENTER, Futile.Screen.Size, 0f, 0f);
		mDialog.DockInside(this, FNode.InnerDock.CENTER, Futile.Screen.Size, 0f, 0f);
		mBackground.DockInside(mDialog, FNode.InnerDock.CENTER, FPagePregameOptions.cSize, 0f, 0f);
		float margin = 24f;
		// With margin 24 the title is 552 by 64, docked to the panel top and pushed 24 down.
		Vector2 titleSize = new Vector2(FPagePregameOptions.cSize.x - margin * 2f, 64f);
		mTitleText.DockInside(mBackground, FNode.InnerDock.TOP, titleSize, 0f, 0f - margin);
		// Stack height is 700 - 72 - 64 = 564; six 72-high buttons with 16 between them need 6*72
		// + 5*16 = 512, so they fit.
		Vector2 stackSize = new Vector2(FPagePregameOptions.cSize.x - margin * 2f, FPagePregameOptions.cSize.y - margin * 3f - titleSize.y);
		mButtonStack.DockInside(mBackground, FNode.InnerDock.BOTTOM, stackSize, 0f, margin);
		// Clearing first lets LayoutPage run again without stacking the buttons twice; the
		// StackChild order is the top-to-bottom order on screen.
		mButtonStack.ClearStack();
		mButtonStack.StackChild(mAchievementsButton, FPagePregameOptions.cTextButtonSize);
		mButtonStack.StackChild(mLeaderboardButton, FPagePregameOptions.cTextButtonSize);
		mButtonStack.StackChild(mAboutButton, FPagePregameOptions.cTextButtonSize);
		mButtonStack.StackChild(mSoundFXButton, FPagePregameOptions.cTextButtonSize);
		mButtonStack.StackChild(mMusicButton, FPagePregameOptions.cTextButtonSize);
		mButtonStack.StackChild(mResetSaveButton, FPagePregameOptions.cTextButtonSize);
		int iconSize = 64;
		// Icons are docked after stacking so they follow the buttons' final size; the achievements
		// icon is shifted a further -20 on x.
		mPGSIcon_Leaderboards.DockInside(mLeaderboardButton, FNode.InnerDock.LEFT, iconSize, iconSize);
		mPGSIcon_Achievements.DockInside(mAchievementsButton, FNode.InnerDock.LEFT, iconSize, iconSize, -20f, 0f);
		MarkDirtyRecursive();
	}

	public override void TransitionOut()
	{
		TransitionOut(mDialog);
	}

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
		// Any tween still running on the panel, such as one from a transition out, is killed first
		// so it cannot fight the new transition in.
		Go.killAllAbstractTweensWithTarget(mDialog);
		TransitionIn(mDialog);
		// Labels are refreshed on each appearance to match the current volumes.
		SyncButtonText();
	}

	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();
		Go.killAllAbstractTweensWithTarget(mDialog);
	}

	protected void SyncButtonText()
	{
		// A volume above zero reads as on; exactly zero reads as off.
		if (mSoundFXButton != null)
		{
			if (FApp.SoundManager.EffectVolume > 0f)
			{
				mSoundFXButton.SetText(FLoc.GetString("SoundFXButtonOn"));
			}
			else
			{
				mSoundFXButton.SetText(FLoc.GetString("SoundFXButtonOff"));
			}
		}
		if (mMusicButton != null)
		{
			if (FApp.SoundManager.MusicVolume > 0f)
			{
				mMusicButton.SetText(FLoc.GetString("MusicButtonOn"));
			}
			else
			{
				mMusicButton.SetText(FLoc.GetString("MusicButtonOff"));
			}
		}
	}

	public override bool HandleInput(float deltaTime)
	{
		// Escape asks the world page to hide its pause menu and counts as handled even when that
		// page is null.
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

	protected void HandleSoundFXButton(FUIButton button, FTouch touch)
	{
		// Toggle: any positive volume becomes 0, and 0 becomes the default. The value goes to both
		// the sound manager and player data, then the label is resynced.
		float volume = FPlayerData.DefaultEffectVolume;
		if (FApp.SoundManager.EffectVolume > 0f)
		{
			volume = 0f;
		}
		FApp.SoundManager.EffectVolume = volume;
		FApp.PlayerData.EffectVolume = volume;
		FApp.SoundManager.PlaySoundSet("UIButton");
		SyncButtonText();
	}

	protected void HandleMusicButton(FUIButton button, FTouch touch)
	{
		// Same toggle as HandleSoundFXButton, applied to music volume.
		float volume = FPlayerData.DefaultMusicVolume;
		if (FApp.SoundManager.MusicVolume > 0f)
		{
			volume = 0f;
		}
		FApp.SoundManager.MusicVolume = volume;
		FApp.PlayerData.MusicVolume = volume;
		FApp.SoundManager.PlaySoundSet("UIButton");
		SyncButtonText();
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

	protected void HandleAboutButton(FUIButton button, FTouch touch)
	{
		FApp.SoundManager.PlaySoundSet("UIButton");
		FApp.HUD.PushPage(FApp.HUD.PageAbout, true);
	}

	protected void HandleLeaderboardButton(FUIButton button, FTouch touch)
	{
		// Without a signed-in social platform user the press only plays the fail sound.
		if (!Social.localUser.authenticated)
		{
			FApp.SoundManager.PlaySoundSet("UIFail");
			return;
		}
		FApp.SoundManager.PlaySoundSet("UIButton");
		FLeaderboardManager.ShowLeaderboardUI();
	}

	protected void HandleAchievementsButton(FUIButton button, FTouch touch)
	{
		if (!Social.localUser.authenticated)
		{
			FApp.SoundManager.PlaySoundSet("UIFail");
			return;
		}
		FApp.SoundManager.PlaySoundSet("UIButton");
		FAchievementManager.ShowAchievementsUI();
	}

	protected void HandleResetSaveButton(FUIButton button, FTouch touch)
	{
		// Reset stops silently if stats or player data are missing, and with a fail sound and
		// console error while a world is loaded.
		if (FApp.PlayerStats == null || FApp.PlayerData == null)
		{
			return;
		}
		if (FApp.World != null)
		{
			FApp.SoundManager.PlaySoundSet("UIFail");
			FConsoleCore.Error("Reset Save cannot be done while you are in a game. Quit to the Main Menu.");
			return;
		}
		// Nothing is wiped until the dialog calls ConfirmResetSave.
		FApp.HUD.OpenYesNoDialog(FLoc.GetString("ResetSave.Title"), FLoc.GetString("ResetSave.Details"), FLoc.GetString("YesButton"), ConfirmResetSave, FLoc.GetString("NoButton"), null, ConfirmResetSave, null, FUIPage.TransitionStyles.Right, FPageOkDialog.AndroidBackButtonType.Button1);
	}

	protected void ConfirmResetSave()
	{
		FApp.SoundManager.PlaySoundSet("UIButton");
		FApp.PlayerStats.FullWipePlayerState();
	}

	public void HandleScreenCollider(FUICollider collider, FTouch touch)
	{
		TransitionOut(mDialog);
	}

	public void ScreenShotOn()
	{
		// Hides only the panel, and only while on stage; ScreenShotOff undoes it under the same
		// check.
		if (OnStage)
		{
			mDialog.Visible = false;
		}
	}

	public void ScreenShotOff()
	{
		if (OnStage)
		{
			mDialog.Visible = true;
		}
	}
}
