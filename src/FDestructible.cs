/*
 * Makes a scene object break when hit. The first hit releases its destruct parts and throws
 * destruct gibs, and it can swap in a replacement prefab that then releases its own replace parts.
 * Breakable parts stay kinematic children until an explosion on their side of the object knocks
 * them loose one by one, and later hits throw hit gibs. NearbyExplosion and TriggerEntered both go
 * through Destruct, which mDestructed lets run only once per object. Released parts are
 * unparented, made physical and given a fade-out lifespan unless they already carry one.
 */
using System.Collections.Generic;

using UnityEngine;
				
public class FDestructible : MonoBehaviour
{
    [Tooltip("ReplacementPrefab is swapped in for this prefab on taking any damage")]
    public GameObject ReplacementPrefab;

    [Tooltip("Gibs thrown on first taking damage.")]
    public FGibInfo GibInfoDestruct;

    [Tooltip("Gibs thrown when taking additional hits, optionally only when no parts can be broken off.")]
    public FGibInfo GibInfoHit;

    [Tooltip("Parts that are immmediately released when taking any damage")]
    public List<GameObject> PartsOnDestruct = new List<GameObject>();

    [Tooltip("Parts that will be released when this object is swapped in as a ReplacementPrefab for something else.")]
    public List<GameObject> PartsOnReplace = new List<GameObject>();

    [Tooltip("Parts that can be broken off gradually on damage.")]
    public List<GameObject> BreakableParts = new List<GameObject>();

    [Tooltip("Determines whether GibInfoHit gibs are always used or only if there are no parts to break off.")]
    public bool HitGibsOnlyWhenNoBreakables = true;

    /// <summary>
    /// Set by the first Destruct, or by Replace on a freshly spawned replacement, so that any later
    /// Destruct returns early.
    /// </summary>
    protected bool mDestructed;

    /// <summary>
    /// Built in Awake from BreakableParts; a part is removed from here when it is released, so it
    /// can't be released twice.
    /// </summary>
    protected HashSet<GameObject> mBreakableParts = new HashSet<GameObject>();

	public void Awake()
    {
        // All parts start kinematic so they stay fixed to the object until they are released.
        SetPartsKinematic(PartsOnDestruct, true);
        SetPartsKinematic(PartsOnReplace, true);
        SetPartsKinematic(BreakableParts, true);

        // move breakable parts to a hashset to do containment checks on explosions, etc.
        for (int i = 0; i < BreakableParts.Count; i++)
        {
            mBreakableParts.Add(BreakableParts[i]);
        }
        // BreakableParts is null from here on; after Awake only mBreakableParts is used.
        BreakableParts = null;
	}

    protected void SetPartsKinematic(List<GameObject> parts, bool kinematic)
    {
        for (int i = 0; i < parts.Count; i++)
        {
            SetPartKinematic(parts[i], kinematic);
        }
    }

    protected void SetPartKinematic(GameObject go, bool kinematic)
    {
        // The callback skips null objects and objects without a Rigidbody, so parts without
        // physics keep their state.
        go.ApplyFunctionRecursive((obj) =>
        {
            if (obj == null)
                return;
                
            Rigidbody rb = obj.GetComponent<Rigidbody>();
            if (rb == null)
                return;

            rb.isKinematic = kinematic;
        } );
    }

    protected void ReleaseParts(List<GameObject> parts)
    {
        for (int i = 0; i < parts.Count; i++)
        {
            ReleasePart(parts[i]);
        }
    }

    protected void ReleasePart(GameObject go)
    {
        if (go == null)
            return;

        FGibFXWhenThrown gibFX = go.GetComponent<FGibFXWhenThrown>();
        bool releasePart = true;

        // A part with FGibFXWhenThrown always gets its Thrown call, but if PartStaysInPlace is set
        // it is neither detached nor made physical.
        if (gibFX != null)
        {
            gibFX.Thrown();
            if (gibFX.PartStaysInPlace)
                releasePart = false;
        }

        if (releasePart)
        {
            SetPartKinematic(go, false);

            // Unparenting keeps the part from being destroyed along with this object, which
            // Destruct may destroy right after releasing parts.
            go.transform.parent = null;

            FBreakableGib breakableGib = go.GetComponent<FBreakableGib>();
            if (breakableGib != null)
                breakableGib.SetSource(gameObject);

            FFadeLifespan fadeLifespan = go.GetComponent<FFadeLifespan>();

            // A lifespan already set up on the part is kept; otherwise a default one is added with
            // a 6 s delay, a 0.5 s fade, a 2 s linger and scaling out.
            if (fadeLifespan == null)
            {
                fadeLifespan = go.AddComponent<FFadeLifespan>();
                fadeLifespan.FadeDelay = 6f;
                fadeLifespan.FadeTime = 0.5f;
                fadeLifespan.Linger = 2f;
                fadeLifespan.ScaleOut = true;
            }
        }
    }

