using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A node of the display tree: name, parent and children, position, scale, rotation, alpha, colour,
/// visibility, a size, and a docking layout. Nothing is drawn; every node still has a true rectangle.
/// Coordinates are Futile's: points, y up, a node's own space centred on its position. A Dock call
/// sets the node's size and docked position from its target's rectangle and keeps the constraint,
/// so the node follows when the target changes (one moved by Position, at the next layout pass:
/// FStage.Redraw resolves what is dirty). Setting Position (x, y) overrides the docked
/// position until ClearUserPosition or the next Dock call; re-resolving a constraint keeps it.
/// </summary>
public class FNode
{
    /// <summary>
    /// Where a node sits inside its target: a corner, the middle of a side or the centre.
    /// </summary>
    public enum InnerDock
    {
        TOP_LEFT, TOP_CENTER, TOP_RIGHT, CENTER_LEFT, CENTER, CENTER_RIGHT, BOTTOM_LEFT, BOTTOM_CENTER, BOTTOM_RIGHT,
        TOPLEFT = TOP_LEFT, TopLeft = TOP_LEFT,
        TOP = TOP_CENTER, Top = TOP_CENTER, Up = TOP_CENTER, TopCenter = TOP_CENTER,
        TOPRIGHT = TOP_RIGHT, TopRight = TOP_RIGHT,
        LEFT = CENTER_LEFT, Left = CENTER_LEFT, CenterLeft = CENTER_LEFT, MiddleLeft = CENTER_LEFT, LeftCenter = CENTER_LEFT,
        Center = CENTER, Middle = CENTER, MiddleCenter = CENTER,
        RIGHT = CENTER_RIGHT, Right = CENTER_RIGHT, CenterRight = CENTER_RIGHT, RightCenter = CENTER_RIGHT,
        BOTTOM = BOTTOM_CENTER, Bottom = BOTTOM_CENTER, Down = BOTTOM_CENTER, BottomCenter = BOTTOM_CENTER,
        BottomLeft = BOTTOM_LEFT,
        BottomRight = BOTTOM_RIGHT
    }

    /// <summary>
    /// Where a node sits outside its target: the side first, then how it lines up along that side.
    /// Left (the node's left side on the target's right edge, tops lined up) and BottomRight (the
    /// same, bottoms lined up) dock to the right: the 100% page lays out with Left what the HUD lays
    /// out with RIGHT_TOP, with the same offsets, and its Share button with BottomRight beside Continue.
    /// </summary>
    public enum OuterDock
    {
        TOP_CENTER, TopRight, BOTTOM_LEFT, BOTTOM_CENTER, BOTTOM_RIGHT, LEFT_TOP, LEFT_CENTER, LEFT_BOTTOM, RIGHT_TOP, Right, RIGHT_BOTTOM,
        Top = TOP_CENTER, UpLeft = TOP_CENTER,
        BOTTOM = BOTTOM_CENTER, Bottom = BOTTOM_CENTER, Below = BOTTOM_CENTER, BottomCenter = BOTTOM_CENTER,
        BottomLeft = BOTTOM_LEFT, RightDown = BOTTOM_LEFT,
        BottomRight = RIGHT_BOTTOM,
        Left = RIGHT_TOP
    }

    public enum CenterDock
    {
        Center
    }

    /// <summary>
    /// Justification of text within its rectangle.
    /// </summary>
    public enum Sides
    {
        LEFT, CENTER, RIGHT, TOP, BOTTOM,
        Left = LEFT, Right = RIGHT, Top = TOP, Bottom = BOTTOM,
        Center = CENTER, MID = CENTER, MIDDLE = CENTER, Middle = CENTER, CENTER_X = CENTER, CENTER_Y = CENTER
    }

    public enum HorizSide
    {
        Left, Center, Right,
        LEFT = Left
    }

    public enum VertSide
    {
        Top, Bottom,
        BOTTOM = Bottom
    }

