/*
 * Removes itself as soon as the game plays, so the component and its Intensity exist only while
 * editing.
 */
using UnityEngine;
 
public class FDisableInLightmap : MonoBehaviour
{
	public float Intensity;
	
	private void Awake ()
	{
		if (Application.isPlaying)
			Destroy (this);
	}
}
