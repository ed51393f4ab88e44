/*
 * Stacks items top to bottom inside the scrolled container and scrolls vertically only. The
 * default item width is the list width less the scrollbar width, leaving room for the optional
 * scrollbar docked on the right. Each update turns the mouse wheel into vertical scrolling while
 * the pointer is over the list, decides whether the scrollbar shows and marks the tree dirty.
 * ScrollToIndex gets a clamped target offset from GetScrollToItemY, jumps there and stops any drag
 * or glide.
 */
using UnityEngine;

public class FUIScrollListVertical : FUIScrollList
{
    /// <summary>
    /// Under the mobile scrollbar style the bar shows only while dragging or while vertical glide
    /// speed exceeds this value.
    /// </summary>
    private const float cBeginFadeoutMinGlideVelocity = 0.1f;
    private FUIScrollbar mScrollbar;

    public FUIScrollListVertical(
        string name, 
        Vector2 defaultListSize, 
        float defaultItemHeight, 
        bool allocateScrollBar = true) :
            base(
                name, 
                defaultListSize, 
                new Vector2(defaultListSize.x-FUIScrollbar.GetButtonSize().x, defaultItemHeight))
    {
        ItemMargin = Vector2.zero;
        ClipToExtents = true;
        CanScrollX = false;
        CanScrollY = true;

        if (allocateScrollBar)
        {
            // The scrollbar is one button wide and the full list height, docked against the right
            // edge.
            mScrollbar = new FUIScrollbar(name + ".scrollbar", this, new Vector2(FUIScrollbar.GetButtonSize().x, defaultListSize.y));
            mScrollbar.SetParent(this);
            mScrollbar.DockCustom(this, HorizSide.Right, -FUIScrollbar.GetButtonSize().x, this, HorizSide.Right, 0, this, VertSide.Top, 0, this, VertSide.Bottom, 0);
        }
    }
    
    public Vector2 ItemMargin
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
            // Wheel-up scrolls up and wheel-down scrolls down by fixed 20 unit steps, only while
            // the pointer is inside the collider's extents.
            if (mouseScroll > 0)
            {
                Vector2 localPos = ScreenToLocal(FUtil.mousePosition);
                if (localPos.x >= mCollider.Extents.xMin && localPos.x <= mCollider.Extents.xMax)
                {
                    if (localPos.y >= mCollider.Extents.yMin && localPos.y <= mCollider.Extents.yMax)
                    {
                        ScrollUp(20.0f);
                    }
                }
            }
            else if (mouseScroll < 0)
            {
                Vector2 localPos = ScreenToLocal(FUtil.mousePosition);
                if (localPos.x >= mCollider.Extents.xMin && localPos.x <= mCollider.Extents.xMax)
                {
                    if (localPos.y >= mCollider.Extents.yMin && localPos.y <= mCollider.Extents.yMax)
                    {
                        ScrollDown(20.0f);
                    }
                }
            }
        }

        if (mScrollbar != null)
        {
            mScrollbar.ShouldBeVisible = !mScrollbar.UseMobileScrollbarStyle || (mDragging || Mathf.Abs(mVelocity.y) > cBeginFadeoutMinGlideVelocity);
        }

        // The tree is marked dirty on every update, not only when something scrolled.
        MarkDirtyRecursive();
    }

    public override void UpdateSizes(Vector2 defaultListSize, Vector2 defaultListItemSize)
    {
        base.UpdateSizes(defaultListSize, defaultListItemSize);
        if (mScrollbar != null)
        {
            mScrollbar.UpdateSize(new Vector2(FUIScrollbar.GetButtonSize().x, defaultListSize.y));
        }
    }

    public override void LayoutListContents()
    {
        mCollider.ExpandToFill(this);
        // The container is reset to the origin before items are docked so positions are computed
        // from a known start.
        mNodeToScroll.Position = Vector2.zero;

        float currentHeight = 0.0f;
        for (int i = 0; i < mListItems.Count; ++i)
        {
            if (i > 0)
            {
                // Margins go only between items; e.g. 50-high items with margin 5 sit 0, 55 and
                // 110 below the top.
                currentHeight += ItemMargin.y;
            }

            FUIScrollListItem item = mListItems[i];

            Vector2 itemSize = item.HasItemSize ? item.ItemSize : mDefaultListItemSize;
            // The negative offset moves each item down from the container's top edge by the height
            // already used.
            item.DockInside(mNodeToScroll, InnerDock.Top, itemSize, 0.0f, -currentHeight);
            currentHeight += itemSize.y;
        }

        // The container is never shorter than the list, so a short list still fills the visible
        // area.
        mNodeToScroll.DockInside(this, InnerDock.Top, mDefaultListSize.x, Mathf.Max(mDefaultListSize.y, currentHeight), 0, 0);
        MarkDirtyRecursive();
    }

    public float GetScrollToItemY(int index, bool centerItem)
    {
        float itemMinY = 0.0f;
        float itemMaxY = 0.0f;
        float itemCenterY = 0.0f;
        float delta = 0.0f;

        Vector2 itemSize = mDefaultListItemSize;

        // Grab the item to test it exists
        FUIScrollListItem item = GetItem(index);
        if (item != null)
        {
            // Calculate max offset to the item we're moving to
            float currentHeight = 0.0f;
            int numItems = mListItems.Count;
            if (index >= 0 && index < numItems)
            {
                // Walks from the first item, adding heights and margins; e.g. 50-high items with
                // margin 5 and index 2 give itemMinY 110, itemMaxY 160 and center 135.
                for (int i = 0; i < numItems; ++i)
                {
                    if (i > 0)
                    {
                        currentHeight += ItemMargin.y;
                    }

                    FUIScrollListItem currentItem = mListItems[i];
                    itemSize = currentItem.HasItemSize ? currentItem.ItemSize : mDefaultListItemSize;

                    if (i == index)
                    {
                        itemMinY = currentHeight;
                        itemMaxY = currentHeight + itemSize.y;
                        itemCenterY = (itemMinY + itemMaxY) / 2.0f;
                        break;
                    }
                    else
                    {
                        currentHeight += itemSize.y;
                    }
                }
            }

            // With a 200 high scroll node the half height is 100, so the example above yields 35
            // when centering and 60 otherwise, which uses the item's bottom edge, before clamping.
            float conatainerHalfHeight = ScrollNodeHeight / 2.0f;
            if (centerItem)
            {
                delta = itemCenterY - conatainerHalfHeight;
            }
            else
            {
                delta = itemMaxY - conatainerHalfHeight;
            }
        }

        // Clamp
        float clamped = Mathf.Clamp(delta, GetMinScrollY(), GetMaxScrollY());
        return clamped;
    }

    public override void ScrollToIndex(int index, bool center)
    {
        FUIScrollListItem item = GetItem(index);
        if (item != null)
        {
            float clamped = GetScrollToItemY(index, center);
            SetScrollPosition(ScrollPosition.x, clamped);
            // Stopping the glide, drag and velocity history keeps leftover momentum from moving
            // the list off the target.
            mGliding = false;
            mDragging = false;
            mVelocityEntries.Clear();
            mVelocity.Set(0, 0);
        }
    }
}
