/*
 * Runs the title screen: a backdrop scaled to the screen height, two rows of letter sprites,
 * decorative bars, a subtitle, and buttons to start a game, open options and open an external
 * link. Each time the page is added to stage, it starts the menu music, hides most elements and
 * schedules a two-stage intro for the next frame. In the first stage the letters fly in from
 * random off-screen offsets over four seconds. In the second stage the bars and subtitle grow in
 * over one second, and then FinalizeIntroAnim snaps everything to its end state and lays out the
 * page again. Until that happens, a full-screen collider lets a press skip the intro, and every
 * button handler skips it first; HandleUpdate makes the start button blink throughout.
 */
using UnityEngine;
using System.Text;

public class FPageLegendMainMenu : FUIPage
{
	/// <summary>
	/// Parent of every element and of the skip collider; it is filled to the page so that docking
	/// against it is docking against the screen.
	/// </summary>
	protected FNode mUIContainer;

	/// <summary>
	/// Parented only while the intro runs and unparented in FinalizeIntroAnim, so its press handler
	/// only fires during the intro.
	/// </summary>
	protected FUICollider mBGCollider;

	protected FSprite mBGBackdrop;
	protected FSprite mBG;
	protected FSprite mBGStars;

	protected FLabel mCopyrightInfo;

	protected FUIButton mPlayButton;
	protected FUIButton mNewGameButton;

	protected FSprite mWatchOnText;
	protected FUIButton mWatchShowButton;

	protected FUIButton mOptionsButton;

	/// <summary>
	/// Seconds between blink toggles; the check runs each frame, so each on or off phase lasts
	/// slightly more than 0.35 s.
	/// </summary>
	protected const float cTimeBetweenAlphaSwitch = 0.35f;
	/// <summary>
	/// Time.time of the last blink toggle; it is reset when the page is added to stage.
	/// </summary>
	protected float mLastVisSwitch = 0;

	protected FNodeStack mStrangerStack;

	protected FNodeStack mThingsStack;

	protected FSprite[] mStrangerSprites;

	protected FSprite[] mThingsSprites;


	protected FSprite mLeftBar;
	protected FSprite mRightBar;
	protected FSprite mTopBar;

	protected FLabel mSubtitle;

	/// <summary>
	/// Set to false when DoIntroAnim starts and to true in FinalizeIntroAnim; TryClearIntro reads
	/// it so the intro is finalized at most once per run.
	/// </summary>
	protected bool mIntroFinished = false;


