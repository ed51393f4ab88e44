/*
 * Shows a titled box with a text field, an instruction label, an OK button, a close button and,
 * optionally, a randomize button. The constructor only creates and parents the widgets. Layout
 * must then be called to size the panel to 768 by 512 and position everything, and on its first
 * call only it fills the field with the default text. Each way of finishing reports through the
 * done callback as (text, cancelled): OK and Enter pass the field's text with false, Escape passes
 * its text with true, and the close button passes an empty string with true.
 */
using System;
using UnityEngine;

public class FPanelTextEntry : FNode
{
    #region Fields
    /// <summary>
    /// Stays zero until Layout runs, so Size reads zero before then.
    /// </summary>
    protected Vector2 mSize = Vector2.zero;
    protected FSlicedSprite mBackground;
    protected FSlicedSprite mBackgroundBorder;
    protected string mTitleString = string.Empty;
    protected FLabel mTitle;
    /// <summary>
    /// Set in the constructor and cleared on the first Layout, so later Layout calls don't
    /// overwrite what the user typed.
    /// </summary>
    protected bool mNeedToSetDefaultText;
    protected string mDefaultTextString = string.Empty;
    protected FSlicedSprite mTextBackground;
    protected FTextEntry mText;
    protected string mInstructionString = string.Empty;
    protected FLabel mInstruction;
    protected FUIButton mCloseButton;
    protected FUIButton mRandomizeButton;
    protected FUIButton mOkButton;
    #endregion

    #region Public
    public Vector2 Size
    {
        get
        {
            return mSize;
        }
    }
    #endregion

    #region Constructors
    public FPanelTextEntry(string titleString, string defaultTextString, string instructionString, bool showRandomButton)
        : base("FPanelTextEntry")
    {
        mTitleString = titleString;
        mDefaultTextString = defaultTextString;
        mInstructionString = instructionString;

        mBackground = new FSlicedSprite(Name + ".Background", "UIBox001.png", -1);
        mBackground.SetParent(this);

        mBackgroundBorder = new FSlicedSprite(Name + ".BackgroundBorder", "UIBorder001.png", -1);
        mBackgroundBorder.SetParent(this);

        mTitle = new FLabel("DefaultStyle", mTitleString, 72.0F, true, true, false);
        mTitle.SetParent(this);
        mTitle.Color = FUI.Colors.UITitle;

        mCloseButton = new FUIButton(Name + "CloseButton");
        mCloseButton.SetParent(this);
        mCloseButton.SetBackground("ButtonClose.png");
        mCloseButton.AddHandleRelease(HandleCloseButton);
        mCloseButton.DockInside(this, InnerDock.TopLeft, new Vector2(72.0F, 72.0F), 16.0F, -16.0F);

        // When showRandomButton is false, mRandomizeButton stays null.
        if (showRandomButton)
        {
            mRandomizeButton = new FUIButton(Name + "RandomizeButton");
            mRandomizeButton.SetParent(this);
            mRandomizeButton.SetBackground("UIBox001.png");
            mRandomizeButton.AddHandleRelease(HandleRandomizeButton);
            mRandomizeButton.DockInside(this, InnerDock.TopRight, new Vector2(72.0F, 72.0F), -16.0F, -16.0f);
        }

        mTextBackground = new FSlicedSprite("BlackSquare.png", -1);
        mTextBackground.SetParent(this);

        mText = new FTextEntry("TextEntry", "DefaultStyle", 72.0F, HorizSide.Left, VertSide.Top, 24, false, true);
        // The field is a child of its black background, and Layout docks it to fill that
        // background.
        mText.SetParent(mTextBackground);
        mText.AddHandleEnter(HandleTextEnter);
        mText.AddHandleEscape(HandleTextEscape);

        mNeedToSetDefaultText = true;

        mInstruction = new FLabel("DefaultStyle", mInstructionString, 36.0F, true, true, false);
        mInstruction.SetParent(this);
        mInstruction.Color = FUI.Colors.UIEmphasis;
        mInstruction.Wrap = true;
        mInstruction.Justify(Sides.Middle, Sides.Top);

        mOkButton = new FUIButton(Name + "CloseButton");
        mOkButton.SetBackground("UIBox001.png");
        mOkButton.SetText(FLoc.GetString("OkButton", false), "DefaultStyle", 48.0F, 14.0F);
        mOkButton.AddHandleRelease(HandleButtonOk);
        mOkButton.SetParent(this);

        SepiaUnder = true;
    }
    #endregion

