/*
 * Builds a fixed 460 by 150 panel with a title label at top left, a status label at top right and
 * a row of three buttons along the bottom, all laid out once in the constructor. While the panel
 * is on stage, HandleUpdate is subscribed to the Futile update signal, and it is unsubscribed when
 * the panel is removed. Each button's release handler plays the UIButton sound set.
 */
using UnityEngine;

public class FPanelRecordGameControl : FNode
{
    #region Constant
    public const float cTextPointSize = 24.0F;
    public const float cMargin = 16.0F;
    public const float cButtonSize = 72.0F;
    public static readonly Vector2 cSize = new Vector2(460.0F, 150.0F);
    /// <summary>
    /// Title and status split the inner width, which is 460 minus two 16-pixel margins, or 428, in
    /// a 60/40 ratio: 256.8 for the title and 171.2 for the status.
    /// </summary>
    public static readonly Vector2 cTitleSize = new Vector2((cSize.x - 32.0F) * 0.6F, 32.0F);
    public static readonly Vector2 cStatusSize = new Vector2((cSize.x - 32.0F) * 0.4F, 64.0F);
    #endregion

    #region Fields
    protected FSlicedSprite mBackground;
    protected FLabel mRecordGameTitle;
    protected FLabel mRecordGameStatus;
    protected FUIButton mStopButton;
    protected FUIButton mFastForwardButton;
    protected FUIButton mRestartButton;
    protected FNodeStack mButtonStack;
    #endregion

    #region Constructor
    public FPanelRecordGameControl()
        : base("PanelRecordGameControl")
    {
        mBackground = new FSlicedSprite("PanelRecordGameControl.Background", "UIBox001.png", -1);
        mBackground.SetParent(this);
        mBackground.DockInside(this, InnerDock.Center, cSize, 0.0F, 0.0F);

        // The title is formatted with "None" as its only argument.
        mRecordGameTitle = new FLabel("DefaultStyle", FLoc.Format("RecordGameControl.Title", new object[] { "None" }), cTextPointSize, true, true, false);
        mRecordGameTitle.SetParent(this);
        mRecordGameTitle.Color = FUI.Colors.UITitle;
        mRecordGameTitle.Justify(Sides.Left, Sides.Top);
        mRecordGameTitle.DockInside(this, InnerDock.TopLeft, cTitleSize, cMargin, -cMargin);

        mRecordGameStatus = new FLabel("DefaultStyle", FLoc.Format("RecordGameControl.GameStopped", new object[0]), cTextPointSize, true, true, false);
        mRecordGameStatus.SetParent(this);
        mRecordGameStatus.Justify(Sides.Right, Sides.Top);
        // The x offset is negated relative to the title because this label docks to the top-right
        // corner, so it mirrors the title's inset from the top-left corner.
        mRecordGameStatus.DockInside(this, InnerDock.TopRight, cStatusSize, -cMargin, -cMargin);

        mButtonStack = new FNodeStack("RecordGameControl.ButtonStack", FNodeStack.Modes.LeftToRight, cMargin);
        mButtonStack.SetParent(this);

        mStopButton = new FUIButton("RecordGameControl.ButtonStop");
        mStopButton.AddHandleRelease(HandleButtonStop);
        mStopButton.SetBackground("UIBox001.png");

        mFastForwardButton = new FUIButton("RecordGameControl.ButtonFastForward");
        mFastForwardButton.AddHandleRelease(HandleButtonFastForward);
        mFastForwardButton.SetBackground("UIBox001.png");

        mRestartButton = new FUIButton("RecordGameControl.ButtonRestart");
        mRestartButton.AddHandleRelease(HandleButtonRestart);
        mRestartButton.SetBackground("UIBox001.png");

        // The row spans the same 428 inner width and is cButtonSize tall, offset cMargin in from
        // the bottom edge; the three 72-wide buttons take 216 of that width.
        mButtonStack.DockInside(this, InnerDock.BottomCenter, new Vector2(cSize.x - 32.0F, cButtonSize), 0.0F, cMargin);
        // The stack is emptied first so the three buttons are its only stacked children.
        mButtonStack.ClearStack(false);
        // Stacking order sets the left-to-right order: stop, then fast forward, then restart.
        mButtonStack.StackChild(mStopButton, new Vector2(cButtonSize, cButtonSize), new Vector2());
        mButtonStack.StackChild(mFastForwardButton, new Vector2(cButtonSize, cButtonSize), new Vector2());
        mButtonStack.StackChild(mRestartButton, new Vector2(cButtonSize, cButtonSize), new Vector2());
    }
    #endregion

    #region Node
	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
		// Removing before adding keeps HandleUpdate registered only once, even if the node is
		// added to the stage again without being removed in between.
		Futile.Instance.RemoveSignalUpdate(HandleUpdate);
		Futile.Instance.AddSignalUpdate(HandleUpdate);
	}

	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();
		// Unsubscribing here stops update callbacks while the panel is off stage.
		Futile.Instance.RemoveSignalUpdate(HandleUpdate);
	}

    protected override void HandleUpdate()
    {
        base.HandleUpdate();
    }
    #endregion

    #region Private Methods
    protected void HandleButtonStop(FUIButton button, FTouch touch)
    {
        FApp.SoundManager.PlaySoundSet("UIButton");
    }

    protected void HandleButtonFastForward(FUIButton button, FTouch touch)
    {
        FApp.SoundManager.PlaySoundSet("UIButton");
    }

    protected void HandleButtonRestart(FUIButton button, FTouch touch)
    {
        FApp.SoundManager.PlaySoundSet("UIButton");
    }
    #endregion
}