	public FPageLegendMainMenu(string name) : base(name)
	{
		mUIContainer = new FNode("UIContainer");
		mUIContainer.SetParent(this);
		mUIContainer.ExpandToFill(this);

		mBGCollider = new FUICollider(Name + ".BGCollider", true);
		mBGCollider.ExpandToFill(this);
		mBGCollider.SetParent(mUIContainer);
		mBGCollider.AddSignalPress(HandlePress);

		mBGBackdrop = new FSprite("BlackSquare.png");
		mBGBackdrop.SetParent(mUIContainer);
		mBGBackdrop.ExpandToFill(mUIContainer);

		mBG = new FSprite("AppLoadHD.png");
		mBG.SetParent(mUIContainer);
		mBGStars = new FSprite("StaticStars.png");
		mBGStars.SetParent(mUIContainer);

		mStrangerStack = new FNodeStack(Name + ".StrangerStack", FNodeStack.Modes.EXACT);
		mStrangerStack.SetParent(mUIContainer);

		mStrangerSprites = new FSprite[8];
		for (int ii = 0; ii < mStrangerSprites.Length; ii++)
		{
			// The image index starts at 1: ii = 0 loads "Letter01.png" and ii = 7 loads
			// "Letter08.png".
			mStrangerSprites[ii] = new FSprite(Name + ".Stranger" + ii, string.Format("Letter{0:D2}.png", ii + 1));
		}

		mThingsSprites = new FSprite[6];
		for (int ii = 0; ii < mThingsSprites.Length; ii++)
		{
			// Numbering continues after the first row: ii = 0 loads "Letter09.png" and ii = 5
			// loads "Letter14.png".
			mThingsSprites[ii] = new FSprite(Name + ".Things" + ii, string.Format("Letter{0:D2}.png", ii + 9));
		}

		mThingsStack = new FNodeStack(Name + ".ThingsStack", FNodeStack.Modes.EXACT);
		mThingsStack.SetParent(mUIContainer);

		mNewGameButton = new FUIButton(Name + ".NewGameButton");
		mNewGameButton.SetParent(mUIContainer);
		mNewGameButton.SetText(FLoc.GetString("StartButton"), "DefaultStyle", 48, 14);
		mNewGameButton.AddHandleRelease(HandleNewGameButton);

		mWatchShowButton = new FUIButton(Name + ".WatchShowButton");
		mWatchShowButton.SetParent(mUIContainer);
		mWatchShowButton.SetBackground("watchOnNetflix.png");
		mWatchShowButton.AddHandleRelease(HandleWatchShowButton);

		mWatchOnText = new FSprite(Name + ".WatchOnText", FLoc.GetImageName("watchOn"));
		mWatchOnText.SetParent(mWatchShowButton);

		mOptionsButton = new FUIButton(Name + ".OptionsButton");
		mOptionsButton.SetParent(mUIContainer);
		mOptionsButton.SetBackground("ButtonMenu.png");
		mOptionsButton.AddHandleRelease(HandleOptionsButton);

		mCopyrightInfo = new FLabel(Name + ".CopyrightInfo", "DefaultStyle", FLoc.GetString("CopyrightInfo"), 24, true);
		mCopyrightInfo.Justify(FNode.Sides.CENTER, FNode.Sides.BOTTOM);
		mCopyrightInfo.Color = FUI.Colors.LegendRed;
		mCopyrightInfo.SetParent(mUIContainer);


		mSubtitle = new FLabel(Name + ".Subtitle", "DefaultStyle", FLoc.GetString("TheGame"), 32, true);
		mSubtitle.Justify(FNode.Sides.CENTER, FNode.Sides.BOTTOM);
		mSubtitle.Color = FUI.Colors.LegendRed;
		mSubtitle.SetParent(mUIContainer);

		mLeftBar = new FSprite(Name + ".LeftBar", "SideBar.png");
		mLeftBar.SetParent(mUIContainer);

		mRightBar = new FSprite(Name + ".RightBar", "SideBar.png");
		mRightBar.SetParent(mUIContainer);

		mTopBar = new FSprite(Name + ".TopBar", "TopBar.png");
		mTopBar.SetParent(mUIContainer);


	}

	override public void LayoutPage()
	{
		base.LayoutPage();

		//HUD HD is 1080p
		float bgScale = Futile.Screen.Height / 1080f;//Everything will be relative to this scale

		mBG.DockInside(mUIContainer, InnerDock.CENTER, 1920 * bgScale, 1080 * bgScale);
		// Unlike mBG, the stars keep a fixed 844x388 size that is not multiplied by bgScale.
		mBGStars.DockInside(mBG, InnerDock.TOP, 844, 388);

		mStrangerStack.DockInside(mUIContainer, InnerDock.TOP, 1000, 200, 0, -96);
		// The letters are restacked after their stack has been docked; this runs on every layout,
		// including the one in FinalizeIntroAnim.
		StackStrangerSprites();
		mThingsStack.DockOutside(mStrangerStack, OuterDock.BOTTOM_CENTER, 1000, 200, 0, 110);
		StackThingsSprites();

		// Each side bar is docked 200 in from its side of the second letter row, the left one with
		// +200 and the right one with -200.
		mLeftBar.DockInside(mThingsStack, InnerDock.LEFT, 92, 12, 200, 8);
		mRightBar.DockInside(mThingsStack, InnerDock.RIGHT, 92, 12, -200, 8);

		mTopBar.DockOutside(mStrangerStack, OuterDock.TOP_CENTER, 592, 12, 0, -50);

		mSubtitle.DockOutside(mThingsStack, OuterDock.BOTTOM_CENTER, 1000, 40, 0, 50);

		mNewGameButton.DockInside(mUIContainer, InnerDock.CENTER, 1000, 128, 0, -170);

		// The text is docked relative to its parent button, so it follows the button wherever the
		// next line places it.
		mWatchOnText.DockInside(mWatchShowButton, InnerDock.TOP, 208, 34, 0, -12);
		mWatchShowButton.DockInside(mUIContainer, InnerDock.TOP_LEFT, 256, 138, 16, -16);


		// Spans the full screen width, so the centred label stays centred at any resolution.
		mCopyrightInfo.DockInside(mUIContainer, InnerDock.BOTTOM, Futile.Screen.Width, 72, 0, 8);

		mOptionsButton.DockInside(mUIContainer, InnerDock.TOP_RIGHT, 128, 128, -16, -16);

	}