    #region Public Methods
    public void Layout()
    {
        mSize = new Vector2(768.0F, 512.0F);
        float lMargin = 16.0F;
        // The bars are 704 wide: 768 minus four 16-pixel margins.
        Vector2 titleBarSize = new Vector2(mSize.x - (lMargin * 4.0F), 72.0F);
        Vector2 entryBarSize = new Vector2(mSize.x - (lMargin * 4.0F), 96.0F);
        Vector2 infoSize = new Vector2(mSize.x - (lMargin * 4.0F), 128.0F);

        mBackground.DockInside(this, InnerDock.Center, mSize, 0.0F, 0.0F);
        mBackgroundBorder.DockInside(this, InnerDock.Center, mSize, 0.0F, 0.0F);
        mTitle.DockInside(this, InnerDock.TopCenter, titleBarSize, 0, -32.0F);
        mTextBackground.DockInside(this, InnerDock.TopCenter, entryBarSize, 0, -128.0F);
        mText.DockInside(mTextBackground, InnerDock.Center, entryBarSize, 0, 0.0F);
        // Positioned relative to the text background rather than the panel, so it follows the
        // entry bar.
        mInstruction.DockOutside(mTextBackground, OuterDock.Below, infoSize, 0.0F, -lMargin);
        mOkButton.DockInside(this, InnerDock.BottomCenter, new Vector2(200.0F, 96.0F), 0.0F, 32.0F);

        if (mNeedToSetDefaultText)
        {
            mNeedToSetDefaultText = false;
            mText.SetText(mDefaultTextString, false);
        }
    }

    public void SetText(string text)
    {
        mText.SetText(text, false);
    }
    #endregion

    #region Public Events
    /// <summary>
    /// Removing before adding means that registering the same delegate twice still yields one call
    /// per event.
    /// </summary>
    public void AddHandleDone(System.Action<string, bool> d) { mHandleDone -= d; mHandleDone += d; }
    public void RemoveHandleDone(System.Action<string, bool> d) { mHandleDone -= d; }
    #endregion

    #region Protected
    /// <summary>
    /// Receives the final text and a flag that is true when entry was cancelled through Escape or
    /// the close button.
    /// </summary>
    protected event System.Action<string, bool> mHandleDone;
    #endregion

    #region Private Methods
    protected void HandleButtonOk(FUIButton button, FTouch touch)
    {
        // Fires only when a listener is registered, and it reads the field's current text at the
        // moment of release.
        if (mHandleDone != null
            && mText != null)
        {
            mHandleDone(mText.Text, false);
        }
    }

    /// <summary>
    /// Enter uses the text passed in by the field rather than reading mText.Text.
    /// </summary>
    public void HandleTextEnter(FNode node, string text)
    {
        if (mHandleDone != null)
        {
            mHandleDone(text, false);
        }
    }

    public void HandleTextEscape(FNode node, string text)
    {
        if (mHandleDone != null)
        {
            mHandleDone(text, true);
        }
    }

    protected void HandleRandomizeButton(FUIButton button, FTouch touch)
    {
    }

    /// <summary>
    /// Closing discards the text, so listeners receive an empty string.
    /// </summary>
    protected void HandleCloseButton(FUIButton button, FTouch touch)
    {
        if (mHandleDone != null)
        {
            mHandleDone(string.Empty, true);
        }
    }

    /// <summary>
    /// Detaches the panel from its parent without invoking the done callback.
    /// </summary>
    public void Close()
    {
        Unparent();
    }
    #endregion
}
