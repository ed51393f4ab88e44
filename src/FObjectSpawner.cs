using System;
using UnityEngine;

public class FObjectSpawner : MonoBehaviour
{
	public GameObject[] SpawnLocations;
	public string[] ObjectsToSpawn;
	public float ForceAlongNormal;
	public int MinObjectsToSpawn = 1;
	public int MaxObjectsToSpawn = 2;
	public bool SpawnOnTouch = true;
	public string ImpactEffectName = String.Empty;

	void Start()
	{

	}

	public void DoSpawn(Vector3 position, Vector3 normal)
	{
		// Needs at least one object name and MinObjectsToSpawn no greater than MaxObjectsToSpawn;
		// otherwise nothing spawns.
		if(this.ObjectsToSpawn == null || this.ObjectsToSpawn.Length <= 0 || this.MinObjectsToSpawn > this.MaxObjectsToSpawn) return;

		int objectsToSpawn = FRandom.Generic.RangeInt(this.MinObjectsToSpawn,this.MaxObjectsToSpawn);
        
		for(int ii = 0; ii < objectsToSpawn; ii++)
		{
	        Vector3 spawnLocation;
			
			// Calculate a spawn location based on our range and optionally offset
			if(this.SpawnLocations == null || this.SpawnLocations.Length <= 0)
			{
				// Without spawn locations, objects appear 0.1 units off the hit point along the
				// normal.
				spawnLocation = position + normal * 0.1f;
			}
			else
			{
				int spawnLocationIndex = FRandom.Generic.RangeIntExclusive(0,this.SpawnLocations.Length);

				// A null slot skips this spawn, so fewer objects than drawn can appear.
				if(this.SpawnLocations[spawnLocationIndex] == null) continue;

				spawnLocation = this.SpawnLocations[spawnLocationIndex].transform.position; 
			}

			// Optionally, spawn a particle effect underneath (think dirt clouds)
			if(FCoreUtil.Valid(this.ImpactEffectName))
			{
				var impactEffect = FImpactEffectManager.GetImpactEffect(this.ImpactEffectName);
				if(impactEffect != null)
				{
                    impactEffect.SpawnAtPosition(spawnLocation, false);
				}
			}
			// Grab random object to spawn
	        var objectIndex = FRandom.Generic.RangeIntExclusive(0,this.ObjectsToSpawn.Length);
			// Draws from FApp.PrefabPool and yields null when that pool gives no object.
			var objectToSpawn = FApp.PrefabPool.GetObject(ObjectsToSpawn[objectIndex]);

			// Should generally only be false if they removed an item from designer land and it's referenced elsewhere
			if(objectToSpawn != null)
			{
	            objectToSpawn.transform.position = spawnLocation;
				
	            var randomDirection = FRandom.Generic.RandomDirectionFixVector3();
	            var maxAngle = 360.0f;
	            // Each component of the random direction is scaled by 360 to give Euler angles in
	            // degrees.
	            objectToSpawn.transform.eulerAngles = new Vector3((float)randomDirection.x * maxAngle, (float)randomDirection.y * maxAngle, (float)randomDirection.z * maxAngle);
				
				// Force provides an additional boost for systems that need it
				if(this.ForceAlongNormal > 0)
				{
					var rigidBodies = objectToSpawn.GetComponentsInChildren<Rigidbody>();
					if(rigidBodies != null)
					{
						for (int rgIndex = 0; rgIndex < rigidBodies.Length; rgIndex++)
		                {
		                    // Every rigidbody in the spawned hierarchy gets the same impulse along
		                    // the normal; a force of zero or less skips this step.
		                    rigidBodies[rgIndex].AddForce(this.ForceAlongNormal * normal, ForceMode.Impulse);
	                    }
					}
				}
				
	            // Add the spawned object to the debris tracker so it can be cleaned up as desired
	            FDebrisTracker.AddItem(objectToSpawn);
			}
		}
	}

	void Update()
	{

	}
}
