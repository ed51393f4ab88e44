/*
 * Forwards a child part's collisions to the FBreakableGib assigned by SetParent.
 */
using UnityEngine;

public class FBreakableGibChildHelper : MonoBehaviour
{
    protected FBreakableGib mParent;

    public void SetParent(FBreakableGib parent)
    {
        mParent = parent;
    }

    public void OnCollisionEnter(Collision collision)
    {
        mParent.OnCollisionEnter( collision );
    }
}
