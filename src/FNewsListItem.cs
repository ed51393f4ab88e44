/*
 * Builds one scroll-list row with a title, a wrapping description and a "more info" button that
 * passes the row's URL to the plugin relay. The button is created every time but shown only when
 * the URL is non-empty. The constructor places the labels at provisional positions and then calls
 * RefreshItemSize. That method re-docks both labels using their measured text heights and sets
 * ItemSize, so the row's height grows with the description. Owners call RefreshItemSize again
 * after layout changes, before the list lays out its contents.
 */
using UnityEngine;

public class FNewsListItem : FUIScrollListItem
{
	protected const float cTitleBorder = 15.0f;
	protected const float cTextBorder = 40.0f;
	protected readonly float cTitleLabelWidth;
	protected readonly float cTextLabelWidth;

	protected const float cMoreInfoButtonHeight = 80.0f;
	protected const float cMoreInfoButtonWidth = 250.0f;

	protected const float cBetweenItemSpacing = 60.0f;
	protected readonly float cItemWidth;

	protected FLabel mTitleLabel;
	protected FLabel mDescriptionLabel;

	protected FUIButton mMoreInfoButton;
	protected string mURL;

	public FNewsListItem(FUIScrollList scrollList, float width, string title, string description, string url)
	{
		mURL = url;
		cItemWidth = width;
		// The title keeps cTitleBorder on each side and the description keeps cTextBorder on each
		// side; a width of 600 gives a 570 title width and a 520 text width.
		cTitleLabelWidth = width - cTitleBorder - cTitleBorder;
		cTextLabelWidth = width - cTextBorder - cTextBorder;
		bool shouldShowButton = !string.IsNullOrEmpty(mURL);

		// more info button
		mMoreInfoButton = new FUIButton("MoreInfoButton");
		mMoreInfoButton.SetParent(this);
		mMoreInfoButton.AddHandleRelease(HandleMoreInfoButton);
		mMoreInfoButton.SetBackground("ButtonInternal.png");
		// The button's collider is linked to the scroll list's collider directly, because this
		// item's own SetParentContainerCollider override does nothing.
		mMoreInfoButton.Collider.SetParentContainerCollider(scrollList.Collider);
		mMoreInfoButton.SetText(FLoc.GetString("NewsDialog.MoreInfoButton"), "DefaultStyle", 48.0f, 14.0f);
		mMoreInfoButton.DockInside(this, InnerDock.TopRight, cMoreInfoButtonWidth, cMoreInfoButtonHeight, -15.0f, 0.0f);
		mMoreInfoButton.Visible = shouldShowButton;

		// title
		mTitleLabel = new FLabel("DefaultStyle", string.Empty, 48.0f, true, true);
		mTitleLabel.SetParent(this);
		mTitleLabel.Color = FUI.Colors.UIEmphasis;
		mTitleLabel.JustificationX = FNode.Sides.Left;
		mTitleLabel.JustificationY = FNode.Sides.Top;
		mTitleLabel.Text = title;

		// Confine title label section if we have a URL
		float desiredTitleLabelWidth = shouldShowButton
			? cTitleLabelWidth - cMoreInfoButtonWidth
			: cTitleLabelWidth;

		// Provisional placement only: RefreshItemSize later re-docks the title at TopLeft with its
		// measured height in place of the fixed 52.
		mTitleLabel.DockInside(this, InnerDock.MiddleLeft, desiredTitleLabelWidth, 52.0f, cTitleBorder, 0.0f);

		// description
		mDescriptionLabel = new FLabel("DefaultStyle", string.Empty, 36.0f, false, true);
		mDescriptionLabel.SetParent(this);
		mDescriptionLabel.JustificationX = FNode.Sides.Left;
		mDescriptionLabel.JustificationY = FNode.Sides.Top;
		mDescriptionLabel.Color = Color.white;
		mDescriptionLabel.Wrap = true;
		mDescriptionLabel.Text = description;
		// Also provisional; RefreshItemSize replaces this with BottomLeft docking and the measured
		// text height.
		mDescriptionLabel.DockOutside(mTitleLabel, OuterDock.BottomCenter, cTextLabelWidth, 100.0f, 0.0f, -15.0f);

		RefreshItemSize();
	}

	// We don't want the news item list to be clipped
	public override void SetParentContainerCollider(FUICollider parentCollider)
	{
		// Intentionally blank.
	}

	public void RefreshItemSize()
	{
		float titleLabelHeight = 0f;
		// An empty title counts as zero height, so the description docks directly under the top of
		// the row.
		if (!string.IsNullOrEmpty(mTitleLabel.Text))
		{
			titleLabelHeight = mTitleLabel.TextHeight;
		}

		// Only account for the button width of there is a URL
		bool shouldShowButton = !string.IsNullOrEmpty(mURL);
		float desiredTitleLabelWidth = shouldShowButton
			? cTitleLabelWidth - cMoreInfoButtonWidth
			: cTitleLabelWidth;

		mTitleLabel.DockInside(this, InnerDock.TopLeft, desiredTitleLabelWidth, titleLabelHeight, cTitleBorder, 0.0f);

		float descLabelHeight = 0f;
		if (!string.IsNullOrEmpty(mDescriptionLabel.Text))
		{
			descLabelHeight = mDescriptionLabel.TextHeight;
		}

		// The x offset is 40 - 15 = 25. Added to the title's 15 inset, it puts the description's
		// left edge cTextBorder in from the row, which matches cTextLabelWidth.
		mDescriptionLabel.DockOutside(mTitleLabel, OuterDock.BottomLeft, cTextLabelWidth, descLabelHeight, cTextBorder - cTitleBorder, -15.0f);

		// Only the description height varies; the title is covered by the fixed 95. A description
		// 120 tall gives 95 + 120 + 60 = 275.
		ItemSize = new Vector2(cItemWidth, 95.0f + descLabelHeight + cBetweenItemSpacing);
	}

	protected void HandleMoreInfoButton(FUIButton button, FTouch touch)
	{
		// This repeats the URL check, so a release does nothing when there is no URL, even if the
		// button were visible.
		if(!string.IsNullOrEmpty(mURL))
		{
			FApp.SoundManager.PlaySoundSet("UIButton");
			FPluginRelay.Instance.HandleCustomURL(mURL);
		}
	}
}
