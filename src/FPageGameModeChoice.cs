/*
 * Shows a modal dialog that lets the player pick the normal or classic mode, each with a summary
 * of its first save slot. When added to the stage, it fills both mode buttons from their slots,
 * lays out the dialog and plays the scale-in transition. Releasing a button makes a slot of that
 * type current, creating it if needed, loads the saved world or the default world, and pops the
 * page. Escape or a press on the full-screen collider only pops the page.
 */
using UnityEngine;

public class FPageGameModeChoice : FUIPage
{
    /// <summary>
    /// Size of the dialog background in pixels.
    /// </summary>
    public static readonly Vector2 cSize = new Vector2 (600f, 700f);
    /// <summary>
    /// Size of each mode button; the vertical offsets in LayoutPage are derived from its height.
    /// </summary>
    public static readonly Vector2 cTextButtonSize = new Vector2 (500f, 256f);

    protected FUICollider mCollider = null;
    protected FNode mDialog = null;
    protected FSlicedSprite mBackground = null;
    protected FLabel mTitleText = null;
    protected FGameModeNode mNormalButton = null;
    protected FGameModeNode mClassicButton = null;
    protected FLabel mResetText = null;
    

    public FPageGameModeChoice (string name) : base (name)
    {
        Modal = true;
        DarkenLower = true;
        TransitionStyle = TransitionStyles.Scale;

        // This collider covers the whole screen, and a press on it closes the page.
        mCollider = new FUICollider ("Pause");
        mCollider.AddSignalPress (HandleScreenCollider);
        mCollider.SetParent (this);

        mDialog = new FNode ("DialogGameModeChoice");
        mDialog.SetParent (this);

        mBackground = new FSlicedSprite (Name + ".Background", "Dialog003.png");
        mBackground.SetParent (mDialog);

        // The title, both buttons and the reset text are parented to the background, so they are
        // positioned relative to it.
        mTitleText = new FLabel (Name + ".Title", "DefaultStyle", FLoc.GetString ("SelectGameMode.Title"), 64); 
        mTitleText.Color = Color.red;
        mTitleText.SetParent (mBackground);

        mNormalButton = new FGameModeNode (Name + ".NormalButton", FLoc.GetString ("NormalButton"));
        mNormalButton.SetBackground ("Button002.png");
        mNormalButton.AddHandleRelease (HandleNormalButton);
        mNormalButton.SetParent (mBackground);

        mClassicButton = new FGameModeNode (Name + ".ClassicButton", FLoc.GetString ("ClassicButton"));
        mClassicButton.SetBackground ("Button002.png");
        mClassicButton.AddHandleRelease (HandleClassicButton);
        mClassicButton.SetParent (mBackground);

        mResetText = new FLabel (Name + ".Reset", "DefaultStyle", FLoc.GetString ("SelectGameMode.Reset"), 32);
        mResetText.Color = Color.grey;
        mResetText.SetParent (mBackground);
    }

    public override void LayoutPage ()
    {
        base.LayoutPage ();

        mCollider.DockInside (this, InnerDock.Center, Futile.Screen.Size);
        mDialog.DockInside (this, InnerDock.Center, Futile.Screen.Size);
        mBackground.DockInside (mDialog, InnerDock.Center, cSize);

        // With a 24 px margin, the title spans 600 - 48 = 552 px and sits 24 px below the top
        // edge.
        float margin = 24;

        Vector2 sizeTitle = new Vector2 (cSize.x - margin * 2, 64);
        mTitleText.DockInside (mBackground, InnerDock.Top, sizeTitle, 0, -margin);

        // The y offset is 128 + 8 - 16 = 120 here and -128 - 8 - 16 = -152 for the classic button,
        // leaving a 16 px gap between the buttons and shifting the pair 16 px down.
        mNormalButton.DockInside (mBackground, InnerDock.Center, cTextButtonSize, 0f, cTextButtonSize.y / 2 + 8 - 16f);
        mClassicButton.DockInside (mBackground, InnerDock.Center, cTextButtonSize, 0f, -cTextButtonSize.y / 2 - 8 - 16f);

        mResetText.DockInside (mBackground, InnerDock.Bottom, cSize.x - 32f, 48f, 0f, 16f);

        // Marks the whole subtree dirty after all the docking above.
        MarkDirtyRecursive ();
    }

    public override void TransitionOut ()
    {
        // Only the dialog is animated out, to match TransitionIn on the same node.
        TransitionOut (mDialog);
    }

    public override void HandleAddedToStage ()
    {
        base.HandleAddedToStage ();
        // Fills the buttons from their save slots before layout and before the transition starts.
        UpdateSlots ();
        LayoutPage ();
        TransitionIn (mDialog);
    }

    /// <summary>
    /// Each lookup changes which save slot is current; CurrentPlayerState is read only after a
    /// successful switch, and a null state tells the button that this mode has no save.
    /// </summary>
    protected void UpdateSlots ()
    {
        FPlayerState state = null;

        if (FApp.PlayerStats.SwitchToFirstSaveSlotOfType ((int)FPlayerStats.SaveTypes.NORMAL))
        {
            state = FApp.PlayerStats.CurrentPlayerState;
        }

        mNormalButton.SetSaveSlotInfo (state, FPlayerStats.SaveTypes.NORMAL);

        // Resets the state so a NORMAL save cannot leak into the classic button when no CLASSIC
        // slot exists.
        state = null;

        if (FApp.PlayerStats.SwitchToFirstSaveSlotOfType ((int)FPlayerStats.SaveTypes.CLASSIC))
        {
            state = FApp.PlayerStats.CurrentPlayerState;
        }

        mClassicButton.SetSaveSlotInfo (state, FPlayerStats.SaveTypes.CLASSIC);
    }

    public override void HandleRemovedFromStage ()
    {
        base.HandleRemovedFromStage ();
    }

    public override bool HandleInput (float deltaTime)
    {
        // Returning true marks Escape as handled after closing the page.
        if (Input.GetKeyDown (KeyCode.Escape))
        {
            Exit ();
            return true;
        }

        return false;
    }

    protected void HandleNormalButton (FUIButton button, FTouch touch)
    {
        SwitchToSaveOfType ((int)FPlayerStats.SaveTypes.NORMAL);
        LoadGame ();
    }

    protected void HandleClassicButton (FUIButton button, FTouch touch)
    {
        SwitchToSaveOfType ((int)FPlayerStats.SaveTypes.CLASSIC);
        LoadGame ();
    }

    /// <summary>
    /// Afterwards a slot of the requested type is current: when none exists, one is added and the
    /// switch is repeated.
    /// </summary>
    protected void SwitchToSaveOfType (int saveType)
    {
        if (!FApp.PlayerStats.SwitchToFirstSaveSlotOfType (saveType))
        {
            FApp.PlayerStats.AddSaveSlot (saveType);
            FApp.PlayerStats.SwitchToFirstSaveSlotOfType (saveType);
        }
    }

    protected void LoadGame ()
    {
        // Falls back to the world manager's default world when the current save has no valid world
        // name, for example in a freshly added slot.
        string name = FCoreUtil.Valid (FApp.PlayerStats.CurrentWorld) ? FApp.PlayerStats.CurrentWorld : FApp.WorldManager.DefaultWorldName;
        FApp.HUD.LoadLevel (name, null, null);
        // The page is popped after the level load is requested.
        Exit ();
    }

    protected void Exit ()
    {
        FApp.HUD.PopPage (this);
    }

    public void HandleScreenCollider (FUICollider collider, FTouch touch)
    {
        Exit ();
    }
}
