/*
 * Inspector-serializable settings for breaking an object into gib pieces: which prefabs, how many,
 * where they start and how hard they are pushed. SpawnGibs checks the player's gib preference, has
 * SelectGibs fill a prefab list, then for each prefab draws a start offset, force magnitude and
 * torque. It hands each one to FGibManager with either an explosion force or a directional force.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FGibInfo {
	
	public List<GameObject> GibPrefabs;
	public string LootTableName;
	public float GibScale = 1.0f;

	public enum Mode {
		Random,
		InOrder,
	}

	public Mode GibMode;

	public int GibMinCount = 8;
	public int GibMaxCount = 12;

	/// <summary>
	/// Per-axis half-range for start offsets: each axis is drawn from -value to +value.
	/// </summary>
	public Vector3 GibStartRadius = new Vector3( 1.0f, 1.0f, 1.0f );

	public float GibForceMin = 200.0f;
	public float GibForceMax = 400.0f;

	/// <summary>
	/// GibForceUpwardsOffset and GibExplosionRadius are only passed on in Explosion mode.
	/// </summary>
	public float GibForceUpwardsOffset = 0.5f;
	public float GibExplosionRadius = 2.0f;

	public enum ForceModes {
		Explosion,
		Simple
	}

	public ForceModes ForceMode;

	public Vector3 GibTorqueMin = Vector3.zero;
	public Vector3 GibTorqueMax = Vector3.zero;

	public Vector3 GibCenterOffset = Vector3.zero;
	/// <summary>
	/// Only passed on in Simple mode.
	/// </summary>
	public float GibCenterOfMassOffsetRadius;

	public bool HasGibs {
		get {
			if ( LootTableName != null && LootTableName.Length > 0 )
				return true;
			if ( GibPrefabs != null && GibPrefabs.Count > 0 )
				return true;

			return false;
		}
	}

	/// <summary>
	/// When true, prefabs without a Rigidbody spawn exactly at the center; when false, they are
	/// scattered like the others.
	/// </summary>
	public bool ForceNonRigidBodyToCenter = true;

	public FGibInfo() {
	}

	public void SelectGibs( List<GameObject> resultPrefabs ) {
		if ( GibPrefabs == null ) {
			return;
		}
		if ( GibPrefabs.Count <= 0 ) {
			return;
		}

		// The count is drawn once per call. In InOrder mode indices wrap, so 3 prefabs and a count
		// of 8 give 0,1,2,0,1,2,0,1. Null entries are skipped, so fewer than count may be
		// appended, and resultPrefabs is never cleared first.
		int count = FRandom.Generic.RangeInt( GibMinCount, GibMaxCount );
		for ( int i = 0; i < count; ++ i ) {
			GameObject gibPrefab = null;
			switch ( GibMode ) {
				case Mode.Random:
					int index = FRandom.Generic.RangeInt( 0, GibPrefabs.Count - 1 );
					gibPrefab = GibPrefabs[ index ];
					break;
				case Mode.InOrder:
					int wrapIndex = i % GibPrefabs.Count;
					gibPrefab = GibPrefabs[ wrapIndex ];
					break;
			}
			if ( gibPrefab == null ) {
				continue;
			}
			resultPrefabs.Add( gibPrefab );
		}
	}

	public void SpawnGibs( GameObject source, Transform launchPointTransform, Vector3 simpleForceDirection = default(Vector3), Color? xform1 = null, Color? xform2 = null )
	{
		// HACK: We need better ways of accessing player preferences.
		if ( FApp.PlayerData != null ) {
			// The preference is only consulted when PlayerData exists; with no PlayerData, gibs
			// always spawn.
			if ( !FApp.PlayerData.EnableGibs ) {
				return;
			}
		}

		List<GameObject> gibPrefabs = new List<GameObject>();
		SelectGibs( gibPrefabs );

		// The same center is the base for start offsets and the explosion center, so pieces are
		// pushed outward from it.
		Vector3 center = launchPointTransform.position + GibCenterOffset;
		Quaternion rot = launchPointTransform.rotation;

		foreach ( GameObject prefab in gibPrefabs ) {
			Vector3 pos = center;

			if ( prefab.GetComponent<Rigidbody>() != null || ForceNonRigidBodyToCenter == false ) {
				pos += new Vector3( FRandom.Generic.RangeFloat( -GibStartRadius.x, GibStartRadius.x ),
				                    FRandom.Generic.RangeFloat( -GibStartRadius.y, GibStartRadius.y ),
				                    FRandom.Generic.RangeFloat( -GibStartRadius.z, GibStartRadius.z ) );
			}

			float mag = FRandom.Generic.RangeFloat( GibForceMin, GibForceMax );

			Vector3 torque = new Vector3( FRandom.Generic.RangeFloat(GibTorqueMin.x, GibTorqueMax.x),
			                              FRandom.Generic.RangeFloat(GibTorqueMin.y, GibTorqueMax.y),
			                              FRandom.Generic.RangeFloat(GibTorqueMin.z, GibTorqueMax.z) );

			switch ( ForceMode ) {
				case ForceModes.Explosion: {
					FGibManager.SpawnExplosionForce( source, prefab, pos, rot, GibScale, center, mag, GibExplosionRadius, GibForceUpwardsOffset, torque, xform1, xform2 );
					break;
				}
				case ForceModes.Simple: {
					// The force vector is mag times the direction. The default zero direction
					// gives no push, and a direction longer than 1 scales the force up.
					FGibManager.SpawnSimpleForce( source, prefab, pos, rot, GibScale, (mag * simpleForceDirection), GibCenterOfMassOffsetRadius, torque, xform1, xform2 );
					break;
				}
			}
		}
	}

	public void DrawSpawnGizmo( Vector3 position ) {
		// Draws only in edit mode.
		if ( !Application.isPlaying ) {
			position += GibCenterOffset;
			Gizmos.DrawWireCube( position, GibStartRadius );
		}
	}

}
