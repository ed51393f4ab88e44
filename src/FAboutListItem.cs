/*
 * Builds one scroll-list entry with a red wrapped title above a white wrapped description, and
 * sizes the entry from the labels' measured text. The constructor docks both labels using the full
 * item height as a placeholder. RefreshItemSize then re-docks them at their real text heights and
 * sets ItemSize. Callers that change an item's width or text must call RefreshItemSize again
 * before the list lays out its contents.
 */
using UnityEngine;

public class FAboutListItem : FUIScrollListItem
{

	private const float cTitleBorder = 15f;
	private const float cTextBorder = 40f;
	
	/// <summary>
	/// Each label width is the item width minus a border on both sides: a 760-wide item gives 730
	/// for the title and 680 for the description.
	/// </summary>
	protected readonly float cTitleLabelWidth;
	protected readonly float cTextLabelWidth;
	protected const float cBetweenItemSpacing = 20f;
	protected readonly float cItemWidth;

	protected FLabel mTitleLabel;
	protected FLabel mDescriptionLabel;

	public
	FAboutListItem( Vector2 size, string title, string description )
	{
		cItemWidth = size.x;
		cTitleLabelWidth = size.x - cTitleBorder - cTitleBorder;
		cTextLabelWidth = size.x - cTextBorder - cTextBorder;

		mTitleLabel = new FLabel( "DefaultStyle", string.Empty, 36, false, true, false );
		mTitleLabel.SetParent( this );
		mTitleLabel.Color = FColorNames.Get( "LegendRed" );
		mTitleLabel.JustificationX = FNode.Sides.LEFT;
		mTitleLabel.JustificationY = FNode.Sides.TOP;
		mTitleLabel.Text = title;
		mTitleLabel.Wrap = true;
		mTitleLabel.DockInside( this, InnerDock.TOP, cTitleLabelWidth, size.y, 0, -cTitleBorder );
		
		mDescriptionLabel = new FLabel( "DefaultStyle", string.Empty, 24, false, true, false );
		mDescriptionLabel.SetParent( this );
		mDescriptionLabel.Color = Color.white;
		mDescriptionLabel.JustificationX = FNode.Sides.LEFT;
		mDescriptionLabel.JustificationY = FNode.Sides.TOP;
		mDescriptionLabel.Wrap = true;
		mDescriptionLabel.Text = description;
		// Docking against the title's bottom edge keeps the description directly under the title,
		// so its position follows the title's height.
		mDescriptionLabel.DockOutside( mTitleLabel, OuterDock.BOTTOM, cTextLabelWidth, size.y, 0, -cTitleBorder );

		RefreshItemSize();
	}
	
	public override void 
	SetParentContainerCollider( FUICollider parentCollider )
	{	
		// Ignore
	}

	public void RefreshItemSize()
	{
		// Resize to match title label
		float titleHeight = 0f;
		// An empty or null label contributes zero height rather than whatever TextHeight reports
		// for no text.
		if ( string.IsNullOrEmpty( mTitleLabel.Text ) == false )
		{
			titleHeight = mTitleLabel.TextHeight;
		}
		mTitleLabel.DockInside( this, InnerDock.TOP, cTitleLabelWidth, titleHeight, 0, -cTitleBorder );
		
		// Resize to match description label
		float descriptionHeight = 0f;
		if ( string.IsNullOrEmpty( mDescriptionLabel.Text ) == false )
		{
			descriptionHeight = mDescriptionLabel.TextHeight;
		}
		mDescriptionLabel.DockOutside( mTitleLabel, OuterDock.BOTTOM, cTextLabelWidth, descriptionHeight, 0, -cTitleBorder );
		
		// Example: title text 40 high and description text 100 high give 40 + 15 + 100 + 20 = 175;
		// the trailing 20 separates consecutive items.
		ItemSize = new Vector2( cItemWidth, titleHeight + cTitleBorder + descriptionHeight + cBetweenItemSpacing );
		
		
	}

}
