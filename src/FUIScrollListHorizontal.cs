/*
 * Lays out a single row of items left to right inside the scrolled container and scrolls
 * horizontally only. The default item height is the list height less the scrollbar height, leaving
 * room for the optional scrollbar docked along the bottom edge. Each update turns the mouse wheel
 * into horizontal scrolling while the pointer is over the list and decides whether the scrollbar
 * shows. ScrollToIndex uses GetScrollToItemX to find a clamped target offset, then jumps there and
 * stops any drag or glide.
 */
using UnityEngine;

public class FUIScrollListHorizontal : FUIScrollList
{
    /// <summary>
    /// Under the mobile scrollbar style the bar shows only while dragging or while horizontal glide
    /// speed exceeds this value.
    /// </summary>
    private const float cBeginFadeoutMinGlideVelocity = 0.1f;
    private FUIHorizontalScrollbar mScrollbar;

    public FUIScrollListHorizontal(
       string name,
       Vector2 defaultListSize,
       float defaultItemWidth,
       bool allocateScrollBar = true) :
            base(
                name,
                defaultListSize,
                new Vector2(defaultItemWidth, defaultListSize.y-FUIScrollbar.GetButtonSize().y))
    {
        ItemMargin = Vector2.zero;
        ClipToExtents = true;
        CanScrollX = true;
        CanScrollY = false;

        if (allocateScrollBar)
        {
            // The scrollbar spans the full list width and is one button tall, docked from the
            // bottom edge up by the button height.
            mScrollbar = new FUIHorizontalScrollbar(name + ".scrollbar", this, new Vector2(defaultListSize.x, FUIScrollbar.GetButtonSize().y));
            mScrollbar.SetParent(this);
            mScrollbar.DockCustom(this, HorizSide.Left, 0, this, HorizSide.Right, 0, this, VertSide.Bottom, FUIScrollbar.GetButtonSize().y, this, VertSide.Bottom, 0);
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
            // Wheel-up scrolls right and wheel-down scrolls left, in fixed 20 unit steps, and only
            // while the pointer is inside the collider's extents.
            if (mouseScroll > 0)
            {
                Vector2 localPos = ScreenToLocal(FUtil.mousePosition);
                if (localPos.x >= mCollider.Extents.xMin && localPos.x <= mCollider.Extents.xMax)
                {
                    if (localPos.y >= mCollider.Extents.yMin && localPos.y <= mCollider.Extents.yMax)
                    {
                        ScrollRight(20.0f);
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
                        ScrollLeft(20.0f);
                    }
                }
            }
        }

        if (mScrollbar != null)
        {
            // Outside the mobile style the scrollbar is always visible.
            mScrollbar.ShouldBeVisible = !mScrollbar.UseMobileScrollbarStyle || (mDragging || Mathf.Abs(mVelocity.x) > cBeginFadeoutMinGlideVelocity);
        }
    }

    public override void UpdateSizes(Vector2 defaultListSize, Vector2 defaultListItemSize)
    {
        base.UpdateSizes(defaultListSize, defaultListItemSize);
        if (mScrollbar != null)
        {
            mScrollbar.UpdateSize(new Vector2(defaultListSize.x, FUIScrollbar.GetButtonSize().y));
        }
    }

    public override void LayoutListContents()
    {
        // The container is reset to the origin before items are docked so positions are computed
        // from a known start.
        mCollider.ExpandToFill(this);
        mNodeToScroll.Position = Vector2.zero;

        float currentWidth = 0.0f;
        for (int i = 0; i < mListItems.Count; ++i)
        {
            if (i > 0)
            {
                // Margins go only between items; e.g. three 100-wide items with margin 10 land at
                // 0, 110 and 220, giving a 320 wide row.
                currentWidth += ItemMargin.x;
            }

            FUIScrollListItem item = mListItems[i];

            // An item without an explicit size takes the list's default item size.
            Vector2 itemSize = item.HasItemSize ? item.ItemSize : mDefaultListItemSize;
            item.DockInside(mNodeToScroll, InnerDock.Left, itemSize, currentWidth, 0.0f);
            currentWidth += itemSize.x;
        }

        // The container is never narrower than the list, so a short row still fills the visible
        // area.
        mNodeToScroll.DockInside(this, InnerDock.Left, Mathf.Max(mDefaultListSize.x, currentWidth), mDefaultListSize.y, 0, 0);
        MarkDirtyRecursive();
    }

    public float GetScrollToItemX(int index, bool centerItem)
    {
        float itemMinX = 0.0f;
        float itemMaxX = 0.0f;
        float itemCenterX = 0.0f;
        float delta = 0.0f;

        Vector2 itemSize = mDefaultListItemSize;

        // Grab the item to test it exists
        FUIScrollListItem item = GetItem(index);
        if (item != null)
        {
            // Calculate max offset to the item we're moving to
            float currentWidth = 0.0f;
            int numItems = mListItems.Count;
            if (index >= 0 && index < numItems)
            {
                // The walk starts at the last item and moves backward, so the offsets are measured
                // from the end of the row; e.g. three 100-wide items with margin 10 and index 1
                // give itemMinX 110, itemMaxX 210 and center 160.
                for (int i = numItems - 1; i >= 0; --i)
                {
                    if (i < numItems - 1)
                    {
                        currentWidth += ItemMargin.x;
                    }

                    FUIScrollListItem currentItem = mListItems[i];
                    itemSize = currentItem.HasItemSize ? currentItem.ItemSize : mDefaultListItemSize;

                    if (i == index)
                    {
                        itemMinX = currentWidth;
                        itemMaxX = currentWidth + itemSize.x;
                        itemCenterX = (itemMinX + itemMaxX) / 2.0f;
                        break;
                    }
                    else
                    {
                        currentWidth += itemSize.x;
                    }
                }
            }

            // With a 200 wide scroll node the half width is 100, so the example above yields 60
            // when centering and 10 otherwise, before clamping.
            float conatainerHalfWidth = ScrollNodeWidth / 2.0f;
            if (centerItem)
            {
                delta = itemCenterX - conatainerHalfWidth;
            }
            else
            {
                delta = itemMinX - conatainerHalfWidth;
            }
        }

        // Clamp
        float clamped = Mathf.Clamp(delta, GetMinScrollX(), GetMaxScrollX());
        return clamped;
    }

    public override void ScrollToIndex(int index, bool center)
    {
        FUIScrollListItem item = GetItem(index);
        if (item != null)
        {
            float clamped = GetScrollToItemX(index, center);
            SetScrollPosition(clamped, ScrollPosition.y);
            // Stopping the glide, drag and velocity history keeps leftover momentum from moving
            // the list off the target.
            mGliding = false;
            mDragging = false;
            mVelocityEntries.Clear();
            mVelocity.Set(0, 0);
        }
    }
}
