using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs requested disposals at the start of the next frame, on the main thread, so that objects
/// may ask for disposal from anywhere (a finalizer among them).
/// </summary>
public static class FDelayedDestroyQueue
{
    static readonly List<IDelayedDispose> mQueue = new List<IDelayedDispose>();

    /// <summary>
    /// Creates the object that empties the queue each frame.
    /// </summary>
    public static void Init()
    {
        GameObject go = new GameObject("FDelayedDestroyQueue");
        Object.DontDestroyOnLoad(go);
        go.AddComponent<FDelayedDestroyQueueRunner>();
    }

    /// <summary>
    /// Disposes item now when immediate, else on the next frame.
    /// </summary>
    public static void RequestDelayedDispose(IDelayedDispose item, bool immediate)
    {
        if (immediate)
        {
            item.DelayedDispose();
            return;
        }
        lock (mQueue)
        {
            mQueue.Add(item);
        }
    }

    /// <summary>
    /// Disposes everything queued so far.
    /// </summary>
    public static void Flush()
    {
        IDelayedDispose[] items;
        lock (mQueue)
        {
            items = mQueue.ToArray();
            mQueue.Clear();
        }
        foreach (IDelayedDispose item in items)
        {
            item.DelayedDispose();
        }
    }
}

/// <summary>
/// Empties FDelayedDestroyQueue each frame.
/// </summary>
public class FDelayedDestroyQueueRunner : MonoBehaviour
{
    void Update()
    {
        FDelayedDestroyQueue.Flush();
    }
}
