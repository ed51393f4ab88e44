/*
 * Switches the particle systems, trails and FForceInArea components under this object on and off
 * based on the global wind speed. Separate on and off thresholds give hysteresis, and each switch
 * locks the state for a minimum time.
 */
using System;
using UnityEngine;


public class FWindFXController : MonoBehaviour
{
    [Range(0.0f, 1.0f)]
    public float EnableAboveWindSpeed = 0.7f;
    [Range(0.0f, 1.0f)]
    public float DisableBelowWindSpeed = 0.5f;
    public float MinEnabledTime = 2.0f;
    public float MinDisabledTime = 2.0f;

    protected bool mIsActive;
    protected float mStateChangeLockTimer;

    protected void Start()
    {
        if (FWindGenerator.CurrentWindSpeed >= EnableAboveWindSpeed)
            Activate();
        else
            Deactivate();
    }

    protected void Update()
    {
        if (mStateChangeLockTimer > 0.0f)
        {
            mStateChangeLockTimer -= Time.deltaTime;
            return;
        }

        // Between the thresholds, such as 0.6 with the defaults, the current state is kept. With
        // no wind generator the speed reads 0, so the effects turn off.
        if (!mIsActive && FWindGenerator.CurrentWindSpeed >= EnableAboveWindSpeed)
            Activate();
        else if (mIsActive && FWindGenerator.CurrentWindSpeed <= DisableBelowWindSpeed)
            Deactivate();
    }

    public void Deactivate()
    {
        gameObject.StopParticleSystemsAndTrailsRecursive();

        gameObject.ApplyFunctionRecursive(delegate (GameObject go)
            {
                FForceInArea forceInArea = go.GetComponent<FForceInArea>();
                if (forceInArea != null)
                    forceInArea.enabled = false;
            });

        mIsActive = false;
        // Start also goes through Activate or Deactivate, so the initial state is locked too.
        mStateChangeLockTimer = MinDisabledTime;
    }

    public void Activate()
    {
        gameObject.PlayParticleSystemsAndTrailsRecursive();

        gameObject.ApplyFunctionRecursive(delegate (GameObject go)
            {
                FForceInArea forceInArea = go.GetComponent<FForceInArea>();
                if (forceInArea != null)
                    forceInArea.enabled = true;
            });

        mIsActive = true;
        mStateChangeLockTimer = MinEnabledTime;
    }
}
