/*
 * Touches on mCollider drive the scrolling in three steps: a press stops any glide and records the
 * touch in local points, moves past a small threshold drag the content and log recent speeds, and
 * the release averages those speeds to decide whether to glide. HandleUpdate, subscribed only
 * while the node is on the stage, carries a glide on with friction. All movement goes through
 * SetScrollPosition, which clamps each axis to plus or minus half the overhang. The flags
 * mTouchStarted, mDragging and mGliding are shared between these handlers.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A view onto a larger content node (mNodeToScroll, made by the subclass) that a drag on mCollider
/// moves, and that glides on after the release. The scroll position is the content node's position:
/// (0, 0) centres the content in the view; on each axis it runs over plus and minus half of what the
/// content overhangs. The smallest y shows the top, the largest x the left end.
/// </summary>
public class FScrollNode : FNode
{
    protected const float cDragThreshold = 4.0f;
    protected const float cGlideFriction = 0.95f;
    protected const float cMinGlideSpeed = 10.0f;
    protected const int cVelocityEntries = 5;

    protected FUICollider mCollider;
    protected FDimNode mNodeToScroll;
    protected bool mDragging;
    protected bool mGliding;
    protected bool mTouchStarted;
    /// <summary>
    /// Points per second, set on release and decayed by HandleUpdate.
    /// </summary>
    protected Vector2 mVelocity;
    protected List<Vector2> mVelocityEntries = new List<Vector2>();
    protected Vector2 mDragStartScrollPos;
    protected Vector2 mDragStartTouch;
    /// <summary>
    /// Last touch in local points; each move scrolls by the step from here, not from the press
    /// point.
    /// </summary>
    protected Vector2 mLastTouch;

    public FScrollNode(string name) : base(name)
    {
        CanScrollX = true;
        CanScrollY = true;
        MinZoomScale = 1.0f;
        MaxZoomScale = 1.0f;
        mCollider = new FUICollider(name + ".Collider");
        mCollider.AddSignalPress(HandleTapPress);
        mCollider.AddSignalMove(HandleTapMove);
        mCollider.AddSignalRelease(HandleTapRelease);
        // A cancel is handled like a release, so a cancelled drag can still start a glide.
        mCollider.AddSignalCancel(HandleTapRelease);
    }

    public bool CanScrollX { get; set; }
    public bool CanScrollY { get; set; }
    public bool CanZoom { get; set; }
    public float MinZoomScale { get; set; }
    public float MaxZoomScale { get; set; }

    /// <summary>
    /// Content outside the view is hidden, and takes no touches.
    /// </summary>
    public bool ClipToExtents { get; set; }

    public FUICollider Collider
    {
        get { return mCollider; }
    }

    public float ScrollNodeWidth
    {
        get { return mNodeToScroll != null ? mNodeToScroll.Width : 0.0f; }
    }

    public float ScrollNodeHeight
    {
        get { return mNodeToScroll != null ? mNodeToScroll.Height : 0.0f; }
    }

    public Vector2 ScrollPosition
    {
        get { return mNodeToScroll != null ? mNodeToScroll.Position : Vector2.zero; }
        set { SetScrollPosition(value.x, value.y); }
    }

    /// <summary>
    /// Moves the content, kept within the scroll range.
    /// </summary>
    public void SetScrollPosition(float x, float y)
    {
        if (mNodeToScroll != null)
        {
            mNodeToScroll.Position = new Vector2(Mathf.Clamp(x, GetMinScrollX(), GetMaxScrollX()), Mathf.Clamp(y, GetMinScrollY(), GetMaxScrollY()));
        }
    }

    public void SetScrollPosition(Vector2 position)
    {
        SetScrollPosition(position.x, position.y);
    }

    public float GetMinScrollX()
    {
        return -GetMaxScrollX();
    }

    public float GetMaxScrollX()
    {
        // Content 1000 wide in a 400 wide view gives 300, so x runs from -300 to 300; content no
        // wider than the view gives 0, pinning x at the centre.
        return Mathf.Max(0.0f, ScrollNodeWidth - Width) / 2;
    }

    public float GetMinScrollY()
    {
        return -GetMaxScrollY();
    }

    public float GetMaxScrollY()
    {
        return Mathf.Max(0.0f, ScrollNodeHeight - Height) / 2;
    }

    public void ScrollUp(float amount)
    {
        SetScrollPosition(ScrollPosition.x, ScrollPosition.y - amount);
    }

    public void ScrollDown(float amount)
    {
        SetScrollPosition(ScrollPosition.x, ScrollPosition.y + amount);
    }

    public void ScrollLeft(float amount)
    {
        SetScrollPosition(ScrollPosition.x + amount, ScrollPosition.y);
    }

    public void ScrollRight(float amount)
    {
        SetScrollPosition(ScrollPosition.x - amount, ScrollPosition.y);
    }

    public bool IsAtTop()
    {
        // When the content fits, min and max are both 0, so IsAtTop and IsAtBottom are then both
        // true.
        return ScrollPosition.y <= GetMinScrollY() + Mathf.Epsilon;
    }

    public bool IsAtBottom()
    {
        return ScrollPosition.y >= GetMaxScrollY() - Mathf.Epsilon;
    }

    public bool IsAtLeft()
    {
        return ScrollPosition.x >= GetMaxScrollX() - Mathf.Epsilon;
    }

    public bool IsAtRight()
    {
        return ScrollPosition.x <= GetMinScrollX() + Mathf.Epsilon;
    }

    public void ScrollToTop()
    {
        SetScrollPosition(ScrollPosition.x, GetMinScrollY());
    }

    public void ScrollToBottom()
    {
        SetScrollPosition(ScrollPosition.x, GetMaxScrollY());
    }

    public override void HandleAddedToStage()
    {
        base.HandleAddedToStage();
        // Removing before adding leaves a single registration when the node reaches the stage
        // again, as long as the remove call drops the earlier one.
        Futile.Instance.RemoveSignalUpdate(HandleUpdate);
        Futile.Instance.AddSignalUpdate(HandleUpdate);
    }

    public override void HandleRemovedFromStage()
    {
        base.HandleRemovedFromStage();
        Futile.Instance.RemoveSignalUpdate(HandleUpdate);
        // Clears the touch flags so a touch begun before removal cannot drag after re-adding;
        // mGliding is kept, so a glide pauses here and resumes on return.
        mTouchStarted = false;
        mDragging = false;
    }

    protected void HandleTapPress(FUICollider collider, FTouch touch)
    {
        mTouchStarted = true;
        mDragging = false;
        mGliding = false;
        mVelocity = Vector2.zero;
        mVelocityEntries.Clear();
        mDragStartScrollPos = ScrollPosition;
        mDragStartTouch = GlobalToLocal(touch.Position);
        mLastTouch = mDragStartTouch;
    }

    /// <summary>
    /// The content follows the finger once it has moved past a few points.
    /// </summary>
    protected virtual void HandleTapMove(FUICollider collider, FTouch touch)
    {
        if (!mTouchStarted)
        {
            return;
        }
        Vector2 local = GlobalToLocal(touch.Position);
        Vector2 delta = local - mLastTouch;
        mLastTouch = local;
        delta.x = CanScrollX ? delta.x : 0.0f;
        delta.y = CanScrollY ? delta.y : 0.0f;
        // The threshold is measured from the press point, but only the latest step is applied:
        // moves of 3 then 2 points start the drag at 5 points and scroll by 2, so the content does
        // not jump.
        if (!mDragging && Vector2.Distance(local, mDragStartTouch) > cDragThreshold)
        {
            mDragging = true;
        }
        if (mDragging)
        {
            SetScrollPosition(ScrollPosition + delta);
            // Logs the step as points per second; a zero frame time logs zero. Axes that cannot
            // scroll were masked above, so they give no glide.
            mVelocityEntries.Add(Time.deltaTime > 0.0f ? delta / Time.deltaTime : Vector2.zero);
            if (mVelocityEntries.Count > cVelocityEntries)
            {
                mVelocityEntries.RemoveAt(0);
            }
        }
    }

    protected void HandleTapRelease(FUICollider collider, FTouch touch)
    {
        if (mDragging && mVelocityEntries.Count > 0)
        {
            mVelocity = Vector2.zero;
            for (int i = 0; i < mVelocityEntries.Count; i++)
            {
                // Averages up to the last five speeds: 300, 300, 0, 0, 0 along x gives 120, above
                // the glide minimum of 10.
                mVelocity += mVelocityEntries[i] / mVelocityEntries.Count;
            }
            mGliding = mVelocity.magnitude > cMinGlideSpeed;
        }
        mVelocityEntries.Clear();
        mDragging = false;
        mTouchStarted = false;
    }

    /// <summary>
    /// Glides, slowing down, until it stops or meets an end.
    /// </summary>
    protected override void HandleUpdate()
    {
        base.HandleUpdate();
        if (!mGliding)
        {
            return;
        }
        Vector2 before = ScrollPosition;
        SetScrollPosition(before + mVelocity * Time.deltaTime);
        Vector2 moved = ScrollPosition - before;
        // An axis whose move was cancelled by clamping has hit an end, so its speed drops to zero.
        mVelocity.x = Mathf.Abs(moved.x) > 0.0f ? mVelocity.x : 0.0f;
        mVelocity.y = Mathf.Abs(moved.y) > 0.0f ? mVelocity.y : 0.0f;
        // Friction is 0.95 per sixtieth of a second whatever the frame rate: at 30 frames per
        // second one frame scales speed by 0.95 squared, about 0.90.
        mVelocity *= Mathf.Pow(cGlideFriction, Time.deltaTime * 60.0f);
        if (mVelocity.magnitude < cMinGlideSpeed)
        {
            mVelocity = Vector2.zero;
            mGliding = false;
        }
    }
}
