/*
 * Base for scrolling lists: a clipping scroll node with zoom turned off, whose collider fills the
 * node and whose scrolled container node holds the item nodes. AddItem parents each item to that
 * container, links it back to the list and hands it the list collider; subclasses then place the
 * items in LayoutListContents and scroll to one in ScrollToIndex. Item selection, hover lookup and
 * removal walk mListItems in insertion order. Dragging the container farther than DeselectDistance
 * from where the drag started raises the deselect event.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public abstract class FUIScrollList : FScrollNode
{
    public abstract void LayoutListContents();
    public abstract void ScrollToIndex(int index, bool center);

    protected Vector2 mDefaultListSize;
	protected Vector2 mDefaultListItemSize;

    protected List<FUIScrollListItem> mListItems = new List<FUIScrollListItem>();

    /// <summary>
    /// Deselect listeners, raised from HandleTapMove; AddSignalDeselect guards against the same
    /// delegate being added twice.
    /// </summary>
    protected event System.Action mSignalDeselect;

    public FUIScrollList(string name, Vector2 defaultListSize, Vector2 defaultListItemSize) : base(name)
    {
        CanZoom = false;
        MinZoomScale = 1.0f;
        MaxZoomScale = 1.0f;

        // Half the smaller list dimension; e.g. a 300 by 500 list needs a 150 unit drag before
        // deselect fires.
        DeselectDistance = Mathf.Min(defaultListSize.x, defaultListSize.y) / 2.0f;

        mDefaultListSize = defaultListSize;
        mDefaultListItemSize = defaultListItemSize;

        // This is what defines the outer most scroll node size, it's a black hole of the size defaulListSize.
        mCollider.SetParent(this);
        mCollider.ExpandToFill(this);

        // have to avoid all the default behavior of a normal FNode
        mNodeToScroll = new FDimNode(Name + "ListContainer");
        mNodeToScroll.SetParent(this);
        // The container starts at the default list size centered in the list; subclass layouts
        // re-dock it to fit their content.
        mNodeToScroll.DockInside(this, CenterDock.Center, defaultListSize);
    }    

    public Vector2 ListContainerPosition 
    {
        get { return mNodeToScroll.Position; } 
    }


    public float DeselectDistance 
    {
        get;
        set;
    }

    public List<FUIScrollListItem> ListItems 
    {
        get { return mListItems; }
    }

    public int NumItems 
    {
        get { return mListItems.Count; }
    }

    protected override void HandleTapMove(FUICollider collider, FTouch touch)
    {
        base.HandleTapMove(collider, touch);
        // Squared lengths avoid a square root; the event fires on every move past the threshold,
        // not just the first.
        if (mTouchStarted && mSignalDeselect != null)
        {
            float sqrDistance = (mNodeToScroll.Position - mDragStartScrollPos).sqrMagnitude;
            float sqrDestDistance = DeselectDistance * DeselectDistance;
            if (sqrDistance > sqrDestDistance)
            {
                mSignalDeselect();
            }
        }
    }

	public virtual void UpdateSizes(Vector2 defaultListSize, Vector2 defaultListItemSize)
	{
        DeselectDistance = Mathf.Min(defaultListSize.x, defaultListSize.y) / 2.0f;

        mDefaultListSize = defaultListSize;
		mDefaultListItemSize = defaultListItemSize;

        if (mNodeToScroll != null)
        {
            mNodeToScroll.DockInside(this, CenterDock.Center, mDefaultListSize);
        }
	}

    /// <summary>
    /// Removing before adding keeps a delegate from being subscribed twice; the distance also
    /// replaces the default, and with the default 0 any drag movement triggers deselect.
    /// </summary>
    public void AddSignalDeselect(Action d, float distance = 0)
    {
        mSignalDeselect-=d;
        mSignalDeselect+=d;
        DeselectDistance=distance;
    }

    public override void SelfResizeExtents()
    {
        // Resizing through the base class can move the content, so the scroll position is saved
        // and restored around it.
        Vector2 scrollPosition = ScrollPosition;
        base.SelfResizeExtents();
        ScrollPosition = scrollPosition;
    }

    public FUIScrollListItem GetItem(int index)
    {
        if (index >= 0 && index < mListItems.Count)
        {
            return mListItems[index];
        }

        return null;
    }

    public bool AddItem(FUIScrollListItem node)
    {
        if (node == null || mNodeToScroll == null)
        {
            return false;
        }

        // A duplicate is rejected so the same node isn't listed, parented and laid out twice.
        if (mListItems.Contains(node))
        {
            return false;
        }

        mListItems.Add(node);
        node.SetParent(mNodeToScroll);
        node.List = this;
        node.MarkDirtyRecursive();
        // The base item implementation throws here, so every item type added to a list must
        // override SetParentContainerCollider.
        node.SetParentContainerCollider(Collider);

        return true;
    }

    public void RemoveItems(bool fullCleanUpNodes = true)
    {
        for (int i = 0; i < mListItems.Count; ++i)
        {
            FNode node = mListItems[i];
            if (fullCleanUpNodes)
            {
                // A full cleanup hands the node to FNode.Cleanup; otherwise the node is only
                // detached and unconstrained so the caller can reuse it.
                FNode.Cleanup(node);
            }
            else
            {
                node.Unparent();
                node.RemoveConstraints();
            }
        }

        mListItems.Clear();
    }

    public void UnselectAllItems()
    {
        for (int i = 0; i < mListItems.Count; ++i)
        {
            mListItems[i].Select(false);
        }
    }

    public void SelectItem(int index)
    {
        if (index >= 0 && index < mListItems.Count)
        {
            mListItems[index].Select(true);
        }
    }

    public FUIScrollListItem GetHoverItem()
    {
        Vector2 mousePos = Futile.GetMousePosition();

        FUIScrollListItem returned = null;
        // Items are tested only while the pointer is inside the list's collider, so items scrolled
        // outside the visible area aren't reported; the first matching item in list order wins.
        if (mCollider.ContainsPoint(mousePos, null))
        {
            for (int i = 0; i < mListItems.Count; ++i)
            {
                if (mListItems[i].IsMouseOver(mousePos))
                {
                    returned = mListItems[i];
                    break;
                }
            }
        }

        return returned;
    }
}