    /// <summary>
    /// Nodes that hold actions or a lifespan; Futile runs those of the nodes on stage each frame.
    /// </summary>
    protected static List<FNode> sActionNodes = new List<FNode>();

    protected string mName;
    protected FNode mParent;
    protected List<FNode> mChildren = new List<FNode>();
    protected bool mOnStage;

    protected Vector2 mSize;
    protected Vector2 mDockedPosition;
    protected Vector2 mUserPosition;
    protected bool mHasUserPosition;
    protected float mScaleX = 1.0f;
    protected float mScaleY = 1.0f;
    protected float mRotation;
    protected float mAlpha = 1.0f;
    protected Color mColor = Color.white;
    protected Color mAdditiveTintColor = Color.clear;
    protected bool mVisible = true;
    protected float mSortZ;

    protected Func<Rect> mConstraint;
    protected List<FNode> mConstraintTargets = new List<FNode>();
    protected List<FNode> mDependents = new List<FNode>();
    protected bool mResolving;
    protected bool mDirty;

    protected List<FEntityAction> mActions = new List<FEntityAction>();
    protected float mLifespan = -1.0f;

    public FNode() : this(string.Empty)
    {
    }

    public FNode(string name)
    {
        mName = name;
    }

    public string Name
    {
        get { return mName; }
        set { mName = value; }
    }

    public FNode Parent
    {
        get { return mParent; }
    }

    public bool HasParent
    {
        get { return mParent != null; }
    }

    public bool OnStage
    {
        get { return mOnStage; }
    }

    public bool SepiaUnder { get; set; }

    //==========================================================================
    // Tree

    public void SetParent(FNode parent)
    {
        if (parent == null)
        {
            Unparent();
            return;
        }
        if (parent == mParent)
        {
            return;
        }
        parent.InsertChild(this, parent.mChildren.Count);
    }

    public void AddChild(FNode child)
    {
        child.SetParent(this);
    }

    /// <summary>
    /// Makes child the child of this node at index (drawn above the children before it).
    /// </summary>
    protected void InsertChild(FNode child, int index)
    {
        child.Unparent();
        mChildren.Insert(Mathf.Clamp(index, 0, mChildren.Count), child);
        child.mParent = this;
        child.ResolveConstraint(true);
        if (mOnStage)
        {
            child.HandleAddedToStage();
        }
    }

    public void Unparent()
    {
        if (mParent == null)
        {
            return;
        }
        mParent.mChildren.Remove(this);
        mParent = null;
        if (mOnStage)
        {
            HandleRemovedFromStage();
        }
    }

    public int GetChildCount()
    {
        return mChildren.Count;
    }

    public FNode GetChildAt(int index)
    {
        return mChildren[index];
    }

    /// <summary>
    /// Draws this node above its siblings (and first in touch order).
    /// </summary>
    public void MoveToTop()
    {
        if (mParent != null)
        {
            mParent.mChildren.Remove(this);
            mParent.mChildren.Add(this);
        }
    }

    public void MoveToBottom()
    {
        if (mParent != null)
        {
            mParent.mChildren.Remove(this);
            mParent.mChildren.Insert(0, this);
        }
    }

    /// <summary>
    /// Takes node out of the tree and disposes it.
    /// </summary>
    public static void Cleanup(FNode node)
    {
        if (node == null)
        {
            return;
        }
        node.Unparent();
        node.Dispose();
    }

    /// <summary>
    /// Drops the actions and constraints of this node and of all below it.
    /// </summary>
    public virtual void Dispose()
    {
        RemoveAllActions();
        mLifespan = -1.0f;
        RemoveConstraints();
        for (int i = 0; i < mChildren.Count; i++)
        {
            mChildren[i].Dispose();
        }
    }

    public virtual void HandleAddedToStage()
    {
        mOnStage = true;
        for (int i = 0; i < mChildren.Count; i++)
        {
            if (!mChildren[i].mOnStage)
            {
                mChildren[i].HandleAddedToStage();
            }
        }
    }

