/*
 * Static helpers that run deferred or timed work as coroutines hosted on FPluginRelay.Instance,
 * plus a downward raycast for ground height. DelayExecute, ExecuteAtEndOfFrame and
 * ExecuteNextFrame return no handle, so their work cannot be cancelled through this class.
 */
using UnityEngine;
using System.Collections;

public class FGameUtil {
	
	// Invokes the specified Coroutine in the global FPluginRelay since running a Coroutine requires a MonoBehavior instance.
	public static Coroutine StartCoroutine(IEnumerator routine) {
		return FPluginRelay.Instance.StartCoroutine(routine);
	}

	public static void StopCoroutine(Coroutine routine) {
		FPluginRelay.Instance.StopCoroutine(routine);
	}

	// Executes the specified method after a certain delay.
	// Is async. This will return immediately and keep track of the delay em yourself.
	public static void DelayExecute(float delaySeconds, System.Action function) {
		// Delays below FMath.Epsilon, including negative ones, run the action synchronously before
		// returning.
		if ( delaySeconds < FMath.Epsilon ) {
			function();
			return;
		}

		StartCoroutine(DoDelayExecute(delaySeconds, function));
	}

	public static IEnumerator DoDelayExecute(float delaySeconds, System.Action function) {
		// When a world exists, the wait is handed to FApp.World.DelayExecute and this coroutine
		// ends at once. Otherwise it waits on Unity's scaled time.
		if ( FApp.World == null ) {
			yield return new WaitForSeconds(delaySeconds);
			function();
		} else {
			FApp.World.DelayExecute(delaySeconds, function);
		}
	}

	public static void ExecuteAtEndOfFrame(System.Action function) {
		StartCoroutine(DoExecuteAtEndOfFrame(function));
	}

	public static IEnumerator DoExecuteAtEndOfFrame(System.Action function) {
		yield return new WaitForEndOfFrame();
		function();
	}
	
	public static void ExecuteNextFrame(System.Action function) {
		StartCoroutine(DoExecuteNextFrame(function));
	}
	
	public static IEnumerator DoExecuteNextFrame(System.Action function) {
		yield return null;
		function();
	}

	public static float GetLayerHeight(Vector3 p, int layerMask, float defaultHeight = 0.0f) {
		// The ray starts 1000 units above p, so a surface higher than that is missed. With no hit,
		// defaultHeight is returned.
		Vector3 start = p + new Vector3(0.0f, 1000.0f, 0.0f);

		RaycastHit hit;
		bool result = FUtil.RaycastWithoutTriggers( start, Vector3.down, out hit, Mathf.Infinity, layerMask );
		if ( result ) {
			return hit.point.y;
		}
		return defaultHeight;
	}

	public static void WaitForWWW(WWW www, System.Action<WWW> onFinished) {
		StartCoroutine(DoWaitForWWW(www, onFinished));
	}

	protected static IEnumerator DoWaitForWWW(WWW www, System.Action<WWW> onFinished) {
		while ( (www.isDone == false) && string.IsNullOrEmpty(www.error) ) {
			yield return null;
		}
		onFinished(www);
	}
}
