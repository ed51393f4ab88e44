/*
 * Draws the gib spawn gizmo at this object's position when gibs are set.
 */
using UnityEngine;

public class FDeathInfo : MonoBehaviour
{
    public FGibInfo GibInfo;

    private void OnDrawGizmos()
    {
        if (GibInfo != null && GibInfo.HasGibs) {
            GibInfo.DrawSpawnGizmo(transform.position);
        }
    }
}
