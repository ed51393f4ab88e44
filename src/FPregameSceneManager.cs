/*
 * Switches which named area root is active in a pregame scene. The last requested area name is
 * kept statically so that a request made before any manager exists is applied when one starts.
 * ActivateArea records the name and forwards it to the instance, while DeactivateAll clears the
 * name and hides every root and the Scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class FPregameSceneManager : MonoBehaviour {
	public GameObject Scene;
	public List<GameObject> AreaRoots = new List<GameObject>();

	public static FPregameSceneManager Instance { get { return mInstance; } }
	protected GameObject mActiveArea = null;
	protected static FPregameSceneManager mInstance = null;
	protected static string mLastRequestedAreaName = null;


	public void Start() {
		// DeactivateAll clears the stored name, so it is read first.
		string requestedAreaName = mLastRequestedAreaName;
		DeactivateAll();
		if (mInstance != null) {
			FAssert.Fail("Two pregame scene managers!");
		}
		mInstance = this;
		if (!string.IsNullOrEmpty(requestedAreaName)) {
			ActivateArea(requestedAreaName);
		}
	}


	public static void DeactivateAll() {
		mLastRequestedAreaName = null;
		if (Instance == null  || Instance.AreaRoots == null) {
			return;
		}
		for (int i=0; i<Instance.AreaRoots.Count; i++) {
			if (Instance.AreaRoots[i] == null) {
				continue;
			}
			Instance.AreaRoots[i].SetActive(false);
		}
		Instance.mActiveArea = null;
		if (Instance.Scene != null) {
			Instance.Scene.SetActive(false);
		}
	}

	public static void ActivateArea(string name) {
		mLastRequestedAreaName = name;
		if (Instance != null) {
			Instance.ActivateAreaInternal(name);
		}
	}
	protected void ActivateAreaInternal(string name) {
		// Asking again for the current area returns early and leaves Scene untouched; an unknown
		// name hides the current area and the Scene.
		if (mActiveArea != null  &&  mActiveArea.name == name) {
			return;
		}

		if (mActiveArea != null) {
			mActiveArea.SetActive(false);
		}
		GameObject newArea = FindArea(name);
		if (newArea != null) {
			newArea.SetActive(true);
			mActiveArea = newArea;
		} else {
			mActiveArea = null;
		}

		if (Instance.Scene != null) {
			if (mActiveArea == null) {
				Instance.Scene.SetActive(false);
			} else {
				Instance.Scene.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Returns the first non-null root whose GameObject name matches exactly, or null.
	/// </summary>
	public GameObject FindArea(string name) {
		for (int i=0; i<AreaRoots.Count; i++) {
			if (AreaRoots[i] == null) {
				continue;
			}
			if (AreaRoots[i].name == name) {
				return AreaRoots[i];
			}
		}
		return null;
	}


	public void OnDestroy() {
		// Clearing the static lets a later manager start without the assert; the stored area name
		// is kept for it.
		mInstance = null;
	}
}
