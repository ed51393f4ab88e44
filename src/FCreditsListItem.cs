/*
 * A single credits entry for a scroll list: a left-aligned title in the emphasis colour, with a
 * wrapped white description docked beneath it. The constructor builds and docks both labels.
 * RefreshItemSize then measures their text heights, docks them again at those heights and stores
 * the total as ItemSize.
 */
using UnityEngine;

public class FCreditsListItem : FUIScrollListItem
{
    private const float cTitleBorder = 15.0f;
    private const float cTextBorder = 40.0f;

    protected readonly float cTitleLabelWidth;
    protected readonly float cTextLabelWidth;

    protected FLabel mTitleLabel;
    protected FLabel mDescriptionLabel;

    protected readonly float cItemWidth;
    protected const float cBetweenItemSpacing = 20.0f;

    public FCreditsListItem(Vector2 size, string title, string description)
    {
        // Label widths are the item width less a border on each side; an item 620 wide gives the
        // title 590 and the description 540.
        cItemWidth = size.x;
        cTitleLabelWidth = size.x - cTitleBorder - cTitleBorder;
        cTextLabelWidth = size.x - cTextBorder - cTextBorder;

        mTitleLabel = new FLabel("DefaultStyle", string.Empty, 48.0f, false);
        mTitleLabel.Color = FUI.Colors.UIEmphasis;
        mTitleLabel.JustificationX = FNode.Sides.Left;
        mTitleLabel.JustificationY = FNode.Sides.Top;
        mTitleLabel.Text = title;
        mTitleLabel.SetParent(this);
        // This first dock uses the full item height as a placeholder; RefreshItemSize docks the
        // label again at its measured height.
        mTitleLabel.DockInside(this, InnerDock.TopCenter, cTitleLabelWidth, size.y, 0.0f, -cTitleBorder);

        mDescriptionLabel = new FLabel("DefaultStyle", string.Empty, 36.0f, false);
        mDescriptionLabel.SetParent(this);
        mDescriptionLabel.Color = Color.white;
        mDescriptionLabel.JustificationX = FNode.Sides.Left;
        mDescriptionLabel.JustificationY = FNode.Sides.Top;
        mDescriptionLabel.Wrap = true;
        mDescriptionLabel.Text = description;
        mDescriptionLabel.DockOutside(mTitleLabel, OuterDock.BottomLeft, cTextLabelWidth, size.y, 0.0f, -cTitleBorder);

        RefreshItemSize();
    }

    public override void SetParentContainerCollider(FUICollider parentCollider)
    {
    }

    public void RefreshItemSize()
    {
        // A null label or empty text counts as zero height. For example, a 48-high title and a
        // 100-high description give an item height of 48 + 15 + 100 + 20 = 183.
        float titleHeight = 0.0f;
        if (mTitleLabel != null)
        {
            if (!string.IsNullOrEmpty(mTitleLabel.Text))
            {
                titleHeight = mTitleLabel.TextHeight;
            }
            mTitleLabel.DockInside(this, InnerDock.TopCenter, cTitleLabelWidth, titleHeight, 0.0f, -cTitleBorder);
        }

        float bodyHeight = 0.0f;
        if (mDescriptionLabel != null)
        {
            if (!string.IsNullOrEmpty(mDescriptionLabel.Text))
            {
                bodyHeight = mDescriptionLabel.TextHeight;
            }
            mDescriptionLabel.DockOutside(mTitleLabel, OuterDock.BottomLeft, cTextLabelWidth, bodyHeight, 0.0f, -cTitleBorder);
        }

        ItemSize = new Vector2(cItemWidth, titleHeight + cTitleBorder + bodyHeight + cBetweenItemSpacing);
    }
}
