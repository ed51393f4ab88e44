using UnityEngine;

/// <summary>
/// Grid list: items fill rows left to right, wrapping when the next item would pass the list width.
/// </summary>
public class FUIScrollListGrid : FUIScrollList
{
    public const float cBeginFadeoutMinGlideVelocity = 0.1f;

    protected FUIScrollbar mScrollbar;

    public FUIScrollListGrid(
        string name, 
        Vector2 listSize, 
        Vector2 defaultItemSize, 
        bool allocateScrollBar = true) :
            base(name, listSize, defaultItemSize)
    {
        GridMargin = Vector2.zero;
        // Only the Y part is used by wheel scrolling.
        MouseScrollIncrement = new Vector2(0.0f, 20.0f);

        if (allocateScrollBar)
        {
            mScrollbar = new FUIScrollbar(name + ".scrollbar", this, new Vector2(FUIScrollbar.GetButtonSize().x, listSize.y));
            mScrollbar.SetParent(this);
            mScrollbar.DockCustom(this, HorizSide.Right, -FUIScrollbar.GetButtonSize().x, this, HorizSide.Right, 0, this, VertSide.Top, 0, this, VertSide.Bottom, 0);
        }
    }

    public Vector2 GridMargin
    {
        get;
        set;
    }

    public Vector2 MouseScrollIncrement
    {
        get;
        set;
    }

    protected override void HandleUpdate()
    {
        base.HandleUpdate();
        if (Input.mousePresent)
        {
            float mouseScroll = Input.GetAxis("Mouse ScrollWheel");
            Vector2 localPos = ScreenToLocal(FUtil.mousePosition);
            if (mouseScroll > 0)
            {
                if (localPos.x >= mCollider.Extents.xMin && localPos.x <= mCollider.Extents.xMax)
                {
                    if (localPos.y >= mCollider.Extents.yMin && localPos.y <= mCollider.Extents.yMax)
                    {
                        ScrollUp(MouseScrollIncrement.y);
                    }
                }
            }
            else if (mouseScroll < 0)
            {
                if (localPos.x >= mCollider.Extents.xMin && localPos.x <= mCollider.Extents.xMax)
                {
                    if (localPos.y >= mCollider.Extents.yMin && localPos.y <= mCollider.Extents.yMax)
                    {
                        ScrollDown(MouseScrollIncrement.y);
                    }
                }
            }
        }

        if (mScrollbar != null)
        {
            mScrollbar.ShouldBeVisible = !mScrollbar.UseMobileScrollbarStyle || (mDragging || Mathf.Abs(mVelocity.y) > cBeginFadeoutMinGlideVelocity);
        }
    }

    public override void UpdateSizes(Vector2 listSize, Vector2 defaultItemSize)
    {
        base.UpdateSizes(listSize, defaultItemSize);
        if (mScrollbar != null)
        {
            mScrollbar.UpdateSize(new Vector2(FUIScrollbar.GetButtonSize().x, listSize.y));
        }
    }

    public override void LayoutListContents()
    {
        mCollider.ExpandToFill(this);
        mNodeToScroll.Position = Vector2.zero;

        int numItemsOnRow = 0;
        int numRows = 0;

        float desiredRowHeight = 0;

        Vector2 positionOnRow = Vector2.zero;
        Vector2 listExtentsSize = Vector2.zero;

        for (int i = 0; i < mListItems.Count; ++i)
        {
            FUIScrollListItem item = mListItems[i];

            Vector2 itemSize= mDefaultListItemSize;
            if (item.HasItemSize)
            {
                itemSize = item.ItemSize;
            }

            item.DockInside(mNodeToScroll, InnerDock.TopLeft, itemSize, positionOnRow);

            // advance our pen
            numItemsOnRow++;
            // Pen advances by the item width; the horizontal margin is added only when the next
            // item stays on this row.
            positionOnRow.x += itemSize.x;

            // also track our extents to make artificial scroll box
            if (positionOnRow.x > listExtentsSize.x)
            {
                listExtentsSize.x = positionOnRow.x;
            }

            // Row height is the tallest item in the row, so mixed heights never overlap the next
            // row.
            if (itemSize.y > desiredRowHeight)
            {
                desiredRowHeight = itemSize.y;
            }

            // if and only if this is not the last item on the list, peek and see if we'll need to drop down to the next row
            if (i < mListItems.Count - 1)
            {
                float nextItemWidth = mDefaultListItemSize.x;
                if (mListItems[i + 1].HasItemSize)
                {
                    nextItemWidth = mListItems[i + 1].ItemSize.x;
                }
                // if our pen has gone so far right that the next item will "spillover" to the next line, then do that
                if (positionOnRow.x + GridMargin.x + nextItemWidth > mDefaultListSize.x)
                {
                    // increment rows
                    numRows ++;

                    // reset item count
                    numItemsOnRow = 0;

                    // reset pen
                    positionOnRow.x = 0;
                    // Y grows negative downward: next row begins below this row's tallest item
                    // plus the margin.
                    positionOnRow.y -= GridMargin.y + desiredRowHeight;
                    desiredRowHeight = 0;
                }
                else
                {
                    positionOnRow.x += GridMargin.x;
                }
            }
        }

        // final touch up on our grid extents
        listExtentsSize.y = -(positionOnRow.y - desiredRowHeight);

        // make sure the scroll box is at least as big as we asked for
        if (listExtentsSize.x < mDefaultListSize.x)
        {
            listExtentsSize.x = mDefaultListSize.x;
        }

        if (listExtentsSize.y < mDefaultListSize.y)
        {
            listExtentsSize.y = mDefaultListSize.y;
        }

        mNodeToScroll.DockInside(this, InnerDock.TopLeft, listExtentsSize);

        MarkDirtyRecursive();
    }