    public virtual void HandleRemovedFromStage()
    {
        mOnStage = false;
        for (int i = 0; i < mChildren.Count; i++)
        {
            if (mChildren[i].mOnStage)
            {
                mChildren[i].HandleRemovedFromStage();
            }
        }
    }

    /// <summary>
    /// Per-frame work of a node; a node that needs it registers it with Futile.Instance.AddSignalUpdate.
    /// </summary>
    protected virtual void HandleUpdate()
    {
    }

    //==========================================================================
    // Transform, colour, visibility

    public Vector2 Position
    {
        get { return mHasUserPosition ? mUserPosition : mDockedPosition; }
        set
        {
            mUserPosition = value;
            mHasUserPosition = true;
            // What is docked to the node follows at the next layout pass (FStage.Redraw), not at once.
            for (int i = 0; i < mDependents.Count; i++)
            {
                if (mDependents[i].mParent != this)
                {
                    mDependents[i].mDirty = true;
                }
            }
        }
    }

    public float x
    {
        get { return Position.x; }
        set { Position = new Vector2(value, Position.y); }
    }

    public float y
    {
        get { return Position.y; }
        set { Position = new Vector2(Position.x, value); }
    }

    /// <summary>
    /// Goes back to the docked position.
    /// </summary>
    public void ClearUserPosition()
    {
        mHasUserPosition = false;
        ResolveDependents(false);
    }

    public float Scale
    {
        get { return mScaleX; }
        set { mScaleX = value; mScaleY = value; }
    }

    public float ScaleX
    {
        get { return mScaleX; }
        set { mScaleX = value; }
    }

    public float ScaleY
    {
        get { return mScaleY; }
        set { mScaleY = value; }
    }

    /// <summary>
    /// Degrees, clockwise.
    /// </summary>
    public float Rotation
    {
        get { return mRotation; }
        set { mRotation = value; }
    }

    public float Alpha
    {
        get { return mAlpha; }
        set { mAlpha = value; }
    }

    public Color Color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public Color AdditiveTintColor
    {
        get { return mAdditiveTintColor; }
        set { mAdditiveTintColor = value; }
    }

    /// <summary>
    /// Draw order among the children of a stage that sorts by z (larger is in front).
    /// </summary>
    public float sortZ
    {
        get { return mSortZ; }
        set { mSortZ = value; }
    }

    public bool Visible
    {
        get { return mVisible; }
        set { mVisible = value; }
    }

