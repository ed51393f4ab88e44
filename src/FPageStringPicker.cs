/*
 * A modal picker page that lets the user choose one string from a scrolling list, together with a
 * base page for tabbed screens. Callers fill FPageStringPicker with AddChoice records, set
 * CurrentChoice and register a listener with AddChoiceChangedEvent. Each time the page is added to
 * the stage it rebuilds one FStringPickerEntry row per choice, with an optional leading "Random"
 * row. Releasing a selectable row calls the page's SelectEntry, which resolves the chosen name,
 * raises the event and transitions the dialog out. FPageTabbed keeps an integer mode, lays out a
 * row of tab buttons with the selected one taller, and slides its whole node on and off screen
 * with Go tweens.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row of the picker: a background, an optional icon, a name label and a wrapped details label,
/// with a collider over the whole row that reports releases to the owning page.
/// </summary>
public class FStringPickerEntry : FUIScrollListItem
{
    /// <summary>
    /// Index -1 marks the "Random" row; current switches the text to the emphasis colour, and rows
    /// built with selectable false are drawn grey and ignore releases.
    /// </summary>
    public FStringPickerEntry (FPageStringPicker parent, int index, string name, string visibleName, string details, string icon, bool current, bool selectable)
    {
        mPageStringPickerParent = parent;
        mIndex = index;
        mEntryName = name;
        mSelectable = selectable;

        mCollider = new FUICollider ("StringPickerEntryCollider");
        mCollider.SetParent (this);
        mCollider.AddSignalRelease (HandleRelease, 40f);
        // The collider fills the entry, so a release anywhere on the row counts.
        mCollider.ExpandToFill (this);
        mBackground = new FSlicedSprite ("UIBox001.png");
        mBackground.SetParent (this);
        // Sized from the parent's EntrySize, so EntrySize must be set before the rows are built.
        mBackground.DockInside (this, InnerDock.Center, mPageStringPickerParent.EntrySize);

        mIcon = new FSprite ();
        mIcon.SetParent (this);
        // The icon is shown only when a name is given and the atlas has that element; otherwise it
        // is hidden and the labels below dock from the row's left edge instead.
        if (!string.IsNullOrEmpty (icon) && Futile.AtlasManager.GetElementWithName (icon) != null)
        {
            mIcon.SetSprite (icon);
        }
        else
        {
            mIcon.Visible = false;
        }
        // Square icon of side EntrySize.y − 8, inset by twice the horizontal margin, e.g. a
        // 160-tall row with a 12 margin gives a 152 square, 24 units in.
        mIcon.DockInside (this, InnerDock.Left, mPageStringPickerParent.EntrySize.y - 8f, mPageStringPickerParent.EntrySize.y - 8f, 2f * mPageStringPickerParent.EntryMargin.x, 0f);

        mEntryLabel = new FLabel ("DefaultStyle", string.Empty, 48f, false);
        mEntryLabel.SetParent (this);
        // Unselectable rows are grey whether or not they are current; selectable rows use emphasis
        // when current and the title colour otherwise.
        if (!mSelectable)
        {
            mEntryLabel.Color = Color.grey;
        }
        else
        {
            if (current)
            {
                mEntryLabel.Color = FUI.Colors.UIEmphasis;
            }
            else
            {
                mEntryLabel.Color = FUI.Colors.UITitle;
            }
        }
        mEntryLabel.Text = visibleName;
        mEntryLabel.ShrinkToFitContainer ();

        if (mIcon.Visible)
        {
            // The first dock gives the label a box 48 units tall, matching its font size; the
            // second re-docks it to its measured TextHeight, so the details label can sit directly
            // under the real text.
            mEntryLabel.DockCustom (mIcon, HorizSide.Right, mPageStringPickerParent.EntryMargin.x, this, HorizSide.Right, -mPageStringPickerParent.EntryMargin.x, mBackground, VertSide.Top, -mPageStringPickerParent.EntryMargin.y, mBackground, VertSide.Top, -48f - mPageStringPickerParent.EntryMargin.y);
            mEntryLabel.DockCustom (mIcon, HorizSide.Right, mPageStringPickerParent.EntryMargin.x, this, HorizSide.Right, -mPageStringPickerParent.EntryMargin.x, mBackground, VertSide.Top, -mPageStringPickerParent.EntryMargin.y, mBackground, VertSide.Top, -mEntryLabel.TextHeight - mPageStringPickerParent.EntryMargin.y);
        }
        else
        {
            mEntryLabel.DockCustom (this, HorizSide.Left, mPageStringPickerParent.EntryMargin.x, this, HorizSide.Right, -mPageStringPickerParent.EntryMargin.x, mBackground, VertSide.Top, -mPageStringPickerParent.EntryMargin.y, mBackground, VertSide.Top, -48f - mPageStringPickerParent.EntryMargin.y);
            mEntryLabel.DockCustom (this, HorizSide.Left, mPageStringPickerParent.EntryMargin.x, this, HorizSide.Right, -mPageStringPickerParent.EntryMargin.x, mBackground, VertSide.Top, -mPageStringPickerParent.EntryMargin.y, mBackground, VertSide.Top, -mEntryLabel.TextHeight - mPageStringPickerParent.EntryMargin.y);
        }

        // A null details string becomes empty, so the label is always created with text.
        string detailsString = (!string.IsNullOrEmpty (details)) ? details : string.Empty;
        mDetailsLabel = new FLabel ("DefaultStyle", detailsString, 36f, false);
        mDetailsLabel.SetParent (this);
        mDetailsLabel.Wrap = true;
        // Wrap width is the entry width less the icon width and both horizontal margins.
        mDetailsLabel.TextParams.ClipWidth = mPageStringPickerParent.EntrySize.x - mIcon.Width - 2f * mPageStringPickerParent.EntryMargin.x;
        if (!mSelectable)
        {
            mDetailsLabel.Color = Color.grey;
        }
        else
        {
            if (current)
            {
                mDetailsLabel.Color = FUI.Colors.UIEmphasis;
            }
            else
            {
                mDetailsLabel.Color = FUI.Colors.UITitle;
            }
        }
        if (mIcon.Visible)
        {
            // Details span from the bottom of the name label down to one vertical margin above the
            // row's bottom.
            mDetailsLabel.DockCustom (mIcon, HorizSide.Right, mPageStringPickerParent.EntryMargin.x, this, HorizSide.Right, -mPageStringPickerParent.EntryMargin.x, mEntryLabel, VertSide.Bottom, 0f, this, VertSide.Bottom, mPageStringPickerParent.EntryMargin.y);
        }
        else
        {
            mDetailsLabel.DockCustom (this, HorizSide.Left, mPageStringPickerParent.EntryMargin.x, this, HorizSide.Right, -mPageStringPickerParent.EntryMargin.x, mEntryLabel, VertSide.Bottom, 0f, this, VertSide.Bottom, mPageStringPickerParent.EntryMargin.y);
        }

        // Every row reports the same size, EntrySize, so the list spaces rows evenly whatever the
        // text length.
        ItemSize = mPageStringPickerParent.EntrySize;
    }

    public override void SetParentContainerCollider (FUICollider parentCollider)
    {
        // Hands the scroll list's container collider down to the row's collider when there is one.
        if (mCollider != null)
        {
            mCollider.SetParentContainerCollider (parentCollider);
        }
    }

    public override void SelfResizeExtents ()
    {
        // Moves the row to the centre of its recalculated extents, but only when it has
        // constraints and the calculation succeeds.
        if (HasConstraints () && CalculateExtents ())
        {
            var cachedExtents = Extents;
            this.Position = cachedExtents.center;
        }
    }
    
    protected void HandleRelease (FUICollider collider, FTouch touch)
    {
        // Rows without a parent page, and unselectable rows, ignore releases.
        if (mPageStringPickerParent != null && mSelectable)
        {
            mPageStringPickerParent.SelectEntry (mIndex, mEntryName);
        }
    }

    protected FUICollider mCollider;
    protected int mIndex = -1;
    protected FSlicedSprite mBackground;
    protected string mEntryName;
    protected FLabel mEntryLabel;
    protected FLabel mDetailsLabel;
    protected FSprite mIcon;
    protected FPageStringPicker mPageStringPickerParent;
    protected bool mSelectable = true;
};

public class FPageStringPicker : FUIPage
{
    public FPageStringPicker (string name)
        : base (name)
    {
        // The dialog scales and moves in with a back ease over 0.25 s and out with a quad ease
        // over 0.15 s; fades take 0.1 s each way.
        TransitionDialogInEaseType = GoEaseType.BackIn;
        TransitionDialogOutEaseType = GoEaseType.QuadIn;
        TransitionDialogInTime = 0.25f;
        TransitionDialogOutTime = 0.15f;
        TransitionFadeInTime = 0.1f;
        TransitionFadeOutTime = 0.1f;
        TransitionStyle = FUIPage.TransitionStyles.ScalePosition;
        Modal = true;

        SepiaUnder = true;

        // Full-screen collider behind the dialog; LayoutPage sizes it to the screen.
        mBackground = new FUICollider ("StringPickerBackground");
        mBackground.SetParent (this);

        mDialog = new FNode ("StringPickerDialog");
        mDialog.SetParent (this);

        mDialogBackground = new FSlicedSprite ("UIBox001.png");
        mDialogBackground.SetParent (mDialog);

        mDialogBackgroundBorder = new FSlicedSprite ("UIBorder001.png");
        mDialogBackgroundBorder.SetParent (mDialog);

        // Starts with the mTitleText field value; TitleText updates it afterwards.
        mTitle = new FLabel ("DefaultStyle", mTitleText, 72f, true);
        mTitle.SetParent (mDialog);

        // The list receives the entry height as a plain value here, so changing EntrySize later
        // does not change this row height.
        mEntryList = new FUIScrollListVertical ("StringPickerEntryList", mScrollSize, mEntrySize.y, true);
        mEntryList.SetParent (mDialog);

        mBackButton = new FUIButton ("BackButton");
        mBackButton.SetParent (mDialog);
        mBackButton.AddHandleRelease (HandleBackButton);
        mBackButton.SetBackground ("ButtonClose.png");
    }

    public Vector2 EntrySize
    {
        // Each row reads this while it is being built, so changes only take effect on the next
        // fill.
        get { return mEntrySize; }
        set { mEntrySize = value; }
    }

    public Vector2 EntryMargin
    {
        get { return mEntryMargin; }
        set { mEntryMargin = value; }
    }

    public string TitleText
    {
        get { return mTitleText; }
        set
        {
            mTitleText = value;
            if (mTitle != null)
            {
                mTitle.Text = value;
            }
        }
    }

    /// <summary>
    /// Controls whether the next fill adds the leading "Random" row.
    /// </summary>
    public bool AddRandomChoice
    {
        get { return mAddRandomChoice; }
        set { mAddRandomChoice = value; }
    }

    /// <summary>
    /// SelectEntry falls back to this name for indices outside the choice list, which includes the
    /// -1 "Random" row.
    /// </summary>
    public string DefaultChoice
    {
        get { return mDefaultChoice; }
        set { mDefaultChoice = value; }
    }

    /// <summary>
    /// Compared by name with each choice to pick the highlighted row; SelectEntry overwrites it.
    /// </summary>
    public string CurrentChoice
    {
        get { return mCurrentChoice; }
        set { mCurrentChoice = value; }
    }


    public override void LayoutPage ()
    {
        base.LayoutPage ();

        mBackground.SetSize (Futile.Screen.Size);
        mBackground.DockInside (this, InnerDock.Center, Futile.Screen.Size);

        // 800 wide and 200 shorter than the screen, e.g. a 1920-tall screen gives an 800 × 1720
        // dialog.
        mDialogSize = new Vector2 (800f, Futile.Screen.Height - 200f);
        mDialog.DockInside (this, InnerDock.Center, mDialogSize);

        mDialogBackground.DockInside (mDialog, InnerDock.Center, mDialogSize);
        mDialogBackgroundBorder.DockInside (mDialog, InnerDock.Center, mDialogSize);

        mTitle.Color = FUI.Colors.UITitle;
        // Title box 480 × 72, centred at the top and 32 units down.
        mTitle.DockInside (mDialog, InnerDock.Top, 480f, 72f, 0f, -32f);

        mEntryList.LayoutListContents ();
        mEntryList.AddSignalDeselect (HandleDeselect, mEntrySize.x * 0.5f);
        // The list is inset 32 on each side, 160 from the top to clear the title and back button,
        // and 64 from the bottom.
        mEntryList.DockCustom (mDialog, HorizSide.Left, 32f, mDialog, HorizSide.Right, -32f, mDialog, VertSide.Top, -160f, mDialog, VertSide.Bottom, 64f);

        // 72-unit back button in the top-left corner; its touch area is scaled by 1.5 on each
        // axis, so it is 108 units across.
        mBackButton.DockInside (mDialog, InnerDock.TopLeft, new Vector2 (72f, 72f), 32f, -32f);
        mBackButton.ColliderScale = new Vector2 (1.5f, 1.5f);

        // The list's contents are laid out again after docking, so they follow its new size, and
        // then it scrolls to its minimum position.
        mEntryList.LayoutListContents ();
        mEntryList.MarkDirtyRecursive ();
        mEntryList.SetScrollPosition (mEntryList.GetMinScrollX (), mEntryList.GetMinScrollY ());
    }

    public override void HandleAddedToStage ()
    {
        base.HandleAddedToStage ();

        // Rows are rebuilt on every staging, so choices or CurrentChoice changed while hidden are
        // shown.
        FillLevelEntries ();
        mEntryList.ScrollToTop ();

        TransitionIn (mDialog);
    }

    protected void FillLevelEntries ()
    {
        // Both the row list and the scroll list are emptied first, so repeated showings do not
        // stack old rows.
        mEntries.Clear ();

        mEntryList.RemoveItems ();

        FStringPickerEntry entry = null;
        if (mAddRandomChoice)
        {
            // Index -1, internal name "Random", no icon, always selectable; highlighted when
            // CurrentChoice is "Random".
            entry = new FStringPickerEntry (this, -1, "Random", FLoc.GetString ("Map.Random.VisibleName"), FLoc.GetString ("Map.Random.Details"), string.Empty, "Random" == mCurrentChoice, true);
            mEntryList.AddItem (entry);
            entry.DockInside (mEntryList, InnerDock.Center, mEntrySize);
            mEntryList.AddItem (entry);
            mEntries.Add (entry);
        }
        for (int i = 0; i < mChoices.Count; ++i)
        {
            // The row index equals the position in mChoices, which SelectEntry uses to look the
            // choice up again.
            entry = new FStringPickerEntry (this, i, mChoices [i].Name, mChoices [i].VisibleName, mChoices [i].Details, mChoices [i].Icon, mChoices [i].Name == mCurrentChoice, mChoices [i].Selectable);
            mEntryList.AddItem (entry);
            entry.DockInside (mEntryList, InnerDock.Center, mEntrySize);
            mEntries.Add (entry);
        }

        // The same layout and scroll reset as LayoutPage, so a refilled list starts from the top.
        mEntryList.LayoutListContents ();
        mEntryList.MarkDirtyRecursive ();
        mEntryList.SetScrollPosition (mEntryList.GetMinScrollX (), mEntryList.GetMinScrollY ());
    }

    protected void HandleBackButton (FUIButton button, FTouch touch)
    {
        CloseDialog ();
    }

    protected void CloseDialog ()
    {
        // Plays the close sound, then slides the dialog out without raising the choice event.
        FApp.SoundManager.PlaySoundSet ("UIButtonClose");
        TransitionOut (mDialog);
    }

    protected void HandleDeselect ()
    {
    }

    /// <summary>
    /// Escape closes the dialog and reports the input as consumed; all other input returns false.
    /// </summary>
    public override bool HandleInput (float deltaTime)
    {
        if (Input.GetKeyDown (KeyCode.Escape))
        {
            CloseDialog ();
            return true;
        }

        if (FApp.HUD.IsAltDown)
        {
            return false;
        }

        return false;
    }

    public void SelectEntry (int slotIndex, string name)
    {
        FApp.SoundManager.PlaySoundSet ("UIButton");

        // Example: index -1 ("Random") leaves DefaultChoice, "Random" by default; index 2 with a
        // selectable choice gives mChoices[2].Name. For an unselectable choice the method returns
        // after this reset, with no event and the dialog still open.
        mCurrentChoice = mDefaultChoice;
        if (slotIndex >= 0 && slotIndex < mChoices.Count)
        {
            if (!mChoices [slotIndex].Selectable)
                return;

            mCurrentChoice = mChoices [slotIndex].Name;
        }

        // Listeners receive the resolved name, not the row's own name argument.
        if (mChoiceChangedEvent != null)
        {
            mChoiceChangedEvent (mCurrentChoice);
        }

        TransitionOut (mDialog);
    }

    /// <summary>
    /// Removing before adding keeps each delegate registered at most once, so repeated calls do not
    /// make it fire twice.
    /// </summary>
    public void AddChoiceChangedEvent (System.Action<string> d)
    {
        mChoiceChangedEvent -= d;
        mChoiceChangedEvent += d;
    }
    protected event System.Action<string> mChoiceChangedEvent;

    /// <summary>
    /// Clears only the data; the rows change on the next fill.
    /// </summary>
    public void ClearChoices ()
    {
        mChoices.Clear ();
    }

    /// <summary>
    /// Shorthand for a selectable choice.
    /// </summary>
    public void AddChoice (string name, string visibleName, string details, string icon)
    {
        mChoices.Add (new FPageStringPickerString (name, visibleName, details, icon, true));
    }

    public void AddChoice (string name, string visibleName, string details, string icon, bool selectable)
    {
        mChoices.Add (new FPageStringPickerString (name, visibleName, details, icon, selectable));
    }

    /// <summary>
    /// Static and shared by all pickers; also feeds the mEntrySize initializer.
    /// </summary>
    protected static Vector2 mScrollSize = new Vector2 (640f, 544f);
    protected FUICollider mBackground;
    protected FNode mDialog;
    protected FSlicedSprite mDialogBackground;
    protected FSlicedSprite mDialogBackgroundBorder;
    protected FUIScrollListVertical mEntryList;
    protected FLabel mTitle;
    protected FUIButton mBackButton;
    protected Vector2 mDialogSize = Vector2.zero;
    /// <summary>
    /// Rows built by the last fill, in list order.
    /// </summary>
    protected List<FStringPickerEntry> mEntries = new List<FStringPickerEntry>();
    protected string mTitleText = FLoc.GetString ("LevelPicker.TitlePregame");
    protected string mDefaultChoice = "Random";
    protected bool mAddRandomChoice = true;
    /// <summary>
    /// Empty means no row is highlighted unless a choice's name is itself empty.
    /// </summary>
    protected string mCurrentChoice = string.Empty;
    protected List<FPageStringPickerString> mChoices = new List<FPageStringPickerString>();
    /// <summary>
    /// Row width is the scroll width less the scrollbar button width, e.g. a 48-wide button gives
    /// 640 − 48 = 592.
    /// </summary>
    protected Vector2 mEntrySize = new Vector2 (mScrollSize.x - FUIScrollbar.GetButtonSize().x, 160f);
    protected Vector2 mEntryMargin = new Vector2 (12f, 8f);
};

/// <summary>
/// One choice: Name is what the picker reports on selection, VisibleName and Details are shown,
/// Icon names an atlas element, and Selectable gates releases.
/// </summary>
public class FPageStringPickerString
{
    public FPageStringPickerString (string n, string v, string d, string icon, bool selectable)
    {
        Name = n;
        VisibleName = v;
        Details = d;
        Icon = icon;
        Selectable = selectable;
    }

    public string Name;
    public string VisibleName;
    public string Details;
    public string Icon;
    public bool Selectable;
};

/// <summary>
/// A base page for tabbed screens: subclasses add buttons to mButtonTabs in AddTabs and draw into
/// mContents in LayoutContent, while this class handles the tab layout, the mode switching and the
/// slide transitions.
/// </summary>
public class FPageTabbed : FPageShell
{
    public static readonly Vector2 cSpindleMargin = new Vector2 (32f, 16f);
    public static readonly Vector2 cTabMargin = new Vector2 (32f, 0f);
    /// <summary>
    /// Unselected tabs are 214 × 174 and the selected tab is 52 units taller; the glow sprites are
    /// larger than their tabs.
    /// </summary>
    public static readonly Vector2 cButtonTabSize = new Vector2 (214f, 174f);
    public static readonly Vector2 cButtonTabGlowSize = new Vector2 (304f, 228f);
    public static readonly Vector2 cButtonTabSizeSelected = new Vector2 (214f, 226f);
    public static readonly Vector2 cButtonTabGlowSizeSelected = new Vector2 (304f, 296f);
    public static readonly Vector2 cButtonTabTextOffset = new Vector2 (0f, 32f);

    /// <summary>
    /// The default mode is stored directly, without calling SetMode, so tab focus is not updated
    /// until SetMode runs. AddTabs is virtual and is called from this constructor, so an override
    /// runs before the subclass's own constructor body.
    /// </summary>
    public FPageTabbed (string name, int defaultTabMode) : base (name, null, false)
    {
        Modal = true;

        mMode = defaultTabMode;

        SetDefaultTransitionInFade ();

        mWholeNode = new FNode (Name + ".WholeNode");
        mWholeNode.SetParent (mDialog);

        mWholeNodeBackground = new FSlicedSprite (Name + ".CenterNode.Background", "Backgrounds/SpindlePage");
        mWholeNodeBackground.SetParent (mWholeNode);

        mContents = new FNode (Name + ".Contents");
        mContents.SetParent (mWholeNodeBackground);

        mButtonTabStack = new FNodeStack (Name + ".ButtonTabStack", FNodeStack.Modes.LeftToRight, cTabMargin.x);
        mButtonTabStack.SetParent (mWholeNode);

        AddTabs ();
    }

    /// <summary>
    /// Top and Bottom slide vertically; any other style slides from the left.
    /// </summary>
    public FUIPage.TransitionStyles TransitionInStyle
    {
        get { return mTransitionInStyle; }
        set { mTransitionInStyle = value; }
    }

    public FUIPage.TransitionStyles TransitionOutStyle
    {
        get { return mTransitionOutStyle; }
        set { mTransitionOutStyle = value; }
    }

    public int Mode
    {
        get { return mMode; }
    }

    protected virtual void AddTabs ()
    {
    }

    /// <summary>
    /// The default re-lays out the tabs and content; overrides that skip base must do that
    /// themselves.
    /// </summary>
    protected virtual void OnSetMode (int prevMode, int currentMode)
    {
        LayoutTabs ();
        LayoutContent ();
    }

    /// <summary>
    /// The base version ignores its arguments and returns false.
    /// </summary>
    public virtual bool SetMode (string modeString, bool immediate)
    {
        return false;
    }

    public void SetMode (int newMode)
    {
        FLog.UnityLog (string.Format ("FPageStore.SetMode from Mode({0}) to Mode({1})", mMode.ToString (), newMode.ToString ()));

        int prevMode = mMode;
        mMode = newMode;
        // Focus follows each button's Data value: the button whose Data equals the new mode gains
        // focus and every other button loses it.
        for (int i = 0; i < mButtonTabs.Count; ++i)
        {
            if (mButtonTabs [i].Data == mMode)
            {
                mButtonTabs [i].HandleGainFocus ();
            }
            else
            {
                mButtonTabs [i].HandleLoseFocus ();
            }
        }

        OnSetMode (prevMode, newMode);
    }

    public override void LayoutPage ()
    {
        base.LayoutPage ();
        // Layout is scaled by screen width over 1080, e.g. a 720-wide screen gives 0.667 and a 600
        // × 1280 whole node.
        float scaleFactor = Futile.Screen.Width / 1080f;

        mWholeNodeSize = new Vector2 (900f * scaleFactor, 1920f * scaleFactor);

        mWholeNodeBackground.ExpandToFill (mWholeNode);
        // Content is inset 72 × scale on each side, sits below the 174-unit unselected tab height,
        // and stops 64 above the bottom.
        mContents.DockCustom (mWholeNodeBackground, HorizSide.Left, (72f * scaleFactor), mWholeNodeBackground, HorizSide.Right, -(72f * scaleFactor), mWholeNodeBackground, VertSide.Top, -cButtonTabSize.y, mWholeNodeBackground, VertSide.Bottom, 64f);

        LayoutTabs ();
        LayoutContent ();

        this.MarkDirtyRecursive ();
    }

    protected virtual void LayoutContent ()
    {
    }

    protected void LayoutTabs ()
    {
        // Stack width is n × 214 + (n − 1) × 32, e.g. 3 tabs give 642 + 64 = 706; the height is
        // the selected tab's 226. With no tabs the width works out to −32.
        Vector2 tabSize = new Vector2 (cButtonTabSize.x * mButtonTabs.Count + cTabMargin.x * (mButtonTabs.Count - 1), cButtonTabSizeSelected.y);
        mButtonTabStack.DockInside (mWholeNode, InnerDock.TopLeft, tabSize, 96f, 4f);
        mButtonTabStack.ClearStack ();
        // Here the mode is treated as a position in mButtonTabs.
        int index = mMode;
        for (int i = 0; i < mButtonTabs.Count; ++i)
        {
            if (i == index)
            {
                mButtonTabStack.StackChild (mButtonTabs [i], cButtonTabSizeSelected, Vector2.zero);
                mButtonTabs [i].SetTextExtents (cButtonTabSize, cButtonTabTextOffset);
                mButtonTabs [i].SetFocusSpriteExtent (cButtonTabGlowSizeSelected, Vector2.zero);
            }
            else
            {
                // Unselected tabs are offset by half the height difference, (226 − 174) / 2 = 26.
                mButtonTabStack.StackChild (mButtonTabs [i], cButtonTabSize, new Vector2 (0f, (cButtonTabSizeSelected.y - cButtonTabSize.y) / 2f));
                mButtonTabs [i].SetTextExtents (cButtonTabSize, cButtonTabTextOffset);
                mButtonTabs [i].SetFocusSpriteExtent (cButtonTabGlowSize, Vector2.zero);
            }
        }
        mButtonTabStack.MarkDirtyRecursive ();
    }

    public override void HandleAddedToStage ()
    {
        base.HandleAddedToStage ();

        // A pending mode is applied once on staging and then reset; values below 0 mean none is
        // pending.
        if (mNextAddedToStageMode >= 0)
        {
            SetMode (mNextAddedToStageMode);
            mNextAddedToStageMode = -1;
        }
    }

    protected void ClearWaitDialog ()
    {
        if (mWaitDialog != null)
        {
            mWaitDialog.Close ();
            mWaitDialog = null;
        }
    }

    /// <summary>
    /// Turns the open wait dialog into an OK message and drops the reference without closing it, so
    /// the user dismisses it and a later ShowWaitDialog opens a new one.
    /// </summary>
    protected void EndWaitWithMessage (string message)
    {
        if (mWaitDialog != null)
        {
            mWaitDialog.SetButton0Visible (true);
            mWaitDialog.SetButton0Text (FLoc.GetString ("OkButton"));
            mWaitDialog.AndroidBackButton = FPageOkDialog.AndroidBackButtonType.Button0;
            mWaitDialog.SetBodyText (message);
            mWaitDialog.TurnOffSpinner ();
            mWaitDialog = null;
        }
    }

    /// <summary>
    /// Only one wait dialog at a time: calls made while one is open are ignored. A cancel button is
    /// requested only when a callback is given.
    /// </summary>
    protected void ShowWaitDialog (string title, string body, System.Action cancelPress = null)
    {
        if (mWaitDialog == null)
        {
            mWaitDialog = FApp.HUD.OpenWaitDialog (title, body, cancelPress, null, cancelPress, FUIPage.TransitionStyles.Fade, (cancelPress != null));
        }
    }

    /// <summary>
    /// Refreshes only the content; the tabs are left as they are.
    /// </summary>
    public void OnPlayerMetaStateReceived ()
    {
        LayoutContent ();

        this.MarkDirtyRecursive ();
    }

    protected override void TransitionIn (FNode dialog)
    {
        // Pending constraints are resolved first so that Position and Extents are current before
        // they are read.
        if (mWholeNode.Dirty)
        {
            mWholeNode.ResizeConstraintsInGraph ();
        }

        // The rest position is captured on the first transition in and is the target of every
        // later slide in and the base of every slide out.
        if (!mSetNodePositions)
        {
            mWholeNodePosition = mWholeNode.Position;
            mSetNodePositions = true;
        }

        TransitionInInProgress = true;

        float transitionTime = 0.3f;
        var dialogPosition = mWholeNodePosition;
        // The start point is fully off screen: Top is one screen height + 1 above, Bottom the same
        // below, and otherwise the node's width + 1 to the left, e.g. a 900-wide node resting at x
        // 540 starts at x −361.
        switch (mTransitionInStyle)
        {
        case FUIPage.TransitionStyles.Top:
        {
            dialogPosition = new Vector2 (mWholeNodePosition.x, mWholeNodePosition.y + Futile.Screen.Height + 1f);
            break;
        }
        case FUIPage.TransitionStyles.Bottom:
        {
            dialogPosition = new Vector2 (mWholeNodePosition.x, mWholeNodePosition.y - Futile.Screen.Height - 1f);
            break;
        }
        default: // FUIPage.TransitionStyles.Left
        {
            dialogPosition = new Vector2 (mWholeNodePosition.x - mWholeNode.Extents.width - 1f, mWholeNodePosition.y);
            break;
        }
        }
        mWholeNode.Position = dialogPosition;

        // 0.3 s linear tween to the rest position; OnCompleteTransitionIn runs when it finishes.
        Go.to (mWholeNode, transitionTime, new GoTweenConfig ().vector2Prop ("Position", mWholeNodePosition).setEaseType (GoEaseType.Linear).onComplete (OnCompleteTransitionIn));
    }

    protected override void TransitionOut (FNode dialog)
    {
        if (mWholeNode.Dirty)
        {
            mWholeNode.ResizeConstraintsInGraph ();
        }

        TransitionOutInProgress = true;

        // 0.2 s out; the off-screen target is computed from the stored rest position, not from the
        // node's current position.
        float transitionTime = 0.2f;
        var dialogPosition = mWholeNodePosition;
        switch (mTransitionOutStyle)
        {
        case FUIPage.TransitionStyles.Top:
        {
            dialogPosition = new Vector2 (mWholeNodePosition.x, mWholeNodePosition.y + Futile.Screen.Height + 1f);
            break;
        }
        case FUIPage.TransitionStyles.Bottom:
        {
            dialogPosition = new Vector2 (mWholeNodePosition.x, mWholeNodePosition.y - Futile.Screen.Height - 1f);
            break;
        }
        default: // FUIPage.TransitionStyles.Left
        {
            dialogPosition = new Vector2 (mWholeNodePosition.x - mWholeNode.Extents.width - 1f, mWholeNodePosition.y);
            break;
        }
        }

        Go.to (mWholeNode, transitionTime, new GoTweenConfig ().vector2Prop ("Position", dialogPosition).setEaseType (GoEaseType.Linear).onComplete (OnCompleteTransitionOut));
    }

    protected FNode mWholeNode;
    protected FNode mContents;
    protected FSlicedSprite mWholeNodeBackground;
    protected bool mSetNodePositions = false;
    protected Vector2 mWholeNodeSize = Vector2.zero;
    protected Vector2 mWholeNodePosition = Vector2.zero;
    protected int mMode = -1;
    protected int mNextAddedToStageMode = -1;
    protected List<FUIButton> mButtonTabs = new List<FUIButton> ();
    protected FNodeStack mButtonTabStack;
    protected FUIPage.TransitionStyles mTransitionInStyle = FUIPage.TransitionStyles.Left;
    protected FUIPage.TransitionStyles mTransitionOutStyle = FUIPage.TransitionStyles.Left;
    protected FPageOkDialog mWaitDialog;
}
