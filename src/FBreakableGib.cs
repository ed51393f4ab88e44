/*
 * Holds rigid parts together until a hard enough hit breaks them. Awake gets or adds a Rigidbody,
 * joins each non-null child part to it with a FixedJoint, and gives each child a helper that
 * forwards its collisions here. The first qualifying collision calls Break. Break removes the
 * joints, spawns gibs and the impact effect, and can destroy this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class FBreakableGib : MonoBehaviour
{
    public FGibInfo GibInfo;
    public bool DisappearOnHit;
    public string ImpactEffectOnBreak;
    public List<GameObject> ChildParts = new List<GameObject>();

    protected GameObject mSource;
    protected bool mBroken;

    public float SpeedThreshold = 2f;

    public void Awake()
    {
        Rigidbody parentRigidbody = gameObject.GetOrCreateComponent<Rigidbody>();

        for (int i = 0; i < ChildParts.Count; i++)
        {
            GameObject child = ChildParts[i];

            if (child == null)
            {
                continue;
            }

            // create fixed joint for child
            FixedJoint childJoint = child.GetOrCreateComponent<FixedJoint>();
            childJoint.connectedBody = parentRigidbody;

            FBreakableGibChildHelper helper = child.GetOrCreateComponent<FBreakableGibChildHelper>();
            helper.SetParent(this);
        }
    }

    public void SetSource(GameObject source)
    {
        mSource = source;
    }

    public void Break()
    {
        // Set first, so this collision's later effects and any further hits from this object or
        // its children are ignored.
        mBroken = true;

        // remove fixed joints from children
        for (int i = 0; i < ChildParts.Count; i++)
        {
            GameObject child = ChildParts[i];

            if (child == null)
            {
                continue;
            }

            FixedJoint childJoint = child.GetOrCreateComponent<FixedJoint>();
            Destroy(childJoint);
        }

        GibInfo.SpawnGibs(gameObject, transform, Vector3.forward);

        FImpactEffect effect = FImpactEffectManager.GetImpactEffect(ImpactEffectOnBreak);

        if (effect != null)
        {
            effect.SpawnAtPosition(transform.position, transform.rotation);
        }

        if (DisappearOnHit)
        {
            Destroy(gameObject);
        }
    }

    public void OnCollisionEnter(Collision collision)
    {
        if (mBroken)
        {
            return;
        }

        float speed = collision.relativeVelocity.magnitude;

        // Only hits whose relative speed reaches SpeedThreshold count.
        if (speed < SpeedThreshold)
        {
            return;
        }

        // Objects for which HasAncestor(mSource) is true, with mSource set by SetSource, never
        // break it.
        if (collision.gameObject.HasAncestor(mSource))
        {
            return;
        }

        Break();
    }

    private void OnDrawGizmosSelected()
    {
        if (GibInfo != null && GibInfo.HasGibs)
        {
            GibInfo.DrawSpawnGizmo(transform.position);
        }
    }
}
