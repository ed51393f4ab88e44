/*
 * Spawns debris prefabs with physics pushes under a per-frame budget, and keeps one static queue
 * of delayed explosion spawns. The static spawn methods clone, scale, tint and push a prefab,
 * register it with FDebrisTracker and count the spawn in SpawnsThisFrame. An explosion spawn that
 * exceeds the budget is queued, while a simple-force spawn is dropped. The persistent object that
 * Init creates drains the queue from the front in Update, resets the counter, and discards queued
 * entries that have waited longer than LagTimeTilNuked of real time.
 */
using UnityEngine;
using System.Collections.Generic;

public class FGibManager : MonoBehaviour
{
    /// <summary>
    /// Ordered oldest first, because entries are only appended at the end and only removed from the
    /// front.
    /// </summary>
    protected static LinkedList<FGibSpawnEntry> SpawnList = new LinkedList<FGibSpawnEntry>();

    protected static bool mInitialized = false;

    //this is associated with a system that removes debris immediately if the lag gets too bad
    //(it's the replacement for MaxDebris system modulation, as that's extremely invasive and slightly slows things down vs doing things here)
    public static int MaxSpawnsPerFrame = 99999999;
    /// <summary>
    /// Counts direct spawns since the manager's last Update, which resets it to zero.
    /// </summary>
    protected static int SpawnsThisFrame = 0;
    /// <summary>
    /// Seconds of real time a queued entry may wait before Update throws it away unspawned.
    /// </summary>
    private const float LagTimeTilNuked = 0.25f;

    /// <summary>
    /// Acts only in play mode and only once; the object survives scene loads, so the queue keeps
    /// draining.
    /// </summary>
    public static void Init()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        if (mInitialized)
        {
            return;
        }

        GameObject j = new GameObject("zzzzzzGibManager");
        j.AddComponent<FGibManager>();
        DontDestroyOnLoad(j);
        mInitialized = true;
    }

    public static void SpawnExplosionForce(GameObject source, GameObject prefab, Vector3 position, Quaternion rotation, float scale, Vector3 explosionCenter, float explosionForce, float explosionRadius, float forceUpwardsOffset, Vector3 torque, Color? xform1, Color? xform2)
    {
        // Queued entries reserve part of the budget, so a direct spawn needs room beyond them.
        // Example: with a budget of 10, 4 queued and 5 spawned this frame, 5 < 6 spawns now; the
        // next call sees 6 < 6 fail and is queued.
        if (SpawnsThisFrame < (MaxSpawnsPerFrame - SpawnList.Count))
        {
            GameObject jClone = prefab.Clone(Vector3.zero);

            if (jClone == null)
            {
                return;
            }

            jClone.transform.position = position;
            jClone.transform.rotation = rotation;
            // Scale multiplies the prefab's own scale rather than replacing it.
            jClone.transform.localScale = jClone.transform.localScale * scale;

            if (xform1.HasValue)
            {
                jClone.SetMaterialColorRecursive("_Xform1", xform1.Value);
            }

            if (xform2.HasValue)
            {
                jClone.SetMaterialColorRecursive("_Xform2", xform2.Value);
            }
            
            Rigidbody jRigidBody = jClone.GetComponent<Rigidbody>();
            if (jRigidBody != null)
            {
                // The angular velocity cap is raised to 25 radians per second so the torque below
                // can spin the piece faster than the default limit allows.
                jRigidBody.AddExplosionForce(explosionForce, explosionCenter, explosionRadius, forceUpwardsOffset);
                
                //add random spin
                jRigidBody.maxAngularVelocity = 25.0f;
                jRigidBody.AddRelativeTorque(torque, ForceMode.Force);
            }

            if (source != null)
            {
                // Stops the new piece from colliding with the object it came from.
                source.IgnoreCollisionRecursive(jClone);
            }

            FDebrisTracker.AddItem(jClone);

            SpawnsThisFrame++;
        }
        else
        {
            // The entry carries the real-time stamp that Update's expiry sweep compares against.
            SpawnList.AddLast(new FGibSpawnEntry(prefab, position, explosionCenter, explosionForce, explosionRadius, forceUpwardsOffset, Time.realtimeSinceStartup, xform1, xform2));
        }
    }

    public static void SpawnSimpleForce(GameObject source, GameObject prefab, Vector3 position, Quaternion rotation, float scale, Vector3 force, float centerOfMassOffsetRadius, Vector3 torque, Color? xform1, Color? xform2)
    {
        if (SpawnsThisFrame < (MaxSpawnsPerFrame - SpawnList.Count))
        {
            GameObject jClone = prefab.Clone(Vector3.zero);

            if (jClone == null)
            {
                return;
            }

            jClone.transform.position = position;
            jClone.transform.rotation = rotation;
            
            jClone.transform.localScale = jClone.transform.localScale * scale;

            if (xform1.HasValue)
            {
                jClone.SetMaterialColorRecursive("_Xform1", xform1.Value);
            }

            if (xform2.HasValue)
            {
                jClone.SetMaterialColorRecursive("_Xform2", xform2.Value);
            }

            Rigidbody jRigidBody = jClone.GetComponent<Rigidbody>();
            if (jRigidBody != null)
            {
                // Pushing at a point jittered inside a cube of half-size centerOfMassOffsetRadius
                // around the centre of mass adds spin. With a radius of 0.5, each axis offset lies
                // in [-0.5, 0.5].
                Vector3 worldCenterOfMass = jRigidBody.worldCenterOfMass;
                worldCenterOfMass += new Vector3(FRandom.Generic.RangeFloat(-centerOfMassOffsetRadius, centerOfMassOffsetRadius), FRandom.Generic.RangeFloat(-centerOfMassOffsetRadius, centerOfMassOffsetRadius), FRandom.Generic.RangeFloat(-centerOfMassOffsetRadius, centerOfMassOffsetRadius));

                jRigidBody.AddForceAtPosition(force, worldCenterOfMass, ForceMode.Impulse);

                //add random spin
                jRigidBody.maxAngularVelocity = 25.0f;
                jRigidBody.AddRelativeTorque(torque, ForceMode.Force);
            }

            if (source != null)
            {
                source.IgnoreCollisionRecursive(jClone);
            }

            FDebrisTracker.AddItem(jClone);

            SpawnsThisFrame++;
        }
        else
        {
            //do nothing, we cannot handle the slight lag with this type. Just don't even bother
        }
    }

    public void Update()
    {
        // Spawns only what the remaining budget allows, and a negative remainder runs the loop
        // zero times. Example: 5 queued, a budget of 10 and 6 already spawned give min(5, 4) = 4
        // spawns.
        int jSpawnCount = Mathf.Min(SpawnList.Count, MaxSpawnsPerFrame - SpawnsThisFrame);
        
        for (int i = 0; i < jSpawnCount; i++)
        {
            LinkedListNode<FGibSpawnEntry> freshNode = SpawnList.First;
            freshNode.Value.Spawn();

            SpawnList.RemoveFirst();
        }

        // Resets the direct-spawn count for the next frame's calls.
        SpawnsThisFrame = 0;

        float jTime = Time.realtimeSinceStartup;
        LinkedListNode<FGibSpawnEntry> baseNode = SpawnList.First;
        // Because the front is the oldest entry, the sweep stops at the first entry younger than
        // LagTimeTilNuked.
        while ((baseNode != null) && ((jTime - baseNode.Value.AddTime) > LagTimeTilNuked))
        {
            SpawnList.RemoveFirst();

            baseNode = SpawnList.First;
        }
    }
}
