/*
 * Wraps a Unity GameObject, either used directly or cloned from a prefab loaded from Resources,
 * and forwards transform, animation and Animator parameter calls to it. Disposal is split in two:
 * Dispose and the finalizer only hand the wrapper to FDelayedDestroyQueue, and DelayedDispose is
 * the step that actually destroys the GameObject and clears the reference. Most members
 * dereference mGameObject without a null check, so they need a live object. Playback through an
 * FAnimDef attaches an FAnimRunner component on first use and reuses it afterwards.
 */
using System;
using System.Collections;

using System.Collections.Generic;
using UnityEngine;

// An object that may or may not be in the world.
public class FGameObjectWrapper : IDelayedDispose {

	protected GameObject mGameObject;
	protected GameObject mBasePrefab;
	protected FAnimDef mAnimDef;
	/// <summary>
	/// Only changed through the AttachedToWorld setter; nothing in this class sets it.
	/// </summary>
	protected bool mAttachedToWorld;
	/// <summary>
	/// Last speed given to SetAnimSpeed or PlayAnimType; starts at 1.
	/// </summary>
	protected float mAnimSpeed = 1.0f;

	public FGameObjectWrapper() {
	}

	public FGameObjectWrapper(string prefabName) : this() {
        // mBasePrefab keeps the uncloned asset, while the wrapped object is a clone of it.
        mBasePrefab = Resources.Load( prefabName ) as GameObject;
		SetGameObject( mBasePrefab, true );
	}

	/// <summary>
	/// With clone false the given object itself is wrapped; basePrefab is only recorded and plays
	/// no part in building the object.
	/// </summary>
	public FGameObjectWrapper( GameObject gameObj, bool clone = false, GameObject basePrefab = null, Vector3 pos = new Vector3()) : this() {
		SetGameObject( gameObj, clone, pos );
		mBasePrefab = basePrefab;
	}

	public FAnimDef AnimDef { get { return mAnimDef; } set { mAnimDef = value; } }

	public GameObject GO { get { return mGameObject; } }

	public GameObject BasePrefab { get { return mBasePrefab; } }

	public bool AttachedToWorld { get { return mAttachedToWorld; } set { mAttachedToWorld = value; } }

	public float AnimSpeed { get { return mAnimSpeed; } }

	public Vector3 Position {
		get {
			return mGameObject.transform.position;
		}
		set {
			SetPosition( value );
		}
	}

	~FGameObjectWrapper() {
		// The finalizer only queues the wrapper, the same as Dispose; the Destroy happens later in
		// DelayedDispose.
		InternalDispose();
	}

	public void SetGameObject( GameObject gameObj, bool clone = false, Vector3 pos = new Vector3() ) {
		if ( clone ) {
			mGameObject = gameObj.Clone( pos );
		}else {
			mGameObject = gameObj;
		}
	}

	public void Dispose() {
		InternalDispose();
		// Stops the finalizer from queueing the same wrapper a second time.
		GC.SuppressFinalize(this);
	}

	protected void InternalDispose() {
		FDelayedDestroyQueue.RequestDelayedDispose(this, false);
	}
	
	public virtual void DelayedDispose() {
		// Clearing the field makes GO read null afterwards, so GetStringDetails,
		// GetCurrentAnimTypeID and BeginFadeLifespan return early instead of touching the
		// destroyed object.
		GameObject.Destroy(mGameObject); 
		mGameObject = null;
	}

	public float GetAnimLength( string name, bool recursive ) {
		// Queries at a fixed speed of 1, whatever mAnimSpeed holds.
		float result = mGameObject.GetAnimLength(name, 1f);
		return result;
	}

	public void SetAnimSpeed( float speed, bool recursive ) {
		mAnimSpeed = speed;
		mGameObject.SetAnimSpeed( speed );
	}




	public FAnimState PlayAnimType(int animType, int optionalAnimEntryIndex, float animSpeed, int actionID, bool recursive,
		IAnimTagResponder responder) {



		// With no AnimDef the call changes nothing, not even mAnimSpeed.
		if ( mAnimDef == null ) {
			return null;
		}
		mAnimSpeed = animSpeed;


		FAnimRunner anim = mGameObject.GetComponent< FAnimRunner >();

		if ( anim == null ) {
			// AnimDef is given to the runner only when it is created here, so assigning a new
			// AnimDef later does not reach a runner that already exists.
			anim = mGameObject.AddComponent< FAnimRunner >();
			anim.AnimDef = mAnimDef;
		}

		// The responder is replaced on every call, even when the runner already existed.
		anim.TagResponder = responder;


		return null;
	}