	/// <summary>
	/// Each letter gets its source size times 4 plus a per-letter offset; for example, the first
	/// letter is 23x26 and becomes 92x104 with offset (0, -14). Only the first and last letters are
	/// 26 tall and get the -14 y offset. ClearStack runs first so that repeated layouts rebuild the
	/// row instead of adding to it.
	/// </summary>
	protected void StackStrangerSprites()
	{
		float scaleFactor = 4f;
		mStrangerStack.ClearStack(false);

		mStrangerStack.StackChild(mStrangerSprites[0], new Vector2(23, 26) * scaleFactor, new Vector2(0, -14));
		mStrangerStack.StackChild(mStrangerSprites[1], new Vector2(16, 19) * scaleFactor, new Vector2(0 - 12, 0));
		mStrangerStack.StackChild(mStrangerSprites[2], new Vector2(21, 19) * scaleFactor, new Vector2(0, 0));
		mStrangerStack.StackChild(mStrangerSprites[3], new Vector2(18, 19) * scaleFactor, new Vector2(0 - 12, 0));
		mStrangerStack.StackChild(mStrangerSprites[4], new Vector2(19, 19) * scaleFactor, new Vector2(0 - 4, 0));
		mStrangerStack.StackChild(mStrangerSprites[5], new Vector2(20, 19) * scaleFactor, new Vector2(0, 0));
		mStrangerStack.StackChild(mStrangerSprites[6], new Vector2(17, 19) * scaleFactor, new Vector2(0, 0));
		mStrangerStack.StackChild(mStrangerSprites[7], new Vector2(27, 26) * scaleFactor, new Vector2(0 - 6, -14));


	}

	/// <summary>
	/// All six letters are 19 tall and become 76 tall; the third is 9x19 and becomes 36x76. The
	/// third and fourth letters get a +4 x offset.
	/// </summary>
	protected void StackThingsSprites()
	{
		float scaleFactor = 4f;
		mThingsStack.ClearStack(false);

		mThingsStack.StackChild(mThingsSprites[0], new Vector2(16, 19) * scaleFactor, new Vector2(0, 0));
		mThingsStack.StackChild(mThingsSprites[1], new Vector2(20, 19) * scaleFactor, new Vector2(0, 0));
		mThingsStack.StackChild(mThingsSprites[2], new Vector2(9, 19) * scaleFactor, new Vector2(0 + 4, 0));
		mThingsStack.StackChild(mThingsSprites[3], new Vector2(18, 19) * scaleFactor, new Vector2(0 + 4, 0));
		mThingsStack.StackChild(mThingsSprites[4], new Vector2(19, 19) * scaleFactor, new Vector2(0, 0));
		mThingsStack.StackChild(mThingsSprites[5], new Vector2(17, 19) * scaleFactor, new Vector2(0, 0));


	}


	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();

		if (FApp.SoundManager != null) FApp.SoundManager.PlayMusic("MenuTheme");

		// The start button starts hidden, and HandleUpdate then toggles it every
		// cTimeBetweenAlphaSwitch seconds.
		mNewGameButton.Visible = false;//We flash it off

