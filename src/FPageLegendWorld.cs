/*
 * Runs the heads-up display and touch input for world play. The constructor builds every node
 * once, and LayoutPage sizes and docks them: a strip on the right on widescreen, or a strip across
 * the top otherwise, with the rest of the screen left to the world. While the page is on stage,
 * player stat changes arrive through StatsUpdatedAction and are passed on to the Sync methods.
 * Presses on the world collider become taps, and HandleUpdate turns a press held past
 * TouchHoldInterval into repeated holds. Each dialogue runs DisplayDialogue, then for every line
 * StartDialogueLine, TypeDialogue, FinalizeDialogue and the done button, and ends in HideDialogue,
 * which unpauses the world and fires the completion event once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IXTENORCoreUtil;


/// <summary>
/// Handles all the UI to be displayed during world play.
/// </summary>
public class FPageLegendWorld : FUIPage
{
    #region Types & Enums

    /// <summary>
    /// Picks where DisplayDialogue docks the dialogue box. On widescreen the box hangs from the
    /// top-left or bottom-left of the HUD strip. Otherwise TOP places it just under the HUD strip
    /// and BOTTOM places it 32 units above the bottom of the screen.
    /// </summary>
    public enum DialoguePlacement
    {
        TOP,
        BOTTOM,
    }

    #endregion // Types & Enums

    #region Constants & Statics

    protected const float cPinchZoomMultiplier = 0.02f;

    /// <summary>
    /// Seconds a press must stay down before HandleUpdate reports a hold. The same value also sets
    /// the blink rate in SetLowHP, the flash length in FlashBossHealth and the pause before typing
    /// starts in TypeDialogue.
    /// </summary>
    public const float cDefaultTouchHoldInterval = 0.20f;
    /// <summary>
    /// With a zero interval, the test in HandleUpdate passes on any later frame where Time.time has
    /// moved on, so holds are reported almost every frame while a press lasts.
    /// </summary>
    public const float cBikeRaceTouchHoldInterval = 0f;
    /// <summary>
    /// Static and writable, so it is shared by every instance. HandleUpdate reads it on each frame,
    /// which means a change between the two constants takes effect at once, even in the middle of a
    /// press.
    /// </summary>
    public static float TouchHoldInterval = cDefaultTouchHoldInterval;

    #endregion // Constants & Statics

    #region Members

    protected bool mLetterBoxMode = false;

    /// <summary>
    /// Size of the world area that is left over after the HUD. Layout sets it, and the world
    /// collider and the dimmer are both docked to it.
    /// </summary>
    protected Vector2 mWorldSize = Vector2.zero;
    /// <summary>
    /// Size of the HUD strip, recomputed on each layout. It stays zero until the first LayoutPage,
    /// and DisplayDialogue reads it for bottom placement.
    /// </summary>
    protected Vector2 mHUDSize = Vector2.zero;

    /// <summary>
    /// Root node that fills the page. The HUD container, world collider, dimmer, area name banner
    /// and boss bar all hang from it.
    /// </summary>
    protected FNode mUIContainer;
    /// <summary>
    /// Collider that covers only the world area. Its press, move, cancel and release signals drive
    /// the tap-and-hold state below.
    /// </summary>
    protected FUICollider mWorldCollider;

    protected FNode mHUDContainer;
    protected FSprite mHUDBackground;

    protected FUIButton mMenuButton;

    protected FSprite mHealthSprite;
    protected FLabelDropshadow mHealthLabel;

    protected FSprite mCurrencySprite;
    protected FUIPinballText mCurrencyLabel;

    protected FSprite mKeyCardSprite;
    protected FLabelDropshadow mKeyCardLabel;

    /// <summary>
    /// Which side of the box the speaker portrait sits on. DisplayDialogue resets it to true, and
    /// LayoutDialogueBits flips it whenever the current line's speaker differs from the speaker of
    /// the line before.
    /// </summary>
    protected bool mDialogueOnLeft = true;
    /// <summary>
    /// Dialogue box size set by the layout methods. DisplayDialogue docks the box with it, so a
    /// layout must have run before any dialogue is shown.
    /// </summary>
    protected Vector2 mDialogueBGSize = Vector2.zero;
    protected FSlicedSprite mDialogueBG;
    /// <summary>
    /// StartDialogueLine throws this label away and builds a new one for every line, so any
    /// reference to it kept from an earlier line points at a node that is no longer shown.
    /// </summary>
    protected FLabel mDialogueLabel;
    protected FLabel mDialogueSpeakerLabel;
    protected FSprite mDialogueSpeakerImage;
    protected FUIButton mDialogueDoneButton;
    /// <summary>
    /// Non-null only while a line is typing out. AdvanceDialogue uses it to tell a press that
    /// should finish the current line from a press that should move to the next line.
    /// </summary>
    protected Coroutine mDialogueTypeRoutine;

    /// <summary>
    /// True from DisplayDialogue until HideDialogue. While it is set, MenuButtonsEnabled returns
    /// false and presses on the world go to AdvanceDialogue instead of the world.
    /// </summary>
    protected bool mDialogueOnScreen = false;
    /// <summary>
    /// Lines of the current dialogue. Every dialogue method indexes it with mDialogueIndex, and
    /// StartDialogueLine reads entry 0 without checking its length.
    /// </summary>
    protected FDialogueLine[] mDialogueLines;
    protected int mDialogueIndex = 0;
    /// <summary>
    /// Unit passed to EvaluateTags for each line, either when the line starts or when it is
    /// finalized.
    /// </summary>
    protected FUnit mDialogueTarget;

    protected FUIButton mChangeCharacterButton;
    /// <summary>
    /// Last character id that SyncCurrentCharacter accepted. It is left unchanged when an id has no
    /// proto unit.
    /// </summary>
    protected string mCurrentCharacter = string.Empty;

    protected FUIButton mCharacterWeapon;
    protected FLabelDropshadow mCharacterAmmo;

    protected FUIButton mCycleCharacterButton;
    protected FSprite mCycleCharacterArrow;

    protected FLabelDropshadow mAreaNameLabel;

    protected FUIButton mInventoryButton;
    protected FUIButton mMapButton;

    /// <summary>
    /// Backing delegate for DialogueCompleteAction. HideDialogue invokes it and then sets it to
    /// null.
    /// </summary>
    protected event Action mDialogueCompleteAction = null;

    /// <summary>
    /// Completion hook for the current dialogue. Because HideDialogue clears it after firing, a
    /// subscriber must add itself again for every dialogue.
    /// </summary>
    public event Action DialogueCompleteAction
    {
        add
        {
            // Removing the value before adding it keeps a handler that was already subscribed to
            // one entry, so subscribing the same handler twice still runs it once.
            mDialogueCompleteAction -= value;
            mDialogueCompleteAction += value;
        }
        remove
        {
            mDialogueCompleteAction -= value;
        }
    }

    /// <summary>
    /// Black overlay on the world area. It is attached only while DimWorld keeps it above zero
    /// alpha.
    /// </summary>
    protected FSprite mWorldDimmer;

    // pinch zoom vars
    protected Dictionary<int, FTouch> mTouches = new Dictionary<int, FTouch>();
    /// <summary>
    /// Set by BeginPinchZoomMode once two touches are tracked. ClearPinchZoomMode clears it
    /// together with the touch map.
    /// </summary>
    protected bool mPinchZoomMode = false;
    protected float mInitialPinchDist;
    protected float mCurrPinchDist;

    // looping sound vars
    protected FLoopingSoundHelper mLoopingSoundHelper;

    // touch down/holding vars
    protected bool mTouchDown = false;
    /// <summary>
    /// Raw screen position of the last press or move. Holds, cancel taps and release taps are all
    /// reported at this point.
    /// </summary>
    protected Vector2 mLastTouchPos = Vector2.zero;
    /// <summary>
    /// Time of the press or of the last hold report. HandleUpdate measures the interval from here,
    /// so holds repeat once every TouchHoldInterval.
    /// </summary>
    protected float mLastTouchUpdate = 0f;
    /// <summary>
    /// Set by HandleUpdate when the first hold fires. HandlePressRelease reads it to decide whether
    /// to send a release tap.
    /// </summary>
    protected bool mIsHolding = false;

    // holiday stuff
    protected FXmasLightsNode mXmasNode;

    /// <summary>
    /// Boss name label, docked over the boss bar 64 units narrower than the bar. It is attached and
    /// detached together with the bar.
    /// </summary>
    protected FLabelDropshadow mBossName;
    protected FHealthBar mBossHealthBar;

    // quests and map
    protected bool mQuestMarkersSynced = false;
    /// <summary>
    /// Quest database ids already counted as having a revealed marker. Together with
    /// mQuestMarkersSynced, this lets the map button flash only for quests that become new after
    /// the first sync.
    /// </summary>
    protected List<int> mRevealedQuestMarkers = new List<int>();

    // debug
    protected FLabel mDebugGameSpeedLabel;

    /// <summary>
    /// Blocks the cycle and change-character buttons and any special-weapon toggle that is not
    /// forced, while leaving the rest of the HUD usable.
    /// </summary>
    protected bool mCharacterSwitchingEnabled = true;

    #endregion // Members

    #region Constructor

    /// <summary>
    /// Creates the node tree once. Most HUD nodes are parented to the HUD container here. The
    /// dimmer, dialogue box, done button, debug label, boss bar, boss name and lights node start
    /// detached and are attached later when needed. All sizes and positions come from LayoutPage.
    /// </summary>
    public FPageLegendWorld(string name) : base(name)
    {
        mUIContainer = new FNode("UIContainer");
        mUIContainer.SetParent(this);
        mUIContainer.ExpandToFill(this);

        mHUDContainer = new FNode("HUDContainer");
        mHUDContainer.SetParent(mUIContainer);

        mWorldCollider = new FUICollider(Name + ".WorldCollider", true);
        mWorldCollider.SetParent(mUIContainer);
        // The collider carries the touch state machine: a press starts it, a move tracks the
        // position, and a cancel or a release ends it.
        mWorldCollider.AddSignalRelease(HandlePressRelease, 40);
        mWorldCollider.AddSignalPress(HandlePress);
        mWorldCollider.AddSignalMove(HandlePressMove);
        mWorldCollider.AddSignalCancel(HandlePressCancel);
        mWorldCollider.AddSignalAdditionalTouch(HandleAdditionalPress);

        mWorldDimmer = new FSprite(Name + ".WorldDimmer", "BlackSquare.png");

        mHUDBackground = new FSprite(Name + ".HUDBackground", "BlackSquare.png");

        mHUDBackground.SetParent(mHUDContainer);
        mHUDBackground.ExpandToFill(mHUDContainer);

        mMenuButton = new FUIButton(Name + ".MenuButton");
        mMenuButton.SetBackground("ButtonMenu.png");
        mMenuButton.SetParent(mHUDContainer);
        mMenuButton.AddHandleRelease(HandleMenuButton);
        
        mCurrencySprite = new FSprite(Name + ".CurrencySprite", "HUDCoin.png");
        mCurrencySprite.SetParent(mHUDContainer);

        mKeyCardSprite = new FSprite(Name + ".KeyCardSprite", "HUDKeyCard.png");
        mKeyCardSprite.SetParent(mHUDContainer);

        mInventoryButton = new FUIButton(Name + ".InventoryButton");
        mInventoryButton.SetParent(mHUDContainer);
        mInventoryButton.SetBackground("ButtonInventory.png");
        mInventoryButton.AddHandleRelease(HandleInventoryButton);

        mMapButton = new FUIButton(Name + ".MapButton");
        mMapButton.SetParent(mHUDContainer);
        mMapButton.SetBackground("ButtonMap.png");
        mMapButton.AddHandleRelease(HandleMapButton);

        mCycleCharacterButton = new FUIButton(Name + ".CycleCharButton");
        mCycleCharacterButton.SetParent(mHUDContainer);
        mCycleCharacterButton.SetBackground("CharacterSwap_button.png");
        mCycleCharacterButton.AddHandleRelease(HandlePlayerCycleButton);

        mCycleCharacterArrow = new FSprite(Name + ".CycleCharArrow", "CharacterSwap_Arrow.png");
        mCycleCharacterArrow.SetParent(mHUDContainer);

        mChangeCharacterButton = new FUIButton(Name + ".ChangeCharButton");
        mChangeCharacterButton.SetParent(mHUDContainer);        
        mChangeCharacterButton.SetBackground("Button001.png");
        mChangeCharacterButton.AddHandleRelease(HandleChangeCharacterButton);

        mCharacterWeapon = new FUIButton(Name + ".CharacterWeapon");
        mCharacterWeapon.AddHandleTap(HandleCharacterWeaponButton);
        mCharacterWeapon.SetParent(mHUDContainer);

        mCharacterAmmo = new FLabelDropshadow(Name + ".CharacterAmmo", "DefaultStyle", "0", 24, false);
        mCharacterAmmo.Justify(FNode.Sides.RIGHT, FNode.Sides.BOTTOM);
        mCharacterAmmo.SetParent(mHUDContainer);

        mHealthSprite = new FSprite(Name + ".HealthSprite", "HUDHeartFull.png");
        mHealthSprite.SetParent(mHUDContainer);

        mHealthLabel = new FLabelDropshadow(Name + ".HealthLabel", "DefaultStyle", "0", 32, false);
        mHealthLabel.Justify(FNode.Sides.CENTER_X, FNode.Sides.CENTER_Y);
        mHealthLabel.SetParent(mHUDContainer);

        mCurrencyLabel = new FUIPinballText(Name + ".CurrencyLabel", "DefaultStyle", "0", 32);
        mCurrencyLabel.Justify(FNode.Sides.LEFT, FNode.Sides.CENTER_Y);
        mCurrencyLabel.SetParent(mHUDContainer);

        mKeyCardLabel = new FLabelDropshadow(Name + ".KeyCardLabel", "DefaultStyle", "0", 32, false);
        mKeyCardLabel.Justify(FNode.Sides.LEFT, FNode.Sides.CENTER_Y);
        mKeyCardLabel.SetParent(mHUDContainer);

        mAreaNameLabel = new FLabelDropshadow(Name + ".AreaName", "DefaultStyle", "0", 24, false);
        mAreaNameLabel.Justify(FNode.Sides.CENTER_X, FNode.Sides.CENTER_Y);
        mAreaNameLabel.SetParent(mUIContainer);

        // The dialogue box stays detached until DisplayDialogue attaches it to the HUD container.
        // The speaker label, portrait and text label ride along as its children.
        mDialogueBG = new FSlicedSprite("Dialog002.png");

        mDialogueSpeakerLabel = new FLabel(Name + ".DialogSpeakerLabel", "DefaultStyle", string.Empty, 32, true, true);
        mDialogueSpeakerLabel.Justify(FNode.Sides.CENTER_X, FNode.Sides.CENTER_Y);
        mDialogueSpeakerLabel.Wrap = true;
        mDialogueSpeakerLabel.Color = Color.red;
        mDialogueSpeakerLabel.SetParent(mDialogueBG);

        mDialogueSpeakerImage = new FSprite("BlackSquare.png");
        mDialogueSpeakerImage.SetParent(mDialogueBG);

        mDialogueLabel = new FLabel(Name + ".DialogLabel", "DefaultStyle", string.Empty, 32, true, true);
        mDialogueLabel.Justify(FNode.Sides.LEFT, FNode.Sides.TOP);
        mDialogueLabel.Wrap = true;
        mDialogueLabel.SetParent(mDialogueBG);

        mDialogueDoneButton = new FUIButton(Name + ".DialogDoneButton");
        mDialogueDoneButton.SetText(string.Empty, "DefaultStyle", 32, 14);
        // The done button is detached while a line types. FinalizeDialogue attaches it to the box,
        // and pressing it calls DialogueDoneButton.
        mDialogueDoneButton.AddHandleRelease(DialogueDoneButton);

        mLoopingSoundHelper = new FLoopingSoundHelper();

        mDebugGameSpeedLabel = new FLabel(Name + ".DebugGameSpeedLabel", "DefaultStyle", string.Empty, 24, true, true);

        mBossHealthBar = new FHealthBar(Name + ".BossHealth");

        mBossName = new FLabelDropshadow(Name + ".BossName", "DefaultStyle", string.Empty, 32, true, true);

        mXmasNode = new FXmasLightsNode(Name + ".XmasLightsNode");

        // Sends the collider to the bottom of its parent's child order, below the HUD container
        // and the nodes that are added later.
        mWorldCollider.MoveToBottom();
    }

    #endregion // Constructor

    #region Properties

    /// <summary>
    /// Zero until the first layout.
    /// </summary>
    public Vector2 HUDSize
    {
        get { return mHUDSize; }
    }

    public bool DialogueOnScreen
    {
        get { return mDialogueOnScreen; }
    }

    /// <summary>
    /// True once the touch down has lasted long enough to become a hold, until it ends.
    /// </summary>
    public bool IsHolding
    {
        get { return mIsHolding; }
    }

    #endregion // Properties

    #region Layout & Linkage

    /// <summary>
    /// Picks the widescreen or the normal layout. StartDialogueLine also calls this for every
    /// dialogue line, so both layout paths must be safe to run again at any time.
    /// </summary>
    public override void LayoutPage()
    {
        base.LayoutPage();

        if (Futile.Screen.IsWidescreen)
        {
            LayoutPageWidescreen();
        }
        else
        {
            LayoutPageNormal();
        }
    }

    /// <summary>
    /// Puts the HUD strip on the right. Its width is the screen width times one minus
    /// CameraFactor.x; for example, a 1920 screen with a factor of 0.85 gives 1920 - 1632 = 288.
    /// With no world loaded the width is a fixed 214. The world collider and the dimmer take the
    /// remaining width on the left.
    /// </summary>
    protected void LayoutPageWidescreen()
    {
        if (FApp.World != null)
        {
            mHUDSize = new Vector2(Futile.Screen.Width - (Futile.Screen.Width * FApp.World.CameraFactor.x), Futile.Screen.Height);
        }
        else
        {
            mHUDSize = new Vector2(214, Futile.Screen.Height);
        }

        mHUDContainer.DockInside(mUIContainer, InnerDock.CENTER_RIGHT, mHUDSize);

        mWorldSize = new Vector2(Futile.Screen.Width - mHUDSize.x, mHUDSize.y);
        mWorldCollider.DockInside(mUIContainer, InnerDock.CENTER_LEFT, mWorldSize);
        mWorldDimmer.DockInside(mUIContainer, InnerDock.CENTER_LEFT, mWorldSize);

        Vector2 menuButtonSize = new Vector2(96, 96);
        mMenuButton.DockInside(mHUDContainer, InnerDock.TOP_RIGHT, menuButtonSize, -8, -8);

        Vector2 iconSize = new Vector2(64, 64);
        // The label width is the HUD width minus three 8-unit gaps and one icon. For example, a
        // 214-wide HUD gives 214 - 24 - 64 = 126.
        Vector2 labelSize = new Vector2(mHUDSize.x - 8 - 8 - 8 - iconSize.x, iconSize.y);

        // Places the coin icon 8 units from the left edge and below the menu button: -8 - 96 - 16
        // = -120 from the top of the strip.
        mCurrencySprite.DockInside(mHUDContainer, InnerDock.TOP_LEFT, iconSize, 8, -8 - menuButtonSize.y - 16);
        mCurrencyLabel.DockOutside(mCurrencySprite, OuterDock.RIGHT_TOP, labelSize, 8, -6);

        mKeyCardSprite.DockOutside(mCurrencySprite, OuterDock.BOTTOM_LEFT, iconSize, 0, -8);
        mKeyCardLabel.DockOutside(mKeyCardSprite, OuterDock.RIGHT_TOP, labelSize, 8, -6);

        mMapButton.DockOutside(mKeyCardLabel, OuterDock.BOTTOM_RIGHT, menuButtonSize, 0, -18);
        mInventoryButton.DockOutside(mMapButton, OuterDock.LEFT_CENTER, menuButtonSize, -4, 0);

        // Drops the change-character button one extra button height plus 24 below the map button.
        // This leaves the gap that the smaller cycle button fills when it is docked above it on
        // the next line.
        mChangeCharacterButton.DockOutside(mMapButton, OuterDock.BOTTOM_CENTER, menuButtonSize, 0, -menuButtonSize.y - 24);
        mCycleCharacterButton.DockOutside(mChangeCharacterButton, OuterDock.TOP_CENTER, menuButtonSize - new Vector2(16, 16), 0, 24);

        // The arrow points straight down here. LayoutPageNormal rotates it by 90 because that
        // layout places the cycle button beside the change button instead of above it.
        mCycleCharacterArrow.Rotation = 0;
        mCycleCharacterArrow.DockOutside(mCycleCharacterButton, OuterDock.BOTTOM_CENTER, menuButtonSize - new Vector2(16, 16), 0, 6);

        mCharacterWeapon.DockOutside(mChangeCharacterButton, OuterDock.LEFT_CENTER, menuButtonSize, -8, 0);
        mCharacterAmmo.DockInside(mCharacterWeapon, InnerDock.CENTER, menuButtonSize, 0, 0);

        mHealthSprite.DockOutside(mChangeCharacterButton, OuterDock.BOTTOM_CENTER, menuButtonSize, 0, -4);
        mHealthLabel.DockInside(mHealthSprite, InnerDock.CENTER, menuButtonSize, 2, -4);

        // The dialogue box spans the world area minus 100 and is 400 high. Its size must be set
        // before LayoutDialogueBits, which works entirely from mDialogueBGSize.
        mDialogueBGSize = new Vector2(Futile.Screen.Width - mHUDSize.x - 100, 400);
        mDialogueBG.DockOutside(mHUDContainer, OuterDock.LEFT_TOP, mDialogueBGSize, -32, -32);

        LayoutDialogueBits();

        mDebugGameSpeedLabel.DockOutside(mHUDContainer, OuterDock.LEFT_TOP, 400, 128, 0, 0);

        Vector2 healthSize = new Vector2(512, 64);
        // Shifting the bar left by half the HUD width centres it over the world area rather than
        // the whole screen. With a 214-wide HUD, the centre moves from W/2 to (W - 214)/2, a shift
        // of 107.
        mBossHealthBar.DockInside(mUIContainer, InnerDock.TOP_CENTER, healthSize, -mHUDSize.x / 2, -8);
        healthSize.x -= 64;
        mBossName.DockInside(mBossHealthBar, InnerDock.CENTER, healthSize);

        mXmasNode.DockOutside(mHUDContainer, OuterDock.LEFT_TOP, 64, 256, -8, -8);

        // The area-name banner gets the same half-HUD shift, so it is centred under the world
        // area.
        mAreaNameLabel.DockInside(mUIContainer, InnerDock.BOTTOM_CENTER, 256, 64, -mHUDSize.x / 2, 0);
    }

    /// <summary>
    /// Puts the HUD strip across the top. Its height is the screen height times one minus
    /// CameraFactor.y, or 100 with no world loaded. Every size is scaled by mHUDSize.y / 100, so at
    /// a height of 100 the base pixel values apply unchanged.
    /// </summary>
    protected void LayoutPageNormal()
    {
        if (FApp.World != null)
        {
            mHUDSize = new Vector2(Futile.Screen.Width, Futile.Screen.Height - (Futile.Screen.Height * FApp.World.CameraFactor.y));
        }
        else
        {
            mHUDSize = new Vector2(Futile.Screen.Width, 100);
        }

        mHUDContainer.DockInside(mUIContainer, InnerDock.TOP_CENTER, mHUDSize);

        mWorldSize = new Vector2(Futile.Screen.Width, Futile.Screen.Height - mHUDSize.y);
        mWorldCollider.DockInside(mUIContainer, InnerDock.BOTTOM_CENTER, mWorldSize);
        mWorldDimmer.DockInside(mUIContainer, InnerDock.BOTTOM_CENTER, mWorldSize);

        // Gap between items, scaled with the strip height. A 150-high strip gives an offset of 12
        // and 144-unit buttons.
        float offset = 8.0f * mHUDSize.y / 100;

        Vector2 menuButtonSize = new Vector2(96 * mHUDSize.y / 100, 96 * mHUDSize.y / 100);
        mMenuButton.DockInside(mHUDContainer, InnerDock.CENTER_RIGHT, menuButtonSize, -offset, 0);

        mMapButton.DockOutside(mMenuButton, OuterDock.LEFT_CENTER, menuButtonSize, -offset, 0);
        mInventoryButton.DockOutside(mMapButton, OuterDock.LEFT_CENTER, menuButtonSize, -offset, 0);

        Vector2 iconSize = new Vector2(72 * mHUDSize.y / 100, 72 * mHUDSize.y / 100);
        Vector2 labelSize = new Vector2(120 * mHUDSize.y / 100, iconSize.y);

        mCurrencySprite.DockInside(mHUDContainer, InnerDock.CENTER_LEFT, iconSize, offset, 0);
        // Each label is nudged down by 0.75 offsets, and the next icon is docked with +0.75
        // offsets. This cancels the nudge, so all icons stay level with the coin.
        mCurrencyLabel.DockOutside(mCurrencySprite, OuterDock.RIGHT_TOP, labelSize, offset, -offset * 0.75f);

        mKeyCardSprite.DockOutside(mCurrencyLabel, OuterDock.RIGHT_TOP, iconSize, offset, offset * 0.75f);
        mKeyCardLabel.DockOutside(mKeyCardSprite, OuterDock.RIGHT_TOP, labelSize, offset, -offset * 0.75f);

        // Leaves a wider gap of four offsets between the key-card group and the health heart.
        mHealthSprite.DockOutside(mKeyCardLabel, OuterDock.RIGHT_TOP, menuButtonSize, offset * 4, offset * 0.75f);
        mHealthLabel.DockInside(mHealthSprite, InnerDock.CENTER, menuButtonSize, 2, -4);

        mCharacterWeapon.DockOutside(mHealthSprite, OuterDock.RIGHT_TOP, menuButtonSize, offset, 0);
        mChangeCharacterButton.DockOutside(mCharacterWeapon, OuterDock.RIGHT_TOP, menuButtonSize, offset, 0);
        mCycleCharacterButton.DockOutside(mChangeCharacterButton, OuterDock.RIGHT_TOP, menuButtonSize - new Vector2(16, 16), 24, 0);

        mCycleCharacterArrow.Rotation = 90;
        mCycleCharacterArrow.DockOutside(mCycleCharacterButton, OuterDock.LEFT_CENTER, menuButtonSize - new Vector2(16, 16), 6, 0);

        mCharacterAmmo.DockInside(mCharacterWeapon, InnerDock.CENTER, menuButtonSize, 0, 0);

        // In the normal layout, the dialogue box spans the full screen width minus 100 and hangs
        // 32 units below the HUD strip.
        mDialogueBGSize = new Vector2(Futile.Screen.Width - 100, 400);
        mDialogueBG.DockOutside(mHUDContainer, OuterDock.BOTTOM_CENTER, mDialogueBGSize, 0, -32);

        LayoutDialogueBits();

        mDebugGameSpeedLabel.DockOutside(mHUDContainer, OuterDock.BOTTOM_RIGHT, 400, 128, 0, -8);

        Vector2 healthSize = new Vector2(512, 64);
        // Puts the boss bar 8 units below the bottom of the top HUD strip.
        mBossHealthBar.DockInside(mUIContainer, InnerDock.TOP_CENTER, healthSize, 0, -mHUDSize.y - 8);
        healthSize.x -= 64;
        mBossName.DockInside(mBossHealthBar, InnerDock.CENTER, healthSize);

        mXmasNode.DockOutside(mHUDContainer, OuterDock.BOTTOM_RIGHT, 256, 64, -8, -8);

        mAreaNameLabel.DockInside(mUIContainer, InnerDock.BOTTOM_CENTER, 256, 64, 0, 0);
    }

    /// <summary>
    /// Decides where the portrait and text go for the current dialogue line. When no dialogue is on
    /// screen or the index is out of range, both defaults stay true. The no-speaker branch then
    /// runs, and the portrait side is left unchanged.
    /// </summary>
    protected void LayoutDialogueBits()
    {
        // let's figure out where we're putting the portrait and the text
        bool speakerIsSame = true;
        bool noSpeaker = true;
        if (mDialogueOnScreen && mDialogueIndex >= 0 && mDialogueIndex < mDialogueLines.Length)
        {
            string speaker = mDialogueLines[mDialogueIndex].Speaker;
            // An empty speaker name means the line has no portrait and no name. The text is
            // centred across the box instead.
            noSpeaker = speaker.Length == 0;
            // The first line always counts as the same speaker, so it keeps the left side that
            // DisplayDialogue set. For speakers A, A, B, the portrait moves to the right on the
            // third line.
            speakerIsSame = mDialogueIndex == 0 || (speaker == mDialogueLines[mDialogueIndex - 1].Speaker);
        }

        if (!speakerIsSame)
        {
            mDialogueOnLeft = !mDialogueOnLeft;
        }

        // The portrait is a square half the box height, so a 400-high box gives 200 by 200.
        Vector2 speakerSize = new Vector2(mDialogueBGSize.y * 0.5f, mDialogueBGSize.y * 0.5f);

        if (!noSpeaker)
        {
            mDialogueSpeakerImage.SetParent(mDialogueBG);
            mDialogueSpeakerLabel.SetParent(mDialogueBG);
            mDialogueLabel.Justify(FNode.Sides.LEFT, FNode.Sides.TOP);

            if (mDialogueOnLeft)
            {
                mDialogueSpeakerImage.DockInside(mDialogueBG, InnerDock.TOP_LEFT, speakerSize, 16, -16);
                // The text area leaves room for the portrait plus 64 across, and 192 off the
                // height. It is raised 96 from the bottom so it clears the 96-high done button.
                mDialogueLabel.DockInside(mDialogueBG, InnerDock.BOTTOM_RIGHT, mDialogueBGSize - new Vector2(speakerSize.x + 64, 192), -16, 96);
                mDialogueSpeakerLabel.DockInside(mDialogueBG, InnerDock.TOP_RIGHT,
                    mDialogueBGSize.x - 32 - speakerSize.x, 64,
                    0, -16);
                mDialogueSpeakerLabel.Justify(FNode.Sides.LEFT, FNode.Sides.CENTER_Y);
            }
            else
            {
                mDialogueSpeakerImage.DockInside(mDialogueBG, InnerDock.TOP_RIGHT, speakerSize, -16, -16);
                mDialogueLabel.DockInside(mDialogueBG, InnerDock.BOTTOM_LEFT, mDialogueBGSize - new Vector2(speakerSize.x + 64, 192), 32, 96);
                mDialogueSpeakerLabel.DockInside(mDialogueBG, InnerDock.TOP_LEFT,
                    mDialogueBGSize.x - 32 - speakerSize.x, 64,
                    0, -16);
                mDialogueSpeakerLabel.Justify(FNode.Sides.RIGHT, FNode.Sides.CENTER_Y);
            }
        }
        else
        {
            // Detaching the portrait and the name here is undone by the SetParent calls at the top
            // of the speaker branch when a later line has a speaker.
            mDialogueSpeakerImage.Unparent();
            mDialogueSpeakerLabel.Unparent();
            mDialogueLabel.DockInside(mDialogueBG, InnerDock.BOTTOM_CENTER, mDialogueBGSize - new Vector2(32, 128), new Vector2(0, 96));
            mDialogueLabel.Justify(FNode.Sides.CENTER_X, FNode.Sides.CENTER_Y);
        }

        // The done button is docked even while it is detached, so it is already in place when
        // FinalizeDialogue attaches it.
        mDialogueDoneButton.DockInside(mDialogueBG, InnerDock.BOTTOM_RIGHT, 300, 96);
    }

    #endregion // Layout & Linkage

    #region Overridden Methods

    /// <summary>
    /// Subscribes to stat updates and pushes the current state at once, so the HUD is filled in on
    /// first show. It also makes sure the boss bar starts hidden.
    /// </summary>
    public override void HandleAddedToStage()
    {
        base.HandleAddedToStage();

        // attach to player stats
        if (FApp.PlayerStats != null)
        {
            FApp.PlayerStats.StatsUpdatedAction += UpdatePlayerInfo;
            UpdatePlayerInfo(FApp.PlayerStats.CurrentPlayerState);
        }

        ShowBossHealth(false);
    }

    /// <summary>
    /// Undoes the subscription made when the page went on stage. It also stops looping sounds, such
    /// as the low-health loop and the typing loop, which would otherwise keep playing.
    /// </summary>
    public override void HandleRemovedFromStage()
    {
        base.HandleRemovedFromStage();

        // detach from player stats
        if (FApp.PlayerStats != null)
        {
            FApp.PlayerStats.StatsUpdatedAction -= UpdatePlayerInfo;
        }

        mLoopingSoundHelper.StopAllLoopingSounds();
    }

    /// <summary>
    /// After a reset, the next SyncQuestMarkerReveal seeds the list again without flashing the map
    /// button.
    /// </summary>
    public void ResetQuestMarkers()
    {
        mQuestMarkersSynced = false;
        mRevealedQuestMarkers.Clear();
        mMapButton.ClearFlash();
    }

    /// <summary>
    /// Reports a hold each time TouchHoldInterval passes while a press lasts. For example, with 0.2
    /// and a press at t = 5.0, holds fire on the first frames after 5.2, 5.4 and so on, until
    /// release or cancel clears mTouchDown.
    /// </summary>
    protected override void HandleUpdate()
    {
        base.HandleUpdate();

        // check hold
        if (mTouchDown && (Time.time - mLastTouchUpdate > TouchHoldInterval))
        {
            if (FApp.World != null)
            {
                FApp.World.HandleWorldHold(mLastTouchPos);
            }
            mIsHolding = true;
            mLastTouchUpdate = Time.time;
        }
    }

    #endregion // Overridden Methods

    #region Input

    /// <summary>
    /// Escape opens the pause menu. Returning true reports that the input was used.
    /// </summary>
    public override bool HandleInput(float deltaTime)
    {
        if(UnityEngine.Input.GetKeyDown(KeyCode.Escape))
        {
            ShowPauseMenu();
            return true;
        }

        return false;
    }

    #endregion // Input

    #region Room Change

    /// <summary>
    /// Shows the area name of the new room as a banner. FApp.World must be set. The banner restarts
    /// only when the localized name differs from the one shown, so moving between rooms of the same
    /// area leaves it alone.
    /// </summary>
    public void RoomChanged()
    {
        string areaLoc = FApp.World.CurrentRoom.ProtoRoom.AreaName;
        if(areaLoc.Valid())
        {
            // The area key is localized only when it is valid. Otherwise the raw value is compared
            // and shown as it is.
            areaLoc = FLoc.GetString(areaLoc, true);
        }

        if (areaLoc != mAreaNameLabel.Text)
        {
            // The banner detaches itself at the end of its sequence, so it is reattached here.
            // RemoveAllActions below cancels a banner still running, so the new one starts
            // cleanly.
            mAreaNameLabel.SetParent(mUIContainer);
            mAreaNameLabel.MoveToBottom();
            mAreaNameLabel.Text = areaLoc;

            mAreaNameLabel.RemoveAllActions();

            // Fades in over 0.5 s, holds for 3 s, fades out over 0.5 s and then detaches: 4 s in
            // all.
            FEntityActionSequence seq = new FEntityActionSequence();
            seq.AddAction(new FEntityActionTweenPropertyToFloat(0.5f, "Alpha", 0, 1));
            seq.AddAction(new FEntityActionDelay(3));
            seq.AddAction(new FEntityActionTweenPropertyToFloat(0.5f, "Alpha", 1, 0f));
            seq.AddAction(new FEntityActionCallMethod(mAreaNameLabel.Unparent));

            mAreaNameLabel.AddAction(seq);
        }
    }

    #endregion // Room Change

    #region Updating

    /// <summary>
    /// Shows the debug speed label only while Time.timeScale differs from the default scale.
    /// </summary>
    protected void SyncTimeScaleDisplay()
    {
        if (Time.timeScale == FApp.cDefaultTimeScale)
        {
            mDebugGameSpeedLabel.Unparent();
        }
        else
        {
            mDebugGameSpeedLabel.SetParent(mHUDContainer);
            mDebugGameSpeedLabel.Text = FLoc.Format("TimeScaleFormat", Time.timeScale);
        }
    }

    /// <summary>
    /// Handler for StatsUpdatedAction, run on every stat change. Some of the sync steps read
    /// FApp.PlayerStats directly, not the passed state.
    /// </summary>
    public void UpdatePlayerInfo(FPlayerState stats)
    {
        SyncHearts(stats.Health, stats.MaxHealth);
        SyncCurrency(stats.Coins);
        SyncKeyCards(stats.KeyCards);
        SyncAvailableCharacters();
        SyncCurrentCharacter(stats.CurrentCharacter);
        SyncXmasLights();
        SyncQuestMarkerReveal();
    }

    /// <summary>
    /// The heart sprite shows full at or above the maximum, empty at zero or below, and half
    /// otherwise. For example, 6/6 is full, 3/6 is half and 0/6 is empty.
    /// </summary>
    protected void SyncHearts(int health, int maxHealth)
    {
        mHealthLabel.Text = health.ToString();

        if (health >= maxHealth)
        {
            mHealthSprite.SetSprite("HUDHeartFull.png");
        }
        else if (health <= 0)
        {
            mHealthSprite.SetSprite("HUDHeartEmpty.png");
        }
        else
        {
            mHealthSprite.SetSprite("HUDHeartHalf.png");
        }
    }

    protected void SyncCurrency(int currency)
    {
        mCurrencyLabel.SetNumber(currency, 1, false);
    }

    protected void SyncKeyCards(int keyCards)
    {
        mKeyCardLabel.Text = keyCards.ToString();
    }

    /// <summary>
    /// Updates the character, cycle and weapon buttons. An id with no proto unit returns early and
    /// leaves the previous icons in place. The cycle button shows the last character, or a blank
    /// square with the arrow hidden when there is none.
    /// </summary>
    protected void SyncCurrentCharacter(string character)
    {
        FProtoUnit unit = FApp.ProtoUnitManager.GetProtoUnit(character);
        if (unit == null)
        {
            return;
        }

        mCurrentCharacter = character;

        mChangeCharacterButton.SetForeground(character + "_Icon_Head.png");

        if(FApp.PlayerStats.LastCharacter.Valid())
        {
            mCycleCharacterButton.SetForeground(FApp.PlayerStats.LastCharacter + "_Icon_Head.png");
            mCycleCharacterArrow.SetParent(mHUDContainer);
        }
        else
        {
            mCycleCharacterButton.SetForeground("BlackSquare.png");
            mCycleCharacterArrow.Unparent();
        }

        // The primary weapon decides only whether the weapon button is shown and which icon it
        // uses. An override icon wins over the per-character weapon icon.
        FProtoWeapon weapon = unit.GetProtoWeapon();
        if (weapon == null)
        {
            mCharacterWeapon.Unparent();
            mCharacterAmmo.Unparent();
        }
        else
        {
            mCharacterWeapon.SetParent(mHUDContainer);

            if (weapon.IconOverride.Valid())
            {
                mCharacterWeapon.SetForeground(weapon.IconOverride);
            }
            else
            {
                mCharacterWeapon.SetForeground(character + "_Icon_Weapon.png");
            }

            // The variable is reused for the alternate-weapon lookup. From here on, the ammo count
            // comes from an alternate weapon, not the primary one.
            weapon = null;
            if (unit.AlternateWeapons != null)
            {
                // Resolves the alternate weapon ids in order and stops at the first one that
                // exists and uses an ammo resource.
                weapon = unit.AlternateWeapons.Select(w => FApp.ProtoWeaponManager.GetProtoWeapon(w)).FirstOrDefault(w => w != null && w.HasAmmoResource);
            }

            // The ammo label is shown only when such an alternate weapon was found. Its number is
            // the player's current amount of that resource.
            if (weapon == null || !weapon.HasAmmoResource)
            {
                mCharacterAmmo.Unparent();
            }
            else
            {
                mCharacterAmmo.SetParent(mHUDContainer);
                int ammo = FApp.PlayerStats.GetAmmoAmount(weapon.AmmoResource);
                mCharacterAmmo.Text = ammo.ToString();
            }
        }

        // Only the two characters that DoSpecialWeaponButton knows how to toggle get an enabled
        // weapon button. Every other character gets it disabled.
        if (character == "Dustin" || character == "Mike")
        {
            mCharacterWeapon.Enable(true);
        }
        else
        {
            mCharacterWeapon.Disable(false);
        }

        SyncSpecialWeaponButton();
    }

    /// <summary>
    /// Rebuilds the character picker list on every stat update, but only when the HUD and the
    /// picker page both exist.
    /// </summary>
    protected void SyncAvailableCharacters()
    {
        if (FApp.HUD == null || FApp.HUD.PageCharacterPicker == null)
        {
            return;
        }

        FApp.HUD.PageCharacterPicker.InitCharacterList();
    }

    /// <summary>
    /// The lights follow whether the player holds the collectible checked here. This is evaluated
    /// again on every stat update.
    /// </summary>
    protected void SyncXmasLights()
    {
        if (FApp.PlayerStats.HasCollectible(699))
        {
            ShowXmasLights(true);
        }
        else
        {
            ShowXmasLights(false);
        }
    }

    /// <summary>
    /// Walks the current quests. A quest counts when one of its reminders names a revealed map
    /// marker that resolves, asks for the map button to flash, and sits on a map in the current
    /// world's map pack. Counting quest ids once each, the button flashes only for new ids after
    /// the first sync. For example, quests 10 and 12 on the first call are recorded silently, and
    /// quest 15 counting later causes a flash.
    /// </summary>
    protected void SyncQuestMarkerReveal()
    {
        bool flashButton = false;
        foreach (int dbId in FApp.PlayerStats.CurrentQuests)
        {
            FProtoQuest quest = FApp.ProtoQuestManager.GetProtoQuestByDBID(dbId);

            if (quest == null)
            {
                continue;
            }
            if (quest.Reminders == null)
            {
                continue;
            }

            foreach (QuestReminder rem in quest.Reminders)
            {
                if (!rem.MapMarker.Valid() || !rem.MapMarkerRevealed)
                {
                    continue;
                }

                FMapMarker marker = FApp.MapMarkerManager.GetMapMarker(rem.MapMarker);
                if (marker == null)
                {
                    continue;
                }

                if(!marker.FlashMapButton)
                {
                    continue;
                }

                FProtoWorld proto = FApp.WorldManager.GetProtoWorld(marker.Map);
                if (proto == null)
                {
                    continue;
                }

                string mapPack = proto.MapPack;
                // Reads FApp.World, so this sync needs a loaded world.
                if (mapPack != FApp.World.ProtoWorld.MapPack)
                {
                    continue;
                }

                if (!mRevealedQuestMarkers.Contains(dbId))
                {
                    mRevealedQuestMarkers.Add(dbId);

                    if (mQuestMarkersSynced)
                    {
                        flashButton = true;
                    }
                }
            }
        }

        if (flashButton)
        {
            mMapButton.Flash();
        }

        // Marks the first pass as done, even when no quest matched, so the next new quest id will
        // flash.
        mQuestMarkersSynced = true;
    }

    /// <summary>
    /// Uses the highlighted background while a character's special form is active and the normal
    /// one otherwise. For any other character the background is set to an empty name.
    /// </summary>
    public void SyncSpecialWeaponButton()
    {
        string background = string.Empty;
        switch (FApp.PlayerStats.CurrentCharacter)
        {
            case "Dustin":
                background = FWorld.Player.ProtoUnit.Weapon == "PuddinPop" ? "Button003.png" : "Button002.png";
                break;
            case "Mike":
                background = FWorld.Player.ProtoUnit.Name == "MikeOnABike" ? "Button003.png" : "Button002.png";
                break;
        }

        mCharacterWeapon.SetBackground(background);
    }

    /// <summary>
    /// For the first character, an active special weapon is forced back to the normal weapon. For
    /// the second character, only the background is refreshed.
    /// </summary>
    public void ResetSpecialWeaponButton()
    {
        switch (FApp.PlayerStats.CurrentCharacter)
        {
            case "Dustin":
                if (FWorld.Player.ProtoUnit.Weapon == "PuddinPop")
                {
                    // undo the PuddinPop
                    DoSpecialWeaponButton(true);
                }
                break;
            case "Mike":
                if (FWorld.Player.ProtoUnit.Name == "Mike" || FWorld.Player.ProtoUnit.Name == "MikeOnABike")
                {
                    SyncSpecialWeaponButton();
                }
                break;
        }
    }

    #endregion // Updating

    #region UI

    /// <summary>
    /// Blocked during dialogue, with disabled world input, or while character switching is off.
    /// </summary>
    protected void HandlePlayerCycleButton(FUIButton button, FTouch touch)
    {
        if (!MenuButtonsEnabled() || !mCharacterSwitchingEnabled)
        {
            return;
        }

        mCharacterWeapon.ClearFlash();
        FApp.SoundManager.PlaySoundSet("UIButton");
        if (FApp.World != null)
        {
            FApp.World.CyclePlayerCharacter();
        }
    }

    protected void HandleMenuButton(FUIButton button, FTouch touch)
    {
        if (!MenuButtonsEnabled())
        {
            return;
        }

        button.ClearFlash();
        ShowPauseMenu();
    }

    /// <summary>
    /// False when there is no world, when world input is disabled, or while dialogue is on screen.
    /// </summary>
    public bool MenuButtonsEnabled()
    {
        return FApp.World != null && FApp.World.InputEnabled && !mDialogueOnScreen;
    }

    /// <summary>
    /// Guards against pushing the pause page twice. It then pauses the world and pushes the page,
    /// and it expects FApp.World to be set.
    /// </summary>
    public void ShowPauseMenu()
    {
        if (FApp.HUD.PagePause.OnStage)
        {
            return;
        }
        FApp.SoundManager.PlaySoundSet("UI.Inventory.Open");
        FApp.World.Pause(true, true);
        FApp.HUD.PushPage(FApp.HUD.PagePause);
    }

    /// <summary>
    /// Mirrors ShowPauseMenu: it does nothing unless the pause page is on stage, then unpauses the
    /// world and transitions the page out.
    /// </summary>
    public void HidePauseMenu()
    {
        if (!FApp.HUD.PagePause.OnStage)
        {
            return;
        }
        FApp.SoundManager.PlaySoundSet("UI.Inventory.Close");
        FApp.World.UnPause();
        FApp.HUD.PagePause.TransitionOut();
    }

    /// <summary>
    /// Also greys the cycle arrow, so the disabled state can be seen even while the arrow is shown.
    /// </summary>
    public void EnableCharacterSwitching(bool enable)
    {
        mCharacterSwitchingEnabled = enable;
        mCycleCharacterButton.Enable(enable);
        mChangeCharacterButton.Enable(enable);
        mCycleCharacterArrow.Color = enable ? Color.white : Color.grey;
    }

    protected void HandleChangeCharacterButton(FUIButton button, FTouch touch)
    {
        if (!MenuButtonsEnabled() || !mCharacterSwitchingEnabled)
        {
            return;
        }

        button.ClearFlash();
        mCharacterWeapon.ClearFlash();
        FApp.HUD.PushPage(FApp.HUD.PageCharacterPicker);
    }

    /// <summary>
    /// A tap always clears the flash. The input and switching checks happen inside
    /// DoSpecialWeaponButton.
    /// </summary>
    protected void HandleCharacterWeaponButton(FUIButton button, FTouch touch)
    {
        button.ClearFlash();
        DoSpecialWeaponButton();
    }

    /// <summary>
    /// Passing force skips the input checks and the Pudding check, so a reset always toggles back;
    /// an unforced toggle with no pudding left shows the no-ammo text instead.
    /// </summary>
    protected void DoSpecialWeaponButton(bool force = false)
    {
        if (!force)
        {
            if (!MenuButtonsEnabled() || !mCharacterSwitchingEnabled)
            {
                return;
            }
        }

        if (FApp.PlayerStats == null)
        {
            return;
        }

        switch (FApp.PlayerStats.CurrentCharacter)
        {
            case "Dustin":
                // An unforced toggle with no pudding left does not switch weapons. For example,
                // with 0 pudding it spawns the no-ammo text above the player.
                if (FApp.PlayerStats.Pudding > 0 || force)
                {
                    // Flips the proto weapon between the basic melee and the special weapon, then
                    // makes the live player match its proto.
                    FWorld.Player.ProtoUnit.SetWeapon(FWorld.Player.ProtoUnit.Weapon == "PuddinPop" ? "BasicMelee" : "PuddinPop");
                    FWorld.Player.SyncWeaponWithProto();
                }
                else
                {
                    FWorld.Player.World.SpawnFlyOffText(FLoc.GetString("NoAmmo", false), FWorld.Player.Position, new Vector2(0, 32));
                }

                // Syncs the character again so the weapon icon and the ammo label reflect the new
                // weapon.
                SyncCurrentCharacter(FApp.PlayerStats.CurrentCharacter);
                break;
            case "Mike":
                // Swaps the player between the two forms of this character. If the lookup fails,
                // the player stays as it is.
                FProtoUnit protoMike = FApp.ProtoUnitManager.GetProtoUnit(FWorld.Player.ProtoUnit.Name == "Mike" ? "MikeOnABike" : "Mike");
                if (protoMike != null)
                {
                    FWorld.Player.ChangeProto(protoMike);
                }
                break;
        }

        SyncSpecialWeaponButton();
    }

    /// <summary>
    /// Clears the flash before checking whether buttons are enabled, so a blocked press still
    /// clears it. The menu and map buttons behave the same way, apart from where sound plays.
    /// </summary>
    protected void HandleInventoryButton(FUIButton button, FTouch touch)
    {
        button.ClearFlash();
        if (!MenuButtonsEnabled())
        { 
            return;
        }

        FApp.HUD.PushPage(FApp.HUD.PageInventory);
    }

    protected void HandleMapButton(FUIButton button, FTouch touch)
    {
        button.ClearFlash();
        if (!MenuButtonsEnabled())
        {
            return;
        }

        FApp.SoundManager.PlaySoundSet("UI.Inventory.Open");
        FApp.HUD.PushPage(FApp.HUD.PageWorldMap);
    }

    /// <summary>
    /// Unknown names are ignored.
    /// </summary>
    public void FlashButton(string name)
    {
        switch (name)
        {
            case "CharacterButton":
                mChangeCharacterButton.Flash();
                break;
            case "WeaponButton":
                mCharacterWeapon.Flash();
                break;
            case "MapButton":
                mMapButton.Flash();
                break;
            case "OptionsButton":
                mMenuButton.Flash();
                break;
            case "InventoryButton":
                mInventoryButton.Flash();
                break;
        }
    }

    #endregion // UI

    #region Input

    /// <summary>
    /// While dialogue is showing, a press only advances it and starts no touch. Otherwise the press
    /// records the position, restarts the hold timer and sends the world a tap with the false flag.
    /// </summary>
    public void HandlePress(FUICollider collider, FTouch touch)
    {
        if (mDialogueOnScreen)
        {
            AdvanceDialogue();
        }
        else
        {
            mLastTouchPos = touch.RawPosition;
            mTouchDown = true;
            mLastTouchUpdate = Time.time;
            mIsHolding = false;

            if (FApp.World != null)
            {
                FApp.World.HandleWorldTap(mLastTouchPos, false);
            }
        }
    }

    public void HandleAdditionalPress(FUICollider collider, FTouch touch)
    {
    }

    public void HandlePressMove(FUICollider collider, FTouch touch)
    {
        mLastTouchPos = touch.RawPosition;
    }

    /// <summary>
    /// A cancelled press sends one more tap with the false flag at the last position and ends the
    /// touch without a release tap.
    /// </summary>
    public void HandlePressCancel(FUICollider collider, FTouch touch)
    {
        if (FApp.World != null)
        {
            FApp.World.HandleWorldTap(mLastTouchPos, false);
        }

        mTouchDown = false;
        mIsHolding = false;
    }

    /// <summary>
    /// Only a press that turned into a hold sends the tap with the true flag on release. A short
    /// press already sent its tap when it went down.
    /// </summary>
    public void HandlePressRelease(FUICollider collider, FTouch touch)
    {
        if (mIsHolding)
        {
            if (FApp.World != null)
            {
                FApp.World.HandleWorldTap(mLastTouchPos, true);
            }
        }

        mIsHolding = false;
        mTouchDown = false;
    }

    /// <summary>
    /// A finger id already tracked is kept as it is. A second distinct finger switches on pinch
    /// mode.
    /// </summary>
    protected void AddTouch(FTouch touch)
    {
        if (!mTouches.ContainsKey(touch.FingerId))
        {
            mTouches[touch.FingerId] = touch;
        }

        if (mTouches.Count > 1 && !mPinchZoomMode)
        {
            BeginPinchZoomMode();
        }
    }

    /// <summary>
    /// Lifting any finger during pinch mode clears every tracked touch, so a pinch must start again
    /// with two fingers.
    /// </summary>
    protected void RemoveTouch(FTouch touch)
    {
        if (mTouches.ContainsKey(touch.FingerId))
        {
            mTouches.Remove(touch.FingerId);
        }

        if (!mPinchZoomMode)
        {
            return;
        }

        ClearPinchZoomMode();
    }

    #endregion // Input

    #region Pinch Zoom

    /// <summary>
    /// Records the starting distance between the two touches. The current distance then starts out
    /// equal to it.
    /// </summary>
    protected void BeginPinchZoomMode()
    {
        if (mTouches.Count < 2)
        {
            return;
        }

        mInitialPinchDist = Vector2.Distance(mTouches[0].RawPosition, mTouches[1].RawPosition);
        UpdatePinchDist();
        mPinchZoomMode = true;
    }

    protected void ClearPinchZoomMode()
    {
        mTouches.Clear();
        mPinchZoomMode = false;
    }

    protected void UpdatePinchDist()
    {
        if (mTouches.Count < 2)
        {
            return;
        }

        mCurrPinchDist = Vector2.Distance(mTouches[0].RawPosition, mTouches[1].RawPosition);
    }

    #endregion // Pinch Zoom

    #region World Effects

    /// <summary>
    /// A positive alpha attaches the dimmer, resets any visible alpha to 0, and sets or tweens it
    /// to the target. So dimming from 0.5 to 0.7 drops to 0 and then rises to 0.7. A zero alpha
    /// detaches the dimmer at once, or fades it out and then detaches it. RemoveAllActions at the
    /// top cancels a pending fade-out, so its detach cannot fire after a new dim.
    /// </summary>
    public void DimWorld(float alpha, float duration = 0.50f)
    {
        mWorldDimmer.RemoveAllActions();
        if (alpha > Mathf.Epsilon)
        {
            if (!mWorldDimmer.OnStage)
            {
                mWorldDimmer.SetParent(mUIContainer);
            }
            if (mWorldDimmer.Alpha > Mathf.Epsilon)
            {
                mWorldDimmer.Alpha = 0;
            }

            if (duration < Mathf.Epsilon)
            {
                mWorldDimmer.Alpha = alpha;
            }
            else
            {
                mWorldDimmer.AddAction(new FEntityActionTweenPropertyToFloat(duration, "Alpha", alpha));
            }
        }
        else if (mWorldDimmer.OnStage)
        {
            if (duration < Mathf.Epsilon)
            {
                mWorldDimmer.Unparent();
            }
            else
            {
                mWorldDimmer.AddAction(new FEntityActionSequence(
                    new FEntityActionTweenPropertyToFloat(duration, "Alpha", 0),
                    new FEntityActionCallMethod(() => { mWorldDimmer.Unparent(); })));
            }
        }
    }

    /// <summary>
    /// Blinks the health label off and on every TouchHoldInterval. The next call stops the blink
    /// through RemoveAllActions and shows the label again. The low-health loop starts only if it is
    /// not already playing.
    /// </summary>
    public void SetLowHP(bool flashHearts, bool playSound)
    {
        mHealthLabel.RemoveAllActions();
        if (flashHearts)
        {
            FEntityActionSequence seq = new FEntityActionSequence();
            seq.AddAction(new FEntityActionCallMethod(() => { mHealthLabel.Visible = false; }));
            seq.AddAction(new FEntityActionDelay(cDefaultTouchHoldInterval));
            seq.AddAction(new FEntityActionCallMethod(() => { mHealthLabel.Visible = true; }));
            seq.AddAction(new FEntityActionDelay(cDefaultTouchHoldInterval));
            mHealthLabel.AddAction(new FEntityActionRepeat(-1, seq));
        }
        else
        {
            mHealthLabel.Visible = true;
        }

        if (playSound)
        {
            if (!mLoopingSoundHelper.IsPlaying("LowHealthLoop"))
            {
                mLoopingSoundHelper.PlayLoopingSound("LowHealthLoop");
            }
        }
        else
        {
            mLoopingSoundHelper.StopLoopingSound("LowHealthLoop");
        }
    }

    /// <summary>
    /// Showing does nothing while the bar is already attached. On the first show, both nodes stay
    /// hidden for one frame while they are laid out, then slide down into place.
    /// </summary>
    public void ShowBossHealth(bool show)
    {
        if (show)
        {
            if (!mBossHealthBar.HasParent)
            {
                mBossHealthBar.RemoveAllActions();
                mBossName.RemoveAllActions();

                mBossHealthBar.SetParent(mUIContainer);
                mBossName.SetParent(mUIContainer);

                mBossName.MoveToBottom();
                mBossHealthBar.MoveToBottom();

                mBossName.SetVisibleRecursive(false);
                mBossHealthBar.SetVisibleRecursive(false);

                // we need to wait a frame for this to layout first before making it visible
                FGameUtil.ExecuteNextFrame(() =>
                {
                    mBossName.SetVisibleRecursive(true);
                    mBossHealthBar.SetVisibleRecursive(true);
                });

                // Each node starts 100 units above its resting y and tweens back over 0.5 s. For
                // example, a bar resting at 300 starts at 400.
                float y = mBossHealthBar.y;
                mBossHealthBar.y += 100;
                mBossHealthBar.AddAction(new FEntityActionTweenPropertyToFloat(0.5f, "y", y, GoEaseType.QuadOut));
                
                y = mBossName.y;
                mBossName.y += 100;
                mBossName.AddAction(new FEntityActionTweenPropertyToFloat(0.5f, "y", y, GoEaseType.QuadOut));
            }
        }
        else
        {
            if (mBossHealthBar.HasParent)
            {
                mBossHealthBar.Unparent();
                mBossName.Unparent();
            }
        }
    }

    public void SetBossHealth(int current, int max)
    {
        // Passes the health fraction, so 30 of 120 gives 0.25.
        mBossHealthBar.SetPercentage(current / (float)max, false);
    }

    public void FlashBossHealth()
    {
        mBossHealthBar.RemoveAllActions();
        mBossHealthBar.FlashForeground(cDefaultTouchHoldInterval);
    }

    public void SetBossName(string name)
    {
        mBossName.Text = name;
    }
    
    #endregion // World Effects

    #region Holidays

    public void ShowXmasLights(bool show)
    {
        if (show)
        {
            if (!mXmasNode.HasParent)
            {
                mXmasNode.SetParent(mHUDContainer);
            }
        }
        else
        {
            if (mXmasNode.HasParent)
            {
                mXmasNode.Unparent();
            }
        }
    }

    #endregion // Holidays

    /// <summary>
    /// Resets the scale first so a bounce that starts mid-punch does not build on the previous one.
    /// </summary>
    public void BounceHealth()
    {
        mHealthSprite.RemoveAllActions();
        mHealthSprite.Scale = 1;
        FApp.HUD.CreateAndAddPunchScaleAction(mHealthSprite, 0.25f, 1.0f);
    }

    #region Dialogue

    public void DisplayDialogue(FDialogueLine[] lines, FUnit unit, DialoguePlacement placement)
    {
        mDialogueTarget = unit;
        mDialogueBG.SetParent(mHUDContainer);
        mDialogueBG.RemoveAllActions();
        switch (placement)
        {
            case DialoguePlacement.TOP:
                if (Futile.Screen.IsWidescreen)
                {
                    mDialogueBG.DockOutside(mHUDContainer, OuterDock.LEFT_TOP, mDialogueBGSize, -32, -32);
                }
                else
                {
                    mDialogueBG.DockOutside(mHUDContainer, OuterDock.BOTTOM_CENTER, mDialogueBGSize, 0, -32);
                }
                break;
            case DialoguePlacement.BOTTOM:
                if (Futile.Screen.IsWidescreen)
                {
                    mDialogueBG.DockOutside(mHUDContainer, OuterDock.LEFT_BOTTOM, mDialogueBGSize, -32, 32);
                }
                else
                {
                    // Pushes the box down by the world height minus its own height minus 32, so
                    // its bottom sits 32 above the screen bottom. For example, a 1000-high screen,
                    // 100-high HUD and 400-high box give an offset of -900 + 432 = -468.
                    mDialogueBG.DockOutside(mHUDContainer, OuterDock.BOTTOM_CENTER, mDialogueBGSize, 0, -(Futile.Screen.Size.y - mHUDSize.y) + mDialogueBGSize.y + 32);
                }
                break;
        }

        mDialogueBG.ScaleX = 0;
        FEntityActionSpawn spawn = new FEntityActionSpawn(new FEntityActionTweenPropertyToFloat(0.25f, "ScaleX", 0, 1));
        mDialogueBG.AddAction(spawn);

        mDialogueOnScreen = true;
        mDialogueLines = lines;
        mDialogueIndex = 0;
        // Every dialogue starts with the portrait on the left.
        mDialogueOnLeft = true;

        StartDialogueLine();

        FApp.World.Pause(true, false);
        FApp.SoundManager.PlaySoundSet("UI.Dialogue.Open");
    }

    // starts the given line of dialogue
    protected void StartDialogueLine()
    {
        // The done button stays hidden until the line finishes typing or is skipped.
        mDialogueDoneButton.Unparent();
        mDialogueSpeakerLabel.Text = mDialogueLines[mDialogueIndex].LocSpeaker;

        // When the speaker label reads the localized current-character text, the portrait uses the
        // player's current character instead of the named speaker.
        string portraitIcon = mDialogueSpeakerLabel.Text == FLoc.GetString("Characters.Current", false) ?
            FApp.PlayerStats.CurrentCharacter : mDialogueLines[mDialogueIndex].SpeakerName;

        portraitIcon = portraitIcon + "_Icon_Head.png";
        // A speaker without a head icon in the atlas falls back to the generic head.
        FAtlasElement portraitElement = Futile.AtlasManager.GetElementWithName(portraitIcon);
        if(portraitElement != null)
        {
            mDialogueSpeakerImage.SetSprite(portraitIcon);
        }
        else
        {
            mDialogueSpeakerImage.SetSprite("Generic_Icon_Head.png");
        }

        string text = mDialogueLines[mDialogueIndex].LocLine;

        // need to blow away the label because changes to text framing mess with the text processing
        FNode.Cleanup(mDialogueLabel);

        // The new label must match the one the constructor set up, since it replaces that one for
        // every line.
        mDialogueLabel = new FLabel(Name + ".DialogLabel", "DefaultStyle", string.Empty, 32, true, true);
        mDialogueLabel.Justify(FNode.Sides.LEFT, FNode.Sides.TOP);
        mDialogueLabel.Wrap = true;
        mDialogueLabel.SetParent(mDialogueBG);

        // The full layout docks the new label and, through LayoutDialogueBits, flips the portrait
        // side when the speaker changes.
        LayoutPage();

        // Tags for a line run here when the line asks for them first, otherwise in
        // FinalizeDialogue once the text is fully shown.
        if (mDialogueLines[mDialogueIndex].RunTagsFirst)
        {
            mDialogueLines[mDialogueIndex].EvaluateTags(mDialogueTarget);
        }

        mDialogueTypeRoutine = FGameUtil.StartCoroutine(TypeDialogue());

        // For an empty line, the coroutine started above is still set. AdvanceDialogue therefore
        // stops it and finalizes the line at once, showing the done button without typing.
        if (!text.Valid())
        {
            AdvanceDialogue();
        }
    }

    // begins typing out the text
    protected IEnumerator TypeDialogue()
    {
        // Waits one frame before setting and measuring the text on the freshly created label.
        yield return 0;

        mDialogueLabel.Text = mDialogueLines[mDialogueIndex].LocLine;
        mDialogueLabel.UpdateLocalPosition();
        mDialogueLabel.UpdateJustification();
        mDialogueLabel.SelfResizeExtents();

        mDialogueLabel.CreateTextQuads();
        // If the label builds no quad lines, the line is finalized at once and no typing sound
        // plays.
        if (mDialogueLabel.LetterQuadLines == null)
        {
            mDialogueTypeRoutine = null;
            FinalizeDialogue();
            yield break;
        }

        mLoopingSoundHelper.PlayLoopingSound("UITextTyping");

        float charInterval = 0.02f;

        // Hides every character, waits TouchHoldInterval, then reveals one quad every 0.02 s. For
        // example, 50 quads take about 1 s after the 0.2 s pause.
        mDialogueLabel.MaxQuads = 0;

        yield return new WaitForSeconds(cDefaultTouchHoldInterval);

        for (int i = 0; i < mDialogueLabel.TotalQuads; ++i)
        {
            float time = 0.0f;
            while (time < charInterval)
            {
                time += Time.deltaTime;
                yield return 0;
            }

            mDialogueLabel.MaxQuads++;
        }

        // The routine field is still set here, so AdvanceDialogue takes its skip path and
        // finalizes this line instead of moving to the next one.
        AdvanceDialogue();
    }

    /// <summary>
    /// Moves to the next line, or hides the dialogue after the last one. It is also called from
    /// AdvanceDialogue with no button.
    /// </summary>
    protected void DialogueDoneButton(FUIButton button, FTouch touch)
    {
        mLoopingSoundHelper.StopLoopingSound("UITextTyping");

        mDialogueIndex++;
        if (mDialogueIndex >= mDialogueLines.Length)
        {
            HideDialogue();
        }
        else
        {
            StartDialogueLine();
        }
    }

    /// <summary>
    /// Works in two stages: a press while typing shows the whole line, and a press after that moves
    /// on. It also snaps the box to full width in case the opening tween is still running.
    /// </summary>
    protected void AdvanceDialogue()
    {
        if (mDialogueTypeRoutine == null)
        {
            DialogueDoneButton(null, new FTouch());
            return;
        }

        mLoopingSoundHelper.StopLoopingSound("UITextTyping");

        mDialogueBG.RemoveAllActions();
        mDialogueBG.ScaleX = 1;
        FGameUtil.StopCoroutine(mDialogueTypeRoutine);
        mDialogueTypeRoutine = null;
        FinalizeDialogue();
    }

    /// <summary>
    /// Shows the whole line, lifts the quad limit and attaches the done button. It runs any
    /// deferred tags, then labels the button Done on the last line and Next otherwise.
    /// </summary>
    protected void FinalizeDialogue()
    {
        mDialogueLabel.Text = mDialogueLines[mDialogueIndex].LocLine;
        mDialogueLabel.ClearMaxQuads();

        mDialogueDoneButton.SetParent(mDialogueBG);

        if (!mDialogueLines[mDialogueIndex].RunTagsFirst)
        {
            mDialogueLines[mDialogueIndex].EvaluateTags(mDialogueTarget);
        }

        // set button text
        if (mDialogueIndex >= mDialogueLines.Length - 1)
        {
            mDialogueDoneButton.SetText(FLoc.GetString("DialogDone", false));
        }
        else
        {
            mDialogueDoneButton.SetText(FLoc.GetString("DialogNext", false));
        }
    }

    /// <summary>
    /// Shrinks the box over 0.25 s and then detaches it. The world is unpaused only if world input
    /// is enabled. The completion handlers run once and are then cleared.
    /// </summary>
    protected void HideDialogue()
    {
        mLoopingSoundHelper.StopLoopingSound("UITextTyping");

        FEntityActionSpawn spawn = new FEntityActionSpawn(new FEntityActionTweenPropertyToFloat(0.25f, "ScaleX", 1, 0f));
        mDialogueBG.AddAction(new FEntityActionSequence(
            spawn,
            new FEntityActionCallMethod(mDialogueBG.Unparent)));

        mDialogueDoneButton.Unparent();

        mDialogueOnScreen = false;
        if (FApp.World.InputEnabled)
        {
            FApp.World.UnPause();
        }
        FApp.SoundManager.PlaySoundSet("UI.Dialogue.Close");

        if (mDialogueCompleteAction != null)
        {
            mDialogueCompleteAction();
            mDialogueCompleteAction = null;
        }
    }

    #endregion // Dialogue
}
