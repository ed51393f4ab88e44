/*
 * A single line of console history shown in a scroll list, holding its text and its history kind.
 * The constructor builds a left-justified, wrapping label coloured by that kind and then calls
 * RefreshItemSize. RefreshItemSize docks the label inside the margins and sets ItemSize from the
 * measured text height, so items in the list can have different heights. Output, warning and error
 * lines are indented 20 units further than command lines.
 */
using UnityEngine;

public class FConsoleHistoryItem : FUIScrollListItem
{
    /// <summary>
    /// Applied on the left (plus the output indent) and on the right of the label; only the x
    /// component is used here.
    /// </summary>
    public static readonly Vector2 cDefaultMargin = new Vector2 (8f, 8f);
    public static readonly Color cColorCommand = Color.white;
    public static readonly Color cColorSavedCommand = Color.grey;
    public static readonly Color cColorOutput = new Color (0.52f, 0.48f, 0.85f);
    public static readonly Color cColorWarning = Color.yellow;
    public static readonly Color cColorError = Color.red;
    public const float cHeight = 30f;

    /// <summary>
    /// Full item width taken from the constructor size; it is fixed for the item's life and becomes
    /// both the label clip width and ItemSize.x.
    /// </summary>
    protected readonly float cItemWidth;
    protected FConsoleHistoryType mType;
    protected FLabel mTextDisplay;
    protected string mText = string.Empty;
    protected Vector2 mSize = Vector2.zero;

    public FConsoleHistoryItem (Vector2 size, string text, FConsoleHistoryType textType)
    {
        cItemWidth = size.x;

        mType = textType;

        // Output-type lines get an extra 20-unit indent: with the 8-unit margin the label starts
        // at x 28 for output, warning and error, and at x 8 for commands.
        bool isOutput = (mType == FConsoleHistoryType.Output || mType == FConsoleHistoryType.Warning || mType == FConsoleHistoryType.Error); 
        float xOffset = isOutput ? cDefaultMargin.x + 20f : cDefaultMargin.x;
        mText = text;

        mTextDisplay = new FLabel ("FixedWidthStroke", string.Empty, 20f, false, false);
        mTextDisplay.SetParent (this);
        mTextDisplay.JustificationX = FNode.Sides.Left;
        mTextDisplay.JustificationY = FNode.Sides.Center;

        mTextDisplay.Text = text;
        mTextDisplay.Color = GetItemTextColor (textType);
        mTextDisplay.Wrap = true;
        mTextDisplay.TextParams.ClipWidth = cItemWidth;

        // Grow/shrink with item as needed.
        mTextDisplay.DockInside (this, InnerDock.TopLeft, size, xOffset);

        // The dock above uses the constructor size; this call replaces it with the measured text
        // height.
        RefreshItemSize ();
    }


    // ------------- PROPERTIES ----------------

    public string Text
    {
        get { return mText; }
    }

    public FConsoleHistoryType Type
    {
        get { return mType; }
    }

    public bool IsCommand
    {
        // True for both typed commands and saved commands.
        get { return mType == FConsoleHistoryType.Command || mType == FConsoleHistoryType.SavedCommand; }
    }

    public Vector2 Size
    {
        get { return mSize; }
    }

    /// <summary>
    /// The item has no collider of its own, so there is nothing to connect to the list's container
    /// collider.
    /// </summary>
    public override void SetParentContainerCollider (FUICollider parentCollider)
    {
        // no-op
    }


    // ------------- METHODS ------------------

    private Color GetItemTextColor (FConsoleHistoryType textType)
    {
        switch (textType)
        {
            case FConsoleHistoryType.Command:
                return cColorCommand;
            case FConsoleHistoryType.SavedCommand:
                return cColorSavedCommand;
            case FConsoleHistoryType.Output:
                return cColorOutput;
            case FConsoleHistoryType.Warning:
                return cColorWarning;
            case FConsoleHistoryType.Error:
                return cColorError;
            default:
                return Color.white;
        }
    }

    public void RefreshItemSize ()
    {
        float contentsHeight = 0f;
        bool isOutput = (mType == FConsoleHistoryType.Output || mType == FConsoleHistoryType.Warning || mType == FConsoleHistoryType.Error);
        float xOffset = isOutput ? cDefaultMargin.x + 20f : cDefaultMargin.x;
        // An empty label leaves the height at 0, so an empty line takes no vertical space.
        if (!string.IsNullOrEmpty (mTextDisplay.Text))
        {
            contentsHeight = mTextDisplay.TextHeight;
        }
        // Label width is the item width less the left offset and the right margin, e.g. a 600-wide
        // output item gives 600 − 28 − 8 = 564.
        mTextDisplay.DockInside (this, InnerDock.TopLeft, cItemWidth - xOffset - cDefaultMargin.x, contentsHeight, xOffset);
        // Height equals the text height exactly, with no vertical margin added.
        ItemSize = new Vector2 (cItemWidth, contentsHeight);
    }
};