		// Resetting the timer makes the first blink toggle come about 0.35 s after the page
		// enters.
		mLastVisSwitch = Time.time;

		if (FApp.PlayerStats != null && FApp.PlayerStats.HadOutOfDateSaves)
		{
			// The flag is cleared before the dialog opens, so the out-of-date notice appears only
			// once.
			FApp.PlayerStats.HadOutOfDateSaves = false;
			FApp.HUD.OpenOkDialog(FLoc.GetString("SaveOutOfDate.Title"), FLoc.GetString("SaveOutOfDate.Details"));
		}
		// FinalizeIntroAnim cancels any actions left from a previous visit and restores scales,
		// positions and layout. It also unparents mBGCollider, which is why the lines below hide
		// everything again and then reattach the collider.
		FinalizeIntroAnim();//Make sure no alpha or visibility stuff happened
		mStrangerStack.SetVisibleRecursive(false);
		mThingsStack.SetVisibleRecursive(false);
		mSubtitle.SetVisibleRecursive(false);
		mNewGameButton.SetVisibleRecursive(false);
		mOptionsButton.SetVisibleRecursive(false);
		mWatchShowButton.SetVisibleRecursive(false);
		mCopyrightInfo.SetVisibleRecursive(false);
		mLeftBar.SetVisibleRecursive(false);
		mRightBar.SetVisibleRecursive(false);
		mTopBar.SetVisibleRecursive(false);
		// Reattached so that a press anywhere during the intro reaches HandlePress and skips the
		// intro.
		this.mBGCollider.SetParent(mUIContainer);

