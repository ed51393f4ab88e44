/*
 * Relays FObjectManager's get and release notifications to subscribers through two events; each On
 * method fires its event only when something is subscribed.
 */
using System;
using UnityEngine;

///////////////////////////////////////////////////////////////////////

public class FObjectManagerEventHandler : MonoBehaviour
{
    public delegate void EventHandler();
    public event EventHandler GetObject;
    public event EventHandler ReleaseObject;

    public void OnGetObject()
    {
        if (GetObject != null)
        {
            GetObject();
        }
    }

    public void OnReleaseObject()
    {
        if (ReleaseObject != null)
        {
            ReleaseObject();
        }
    }
}
