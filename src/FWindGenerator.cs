/*
 * Produces one global wind speed between 0 and 1 that alternates between calm phases and gust
 * phases, each with its own speed range and random duration. Within a phase the speed is picked
 * again after random intervals, and every change blends linearly over TransitionTime. One instance
 * registers in Awake and is read through CurrentWindSpeed.
 */
using System;
using UnityEngine;


public class FWindGenerator : MonoBehaviour
{
    [Range(0.0f, 1.0f)]
    public float MinNormalSpeed = 0.1f;
    [Range(0.0f, 1.0f)]
    public float MaxNormalSpeed = 0.3f;
    [Range(0.0f, 1.0f)]
    public float MinGustSpeed = 0.7f;
    [Range(0.0f, 1.0f)]
    public float MaxGustSpeed = 1.0f;
    public float MinTimeBeforeVariation = 2.0f;
    public float MaxTimeBeforeVariation = 10.0f;
    public float MinTimeBeforeGust = 5.0f;
    public float MaxTimeBeforeGust = 20.0f;
    public float MinGustTime = 3.0f;
    public float MaxGustTime = 5.0f;
    public float TransitionTime = 1.0f;
    [ReadOnlyInspector]
    public float CurrentSpeed = 1.0f;

    protected float mChangeTimer;
    protected float mGustTimer;

    protected float mTransitionTimer;
    protected float mTransitionToSpeed;
    protected float mTransitionFromSpeed;

    protected bool mGust;

    protected static FWindGenerator mInstance;

    public static float CurrentWindSpeed
    {
        get
        {
            if (mInstance == null)
                return 0;

            return mInstance.CurrentSpeed;
        }
    }

    public static FWindGenerator Instance
    {
        get { return mInstance; }
    }

    public void Awake()
    {
        // A second generator fails the assertion and stays unregistered, so CurrentWindSpeed keeps
        // reading the first.
        if (Instance != null)
        {
            FAssert.Fail("Tried to register multiple wind generators");
            return;
        }

        mInstance = this;

        CurrentSpeed                = FRandom.Generic.RangeFloat(MinNormalSpeed, MaxNormalSpeed);
        mTransitionToSpeed          = CurrentSpeed;

        mChangeTimer                = FRandom.Generic.RangeFloat(MinTimeBeforeVariation, MaxTimeBeforeVariation);
        // The first gust starts after a time drawn from the gust-duration range, not the
        // time-before-gust range.
        mGustTimer                  = FRandom.Generic.RangeFloat(MinGustTime, MaxGustTime);
    }

    public void OnDestroy()
    {
        mInstance = null;
    }

    protected void TransitionToSpeed(float newSpeed)
    {
        mTransitionToSpeed      = newSpeed;
        mTransitionFromSpeed    = CurrentSpeed;
        // Every new target also restarts the variation timer, so a phase switch delays the next
        // pick.
        mChangeTimer            = FRandom.Generic.RangeFloat(MinTimeBeforeVariation, MaxTimeBeforeVariation);
        mTransitionTimer        = TransitionTime;
    }

    protected void PickNormalSpeed()
    {
        TransitionToSpeed(FRandom.Generic.RangeFloat(MinNormalSpeed, MaxNormalSpeed));
    }

    protected void PickGustSpeed()
    {
        TransitionToSpeed(FRandom.Generic.RangeFloat(MinGustSpeed, MaxGustSpeed));
    }

    public void Update()
    {
        // The gust timer measures the current phase. When it runs out, the phase flips, a speed is
        // drawn from the new phase's range, and the timer is set to that phase's length.
        mGustTimer -= Time.deltaTime;
        if (mGustTimer <= 0.0f)
        {
            if (mGust)
            {
                mGust = false;
                PickNormalSpeed();
                mGustTimer = FRandom.Generic.RangeFloat(MinTimeBeforeGust, MaxTimeBeforeGust);
            }
            else
            {
                mGust = true;
                PickGustSpeed();
                mGustTimer = FRandom.Generic.RangeFloat(MinGustTime, MaxGustTime);
            }
        }

        mChangeTimer -= Time.deltaTime;

        if (mChangeTimer <= 0.0f)
        {
            if (mGust)
                PickGustSpeed();
            else
                PickNormalSpeed();
        }

        if (mTransitionTimer > 0.0f)
        {
            mTransitionTimer -= Time.deltaTime;
            if (mTransitionTimer < 0.0f)
                mTransitionTimer = 0.0f;

            // Blends from the speed at the start of the transition. Going from 0.2 toward 0.8 with
            // 0.75 s of a 1 s TransitionTime left gives 0.35. With a zero TransitionTime this
            // branch is skipped and the speed snaps to the target.
            CurrentSpeed = Mathf.Lerp(mTransitionFromSpeed, mTransitionToSpeed, 1.0f - mTransitionTimer / TransitionTime);
        }
        else
            CurrentSpeed = mTransitionToSpeed;
    }
}
