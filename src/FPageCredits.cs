/*
 * A modal credits dialog that fills a vertical scroll list with one FCreditsListItem per credit
 * entry in the Data/TextNuggets XML asset. The constructor builds the dialog tree and loads the
 * entries. LayoutPage docks everything, measures each item again and resets the scroll. Staging
 * lays out the page and then transitions the dialog in, and the close button or Escape plays a
 * sound and transitions it out.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml;
using UnityEngine;

public class FPageCredits : FUIPage
{
    protected static readonly Vector2 cDialogSize = new Vector2(740.0f, 640.0f);
    protected static readonly Vector2 cScrollListSize = new Vector2(660.0f, 480.0f);
    protected static readonly Vector2 cScrollListOffset = new Vector2(0.0f, 32.0f);
    /// <summary>
    /// Items are narrower than the list by the scrollbar button width; a 40-wide button would make
    /// them 620 wide. The 200 height is what the scroll list receives as its item height.
    /// </summary>
    protected static readonly Vector2 cScrollListItemSize = new Vector2(cScrollListSize.x - FUIScrollbar.GetButtonSize().x, 200.0f);
    protected static readonly Vector2 cTitleLabelSize = new Vector2(740.0f, 72.0f);
    protected static readonly Vector2 cTitleLabelOffset = new Vector2(0.0f, -32.0f);

    protected FUICollider mCollider;
    protected FNode mDialog;
    protected FSlicedSprite mBackground;
    protected FSlicedSprite mBackgroundBorder;
    protected FLabel mTitleLabel;
    protected FUIButton mCloseButton;
    protected FUIScrollListVertical mScrollList;

    public FPageCredits(string name) : base(name)
    {
        Modal = true;
        SepiaUnder = true;

        mCollider = new FUICollider("CreditsCollider", false);
        mCollider.SetParent(this);

        mDialog = new FNode("CreditsDialog");
        mDialog.SetParent(this);

        mBackground = new FSlicedSprite("UIBox001.png");
        mBackground.SetParent(mDialog);
        mBackground.ExpandToFill(mDialog);

        mBackgroundBorder = new FSlicedSprite("UIBorder001.png");
        mBackgroundBorder.SetParent(mDialog);
        mBackgroundBorder.ExpandToFill(mDialog);

        mTitleLabel = new FLabel("DefaultStyle", FLoc.GetString("Credits.Title"), 72.0f);
        mTitleLabel.Color = FUI.Colors.UITitle;
        mTitleLabel.Justify(FNode.Sides.Center, FNode.Sides.Bottom);
        mTitleLabel.Text = FLoc.GetString("Credits.Title");
        mTitleLabel.SetParent(mDialog);

        mCloseButton = new FUIButton(Name + "CloseButton");
        mCloseButton.SetParent(mDialog);
        mCloseButton.SetBackground("ButtonClose.png");
        mCloseButton.AddHandleRelease(HandleCloseButton);

        mScrollList = new FUIScrollListVertical("CreditsScrollList", cScrollListSize, cScrollListItemSize.y);
        mScrollList.SetParent(mDialog);

        TransitionStyle = TransitionStyles.Fade;

        AddCreditsItemsToList();
    }

    public override void LayoutPage()
    {
        base.LayoutPage();

        mCollider.DockInside(this, InnerDock.Center, Futile.Screen.Size);
        mDialog.DockInside(this, InnerDock.Center, cDialogSize);
        mTitleLabel.DockInside(mDialog, InnerDock.TopCenter, cTitleLabelSize, cTitleLabelOffset);
        mCloseButton.DockInside(mDialog, InnerDock.TopLeft, FUI.Buttons.BackButtonSize, FUI.Buttons.BackButtonOffset);
        mScrollList.DockInside(mDialog, InnerDock.BottomCenter, cScrollListSize, cScrollListOffset);

        // Item heights depend on the measured label text, so each credit item recomputes its size
        // before the list lays out its contents; items of any other type are skipped.
        for (int i = 0; i < mScrollList.NumItems; ++i)
        {
            FCreditsListItem item = mScrollList.GetItem(i) as FCreditsListItem;
            if (item != null)
            {
                item.RefreshItemSize();
            }
        }
        mScrollList.LayoutListContents();
        MarkDirtyRecursive();

        // Resets the scroll to its minimum X and Y after each layout, discarding any earlier
        // scroll position.
        mScrollList.SetScrollPosition(mScrollList.GetMinScrollX(), mScrollList.GetMinScrollY());
    }

    public override void HandleAddedToStage()
    {
        base.HandleAddedToStage();

        // Layout runs before the transition, so the dialog animates from its docked position.
        LayoutPage();
        TransitionIn(mDialog);
    }

    protected void HandleCloseButton(FUIButton button, FTouch touch)
    {
        CloseDialog();
    }

    protected void CloseDialog()
    {
        FApp.SoundManager.PlaySoundSet("UIButtonClose");
        TransitionOut(mDialog);
    }

    private void AddCreditsItemsToList()
    {
        // The list is cleared first, so calling this again rebuilds it instead of adding
        // duplicates; if the asset fails to load, the list stays empty.
        mScrollList.RemoveItems(true);

        XmlElement textNuggets = FUtil.LoadXmlAsset("Data/TextNuggets");
        if (textNuggets != null)
        {
            foreach (XmlNode node in textNuggets.ChildNodes)
            {
                // Only element children whose Category equals Credit, ignoring case, become items;
                // comments, text nodes and elements without a Category are skipped.
                if (node.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                XmlElement textElement = node as XmlElement;
                string category = textElement.GetAttrib("Category");
                if (string.IsNullOrEmpty(category))
                {
                    continue;
                }

                if (string.Compare(category, "Credit", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    string title = textElement.GetAttrib("Title");
                    string locTitle = textElement.GetAttrib("LocTitle");
                    // A valid literal Title wins, and the LocTitle key is looked up only when
                    // Title is not valid; Text and LocText follow the same rule.
                    if (!title.Valid() && locTitle.Valid())
                    {
                        title = FLoc.GetString(locTitle);
                    }

                    string text = textElement.GetAttrib("Text");
                    string locText = textElement.GetAttrib("LocText");
                    if (!text.Valid() && locText.Valid())
                    {
                        text = FLoc.GetString(locText);
                    }
                    if (!string.IsNullOrEmpty(text))
                    {
                        // Regex.Unescape turns escape sequences written in the XML into
                        // characters, so a backslash followed by n in the attribute becomes a line
                        // break in the description.
                        text = Regex.Unescape(text);
                    }

                    FCreditsListItem item = new FCreditsListItem(cScrollListItemSize, title, text);
                    mScrollList.AddItem(item);
                }
            }
        }
        mScrollList.LayoutListContents();
        mScrollList.MarkDirtyRecursive();


        mScrollList.SetScrollPosition(mScrollList.GetMinScrollX(), mScrollList.GetMinScrollY());
    }

    public override bool HandleInput(float deltaTime)
    {
        // Escape closes the dialog and reports the input as handled; everything else returns false
        // to pass it on.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseDialog();
            return true;
        }

        if (FApp.HUD.IsAltDown)
        {
            return false;
        }

        return false;        
    }
}
