using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An invisible touch target. It takes a touch that begins inside its rectangle while it is enabled
/// and on stage (and inside any clipping scroll node above it), even with no handler, so it blocks
/// what is behind it. Hiding does not disable it: the main menu's blinking Start button takes taps
/// while off, and dialogs disable a button they hide. Press, move, release (inside it, within an optional move distance)
/// and cancel (ended outside, or taken away) go to its handlers. Nested in a container collider (a
/// scroll list), a touch that moves farther than cHandOverDistance goes to the container.
/// </summary>
public class FUICollider : FNode, FSingleTouchableInterface
{
    public const float cHandOverDistance = 20.0f;

    protected bool mManuallyActivated;
    protected FUICollider mParentContainerCollider;
    protected Dictionary<int, Vector2> mTouchStarts = new Dictionary<int, Vector2>();

    protected List<Action<FUICollider, FTouch>> mSignalPress = new List<Action<FUICollider, FTouch>>();
    protected List<Action<FUICollider, FTouch>> mSignalMove = new List<Action<FUICollider, FTouch>>();
    protected List<Action<FUICollider, FTouch>> mSignalCancel = new List<Action<FUICollider, FTouch>>();
    protected List<Action<FUICollider, FTouch>> mSignalAdditionalTouch = new List<Action<FUICollider, FTouch>>();
    protected List<KeyValuePair<Action<FUICollider, FTouch>, float>> mSignalRelease = new List<KeyValuePair<Action<FUICollider, FTouch>, float>>();

    public FUICollider(string name, bool manuallyActivated = false) : base(name)
    {
        mManuallyActivated = manuallyActivated;
        Enabled = true;
    }

    public bool Enabled { get; set; }

    /// <summary>
    /// Whether the global point is in the collider's rectangle (the camera is not needed: the UI is flat).
    /// </summary>
    public bool ContainsPoint(Vector2 point, Camera camera)
    {
        return ScreenRect.Contains(point);
    }

    public void SetSize(Vector2 size)
    {
        SetNaturalSize(size);
    }

    public void SetParentContainerCollider(FUICollider container)
    {
        mParentContainerCollider = container;
    }

    public void AddSignalPress(Action<FUICollider, FTouch> handler)
    {
        mSignalPress.Add(handler);
    }

    /// <summary>
    /// handler is called when a touch ends inside the collider, having moved at most maxMoveDistance
    /// from where it began (0: any distance).
    /// </summary>
    public void AddSignalRelease(Action<FUICollider, FTouch> handler, float maxMoveDistance = 0)
    {
        mSignalRelease.Add(new KeyValuePair<Action<FUICollider, FTouch>, float>(handler, maxMoveDistance));
    }

    public void AddSignalMove(Action<FUICollider, FTouch> handler)
    {
        mSignalMove.Add(handler);
    }

    public void AddSignalCancel(Action<FUICollider, FTouch> handler)
    {
        mSignalCancel.Add(handler);
    }

    /// <summary>
    /// handler is called for a touch that begins while another is already held on the collider.
    /// </summary>
    public void AddSignalAdditionalTouch(Action<FUICollider, FTouch> handler)
    {
        mSignalAdditionalTouch.Add(handler);
    }

    public override void HandleRemovedFromStage()
    {
        base.HandleRemovedFromStage();
        mTouchStarts.Clear();
    }

    public bool HandleSingleTouchBegan(FTouch touch)
    {
        if (!Enabled || !OnStage || !ContainsPoint(touch.Position, null))
        {
            return false;
        }
        if (mParentContainerCollider != null && !mParentContainerCollider.ContainsPoint(touch.Position, null))
        {
            return false;
        }
        for (FNode n = Parent; n != null; n = n.Parent)
        {
            FScrollNode scrollNode = n as FScrollNode;
            if (scrollNode != null && scrollNode.ClipToExtents && !scrollNode.ScreenRect.Contains(touch.Position))
            {
                return false;
            }
        }
        bool additional = mTouchStarts.Count > 0;
        mTouchStarts[touch.FingerId] = touch.Position;
        Fire(additional ? mSignalAdditionalTouch : mSignalPress, touch);
        return true;
    }

    public void HandleSingleTouchMoved(FTouch touch)
    {
        Vector2 start;
        if (!mTouchStarts.TryGetValue(touch.FingerId, out start))
        {
            return;
        }
        if (mParentContainerCollider != null && Vector2.Distance(start, touch.Position) > cHandOverDistance)
        {
            mTouchStarts.Remove(touch.FingerId);
            Fire(mSignalCancel, touch);
            Futile.TouchManager.HandOver(touch, mParentContainerCollider);
            return;
        }
        Fire(mSignalMove, touch);
    }

    public void HandleSingleTouchEnded(FTouch touch)
    {
        Vector2 start;
        if (!mTouchStarts.TryGetValue(touch.FingerId, out start))
        {
            return;
        }
        mTouchStarts.Remove(touch.FingerId);
        if (!ContainsPoint(touch.Position, null))
        {
            Fire(mSignalCancel, touch);
            return;
        }
        float distance = Vector2.Distance(start, touch.Position);
        List<KeyValuePair<Action<FUICollider, FTouch>, float>> handlers = new List<KeyValuePair<Action<FUICollider, FTouch>, float>>(mSignalRelease);
        for (int i = 0; i < handlers.Count; i++)
        {
            if (handlers[i].Value <= 0.0f || distance <= handlers[i].Value)
            {
                handlers[i].Key(this, touch);
            }
        }
    }

    public void HandleSingleTouchCanceled(FTouch touch)
    {
        if (mTouchStarts.Remove(touch.FingerId))
        {
            Fire(mSignalCancel, touch);
        }
    }

    protected void Fire(List<Action<FUICollider, FTouch>> signal, FTouch touch)
    {
        List<Action<FUICollider, FTouch>> handlers = new List<Action<FUICollider, FTouch>>(signal);
        for (int i = 0; i < handlers.Count; i++)
        {
            handlers[i](this, touch);
        }
    }
}