		// Deferred by one frame, so the fly-in starts after the hiding and layout done above.
		FGameUtil.ExecuteNextFrame(DoIntroAnim);
	}

	protected void DoIntroAnim()
	{
		mIntroFinished = false;

		mStrangerStack.SetVisibleRecursive(true);
		mThingsStack.SetVisibleRecursive(true);

        float animTime = 4.0f;

        for (int ii = 0; ii < mStrangerSprites.Length; ii++)
        {
            FSprite letterspr = mStrangerSprites[ii];

            Vector2 offset = Vector2.zero;
            // Each letter picks one axis at random, a random sign, and a distance from 800 to
            // 1500. For example, the horizontal branch with sign -1 and a distance of 1000 gives
            // offset (-1000, 0): the sprite jumps 1000 left and then tweens its x by +1000 back to
            // its laid-out spot.
            if (FRandom.Generic.RandBool())
            {
                offset.x += (FRandom.Generic.RandBool() ? -1 : 1) * FRandom.Generic.RangeFloat(800, 1500);
            }
            else
            {
                offset.y += (FRandom.Generic.RandBool() ? -1 : 1) * FRandom.Generic.RangeFloat(800, 1500);
            }
            letterspr.x += offset.x;
            letterspr.y += offset.y;
            // The spawn action runs the x and y tweens together; one of them moves by zero because
            // only one axis was offset.
            FEntityActionSpawn spawnAction = new FEntityActionSpawn(new FEntityAction[]{
               new FEntityActionTweenPropertyByFloat(animTime, "x", -offset.x, GoEaseType.CircOut),
               new FEntityActionTweenPropertyByFloat(animTime, "y", -offset.y, GoEaseType.CircOut)
            });
            letterspr.AddAction(spawnAction);
        }

        // The second row gets the same random fly-in with the same 4 s duration, so both rows land
        // together.
        for (int ii = 0; ii < mThingsSprites.Length; ii++)
        {
            FSprite letterspr = mThingsSprites[ii];
            Vector2 offset = Vector2.zero;
            if (FRandom.Generic.RandBool())
            {
                offset.x += (FRandom.Generic.RandBool() ? -1 : 1) * FRandom.Generic.RangeFloat(800, 1500);
            }
            else
            {
                offset.y += (FRandom.Generic.RandBool() ? -1 : 1) * FRandom.Generic.RangeFloat(800, 1500);
            }
            letterspr.x += offset.x;
            letterspr.y += offset.y;
            FEntityActionSpawn spawnAction = new FEntityActionSpawn(new FEntityAction[]{
               new FEntityActionTweenPropertyByFloat(animTime, "x", -offset.x, GoEaseType.CircOut),
               new FEntityActionTweenPropertyByFloat(animTime, "y", -offset.y, GoEaseType.CircOut)
            });
            letterspr.AddAction(spawnAction);
        }

		// Attached to the page rather than to a sprite, so RemoveAllActions on the page in
		// FinalizeIntroAnim cancels it if the intro is skipped.
		FEntityActionSequence delayAction = new FEntityActionSequence(new FEntityAction[]{
			new FEntityActionDelay(animTime),
			new FEntityActionCallMethod(DoSecondaryIntroAnim)
		});
		this.AddAction(delayAction);
	}

	protected void DoSecondaryIntroAnim()
	{
		mSubtitle.SetVisibleRecursive(true);

        mLeftBar.SetVisibleRecursive(true);
        mRightBar.SetVisibleRecursive(true);
        mTopBar.SetVisibleRecursive(true);

		float animTime = 1.0f;
        // The bars start collapsed and are tweened back to a scale of 1 below.
        mLeftBar.ScaleX = 0;
        mRightBar.ScaleX = 0;
        mTopBar.ScaleX = 0;

		// The left bar grows from ScaleX 0 to 1 while sliding from half its Width to the right
		// back to its docked x.
		FEntityAction animAction = new FEntityActionSpawn(new FEntityAction[]{
			new FEntityActionTweenPropertyToFloat(animTime, "ScaleX", 0f, 1f, GoEaseType.CircOut),
			new FEntityActionTweenPropertyToFloat(animTime, "x", mLeftBar.x + mLeftBar.Width / 2, mLeftBar.x, GoEaseType.CircOut)
		});
		mLeftBar.AddAction(animAction);
		// The top bar only scales, with no position tween, which is why FinalizeIntroAnim does not
		// clear its user position.
		animAction = new FEntityActionTweenPropertyToFloat(animTime, "ScaleX", 0f, 1f, GoEaseType.CircOut);
		mTopBar.AddAction(animAction);
		// This mirrors the left bar, with the right bar starting half its Width to the left.
		animAction = new FEntityActionSpawn(new FEntityAction[]{
			new FEntityActionTweenPropertyToFloat(animTime, "ScaleX", 0f, 1f, GoEaseType.CircOut),
			new FEntityActionTweenPropertyToFloat(animTime, "x", mRightBar.x - mRightBar.Width / 2, mRightBar.x, GoEaseType.CircOut)
		});
		mRightBar.AddAction(animAction);

		// The subtitle unfolds vertically, starting half its Height above its docked y and scaling
		// from 0 to 1.
		mSubtitle.ScaleY = 0;
		animAction = new FEntityActionSpawn(new FEntityAction[]{
			new FEntityActionTweenPropertyToFloat(animTime, "ScaleY", 0f, 1f, GoEaseType.CircOut),
			new FEntityActionTweenPropertyToFloat(animTime, "y", mSubtitle.y + mSubtitle.Height / 2f, mSubtitle.y, GoEaseType.CircOut)
		});
		mSubtitle.AddAction(animAction);

		// Finalizing after the 1 s growth makes the end state exact even if the tweens stop
		// slightly short.
		FEntityActionSequence delayAction = new FEntityActionSequence(new FEntityAction[]{
			new FEntityActionDelay(animTime),
			new FEntityActionCallMethod(FinalizeIntroAnim)
		});
		this.AddAction(delayAction);
	}

	protected void FinalizeIntroAnim()
	{
		mIntroFinished = true;

		// This cancels the page's pending delay sequences, so a skipped intro never runs
		// DoSecondaryIntroAnim or a second finalize later.
		this.RemoveAllActions();
		foreach (FSprite letter in mStrangerSprites)
		{
			letter.RemoveAllActions();
            // The fly-in moved each letter away from its docked spot, so the moved position is
            // cleared for the LayoutPage call below.
            letter.ClearUserPosition();
		}
		foreach (FSprite letter in mThingsSprites)
		{
			letter.RemoveAllActions();
            letter.ClearUserPosition();
		}
		mSubtitle.RemoveAllActions();
		mTopBar.RemoveAllActions();
		mRightBar.RemoveAllActions();
		mLeftBar.RemoveAllActions();
        mSubtitle.ClearUserPosition();
        mRightBar.ClearUserPosition();
        mLeftBar.ClearUserPosition();
		// Scales are reset explicitly because a skip can interrupt the growth tweens part-way
		// through.
		mSubtitle.ScaleY = 1;
		mTopBar.ScaleX = 1;
		mRightBar.ScaleX = 1;
		mLeftBar.ScaleX = 1;
		mSubtitle.SetVisibleRecursive(true);
		mNewGameButton.SetVisibleRecursive(true);
		mOptionsButton.SetVisibleRecursive(true);
		mWatchShowButton.SetVisibleRecursive(true);
		mCopyrightInfo.SetVisibleRecursive(true);
		mLeftBar.SetVisibleRecursive(true);
		mRightBar.SetVisibleRecursive(true);
		mTopBar.SetVisibleRecursive(true);

		// Once the intro is over, presses no longer need to be caught, so the skip collider is
		// removed.
		this.mBGCollider.Unparent();

		LayoutPage();

		MarkDirtyRecursive();
	}


	override public void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();

		// The menu music fades out over 0.1 s when the page leaves the stage.
		if (FApp.SoundManager != null) FApp.SoundManager.FadeOutMusic(0.1f);
	}

	protected override void HandleUpdate()
	{
		base.HandleUpdate();

		//Toggle "New game" button
		if (Time.time - mLastVisSwitch > cTimeBetweenAlphaSwitch)
		{
			mNewGameButton.Visible = !mNewGameButton.Visible;
			mLastVisSwitch = Time.time;
		}
	}

	protected void HandlePress(FUICollider coll, FTouch touch)
	{
		TryClearIntro();
	}

	protected void TryClearIntro()
	{
		// The guard stops a press after the intro from repeating the finalize work and its extra
		// layout.
		if (mIntroFinished) return;//No need, already done
		FinalizeIntroAnim();
	}

	protected void HandleNewGameButton(FUIButton button, FTouch touch)
	{
		//Since this is the main menu tap anywhere screen let us add a safeguard here to avoid the click though thingy
		TryClearIntro();
		FApp.SoundManager.PlaySoundSet("UISuccess");
		FApp.HUD.PushPage(FApp.HUD.PageGameModeChoice);
	}

	protected void HandleWatchShowButton(FUIButton button, FTouch touch)
	{
		TryClearIntro();
		FApp.SoundManager.PlaySoundSet("UISuccess");

		Application.OpenURL("http://m.vqs.com");
	}

	protected void HandleOptionsButton(FUIButton button, FTouch touch)
	{
		TryClearIntro();
		FApp.SoundManager.PlaySoundSet("UISuccess");
		FApp.HUD.PushPage(FApp.HUD.PagePregameOptions);
	}

	/// <summary>
	/// Membership in the container is switched based on OnStage, so calling this again with the
	/// same value does nothing.
	/// </summary>
	public void ShowNetflixButton(bool show)
	{
		if (show)
		{
			if (!mWatchShowButton.OnStage)
			{
				mWatchShowButton.SetParent(mUIContainer);
			}
		}
		else
		{
			if (mWatchShowButton.OnStage)
			{
				mWatchShowButton.Unparent();
			}
		}
	}

	/// <summary>
	/// Works the same way as ShowNetflixButton, for the options button.
	/// </summary>
	public void ShowMenuButton(bool show)
	{
		if (show)
		{
			if (!mOptionsButton.OnStage)
			{
				mOptionsButton.SetParent(mUIContainer);
			}
		}
		else
		{
			if (mOptionsButton.OnStage)
			{
				mOptionsButton.Unparent();
			}
		}
	}
}
