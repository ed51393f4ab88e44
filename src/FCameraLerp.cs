/*
 * Moves and turns the Camera on this object over a fixed duration. A StartLerp overload records
 * the start pose, target, duration and easing, and Update advances an eased 0-to-1 factor until
 * time runs out. One overload keeps the camera aimed at a look-at point; the other blends toward a
 * fixed rotation.
 */
using UnityEngine;

public class FCameraLerp : MonoBehaviour
{
    public bool IsInterpolating { get { return mInterpolating; } }

    protected float mDuration = 1f;
    protected Camera mCamera;
    protected Vector3 mTargetPosition;
    protected Vector3 mLookAtPosition;
    protected Quaternion mTargetRotation;
    protected bool mUseLookAt;
    protected float mTimeRemaining;
    protected bool mInterpolating;
    protected System.Func<float, float, float, float, float> mEaseFunction = GoEaseLinear.EaseNone;
    protected Vector3 mStartPosition;
    protected Quaternion mStartRotation;


    public void Awake()
    {
        mCamera = GetComponent<Camera>();
    }

	public void Update()
	{
        if ( !mInterpolating )
        {
            return;
        }

        mTimeRemaining -= Time.deltaTime;

        // Clamping to zero and clearing the flag makes this last frame evaluate the ease at zero
        // remaining time, the end of the move.
        if ( mTimeRemaining < 0f )
        {
            mTimeRemaining = 0f;
            mInterpolating = false;
        }

        // Eases the remaining time and subtracts from 1 to get progress. With the linear ease,
        // duration 2 and 0.5 seconds left, t = 1 - 0.5 / 2 = 0.75.
        float t = 1f - mEaseFunction( mTimeRemaining, 0f, 1f, mDuration );

        mCamera.transform.position = Vector3.Lerp( mStartPosition, mTargetPosition, t );

        if ( mUseLookAt )
        {
            // interpolate to look at target
            Vector3 toTarget = mLookAtPosition - mCamera.transform.position;
            toTarget.Normalize();
            Quaternion tgtRot = Quaternion.LookRotation( toTarget );
            // Slerps from the current rotation, not mStartRotation, so each frame closes part of
            // the gap toward a rotation that tracks the moving position.
            mCamera.transform.rotation = Quaternion.Slerp( mCamera.transform.rotation, tgtRot, t );
        }
        else
        {
            // interpolate to final rotation
            mCamera.transform.rotation = Quaternion.Slerp( mStartRotation, mTargetRotation, t );
        }
	}


    public void StartLerp( Vector3 targetPos, Vector3 lookAtPos, float duration, GoEaseType easeType = GoEaseType.QuadInOut )
    {
        mStartPosition = mCamera.transform.position;
        mStartRotation = mCamera.transform.rotation;
        mTargetPosition = targetPos;
        mLookAtPosition = lookAtPos;
        mDuration = duration;
        mTimeRemaining = duration;
        mInterpolating = true;
        mUseLookAt = true;
        mEaseFunction = GoTweenUtils.easeFunctionForType( easeType );
    }


    public void StartLerp( Vector3 targetPos, Quaternion targetRotation, float duration, GoEaseType easeType = GoEaseType.QuadInOut )
    {
        mStartPosition = mCamera.transform.position;
        mStartRotation = mCamera.transform.rotation;
        mTargetPosition = targetPos;
        mTargetRotation = targetRotation;
        mDuration = duration;
        mTimeRemaining = duration;
        mInterpolating = true;
        mUseLookAt = false;
        mEaseFunction = GoTweenUtils.easeFunctionForType( easeType );
    }
}
