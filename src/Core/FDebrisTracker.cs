using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the number of debris objects (gibs) bounded: past the maximum, the oldest is destroyed.
/// </summary>
public static class FDebrisTracker
{
    static int mMaxItems = 50;
    static readonly Queue<GameObject> mItems = new Queue<GameObject>();

    public static void Init(int maxItems)
    {
        mMaxItems = maxItems;
        mItems.Clear();
    }

    public static void AddItem(GameObject item)
    {
        mItems.Enqueue(item);
        while (mItems.Count > mMaxItems)
        {
            GameObject oldest = mItems.Dequeue();
            if (oldest != null)
            {
                Object.Destroy(oldest);
            }
        }
    }
}
