/*
 * Repeatedly emits gibs from GibInfo at this object's transform on a real-time timer. It aims them
 * at ForceTarget or along the forward axis, and it destroys its own GameObject once MaxGibSpawns
 * emissions have happened; a value of zero or less means no limit.
 */
using UnityEngine;

public class FGibSpawner : MonoBehaviour
{
    public FGibInfo GibInfo;

    public GameObject ForceTarget;

    public int MaxGibSpawns = -1;

    public float SpawnDelay = 0.1f;

    protected float mTimeTilNextEmit;
    protected float mLastTime;

    protected int mGibSpawnCounter;

    private void Start()
    {
        mGibSpawnCounter = 0;
        // Real time is used, so emission keeps its pace whatever Time.timeScale is.
        mLastTime = Time.realtimeSinceStartup;
    }

    private void Update()
    {
        if ((MaxGibSpawns > 0) && (mGibSpawnCounter >= MaxGibSpawns))
        {
            Destroy(gameObject);
            return;
        }

        // The floor keeps the catch-up loop below from running an unbounded number of times in one
        // frame.
        if (SpawnDelay < 0.01f)
        {
            SpawnDelay = 0.01f;
        }

        float jTime = Time.realtimeSinceStartup;
        float jSinceLast = jTime - mLastTime;
        mLastTime = jTime;

        mTimeTilNextEmit -= jSinceLast;
        if (mTimeTilNextEmit > 0)
        {
            return;
        }

        Vector3 forceDir;
        if (ForceTarget != null)
        {
            forceDir = ForceTarget.transform.position - transform.position;
            forceDir.Normalize();
        }
        else
        {
            forceDir = transform.forward;
        }

        // Catches up on emissions missed during a long frame. With a delay of 0.1 and the timer at
        // -0.25, it emits three times and ends at 0.05.
        while (mTimeTilNextEmit <= 0)
        {
            GibInfo.SpawnGibs(gameObject, transform, forceDir, null, null);
            mTimeTilNextEmit += SpawnDelay;

            mGibSpawnCounter++;
            if ((MaxGibSpawns > 0) && (mGibSpawnCounter >= MaxGibSpawns))
            {
                Destroy(gameObject);
                return;
            }
        }
    }
    
    private void OnDrawGizmos()
    {
        if ((GibInfo != null) && GibInfo.HasGibs)
        {
            GibInfo.DrawSpawnGizmo(transform.position);
        }
    }
}
