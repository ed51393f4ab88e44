/*
 * Holds one pool's template prefab, its idle instances in Objects, and the flags FObjectManager
 * reads when handing out and taking back instances.
 */
using System.Collections.Generic;
using UnityEngine;

///////////////////////////////////////////////////////////////////////

public class FObjectList
{
    public GameObject Prefab = null;
    public bool KeepActive = false;
    public bool IsKinematic = false;
    public bool Reparent = true;
    public List<GameObject> Objects = new List<GameObject>();

    public FObjectList(GameObject templateObject, bool keepActive, bool kinematic, bool reparent ) 
    {
        Prefab = templateObject;
        KeepActive = keepActive;
        IsKinematic = kinematic;
        Reparent = reparent;
    }
}
