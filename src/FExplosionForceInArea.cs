/*
 * Sets off a one-time explosion when the component starts, then removes itself. Destructibles
 * within DestructibleRadius are hit first, so their released parts are already non-kinematic when
 * every rigidbody within Radius gets its push.
 */
using UnityEngine;
					
public class FExplosionForceInArea : MonoBehaviour
{
    public float Radius = 10f;
    public float DestructibleRadius = 3f;
    public float Force = 300f;
    public float UpwardsModifier = 1f;

    public void Start()
    {
        // blast destructibles
        Collider[] destructibleCast = Physics.OverlapSphere(transform.position, DestructibleRadius);

        for (int i = 0; i < destructibleCast.Length; i++)
        {
            FDestructible destructible = destructibleCast[i].gameObject.GetComponent<FDestructible>();
            if (destructible != null)
                destructible.NearbyExplosion(transform.position, Radius, Force);
        }

        // blast stuff
        Collider[] nearbyColliders = Physics.OverlapSphere(transform.position, Radius);

        // Without this set, an object with several colliders would be pushed once per collider.
        System.Collections.Generic.HashSet<Rigidbody> addedRBs = new System.Collections.Generic.HashSet<Rigidbody>();

        for (int i = 0; i < nearbyColliders.Length; i++)
        {
            // The rigidbody may sit on the collider's own object or on an ancestor.
            Rigidbody rigidBody = nearbyColliders[i].gameObject.GetComponentInParent<Rigidbody>();
            if (rigidBody == null || rigidBody.isKinematic)
                continue;

            if (addedRBs.Contains(rigidBody))
                continue;
            addedRBs.Add(rigidBody);

            rigidBody.AddExplosionForce(Force,
                transform.position, Radius, UpwardsModifier);
        }

        Destroy(this);
    }
}
