/*
 * Starts FApp's initialization coroutine when this component wakes.
 */
using UnityEngine;

public class FAppInit : MonoBehaviour
{
	private void Awake()
	{
		StartCoroutine(FApp.Init());
	}
}
