/*
 * Starts this object's AudioSource after a random delay of up to 1.5 seconds.
 */
using UnityEngine;
using System.Collections;

public class AudioOffset : MonoBehaviour {

	IEnumerator Start()
	{
		UnityEngine.Random.InitState(System.DateTime.Now.Millisecond ^ GetInstanceID());

		yield return new WaitForSeconds (UnityEngine.Random.Range (0f, 1.5f));

		GetComponent<AudioSource> ().Play ();
	}
}
