using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A buffer of fixed capacity, enumerated oldest first. When it is full, Add drops the oldest
/// item if overflow is allowed, and throws otherwise.
/// </summary>
public class CircularBuffer<T> : IEnumerable<T>
{
    protected T[] mItems;
    protected int mStart;
    protected int mCount;
    protected bool mAllowOverflow;

    public CircularBuffer(int capacity, bool allowOverflow)
    {
        mItems = new T[capacity];
        mAllowOverflow = allowOverflow;
    }

    public void Add(T item)
    {
        if (mCount == mItems.Length)
        {
            if (!mAllowOverflow)
            {
                throw new InvalidOperationException("CircularBuffer is full");
            }
            mItems[mStart] = item;
            mStart = (mStart + 1) % mItems.Length;
            return;
        }
        mItems[(mStart + mCount) % mItems.Length] = item;
        mCount++;
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < mCount; i++)
        {
            yield return mItems[(mStart + i) % mItems.Length];
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
