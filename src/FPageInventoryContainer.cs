/*
 * Builds a framed inventory panel with a titled header and a scrolling grid, and repopulates the
 * grid on request. The constructor creates the border, header and grid with zero sizes. Layout
 * sets all the sizes and, when given items, replaces the grid's contents. GridItems mirrors the
 * items that were added, in the same order.
 */
using System.Collections.Generic;
using UnityEngine;

public class FPageInventoryContainer : FNode
{
    protected FSlicedSprite mBorder;
    protected FSprite mTitleBackground;
    protected FLabel mTitle;
    protected FUIScrollListGrid mGrid;
    /// <summary>
    /// Last size passed to Layout; it stays zero until Layout runs.
    /// </summary>
    protected Vector2 mSize = Vector2.zero;
    /// <summary>
    /// Mirrors the items held by the grid, so callers can reach them through GridItems.
    /// </summary>
    protected List<FUIScrollListItem> mGridItems = new List<FUIScrollListItem>();

    public FPageInventoryContainer (string name, string titleLoc) : base (name)
    {
        mBorder = new FSlicedSprite (Name + ".Border", "DialogBorder001.png");
        mBorder.SetParent (this);

        mTitleBackground = new FSprite (Name + ".TitleBackground", "BlackSquare.png");
        mTitleBackground.SetParent (this);

        mTitle = new FLabel (Name + ".Title", "DefaultStyle", FLoc.GetString (titleLoc), 16);
        mTitle.SetParent (this);

        mGrid = new FUIScrollListGrid (Name + ".Grid", Vector2.zero, Vector2.zero, false);
        mGrid.SetParent (this);
    }

    /// <summary>
    /// Returns the list instance itself, so Layout's clearing and refilling show up through this
    /// property.
    /// </summary>
    public List<FUIScrollListItem> GridItems { get { return mGridItems; } }

    public void Layout (Vector2 size, Vector2 gridSize, Vector2 titleSize, Vector2 itemSize, List<FUIScrollListItem> items)
    {
        mSize = size;
        mBorder.DockInside (this, InnerDock.Center, mSize);
        // The header is inset from the top-left corner by half its own height on both axes; a 32
        // px tall header sits 16 px in.
        mTitleBackground.DockInside (this, InnerDock.TopLeft, titleSize, titleSize.y / 2, titleSize.y / 2);
        mTitle.DockInside (mTitleBackground, InnerDock.Center, titleSize);
        mGrid.DockInside (this, InnerDock.Center, gridSize);

        // A null list only re-docks the parts and leaves the current items in place.
        if (items != null)
        {
            mGrid.RemoveItems ();
            mGridItems.Clear ();
            // The item size is applied before any items are added; the grid is laid out only once,
            // after the loop.
            mGrid.UpdateSizes (gridSize, itemSize);

            for (int i = 0; i < items.Count; i++)
            {
                mGrid.AddItem (items[i]);
                mGridItems.Add (items[i]);
            }

            mGrid.LayoutListContents ();
        }
    }
}
