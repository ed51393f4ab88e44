/*
 * Finds the first MeshCollider on this object or its children when the object wakes, then every
 * frame clears and reassigns that collider's shared mesh so Unity rebuilds the collider from the
 * mesh's current data.
 */
using UnityEngine;

public class FSelectionHack : MonoBehaviour
{
	#region Public members

	#region Functions

	public void OnDrawGizmosSelected()
	{
		return;
	}

	#endregion
	#endregion

	#region Protected members

	#region Functions

	// Use this for initialization
	public void Awake ()
	{
		MeshCollider[] cols = gameObject.GetComponentsInChildren<MeshCollider>();
		if(cols.Length >= 1)
		{
			// Only the first collider found is refreshed; if there are none, the field stays null
			// and Update does nothing.
			this.mMeshCollider = gameObject.GetComponentsInChildren<MeshCollider>()[0];
		}
	}
	
	// Update is called once per frame
	public void Update ()
	{
		if(this.mMeshCollider != null)
		{
			Mesh usedMesh = this.mMeshCollider.sharedMesh;
			// Assigning null before putting the same mesh back makes Unity treat it as a new
			// assignment and recompute the collider shape.
			this.mMeshCollider.sharedMesh = null;
			this.mMeshCollider.sharedMesh = usedMesh;
		}
	}

	#endregion

	#region Variables
	
	protected MeshCollider mMeshCollider;
	
	#endregion

	#endregion
}
