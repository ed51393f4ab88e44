using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A steady push, such as wind: every physics step, each non-kinematic body within Radius gets
/// Force. FWindFXController turns it on and off by enabling the component.
/// </summary>
public class FForceInArea : MonoBehaviour
{
    public float Radius = 5f;
    /// <summary>
    /// World-space force given to each body per step.
    /// </summary>
    public Vector3 Force = Vector3.zero;

    protected HashSet<Rigidbody> mPushed = new HashSet<Rigidbody>();

    public void FixedUpdate()
    {
        Collider[] colliders = Physics.OverlapSphere(transform.position, Radius);

        // A body with several colliders is pushed once.
        mPushed.Clear();
        for (int i = 0; i < colliders.Length; i++)
        {
            Rigidbody body = colliders[i].gameObject.GetComponentInParent<Rigidbody>();
            if (body == null || body.isKinematic || !mPushed.Add(body))
            {
                continue;
            }

            body.AddForce(Force, ForceMode.Force);
        }
    }
}
