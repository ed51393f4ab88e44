/*
 * Builds a button from child nodes and turns its collider's signals and focus keys into tweens and
 * handler calls. The constructor makes only the collider. The background, foreground, label and
 * spinner are created the first time their setters are called, and every colour or tween step
 * skips any that are still null. ApplyColors sets the resting colours at once, dimmed while
 * mShowDisabled is set, and TweenTo animates toward the pressed or normal set. The focus callbacks
 * swap the background sprite and its docking, and HandleFocusUpdate acts only while the button
 * lies under the page that TopHudPage returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A button: a sliced background, an optional foreground sprite and a label over a collider that
/// fills it (times ColliderScale). A press tweens it to its pressed colours and scale and calls the
/// tap handlers; a release inside calls the release handlers, anything else the cancel handlers.
/// A disabled button calls none. With keyboard focus (on the top page) Tab, Escape and Return go to
/// their handlers.
/// </summary>
public class FUIButton : FNode
{
    /// <summary>
    /// Used by the one-argument SetText when it has to create the label.
    /// </summary>
    protected const string cDefaultFont = "DefaultStyle";
    protected const float cDefaultPointSize = 48.0f;
    /// <summary>
    /// Multiplies the resting colours while the button shows as disabled; it halves red, green and
    /// blue and keeps alpha, so white becomes (0.5, 0.5, 0.5, 1).
    /// </summary>
    protected static readonly Color cDisabledTint = new Color(0.5f, 0.5f, 0.5f, 1.0f);

    protected FUICollider mCollider;
    protected FSlicedSprite mBackground;
    protected FSlicedSprite mForeground;
    protected FLabel mLabel;
    protected FSprite mSpinner;
    protected FEntityAction mFlashAction;
    protected bool mEnabled = true;
    /// <summary>
    /// Kept apart from mEnabled because Disable(false) turns the button off without dimming it.
    /// </summary>
    protected bool mShowDisabled;
    protected bool mHasFocus;
    protected Vector2 mColliderScale = Vector2.one;
    /// <summary>
    /// Zero means no focus extent is set, and DockBackground then fills the button even while it
    /// has focus.
    /// </summary>
    protected Vector2 mFocusSpriteSize;
    protected Vector2 mFocusSpriteOffset;

    protected List<Action<FUIButton, FTouch>> mHandleTap = new List<Action<FUIButton, FTouch>>();
    protected List<Action<FUIButton, FTouch>> mHandleRelease = new List<Action<FUIButton, FTouch>>();
    protected List<Action<FUIButton, FTouch>> mHandleCancel = new List<Action<FUIButton, FTouch>>();
    protected List<Action<FUIButton, FTouch>> mHandleMove = new List<Action<FUIButton, FTouch>>();
    protected List<Action<FNode, string, bool>> mHandleTab = new List<Action<FNode, string, bool>>();
    protected List<Action<FNode, string>> mHandleEscape = new List<Action<FNode, string>>();
    protected List<Action<FNode, string>> mHandleEnter = new List<Action<FNode, string>>();

    public FUIButton(string name) : base(name)
    {
        BackgroundColorNormal = Color.white;
        BackgroundColorPressed = new Color(0.75f, 0.75f, 0.75f, 1.0f);
        ForegroundColorNormal = Color.white;
        ForegroundColorPressed = new Color(0.75f, 0.75f, 0.75f, 1.0f);
        ScaleNormal = 1.0f;
        ScalePressed = 0.9f;
        TweenTime = 0.1f;

        // The collider is the only child made here; its four signals drive all touch handling
        // below.
        mCollider = new FUICollider(name + ".Collider");
        mCollider.SetParent(this);
        mCollider.ExpandToFill(this);
        mCollider.AddSignalPress(HandleTouchBegin);
        mCollider.AddSignalRelease(HandleTouchRelease);
        mCollider.AddSignalCancel(HandleTouchCancel);
        mCollider.AddSignalMove(HandleTouchMove);
    }

    /// <summary>
    /// Gives the top HUD page, so that only a button on it takes keys (FHUD sets it).
    /// </summary>
    public static Func<FNode> TopHudPage { get; set; }

    public FUICollider Collider
    {
        get { return mCollider; }
    }

    /// <summary>
    /// The collider's size as a multiple of the button's.
    /// </summary>
    public Vector2 ColliderScale
    {
        get { return mColliderScale; }
        set
        {
            mColliderScale = value;
            // The size is computed from the current width and height, so a 200x80 button with
            // scale (1.2, 1.5) gets a 240x120 collider centred on it.
            mCollider.DockInside(this, InnerDock.CENTER, Vector2.Scale(new Vector2(Width, Height), mColliderScale));
        }
    }

    /// <summary>
    /// A number the owner keeps with the button.
    /// </summary>
    public int Data { get; set; }

    public Color BackgroundColorNormal { get; protected set; }
    public Color BackgroundColorPressed { get; protected set; }
    public Color ForegroundColorNormal { get; protected set; }
    public Color ForegroundColorPressed { get; protected set; }
    public float ScaleNormal { get; protected set; }
    public float ScalePressed { get; set; }
    public float TweenTime { get; protected set; }

    public string FocusBackgroundSprite { get; set; }
    public string NonFocusBackgroundSprite { get; set; }
    public bool WantsFocus { get; set; }

    public override void SelfResizeExtents()
    {
        base.SelfResizeExtents();
        // The collider was docked to a fixed size, so after the button is resized the scale is set
        // again to recompute that size from the new width and height.
        if (mColliderScale != Vector2.one)
        {
            ColliderScale = mColliderScale;
        }
    }

    public void SetBackground(string elementName)
    {
        if (mBackground == null)
        {
            mBackground = new FSlicedSprite(Name + ".Background", elementName);
            mBackground.SetParent(this);
            // Moved to the bottom so it draws under the label, foreground and spinner.
            mBackground.MoveToBottom();
            DockBackground();
        }
        else
        {
            mBackground.SetSprite(elementName);
        }
        ApplyColors();
    }

    public void SetBackgroundColor(Color color)
    {
        BackgroundColorNormal = color;
        ApplyColors();
    }

    public void SetForeground(string elementName)
    {
        if (mForeground == null)
        {
            mForeground = new FSlicedSprite(Name + ".Foreground", elementName);
            mForeground.SetParent(this);
            if (mBackground != null)
            {
                // Both are moved to the bottom in this order, so the background ends up first and
                // the foreground draws just above it.
                mForeground.MoveToBottom();
                mBackground.MoveToBottom();
            }
            mForeground.ExpandToFill(this);
        }
        else
        {
            mForeground.SetSprite(elementName);
        }
        ApplyColors();
    }

    /// <summary>
    /// The colour of the foreground sprite and of the label.
    /// </summary>
    public void SetForegroundColor(Color color)
    {
        ForegroundColorNormal = color;
        // Darkens red, green and blue to three quarters and keeps alpha: (1, 0.8, 0.4, 1) gives a
        // pressed colour of (0.75, 0.6, 0.3, 1).
        ForegroundColorPressed = color * new Color(0.75f, 0.75f, 0.75f, 1.0f);
        ApplyColors();
    }

    public void SetText(string text)
    {
        if (mLabel == null)
        {
            // With no label yet, one is created with the default font and point size.
            SetText(text, cDefaultFont, cDefaultPointSize);
            return;
        }
        mLabel.Text = text;
    }

    /// <summary>
    /// Sets the label, which fills the button less padding on each side.
    /// </summary>
    public void SetText(string text, string font, float pointSize, float padding = 0)
    {
        if (mLabel != null)
        {
            // The old label is removed before a new one replaces it, so changing the font never
            // leaves two labels.
            Cleanup(mLabel);
        }
        mLabel = new FLabel(Name + ".Label", font, text, pointSize);
        mLabel.SetParent(this);
        // Negative margins pull the label in by padding on every side.
        mLabel.ExpandToFill(this, -padding, -padding);
        ApplyColors();
    }

    public void SetTextExtents(Vector2 size, Vector2 offset)
    {
        if (mLabel != null)
        {
            mLabel.DockInside(this, InnerDock.CENTER, size, offset);
        }
    }

    /// <summary>
    /// The background's size and offset while the button has focus.
    /// </summary>
    public void SetFocusSpriteExtent(Vector2 size, Vector2 offset)
    {
        mFocusSpriteSize = size;
        mFocusSpriteOffset = offset;
        DockBackground();
    }

    protected void DockBackground()
    {
        if (mBackground == null)
        {
            return;
        }
        // This runs after mHasFocus is updated, so a focused button with a focus extent is centred
        // at that size and offset; in every other case it fills the button.
        if (mHasFocus && mFocusSpriteSize != Vector2.zero)
        {
            mBackground.DockInside(this, InnerDock.CENTER, mFocusSpriteSize, mFocusSpriteOffset);
        }
        else
        {
            mBackground.ExpandToFill(this);
        }
    }

    /// <summary>
    /// Enables (or, with false, disables and dims) the button. A disabled button takes no touches
    /// at all with ignoreTouches; otherwise it swallows them.
    /// </summary>
    public void Enable(bool enable, bool ignoreTouches = false)
    {
        mEnabled = enable;
        mShowDisabled = !enable;
        // A disabled button keeps its collider on unless ignoreTouches is set, so it still takes
        // and swallows touches that would otherwise reach what lies behind it.
        mCollider.Enabled = enable || !ignoreTouches;
        ApplyColors();
    }

    /// <summary>
    /// Disables the button; changeVisual dims it.
    /// </summary>
    public void Disable(bool changeVisual, bool ignoreTouches = false)
    {
        mEnabled = false;
        mShowDisabled = changeVisual;
        mCollider.Enabled = !ignoreTouches;
        ApplyColors();
    }

    /// <summary>
    /// Pulses the button's alpha until ClearFlash.
    /// </summary>
    public void Flash()
    {
        // Clearing first keeps two pulse loops from running at once.
        ClearFlash();
        // Alpha tweens to 0.4 over 0.4 s and back to 1 over 0.4 s, an 0.8 s cycle that repeats
        // until ClearFlash removes it.
        mFlashAction = new FEntityActionRepeat(-1, new FEntityActionSequence(
            new FEntityActionTweenPropertyToFloat(0.4f, "Alpha", 0.4f, GoEaseType.QuadInOut),
            new FEntityActionTweenPropertyToFloat(0.4f, "Alpha", 1.0f, GoEaseType.QuadInOut)));
        AddAction(mFlashAction);
    }

    public void ClearFlash()
    {
        if (mFlashAction != null)
        {
            mActions.Remove(mFlashAction);
            mFlashAction = null;
            // Removing the action can leave alpha partway through a pulse, so it is reset to fully
            // opaque.
            Alpha = 1.0f;
        }
    }

    public void TurnOnSpinner()
    {
        if (mSpinner != null)
        {
            return;
        }
        mSpinner = new FSprite(Name + ".Spinner", "Spinner.png");
        mSpinner.SetParent(this);
        // A square the size of the button's shorter side, centred; it turns 360 degrees every 1.5
        // s at a constant rate.
        mSpinner.DockInside(this, InnerDock.CENTER, Mathf.Min(Width, Height), Mathf.Min(Width, Height));
        mSpinner.AddAction(new FEntityActionRepeat(-1, new FEntityActionTweenPropertyByFloat(1.5f, "Rotation", 360.0f, GoEaseType.Linear)));
    }

    public void TurnOffSpinner()
    {
        Cleanup(mSpinner);
        mSpinner = null;
    }

    public override bool CanGainFocus()
    {
        // Focus is opt-in through WantsFocus, and a disabled or hidden button never takes it.
        return WantsFocus && mEnabled && OnStage && VisibleInHierarchy;
    }

    public override void HandleGainFocus()
    {
        mHasFocus = true;
        // SetBackground creates the background if it does not exist yet, so a focus sprite can be
        // the button's first background.
        if (!string.IsNullOrEmpty(FocusBackgroundSprite))
        {
            SetBackground(FocusBackgroundSprite);
        }
        DockBackground();
    }

    public override void HandleLoseFocus()
    {
        mHasFocus = false;
        if (!string.IsNullOrEmpty(NonFocusBackgroundSprite))
        {
            SetBackground(NonFocusBackgroundSprite);
        }
        DockBackground();
    }

    public override void HandleFocusUpdate()
    {
        // IsBelow starts at the button itself, and it returns false when TopHudPage returns null,
        // so keys are then ignored.
        if (!OnStage || (TopHudPage != null && !IsBelow(TopHudPage())))
        {
            return;
        }
        string text = mLabel != null ? mLabel.Text : string.Empty;
        // At most one key is handled per frame, checked in the order Tab, Escape, Return. Tab and
        // Escape still fire on a disabled button; Return does not.
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // Shift held while pressing Tab means backward.
            bool forward = !(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift));
            foreach (Action<FNode, string, bool> handler in mHandleTab.ToArray())
            {
                handler(this, text, forward);
            }
        }
        else if (Input.GetKeyDown(KeyCode.Escape))
        {
            FireKey(mHandleEscape, text);
        }
        else if (Input.GetKeyDown(KeyCode.Return) && mEnabled)
        {
            FireKey(mHandleEnter, text);
        }
    }

    protected bool IsBelow(FNode ancestor)
    {
        for (FNode n = this; n != null; n = n.Parent)
        {
            if (n == ancestor)
            {
                return true;
            }
        }
        return false;
    }

    protected void FireKey(List<Action<FNode, string>> handlers, string text)
    {
        // The handlers are copied first so that a handler may add or remove handlers while they
        // run.
        foreach (Action<FNode, string> handler in handlers.ToArray())
        {
            handler(this, text);
        }
    }

    public void AddHandleTap(Action<FUIButton, FTouch> handler)
    {
        mHandleTap.Add(handler);
    }

    public void AddHandleRelease(Action<FUIButton, FTouch> handler)
    {
        mHandleRelease.Add(handler);
    }

    public void AddHandleCancel(Action<FUIButton, FTouch> handler)
    {
        mHandleCancel.Add(handler);
    }

    public void AddHandleMove(Action<FUIButton, FTouch> handler)
    {
        mHandleMove.Add(handler);
    }

    public void AddHandleTab(Action<FNode, string, bool> handler)
    {
        mHandleTab.Add(handler);
    }

    public void AddHandleEscape(Action<FNode, string> handler)
    {
        mHandleEscape.Add(handler);
    }

    public void AddHandleEnter(Action<FNode, string> handler)
    {
        mHandleEnter.Add(handler);
    }

    public virtual void HandleTouchBegin(FUICollider button, FTouch touch)
    {
        // The touch has already been claimed by the collider, so returning here swallows it
        // without tweening or calling any handler.
        if (!mEnabled)
        {
            CheckHandleDisabled(touch);
            return;
        }
        TweenTo(BackgroundColorPressed, ForegroundColorPressed, ScalePressed);
        // Tap handlers run when the press begins, not on release; code that needs a completed
        // click should use the release handlers.
        CheckHandleTap(touch);
    }

    public virtual void HandleTouchRelease(FUICollider button, FTouch touch)
    {
        // A button disabled while it is held skips the tween back, and stays at its pressed scale
        // and colour until something else sets them.
        if (!mEnabled)
        {
            return;
        }
        TweenToNormal();
        CheckHandleRelease(touch);
    }

    public virtual void HandleTouchCancel(FUICollider button, FTouch touch)
    {
        if (!mEnabled)
        {
            return;
        }
        TweenToNormal();
        CheckHandleCancel(touch);
    }

    protected void HandleTouchMove(FUICollider button, FTouch touch)
    {
        if (mEnabled)
        {
            Fire(mHandleMove, touch);
        }
    }

    protected virtual void TweenToNormal()
    {
        TweenTo(BackgroundColorNormal, ForegroundColorNormal, ScaleNormal);
    }

    protected void TweenTo(Color background, Color foreground, float scale)
    {
        TweenSprite(mBackground, background, scale);
        TweenSprite(mForeground, foreground, scale);
        TweenSprite(mLabel, foreground, scale);
    }

    protected void TweenSprite(FNode node, Color color, float scale)
    {
        if (node != null)
        {
            // Killing the node's running tweens keeps a release tween from fighting a press tween
            // that has not finished.
            Go.killAllTweensWithTarget(node);
            // Colour and scale tween separately, each over TweenTime (0.1 s by default).
            Go.to(node, TweenTime, new GoTweenConfig().colorProp("Color", color));
            Go.to(node, TweenTime, new GoTweenConfig().floatProp("Scale", scale));
        }
    }

    protected void ApplyColors()
    {
        Color tint = mShowDisabled ? cDisabledTint : Color.white;
        if (mBackground != null)
        {
            // These are set at once, without a tween, and always from the normal colours, whatever
            // the touch state.
            mBackground.Color = BackgroundColorNormal * tint;
        }
        if (mForeground != null)
        {
            mForeground.Color = ForegroundColorNormal * tint;
        }
        if (mLabel != null)
        {
            mLabel.Color = ForegroundColorNormal * tint;
        }
    }

    protected void CheckHandleTap(FTouch touch)
    {
        Fire(mHandleTap, touch);
    }

    protected void CheckHandleRelease(FTouch touch)
    {
        Fire(mHandleRelease, touch);
    }

    protected void CheckHandleCancel(FTouch touch)
    {
        Fire(mHandleCancel, touch);
    }

    /// <summary>
    /// A touch on a disabled button that does not ignore touches: it is swallowed, and nothing is called.
    /// </summary>
    protected void CheckHandleDisabled(FTouch touch)
    {
    }

    protected void Fire(List<Action<FUIButton, FTouch>> handlers, FTouch touch)
    {
        foreach (Action<FUIButton, FTouch> handler in handlers.ToArray())
        {
            handler(this, touch);
        }
    }
}
