/*
 * Holds one pending gib spawn: the prefab, its position, the explosion force to apply and optional
 * tint colors. Spawn clones the prefab, places and tints it, pushes it if it has a Rigidbody, and
 * registers it with FDebrisTracker.
 */
using UnityEngine;

public class FGibSpawnEntry {
	public GameObject Prefab;
	public Vector3 Position;
	public Vector3 ExplosionCenter;
	public float ExplosionForce;
	public float ExplosionRadius;
	public float ForceUpwardsOffset;
	/// <summary>
	/// Only stored here; Spawn does not read it.
	/// </summary>
	public float AddTime;

	public Color? XForm1;
	public Color? XForm2;

	public FGibSpawnEntry( GameObject prefab, Vector3 position, Vector3 explosionCenter, float explosionForce, float explosionRadius, float forceUpwardsOffset, float addTime, Color? xform1, Color? xform2 ) {
		Prefab = prefab;
		Position = position;
		ExplosionCenter = explosionCenter;
		ExplosionForce = explosionForce;
		ExplosionRadius = explosionRadius;
		ForceUpwardsOffset = forceUpwardsOffset;
		AddTime = addTime;
		XForm1 = xform1;
		XForm2 = xform2;
	}

	public void Spawn() {
		GameObject spawnedGib = Prefab.Clone();
		// A failed clone ends the call with nothing placed or tracked.
		if ( spawnedGib == null ) {
			return;
		}

		// It worked!
		spawnedGib.transform.position = Position;

		// Each color is applied only when given, to the named material color across the clone's
		// hierarchy.
		if ( XForm1 != null )
			FGameObjectExtensions.SetMaterialColorRecursive( spawnedGib, "_Xform1", XForm1.Value );

		if ( XForm2 != null )
			FGameObjectExtensions.SetMaterialColorRecursive( spawnedGib, "_Xform2", XForm2.Value );

		// A gib without a Rigidbody is placed but not pushed, and it is still tracked.
		if ( spawnedGib.GetComponent<Rigidbody>() != null ) {
			spawnedGib.GetComponent<Rigidbody>().AddExplosionForce( ExplosionForce, ExplosionCenter, ExplosionRadius, ForceUpwardsOffset );
		}

		FDebrisTracker.AddItem( spawnedGib );
	}
}
