/*
 * Moves its game object along a ballistic arc from wherever it stands at Init to FinalPosition in
 * FlightTime seconds, peaking at MaxHeight. Init derives a constant horizontal velocity, an
 * initial vertical speed and a gravity value from these settings. Update then evaluates the
 * closed-form position from elapsed time each frame. Once FlightTime has passed, it snaps the
 * object to FinalPosition and either destroys this component or goes idle.
 */
using UnityEngine;
using System;

public class FParabolicMotion : MonoBehaviour 
{
    public Vector3 FinalPosition;
    public float MaxHeight;
    public float FlightTime;
    public float CollectableDelay;
    public GameObject AutoMagnetTarget;
	public bool MobMode;

    protected Vector3 mInitialPosition;
    protected Vector3 mInitialVelocity;
    protected float mTime;
    protected float mGravity;
    protected bool mActive;

    public bool DestroyWhenDone = true;
    public bool InitOnStart = true;

    public bool IsCollectable
    {
        get
        {
            // The object is collectable at once when the delay is near zero; otherwise it becomes
            // collectable once elapsed flight time reaches the delay.
            return CollectableDelay < FMath.Epsilon || mTime >= CollectableDelay;
        }
    }

    private void Start()
    {
        if (InitOnStart)
        {
            Init();
        }
    }

    public void Init()
    {
        mInitialPosition = gameObject.transform.position;

        // MaxHeight is raised to at least the height of both endpoints, so the square root below
        // never gets a negative product.
        if (MaxHeight < FinalPosition.y)
        {
            MaxHeight = FinalPosition.y;
        }

        if (MaxHeight < mInitialPosition.y)
        {
            MaxHeight = mInitialPosition.y;
        }

        if (FlightTime > 0.001f)
        {
            float velocityX = (FinalPosition.x - mInitialPosition.x) / FlightTime;
            // Chosen so the arc peaks at MaxHeight and lands at FinalPosition.y at FlightTime. For
            // example, starting and ending at 0 with MaxHeight 2 and FlightTime 1 gives a vertical
            // speed of 8 and gravity of 16, reaching 2 at t 0.5 and 0 at t 1.
            float velocityY = 2 * (Mathf.Sqrt((MaxHeight - FinalPosition.y) * (MaxHeight - mInitialPosition.y)) + MaxHeight - mInitialPosition.y) / FlightTime;
            float velocityZ = (FinalPosition.z - mInitialPosition.z) / FlightTime;

            mInitialVelocity = new Vector3(velocityX, velocityY, velocityZ);

            float verticalDistanceFromMax = MaxHeight - mInitialPosition.y;
            if (verticalDistanceFromMax > 0.001f)
            {
                mGravity = 0.5f * (velocityY * velocityY) / verticalDistanceFromMax;
            }
            else
            {
                // Starting at the peak makes the vertical speed 0, so gravity alone must cover the
                // drop: falling from 4 to 0 in 2 seconds gives 2.
                mGravity = 2.0f * (mInitialPosition.y - FinalPosition.y) / (FlightTime * FlightTime);
            }
        }
        else
        {
            // With no meaningful flight time, the object jumps straight to the target, and Update
            // finishes once elapsed time reaches FlightTime.
            mInitialPosition = Vector3.zero;
            gameObject.transform.position = FinalPosition;
        }

        mTime = 0.0f;
        mActive = true;
    }

    private void Update()
    {
        if (!mActive)
        {
            return;
        }

        float deltaTime = Time.deltaTime;
        mTime += deltaTime;

        if (mTime >= FlightTime)
        {
            gameObject.transform.position = FinalPosition;

            if (DestroyWhenDone)
            {
                UnityEngine.Object.Destroy(this);
            }
            else
            {
                mActive = false;
            }

            return;
        }

        float newPositionX = mInitialPosition.x + mTime * mInitialVelocity.x;
        float newPositionY = mInitialPosition.y + mTime * mInitialVelocity.y - 0.5f * mGravity * mTime * mTime;
        float newPositionZ = mInitialPosition.z + mTime * mInitialVelocity.z;

        Vector3 newPosition = new Vector3(newPositionX, newPositionY, newPositionZ);
        gameObject.transform.position = newPosition;
    }
}
