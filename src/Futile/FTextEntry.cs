using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An editable text field: a label over a collider that fills the node. A tap asks for focus (the
/// want-focus handlers decide; with none the entry takes it); while it has focus (Futile.AddFocusNode)
/// the typed keys (Input.inputString) go into the text at its end, up to the maximum length, backspace
/// removes the last character, and Return, Escape, Tab and ` go to their handlers. A finger tap on a
/// device with an on-screen keyboard also opens the app's keyboard (Futile.OpenAppKeyboard) on the
/// text; when that is done its text is taken, and a single-line entry then finishes as on Return.
/// </summary>
public class FTextEntry : FNode
{
    protected FLabel mLabel;
    protected FUICollider mCollider;
    protected string mText = string.Empty;
    protected int mMaxLength;
    protected bool mSingleLine;

    protected List<Action<FNode, string>> mHandleEnter = new List<Action<FNode, string>>();
    protected List<Action<FNode, string>> mHandleEscape = new List<Action<FNode, string>>();
    protected List<Action<FNode, string>> mHandleBackquote = new List<Action<FNode, string>>();
    protected List<Action<FNode, string, bool>> mHandleTab = new List<Action<FNode, string, bool>>();
    protected List<Action<FNode>> mHandleWantFocus = new List<Action<FNode>>();

    /// <summary>
    /// multiline wraps the text; singleLine makes Return finish the entry (else it starts a new line).
    /// </summary>
    public FTextEntry(string name, string font, float pointSize, HorizSide horizontalJustify, VertSide verticalJustify, int maxLength, bool multiline, bool singleLine)
        : base(name)
    {
        mMaxLength = maxLength;
        mSingleLine = singleLine;

        mCollider = new FUICollider(name + ".Collider");
        mCollider.SetParent(this);
        mCollider.ExpandToFill(this);
        mCollider.AddSignalPress(HandlePress);

        mLabel = new FLabel(name + ".Label", font, string.Empty, pointSize, false, false);
        mLabel.SetParent(this);
        mLabel.ExpandToFill(this);
        mLabel.Wrap = multiline;
        mLabel.Justify(horizontalJustify == HorizSide.Left ? Sides.LEFT : horizontalJustify == HorizSide.Right ? Sides.RIGHT : Sides.CENTER,
            verticalJustify == VertSide.Top ? Sides.TOP : Sides.BOTTOM);
    }

    public string Text
    {
        get { return mText; }
    }

    /// <summary>
    /// Replaces the text (cut to the maximum length). The caret always stands at the end of the text.
    /// </summary>
    public void SetText(string text, bool moveCursorToEnd = false)
    {
        text = text ?? string.Empty;
        mText = text.Length > mMaxLength ? text.Substring(0, mMaxLength) : text;
        mLabel.Text = mText;
    }

    public void AddHandleEnter(Action<FNode, string> handler)
    {
        mHandleEnter.Add(handler);
    }

    public void AddHandleEscape(Action<FNode, string> handler)
    {
        mHandleEscape.Add(handler);
    }

    public void AddHandleTab(Action<FNode, string, bool> handler)
    {
        mHandleTab.Add(handler);
    }

    public void AddHandleBackquote(Action<FNode, string> handler)
    {
        mHandleBackquote.Add(handler);
    }

    public void AddHandleWantFocus(Action<FNode> handler)
    {
        mHandleWantFocus.Add(handler);
    }

    public override bool CanGainFocus()
    {
        return OnStage && VisibleInHierarchy;
    }

    protected void HandlePress(FUICollider collider, FTouch touch)
    {
        if (mHandleWantFocus.Count == 0)
        {
            Futile.Instance.AddFocusNode(this);
        }
        foreach (Action<FNode> handler in mHandleWantFocus.ToArray())
        {
            handler(this);
        }
        if (Input.touchCount > 0 && TouchScreenKeyboard.isSupported && Futile.Instance.OpenAppKeyboard != null)
        {
            FKeyboardOptions options = new FKeyboardOptions();
            options.Multiline = !mSingleLine;
            Futile.Instance.OpenAppKeyboard(HandleKeyboardFinish, options, mText, string.Empty);
        }
    }

    protected void HandleKeyboardFinish(bool done, string text)
    {
        if (done)
        {
            SetText(text);
            if (mSingleLine)
            {
                Fire(mHandleEnter);
            }
        }
    }

    public override void HandleFocusUpdate()
    {
        if (!OnStage)
        {
            return;
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Fire(mHandleEscape);
            return;
        }
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            bool forward = !(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift));
            foreach (Action<FNode, string, bool> handler in mHandleTab.ToArray())
            {
                handler(this, mText, forward);
            }
            return;
        }
        foreach (char c in Input.inputString)
        {
            if (c == '`')
            {
                Fire(mHandleBackquote);
            }
            else if ((c == '\n' || c == '\r') && mSingleLine)
            {
                Fire(mHandleEnter);
            }
            else if (c == '\b')
            {
                SetText(mText.Length > 0 ? mText.Substring(0, mText.Length - 1) : mText);
            }
            else if (c == '\n' || c == '\r' || !char.IsControl(c))
            {
                SetText(mText + (c == '\r' ? '\n' : c));
            }
        }
    }

    protected void Fire(List<Action<FNode, string>> handlers)
    {
        foreach (Action<FNode, string> handler in handlers.ToArray())
        {
            handler(this, mText);
        }
    }
}
