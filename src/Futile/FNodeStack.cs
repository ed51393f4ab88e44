using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays its stacked children out in a row or a column, each at the size given, with spacing between
/// them: from the left (or top) edge, or centred as a whole. A child's offset shifts it and every
/// child after it along the stack; across the stack it shifts only that child. The stack lays out
/// again when its size changes.
/// </summary>
public class FNodeStack : FNode
{
    public enum Modes
    {
        TOP_TO_BOTTOM, LEFT_TO_RIGHT, CENTERED_TOP_TO_BOTTOM, CENTERED_LEFT_TO_RIGHT,
        VERTICAL = TOP_TO_BOTTOM, Vertical = TOP_TO_BOTTOM,
        Horizontal = LEFT_TO_RIGHT, LeftToRight = LEFT_TO_RIGHT, Left = LEFT_TO_RIGHT, RightCenter = LEFT_TO_RIGHT,
        EXACT = CENTERED_LEFT_TO_RIGHT, FrameFit = CENTERED_LEFT_TO_RIGHT
    }

    protected struct Entry
    {
        public FNode Node;
        public Vector2 Size;
        public Vector2 Offset;
    }

    protected Modes mMode;
    protected float mSpacing;
    protected List<Entry> mEntries = new List<Entry>();

    public FNodeStack(string name, Modes mode, float spacing = 0) : base(name)
    {
        mMode = mode;
        mSpacing = spacing;
    }

    public void StackChild(FNode child, Vector2 size)
    {
        StackChild(child, size, Vector2.zero);
    }

    public void StackChild(FNode child, Vector2 size, Vector2 offset)
    {
        child.SetParent(this);
        mEntries.Add(new Entry { Node = child, Size = size, Offset = offset });
        Restack();
    }

    /// <summary>
    /// Takes the stacked children out of the stack; with cleanup they are also disposed.
    /// </summary>
    public void ClearStack(bool cleanup = false)
    {
        for (int i = 0; i < mEntries.Count; i++)
        {
            if (cleanup)
            {
                Cleanup(mEntries[i].Node);
            }
            else
            {
                mEntries[i].Node.Unparent();
            }
        }
        mEntries.Clear();
    }

    public override void SelfResizeExtents()
    {
        base.SelfResizeExtents();
        Restack();
    }

    protected void Restack()
    {
        bool horizontal = mMode == Modes.LEFT_TO_RIGHT || mMode == Modes.CENTERED_LEFT_TO_RIGHT;
        bool centred = mMode == Modes.CENTERED_LEFT_TO_RIGHT || mMode == Modes.CENTERED_TOP_TO_BOTTOM;
        float total = 0.0f;
        for (int i = 0; i < mEntries.Count; i++)
        {
            total += (horizontal ? mEntries[i].Size.x + mEntries[i].Offset.x : mEntries[i].Size.y - mEntries[i].Offset.y) + (i > 0 ? mSpacing : 0.0f);
        }
        float pen = centred ? total / 2 : (horizontal ? Width : Height) / 2;
        for (int i = 0; i < mEntries.Count; i++)
        {
            Entry e = mEntries[i];
            if (horizontal)
            {
                pen -= e.Offset.x;
                e.Node.DockInside(this, InnerDock.CENTER, e.Size, -pen + e.Size.x / 2, e.Offset.y);
                pen -= e.Size.x + mSpacing;
            }
            else
            {
                pen += e.Offset.y;
                e.Node.DockInside(this, InnerDock.CENTER, e.Size, e.Offset.x, pen - e.Size.y / 2);
                pen -= e.Size.y + mSpacing;
            }
        }
    }
}