	public float PlayAnim( string name, bool recursive ) {
		float result = mGameObject.PlayAnim( name, 1f , true, -1.0f);
		return result;
	}

	// Sets animation states on the animators of the object, needed for Flyer path turning animations.
	public void SetAnimatorBool( string paramName, bool paramValue, bool recursive = true) {

		// GetComponentsInChildren includes the root object itself and, by default, only active
		// children.
		Animator[] anims = mGameObject.GetComponentsInChildren<Animator>();
		for (int i=0; i<anims.Length; i++) {
			anims[i].SetBool( paramName, paramValue );
		}
	}

	public void SetAnimatorFloat( string paramName, float paramValue, bool recursive = true) {

		Animator[] anims = mGameObject.GetComponentsInChildren<Animator>();
		for (int i=0; i<anims.Length; i++) {
			anims[i].SetFloat( paramName, paramValue );
		}
	}

	public void SetAnimatorInt( string paramName, int paramValue, bool recursive = true) {

		Animator[] anims = mGameObject.GetComponentsInChildren<Animator>();
		for (int i=0; i<anims.Length; i++) {
			anims[i].SetInteger( paramName, paramValue );
		}
	}

	public void SetPosition( Vector3 p ) {
		mGameObject.transform.position = p;
	}

	public void SetRotation(Quaternion q) {
		mGameObject.transform.rotation = q;
	}

	public string GetStringDetails() {
		if ( mGameObject == null ) {
			return string.Empty;
		}
		return mGameObject.name;
	}

	public int GetCurrentAnimTypeID() {
		// Returns -1 when there is no object or no FAnimRunner on it.
		if ( mGameObject == null ) {
			return -1;
		}

		FAnimRunner anim = mGameObject.GetComponent< FAnimRunner >();

		if ( anim == null ) {
			return -1;
		}

		return anim.GetCurrentAnimTypeID();
	}



	public int GetCurrentAnimActionID() {
		// Unlike GetCurrentAnimTypeID, this has no guard for a cleared mGameObject, so it needs a
		// live object.
		FAnimRunner anim = mGameObject.GetComponent< FAnimRunner >();

		if ( anim == null ) {
			return -1;
		}

		return anim.GetCurrentAnimActionID();
	}


	public void SetCurrentAnimActionID(int actionID) {

		FAnimRunner anim = mGameObject.GetComponent< FAnimRunner >();

		// Without a runner the ID is dropped silently.
		if ( anim != null ) {
			anim.SetCurrentAnimActionID(actionID);
		}
	}


	public void BeginFadeLifespan(float delaySeconds, float fadeSeconds, float lingerSeconds) {
		if ( GO == null ) {
			return;
		}


		// Each call adds another FFadeLifespan component, so calling twice leaves two on the
		// object.
		FFadeLifespan fadeLifespan = GO.AddComponent< FFadeLifespan >();
		fadeLifespan.FadeDelay = delaySeconds;
		fadeLifespan.FadeTime = fadeSeconds;
		fadeLifespan.Linger = lingerSeconds;
	}


	/// <summary>
	/// Must be run on a MonoBehaviour, for example through FGameUtil.StartCoroutine; after the wait
	/// Dispose only queues the destruction.
	/// </summary>
	protected IEnumerator DoLifespan(float timeInSeconds) {

		yield return new WaitForSeconds(timeInSeconds);

		Dispose();
	}

	public void SetForward(Vector3 f) {
		// Only yaw is set: the angle from +Z is 0 to 180 and the sign comes from the cross
		// product's y. For f = (1,0,0) the angle is 90 and cross = (0,1,0), so it turns +90 about
		// up to face +X; for (-1,0,0) it turns -90. A vertical part in f still enlarges the angle:
		// f = (0,1,0) also gives +90.
		float angle = Vector3.Angle(Vector3.forward, f);

		Vector3 cross = Vector3.Cross(Vector3.forward, f);
		if ( cross.y < 0.0f ) {
			angle = -angle;
		}

		SetRotation( Quaternion.AngleAxis(angle, Vector3.up) );
	}

	public void Rotate(float x, float y, float z) {
		// Transform.Rotate uses local space by default.
		mGameObject.transform.Rotate( x, y, z );
	}

	public void Rotate(Vector3 rotate, float modifier) {
		// Scales each Euler angle by the modifier, so (0,90,0) with modifier 0.5 turns 45 degrees
		// about y.
		mGameObject.transform.Rotate( rotate.x * modifier, rotate.y * modifier, rotate.z * modifier );
	}

}