    /// <summary>
    /// Called on a replacement right after it spawns. It releases only PartsOnReplace and marks
    /// itself destructed, so a later Destruct on it returns at once.
    /// </summary>
    public void Replace()
    {
        ReleaseParts(PartsOnReplace);
        mDestructed = true;
    }

    public void NearbyExplosion(Vector3 explosionCenter, float radius, float force, bool skipDestruct = false)
    {
        // The replacement gets the same explosion with skipDestruct, so it runs only the
        // breakable-part and hit-gib steps.
        if (!skipDestruct)
        {
            FDestructible newDestructible = Destruct();
            if (newDestructible != null)
                newDestructible.NearbyExplosion(explosionCenter, radius, force, skipDestruct: true);
        }

        int numReleased = 0;

        if (mBreakableParts.Count > 0)
        {
            // explosion on breakables, use mBreakableParts

            Collider[] nearbyColliders = Physics.OverlapSphere(explosionCenter, radius);

            // A collider counts only if its own GameObject is a listed breakable part; colliders
            // on a part's children do not match.
            for (int i = 0; i < nearbyColliders.Length; i++)
            {
                GameObject go = nearbyColliders[i].gameObject;

                // check that collided go is inside of breakables
                if (!mBreakableParts.Contains(go))
                    continue;

                // use center of mass for more accurate culling
                Vector3 comPos;

                Rigidbody rb = go.GetComponent<Rigidbody>();
                if (rb != null)
                    comPos = rb.worldCenterOfMass;
                else
                    comPos = go.transform.position;

                // get plane through the gun object which is towards the explosion
                Vector3 norm = explosionCenter - transform.position;
                norm.Normalize();
                // The plane passes through this object's pivot and faces the explosion, and a part
                // is released only if its center of mass lies on the explosion's side. Example:
                // object at the origin and explosion at (2,0,0) give the normal (1,0,0); a part at
                // (0.5,0,0) is released and one at (-0.5,0,0) stays.
                Plane gunPlane = new Plane(norm, transform.position);

                if (!gunPlane.SameSide(comPos, explosionCenter))
                    continue;

                // Removing the part here also stops a part with several colliders in the sphere
                // from being released twice.
                mBreakableParts.Remove(go);
                ReleasePart(go);

                numReleased++;
            }
        }

        // Hit gibs are thrown when the flag is off, or when nothing was broken off, for example
        // once all breakable parts are gone.
        if (!HitGibsOnlyWhenNoBreakables || numReleased <= 0)
        {
            GibInfoHit.SpawnGibs(gameObject, transform);
        }
    }

    /// <summary>
    /// Returns the replacement's FDestructible. Returns null if this object was already destructed,
    /// if there is no ReplacementPrefab, or if the replacement has no FDestructible.
    /// </summary>
    protected FDestructible Destruct()
    {
        if (mDestructed)
            return null;
        mDestructed = true;

        ReleaseParts(PartsOnDestruct);
        FDestructible newDestructible = null;

        if (ReplacementPrefab != null)
        {
            GameObject replacement = ReplacementPrefab.Clone(transform.position);
            // The replacement takes this object's rotation as well.
            replacement.transform.rotation = transform.rotation;

            newDestructible = replacement.GetComponent<FDestructible>();
            if (newDestructible != null)
                newDestructible.Replace();

            // Unity defers Destroy to the end of the frame, so the gibs below can still use this
            // object's transform.
            Destroy(gameObject);
        }

        GibInfoDestruct.SpawnGibs(gameObject, transform);

        return newDestructible;
    }

    /// <summary>
    /// Editor gizmo that marks where the destruct gibs spawn.
    /// </summary>
    void OnDrawGizmos()
    {
        if (GibInfoDestruct != null && GibInfoDestruct.HasGibs)
            GibInfoDestruct.DrawSpawnGizmo(transform.position);
    }

    public void TriggerEntered(GameObject go, Vector3 velocity)
    {
        // Destructing first leaves released parts non-kinematic, so the push below also moves
        // them.
        Destruct();
        // hax: blast back0stuff

        Collider[] nearbyColliders = Physics.OverlapSphere(go.transform.position, 2.5f);

        for (int i = 0; i < nearbyColliders.Length; i++)
        {
            Rigidbody rb = nearbyColliders[i].gameObject.GetComponent<Rigidbody>();
            // Only non-kinematic bodies within 2.5 units of the entering object are pushed: force
            // 1000 from its position, 5 unit falloff radius, upwards modifier 0.5.
            if (rb == null || rb.isKinematic)
                continue;

            rb.AddExplosionForce(1000f,
                go.transform.position, 5f, 0.5f);
        }
    }
}
