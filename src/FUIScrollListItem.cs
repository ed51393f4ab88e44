/*
 * Base for list entries: it stores an optional explicit size that lists use instead of their
 * default item size, and a back-reference to the owning list set by AddItem. Selection and hover
 * default to no-ops, while SetParentContainerCollider throws unless overridden, so subclasses such
 * as buttons must supply it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class FUIScrollListItem : FNode
{
    protected Vector2 mItemSize;
    protected bool mHasItemSize;

    public FUIScrollListItem()
    {
        List = null;
        mItemSize = new Vector2(0,0);
        mHasItemSize = false;
    }

    public FUIScrollList List
    {
        get; 
        set;
    }

    public Vector2 ItemSize
    {
        get
        {
            return mItemSize;
        }

        set
        {
            // Any assignment, even a zero size, marks the size as explicit, and nothing resets it
            // to use the list default again.
            mItemSize = value;
            mHasItemSize = true;
        }
    }

    public bool HasItemSize
    {
        get
        {
            return mHasItemSize;
        }
    }

    public virtual void Select(bool v, bool force = false)
    {
    }

    public virtual bool IsMouseOver()
    {
        return false;
    }

    public virtual bool IsMouseOver(Vector2 mousePos)
    {
        return false;
    }

    public virtual void SetParentContainerCollider(FUICollider parentCollider)
    {
        throw new System.NotImplementedException("You must implment this function, even if it is a no-op");
    }
}
