using System.Collections.Generic;

/// <summary>
/// A root of the display tree. Futile keeps the stages in draw order; a stage is on stage once added.
/// Its rectangle is the screen.
/// </summary>
public class FStage : FNode
{
    protected bool mShouldSortByZ;

    public FStage(string name) : base(name)
    {
        if (Futile.Screen != null)
        {
            mSize = Futile.Screen.Size;
        }
    }

    /// <summary>
    /// Adds child just below before in draw order (or on top when before is not a child).
    /// </summary>
    public void AddChildBefore(FNode child, FNode before)
    {
        int index = mChildren.IndexOf(before);
        InsertChild(child, index < 0 ? mChildren.Count : index);
    }

    public void RemoveChild(FNode child)
    {
        if (child != null && child.Parent == this)
        {
            child.Unparent();
        }
    }

    /// <summary>
    /// With sorting on, the children are kept in sortZ order (a stable sort) each frame.
    /// </summary>
    public void SetShouldSortByZ(bool shouldSort)
    {
        mShouldSortByZ = shouldSort;
    }

    /// <summary>
    /// Futile's per-frame work for the stage: its size (the screen's), the z sort, and the layout
    /// of what was marked dirty.
    /// </summary>
    public void Redraw()
    {
        SetNaturalSize(Futile.Screen.Size);
        if (mShouldSortByZ)
        {
            List<FNode> sorted = new List<FNode>(mChildren);
            mChildren.Clear();
            mChildren.AddRange(System.Linq.Enumerable.OrderBy(sorted, n => n.sortZ));
        }
        ResolveDirty(this);
    }

    protected static void ResolveDirty(FNode node)
    {
        if (node.Dirty)
        {
            node.ResizeConstraintsInGraph();
            return;
        }
        for (int i = 0; i < node.GetChildCount(); i++)
        {
            ResolveDirty(node.GetChildAt(i));
        }
    }
}
