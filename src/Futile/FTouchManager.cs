using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns Input's touches (or, with none, the left mouse button) into FTouches each frame. A new touch
/// is offered to the touchables in the order OnGetPriorityList gives, until one claims it; that one
/// gets the touch's moves and its end. The touchables of stages drawn over all those that the list
/// reaches (the debug stage over the HUD's pages) are offered it first, front-most first; a button
/// under a scroll list comes before the list.
/// </summary>
public class FTouchManager
{
    protected Dictionary<int, FSingleTouchableInterface> mOwners = new Dictionary<int, FSingleTouchableInterface>();
    protected List<FSingleTouchableInterface> mPriorityList = new List<FSingleTouchableInterface>();
    protected Vector2 mLastMousePosition;

    /// <summary>
    /// Fills the list with the touchables, the first to be offered a touch first.
    /// </summary>
    public Action<List<FSingleTouchableInterface>> OnGetPriorityList { get; set; }

    public void Update()
    {
        if (Input.touchCount > 0)
        {
            Touch[] touches = Input.touches;
            for (int i = 0; i < touches.Length; i++)
            {
                Dispatch(MakeTouch(touches[i].fingerId, touches[i].position, touches[i].phase));
            }
            return;
        }

        Vector2 mouse = Input.mousePosition;
        if (Input.GetMouseButtonDown(0))
        {
            Dispatch(MakeTouch(0, mouse, TouchPhase.Began));
        }
        else if (Input.GetMouseButton(0) && mouse != mLastMousePosition)
        {
            Dispatch(MakeTouch(0, mouse, TouchPhase.Moved));
        }
        if (Input.GetMouseButtonUp(0))
        {
            Dispatch(MakeTouch(0, mouse, TouchPhase.Ended));
        }
        mLastMousePosition = mouse;
    }

    protected FTouch MakeTouch(int fingerId, Vector2 pixels, TouchPhase phase)
    {
        return new FTouch { FingerId = fingerId, RawPosition = pixels, Position = Futile.Screen.ScreenToGlobal(pixels), Phase = phase };
    }

    /// <summary>
    /// Hands one touch to whoever it belongs to, or offers it when it is new.
    /// </summary>
    public void Dispatch(FTouch touch)
    {
        FSingleTouchableInterface owner;
        mOwners.TryGetValue(touch.FingerId, out owner);
        switch (touch.Phase)
        {
        case TouchPhase.Began:
            mOwners.Remove(touch.FingerId);
            if (OnGetPriorityList == null)
            {
                return;
            }
            OnGetPriorityList(mPriorityList);
            AddFrontStages(mPriorityList);
            RaiseButtonsUnderLists(mPriorityList, touch);
            for (int i = 0; i < mPriorityList.Count; i++)
            {
                if (mPriorityList[i].HandleSingleTouchBegan(touch))
                {
                    mOwners[touch.FingerId] = mPriorityList[i];
                    break;
                }
            }
            mPriorityList.Clear();
            break;
        case TouchPhase.Moved:
            if (owner != null)
            {
                owner.HandleSingleTouchMoved(touch);
            }
            break;
        case TouchPhase.Ended:
        case TouchPhase.Canceled:
            mOwners.Remove(touch.FingerId);
            if (owner != null && touch.Phase == TouchPhase.Ended)
            {
                owner.HandleSingleTouchEnded(touch);
            }
            else if (owner != null)
            {
                owner.HandleSingleTouchCanceled(touch);
            }
            break;
        }
    }

    protected void AddFrontStages(List<FSingleTouchableInterface> list)
    {
        HashSet<FNode> listedStages = new HashSet<FNode>();
        foreach (FSingleTouchableInterface touchable in list)
        {
            FNode root = touchable as FNode;
            while (root != null && root.Parent != null)
            {
                root = root.Parent;
            }
            listedStages.Add(root);
        }
        List<FSingleTouchableInterface> front = new List<FSingleTouchableInterface>();
        IList<FStage> stages = Futile.Stages;
        for (int i = stages.Count - 1; i >= 0 && !listedStages.Contains(stages[i]); i--)
        {
            AddTouchables(stages[i], front);
        }
        list.InsertRange(0, front);
    }

    /// <summary>
    /// A scroll list's collider takes the touches its items leave, but a button of its page that
    /// the touch is on comes before it, though drawn under the list: a button laid over a list
    /// (the inventory's Close over its quest items) takes its taps.
    /// </summary>
    protected static void RaiseButtonsUnderLists(List<FSingleTouchableInterface> list, FTouch touch)
    {
        for (int i = 0; i < list.Count; i++)
        {
            FUICollider collider = list[i] as FUICollider;
            FScrollNode scrollNode = collider != null ? collider.Parent as FScrollNode : null;
            if (scrollNode == null || scrollNode.Collider != collider || !collider.ContainsPoint(touch.Position, null))
            {
                continue;
            }
            for (int j = i + 1; j < list.Count; j++)
            {
                FUICollider button = list[j] as FUICollider;
                if (button != null && button.Parent is FUIButton && button.ContainsPoint(touch.Position, null) && PageOf(button) == PageOf(collider))
                {
                    list.RemoveAt(j);
                    list.Insert(i, button);
                    break;
                }
            }
        }
    }

    protected static FNode PageOf(FNode node)
    {
        while (node != null && !(node is FUIPage))
        {
            node = node.Parent;
        }
        return node;
    }

    /// <summary>
    /// The touchables under node, the last drawn first.
    /// </summary>
    protected static void AddTouchables(FNode node, List<FSingleTouchableInterface> list)
    {
        for (int i = node.GetChildCount() - 1; i >= 0; i--)
        {
            AddTouchables(node.GetChildAt(i), list);
        }
        if (node is FSingleTouchableInterface)
        {
            list.Add((FSingleTouchableInterface)node);
        }
    }

    /// <summary>
    /// Gives a touch in progress to another touchable, which takes it as begun where it now is.
    /// </summary>
    public void HandOver(FTouch touch, FSingleTouchableInterface newOwner)
    {
        mOwners.Remove(touch.FingerId);
        if (newOwner != null && newOwner.HandleSingleTouchBegan(touch))
        {
            mOwners[touch.FingerId] = newOwner;
        }
    }
}