    // calculate the minimum vertical scroll to show this index now
    // if the index is too low, min could be negative....
    public float GetMinScrollYToShowIndex(int index)
    {
        // Adds the height of every row above the row holding this index, with the default size
        // used for items without a set size.
        float rowTop, heightBelow;
        GetRowSpanY(index, out rowTop, out heightBelow);
        float desiredMin = GetMinScrollY() + rowTop;

        return desiredMin;
    }

    // calcualte the max scroll to show this index at the max vertical scroll position
    // we start from the top instead of the bottom to make sure to include indices that are 
    // too tall to fit on the screen
    public float GetMaxScrollYToShowIndex(int index)
    {
        // Subtracts the heights of every row below the row holding this index from the maximum
        // scroll.
        float rowTop, heightBelow;
        GetRowSpanY(index, out rowTop, out heightBelow);
        float desiredMax = GetMaxScrollY() - heightBelow;

        return desiredMax;
    }

    // Distance from the top of the grid to the top of the row holding index, and the height of
    // the rows below that row, using the same wrapping as LayoutListContents.
    private void GetRowSpanY(int index, out float rowTop, out float heightBelow)
    {
        float top = 0, rowHeight = 0, penX = 0, rowBottom = -1;
        rowTop = 0;
        for (int i = 0; i < mListItems.Count; ++i)
        {
            Vector2 itemSize = mListItems[i].HasItemSize ? mListItems[i].ItemSize : mDefaultListItemSize;
            rowHeight = Mathf.Max(rowHeight, itemSize.y);
            penX += itemSize.x;
            if (i < mListItems.Count - 1)
            {
                float nextItemWidth = mListItems[i + 1].HasItemSize ? mListItems[i + 1].ItemSize.x : mDefaultListItemSize.x;
                if (penX + GridMargin.x + nextItemWidth <= mDefaultListSize.x)
                {
                    penX += GridMargin.x;
                    continue;
                }
            }
            if (i < index)
            {
                rowTop = top + rowHeight + GridMargin.y;
            }
            else if (rowBottom < 0)
            {
                rowBottom = top + rowHeight;
            }
            top += rowHeight + GridMargin.y;
            rowHeight = 0;
            penX = 0;
        }
        float totalHeight = Mathf.Max(0, top - GridMargin.y);
        heightBelow = rowBottom < 0 ? 0 : totalHeight - rowBottom;
    }

    public override void ScrollToIndex(int index, bool center)
    {
        FUIScrollListItem item = GetItem(index);
        if (item == null)
        {
            return;
        }

        float minYShow = GetMinScrollYToShowIndex(index);
        float maxYShow = GetMaxScrollYToShowIndex(index);

        // if we want to keep the item in the center, it's easy to just take the average of the
        // two show positions
        if (center)
        {
            float averageYShow = (minYShow + maxYShow) / 2.0f;
            SetScrollPosition(ScrollPosition.x, averageYShow);
        }
        // in this case, we just want the item visible at all, as close to the top as possible
        else
        {

            // Jumps to the minimum when scrolled past it or when the item is taller than the view;
            // otherwise only pulls back up to the maximum, leaving an already visible item in
            // place.
            if (ScrollPosition.y > minYShow || item.ItemSize.y > ScrollNodeHeight)
            {
                SetScrollPosition(ScrollPosition.x, minYShow);
            }
            else if (ScrollPosition.y < maxYShow)
            {
                SetScrollPosition(ScrollPosition.x, maxYShow);
            }
        }
    }
}
