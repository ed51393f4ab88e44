using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Attach this to Gibs to enable them to automatically play FX objects when thrown.
/// Just assign FXObjects to the Gib.
/// </summary>
public class FGibFXWhenThrown : MonoBehaviour {

	/// <summary>
	/// FXObjects assigned to the Gib.
	/// </summary>
	public List<GameObject> FXObjects;

	/// <summary>
	/// GameObject that will be spawned and parented to the gib, placed at its renderer's bounds center
	/// </summary>
	public GameObject SpawnPrefab;

	/// <summary>
	/// Set this to prevent part from actually being thrown off. 
	/// Don't set it for actual gibs because they will be thrown eventually.
	/// </summary>
	[Tooltip("Set this to prevent part from actually being thrown off, like for smoke fx on a building.")]
	public bool PartStaysInPlace;

	/// <summary>
	/// FX objects start inactive so they only show once Thrown turns them on.
	/// </summary>
	public void Awake() {
		// Disable FX objects so that when they are attached.
		SetFXActive(false);
	}

	public void Thrown() {
		SetFXActive(true);

		if ( SpawnPrefab != null ) {
			// Each Thrown call spawns another instance, parented so it moves with the gib.
			GameObject spawn = SpawnPrefab.Clone();
			spawn.transform.parent = transform;
			Renderer rend = GetComponent<Renderer>();
			if ( rend != null ) {
				// Bounds center is in world space, so this is set as position; without a renderer
				// the spawn sits at the gib's origin.
				spawn.transform.position = rend.bounds.center;
			} else {
				spawn.transform.localPosition = Vector3.zero;
			}
		}
	}

	protected void SetFXActive(bool active) {
		// A null list is allowed, but a null entry inside it would throw.
		if ( FXObjects != null ) {
            for ( int i = 0; i < FXObjects.Count; i++ ) {
				FXObjects[i].SetActive( active );
			}
		}
	}
}