    /// <summary>
    /// True when this node and all above it are visible.
    /// </summary>
    public bool VisibleInHierarchy
    {
        get
        {
            for (FNode n = this; n != null; n = n.mParent)
            {
                if (!n.mVisible)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public void SetVisibleRecursive(bool visible)
    {
        mVisible = visible;
        for (int i = 0; i < mChildren.Count; i++)
        {
            mChildren[i].SetVisibleRecursive(visible);
        }
    }

    //==========================================================================
    // Spaces

    public Vector2 LocalToGlobal(Vector2 point)
    {
        for (FNode n = this; n != null; n = n.mParent)
        {
            point = n.LocalToParent(point);
        }
        return point;
    }

    public Vector2 GlobalToLocal(Vector2 globalPosition)
    {
        if (mParent != null)
        {
            globalPosition = mParent.GlobalToLocal(globalPosition);
        }
        return ParentToLocal(globalPosition);
    }

    /// <summary>
    /// From screen pixels (origin bottom left, as Input gives them) to this node's space.
    /// </summary>
    public Vector2 ScreenToLocal(Vector2 screenPosition)
    {
        return GlobalToLocal(Futile.Screen.ScreenToGlobal(screenPosition));
    }

    protected Vector2 LocalToParent(Vector2 p)
    {
        p = Rotate(new Vector2(p.x * mScaleX, p.y * mScaleY), -mRotation);
        return p + Position;
    }

    protected Vector2 ParentToLocal(Vector2 p)
    {
        p = Rotate(p - Position, mRotation);
        return new Vector2(mScaleX != 0.0f ? p.x / mScaleX : 0.0f, mScaleY != 0.0f ? p.y / mScaleY : 0.0f);
    }

    protected static Vector2 Rotate(Vector2 p, float degrees)
    {
        if (degrees == 0.0f)
        {
            return p;
        }
        float r = degrees * Mathf.Deg2Rad;
        float c = Mathf.Cos(r);
        float s = Mathf.Sin(r);
        return new Vector2(p.x * c - p.y * s, p.x * s + p.y * c);
    }

    /// <summary>
    /// The node's rectangle in global (stage) space, with every scale and rotation applied.
    /// </summary>
    public Rect ScreenRect
    {
        get
        {
            Vector2 a = LocalToGlobal(new Vector2(-mSize.x / 2, -mSize.y / 2));
            Vector2 b = LocalToGlobal(new Vector2(mSize.x / 2, mSize.y / 2));
            Vector2 c = LocalToGlobal(new Vector2(-mSize.x / 2, mSize.y / 2));
            Vector2 d = LocalToGlobal(new Vector2(mSize.x / 2, -mSize.y / 2));
            return Rect.MinMaxRect(Mathf.Min(Mathf.Min(a.x, b.x), Mathf.Min(c.x, d.x)), Mathf.Min(Mathf.Min(a.y, b.y), Mathf.Min(c.y, d.y)),
                Mathf.Max(Mathf.Max(a.x, b.x), Mathf.Max(c.x, d.x)), Mathf.Max(Mathf.Max(a.y, b.y), Mathf.Max(c.y, d.y)));
        }
    }

    //==========================================================================
    // Size and layout

    /// <summary>
    /// The node's rectangle in its parent's space.
    /// </summary>
    public Rect Extents
    {
        get { return new Rect(Position - mSize / 2, mSize); }
    }

    public float Width
    {
        get { return mSize.x; }
    }

    public float Height
    {
        get { return mSize.y; }
    }

    public bool Dirty
    {
        get { return mDirty; }
    }

    public void MarkDirtyRecursive()
    {
        mDirty = true;
        for (int i = 0; i < mChildren.Count; i++)
        {
            mChildren[i].MarkDirtyRecursive();
        }
    }

    /// <summary>
    /// Resolves the constraints of this node and of all below it again, parents first; a node
    /// whose size stayed lays itself out again all the same (SelfResizeExtents).
    /// </summary>
    public void ResizeConstraintsInGraph()
    {
        Vector2 oldSize = mSize;
        ResolveConstraint(true);
        if (mSize == oldSize)
        {
            SelfResizeExtents();
        }
        mDirty = false;
        for (int i = 0; i < mChildren.Count; i++)
        {
            mChildren[i].ResizeConstraintsInGraph();
        }
    }

    /// <summary>
    /// Resolves this node's constraint again; true when its rectangle changed.
    /// </summary>
    public bool CalculateExtents()
    {
        return ResolveConstraint(true);
    }

    public bool HasConstraints()
    {
        return mConstraint != null;
    }

    /// <summary>
    /// Keeps the current rectangle but stops following the targets.
    /// </summary>
    public void RemoveConstraints()
    {
        for (int i = 0; i < mConstraintTargets.Count; i++)
        {
            mConstraintTargets[i].mDependents.Remove(this);
        }
        mConstraintTargets.Clear();
        mConstraint = null;
    }

    /// <summary>
    /// Called when the node's size changed: lays out again what depends on it. Subclasses lay out
    /// their children here.
    /// </summary>
    public virtual void SelfResizeExtents()
    {
        ResolveDependents(true);
    }

    public void DockInside(FNode target, InnerDock dock, Vector2 size, float xOffset = 0, float yOffset = 0)
    {
        float ax = AnchorX(dock);
        float ay = AnchorY(dock);
        SetConstraint(() =>
        {
            Rect t = RectInParentSpace(target);
            return RectAt(new Vector2(t.center.x + ax * (t.width - size.x) / 2 + xOffset, t.center.y + ay * (t.height - size.y) / 2 + yOffset), size);
        }, target);
    }

    public void DockInside(FNode target, InnerDock dock, Vector2 size, Vector2 offset)
    {
        DockInside(target, dock, size, offset.x, offset.y);
    }

    public void DockInside(FNode target, InnerDock dock, float width, float height, float xOffset = 0, float yOffset = 0)
    {
        DockInside(target, dock, new Vector2(width, height), xOffset, yOffset);
    }

    public void DockInside(FNode target, InnerDock dock, float width, float height, Vector2 offset)
    {
        DockInside(target, dock, new Vector2(width, height), offset.x, offset.y);
    }

    public void DockInside(FNode target, CenterDock dock, Vector2 size)
    {
        DockInside(target, InnerDock.CENTER, size, 0, 0);
    }

    public void DockInside(FNode target, CenterDock dock, float width, float height)
    {
        DockInside(target, InnerDock.CENTER, new Vector2(width, height), 0, 0);
    }

    public void DockOutside(FNode target, OuterDock dock, Vector2 size, float xOffset = 0, float yOffset = 0)
    {
        SetConstraint(() =>
        {
            Rect t = RectInParentSpace(target);
            Vector2 c = t.center;
            switch (dock)
            {
            case OuterDock.TOP_CENTER: c.y = t.yMax + size.y / 2; break;
            case OuterDock.TopRight: c.y = t.yMax + size.y / 2; c.x = t.xMax - size.x / 2; break;
            case OuterDock.BOTTOM_LEFT: c.y = t.yMin - size.y / 2; c.x = t.xMin + size.x / 2; break;
            case OuterDock.BOTTOM_CENTER: c.y = t.yMin - size.y / 2; break;
            case OuterDock.BOTTOM_RIGHT: c.y = t.yMin - size.y / 2; c.x = t.xMax - size.x / 2; break;
            case OuterDock.LEFT_TOP: c.x = t.xMin - size.x / 2; c.y = t.yMax - size.y / 2; break;
            case OuterDock.LEFT_CENTER: c.x = t.xMin - size.x / 2; break;
            case OuterDock.LEFT_BOTTOM: c.x = t.xMin - size.x / 2; c.y = t.yMin + size.y / 2; break;
            case OuterDock.RIGHT_TOP: c.x = t.xMax + size.x / 2; c.y = t.yMax - size.y / 2; break;
            case OuterDock.Right: c.x = t.xMax + size.x / 2; break;
            case OuterDock.RIGHT_BOTTOM: c.x = t.xMax + size.x / 2; c.y = t.yMin + size.y / 2; break;
            }
            return RectAt(c + new Vector2(xOffset, yOffset), size);
        }, target);
    }

    public void DockOutside(FNode target, OuterDock dock, float width, float height, float xOffset = 0, float yOffset = 0)
    {
        DockOutside(target, dock, new Vector2(width, height), xOffset, yOffset);
    }

    /// <summary>
    /// Each edge is a side of a node plus an offset (y up); the edges may come in either order.
    /// </summary>
    public void DockCustom(FNode leftNode, HorizSide leftSide, float leftOffset, FNode rightNode, HorizSide rightSide, float rightOffset,
        FNode topNode, VertSide topSide, float topOffset, FNode bottomNode, VertSide bottomSide, float bottomOffset)
    {
        SetConstraint(() =>
        {
            float left = SideX(RectInParentSpace(leftNode), leftSide) + leftOffset;
            float right = SideX(RectInParentSpace(rightNode), rightSide) + rightOffset;
            float top = SideY(RectInParentSpace(topNode), topSide) + topOffset;
            float bottom = SideY(RectInParentSpace(bottomNode), bottomSide) + bottomOffset;
            return Rect.MinMaxRect(Mathf.Min(left, right), Mathf.Min(top, bottom), Mathf.Max(left, right), Mathf.Max(top, bottom));
        }, leftNode, rightNode, topNode, bottomNode);
    }

    /// <summary>
    /// Covers the target, grown by the padding on each side.
    /// </summary>
    public void ExpandToFill(FNode target, float xPadding = 0, float yPadding = 0)
    {
        SetConstraint(() =>
        {
            Rect t = RectInParentSpace(target);
            return Rect.MinMaxRect(t.xMin - xPadding, t.yMin - yPadding, t.xMax + xPadding, t.yMax + yPadding);
        }, target);
    }

    protected static float AnchorX(InnerDock dock)
    {
        switch (dock)
        {
        case InnerDock.TOP_LEFT: case InnerDock.CENTER_LEFT: case InnerDock.BOTTOM_LEFT: return -1.0f;
        case InnerDock.TOP_RIGHT: case InnerDock.CENTER_RIGHT: case InnerDock.BOTTOM_RIGHT: return 1.0f;
        default: return 0.0f;
        }
    }

    protected static float AnchorY(InnerDock dock)
    {
        switch (dock)
        {
        case InnerDock.TOP_LEFT: case InnerDock.TOP_CENTER: case InnerDock.TOP_RIGHT: return 1.0f;
        case InnerDock.BOTTOM_LEFT: case InnerDock.BOTTOM_CENTER: case InnerDock.BOTTOM_RIGHT: return -1.0f;
        default: return 0.0f;
        }
    }

    protected static float SideX(Rect r, HorizSide side)
    {
        return side == HorizSide.Left ? r.xMin : side == HorizSide.Right ? r.xMax : r.center.x;
    }

    protected static float SideY(Rect r, VertSide side)
    {
        return side == VertSide.Top ? r.yMax : r.yMin;
    }

    protected static Rect RectAt(Vector2 center, Vector2 size)
    {
        return new Rect(center - size / 2, size);
    }

    /// <summary>
    /// The target's rectangle in this node's parent's space. Layout goes by positions only, so a
    /// scale or rotation being animated does not move what is docked.
    /// </summary>
    protected Rect RectInParentSpace(FNode target)
    {
        Vector2 shift = LayoutOrigin(target) - LayoutOrigin(mParent);
        return new Rect(shift - target.mSize / 2, target.mSize);
    }

    protected static Vector2 LayoutOrigin(FNode node)
    {
        Vector2 origin = Vector2.zero;
        for (FNode n = node; n != null; n = n.mParent)
        {
            origin += n.Position;
        }
        return origin;
    }

    /// <summary>
    /// Replaces the node's constraint (an explicit dock: the user position is dropped) and resolves it.
    /// </summary>
    protected void SetConstraint(Func<Rect> constraint, params FNode[] targets)
    {
        RemoveConstraints();
        mConstraint = constraint;
        for (int i = 0; i < targets.Length; i++)
        {
            if (targets[i] != null && !mConstraintTargets.Contains(targets[i]))
            {
                mConstraintTargets.Add(targets[i]);
                targets[i].mDependents.Add(this);
            }
        }
        ResolveConstraint(false);
    }

    protected bool ResolveConstraint(bool keepUserPosition)
    {
        if (mConstraint == null || mResolving)
        {
            return false;
        }
        mResolving = true;
        Rect r = mConstraint();
        Vector2 oldSize = mSize;
        Vector2 oldPosition = Position;
        Vector2 oldDocked = mDockedPosition;
        mDockedPosition = r.center;
        if (!keepUserPosition)
        {
            mHasUserPosition = false;
        }
        bool changed = ApplySize(r.size) || oldDocked != mDockedPosition;
        if (oldSize == mSize && oldPosition != Position)
        {
            ResolveDependents(false);
        }
        mResolving = false;
        return changed;
    }

    /// <summary>
    /// Sets the size; when it changed, SelfResizeExtents lays out what depends on it.
    /// </summary>
    protected bool ApplySize(Vector2 size)
    {
        if (size == mSize)
        {
            return false;
        }
        mSize = size;
        HandleSizeChanged();
        SelfResizeExtents();
        return true;
    }

    /// <summary>
    /// Sets the size a node has of itself (a sprite's element, a label's text); a docked node keeps
    /// the size its dock gives.
    /// </summary>
    protected void SetNaturalSize(Vector2 size)
    {
        if (mConstraint == null)
        {
            ApplySize(size);
        }
    }

    /// <summary>
    /// Called before SelfResizeExtents whenever the size changes.
    /// </summary>
    protected virtual void HandleSizeChanged()
    {
    }

    protected void ResolveDependents(bool includeChildren)
    {
        if (mDependents.Count == 0)
        {
            return;
        }
        List<FNode> dependents = new List<FNode>(mDependents);
        for (int i = 0; i < dependents.Count; i++)
        {
            if (includeChildren || dependents[i].mParent != this)
            {
                dependents[i].ResolveConstraint(true);
            }
        }
    }

    //==========================================================================
    // Focus

    /// <summary>
    /// Whether the node can take keyboard focus now.
    /// </summary>
    public virtual bool CanGainFocus()
    {
        return false;
    }

    public virtual void HandleGainFocus()
    {
    }

    public virtual void HandleLoseFocus()
    {
    }

    /// <summary>
    /// Called each frame while the node has focus (Futile.AddFocusNode), to take the keys.
    /// </summary>
    public virtual void HandleFocusUpdate()
    {
    }

    //==========================================================================
    // Actions

    public void AddAction(FEntityAction action)
    {
        mActions.Add(action);
        RegisterForActions();
    }

    /// <summary>
    /// Drops the actions where they stand.
    /// </summary>
    public void RemoveAllActions()
    {
        mActions.Clear();
    }

    /// <summary>
    /// Ends the actions; with complete, what they would still do is done now.
    /// </summary>
    public void StopAllActions(bool complete)
    {
        List<FEntityAction> actions = new List<FEntityAction>(mActions);
        mActions.Clear();
        for (int i = 0; i < actions.Count; i++)
        {
            actions[i].Stop(this, complete);
        }
    }

    /// <summary>
    /// The node cleans itself up after seconds on stage.
    /// </summary>
    public void BeginLifespan(float seconds)
    {
        mLifespan = seconds;
        RegisterForActions();
    }

    protected void RegisterForActions()
    {
        if (!sActionNodes.Contains(this))
        {
            sActionNodes.Add(this);
        }
    }

    /// <summary>
    /// Runs the actions and lifespans of the nodes on stage for deltaTime seconds (Futile does, each frame).
    /// </summary>
    public static void UpdateActions(float deltaTime)
    {
        List<FNode> nodes = new List<FNode>(sActionNodes);
        for (int i = 0; i < nodes.Count; i++)
        {
            FNode node = nodes[i];
            if (node.mOnStage)
            {
                node.RunActions(deltaTime);
            }
            if (node.mActions.Count == 0 && node.mLifespan < 0.0f)
            {
                sActionNodes.Remove(node);
            }
        }
    }

    protected void RunActions(float deltaTime)
    {
        List<FEntityAction> actions = new List<FEntityAction>(mActions);
        for (int i = 0; i < actions.Count; i++)
        {
            if (mActions.Contains(actions[i]) && actions[i].Update(this, deltaTime))
            {
                mActions.Remove(actions[i]);
            }
        }
        if (mLifespan >= 0.0f)
        {
            mLifespan -= deltaTime;
            if (mLifespan <= 0.0f)
            {
                mLifespan = -1.0f;
                Cleanup(this);
            }
        }
    }
}
