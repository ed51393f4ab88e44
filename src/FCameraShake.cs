/*
 * Adds a fading camera shake on top of the camera's own motion. StartShake scales magnitude by how
 * near the source is to screen center and adds a Perlin-noise entry. Each Update sums a fresh
 * offset from all entries and drops expired ones. OnPreCull adds the offset and OnPostRender
 * subtracts it, so the displacement exists only while the frame renders.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// abstract class that a camera shake effect entry must derive from
/// </summary>
public abstract class FCameraShakeEntry
{
    public abstract bool Update(Camera camera, float deltaTime, ref Vector3 position);
}

public class FCameraShakeEntryPerlin : FCameraShakeEntry
{
    protected float mDuration;
    protected float mFrequency = 1.0f;
    /// <summary>
    /// Random per entry, so shakes running at the same time sample different noise.
    /// </summary>
    protected float mSeed = FRandom.Generic.RangeFloat(0.0f, 1.0f);
    protected float mMagnitude;
    protected float mElapsedTime;

    public FCameraShakeEntryPerlin(float duration, float frequency, float magnitude)
    {
        mDuration = duration;
        mFrequency = frequency;
        mMagnitude = magnitude;
    }

    public override bool Update(Camera camera, float deltaTime, ref Vector3 position)
    {
        mElapsedTime += deltaTime;

        if (mElapsedTime > mDuration)
        {
            return false;
        }

        float ratio = Mathf.Clamp((mDuration - mElapsedTime) / mDuration, 0.0f, 1.0f);
        float effectMagnitude = mMagnitude * ratio;
        // Maps Perlin noise of roughly 0..1 to -1..1. Swapping argument order gives separate
        // horizontal and vertical paths, and magnitude falls linearly to zero, half strength at
        // half the duration.
        float horizOffset = ((Mathf.PerlinNoise(mElapsedTime * mFrequency, mSeed) * 2.0f) - 1.0f) * effectMagnitude;
        float vertOffset = ((Mathf.PerlinNoise(mSeed, mElapsedTime * mFrequency) * 2.0f) - 1.0f) * effectMagnitude;
        position += camera.transform.right * horizOffset;
        position += camera.transform.up * vertOffset;

        return true;
    }
}

public class FCameraShake : MonoBehaviour
{
    protected Camera mCamera;
    protected Vector3 mOffset = Vector3.zero;
    protected HashSet<FCameraShakeEntry> mEntries = new HashSet<FCameraShakeEntry>();
    /// <summary>
    /// Expired entries wait here until after the loop, since a HashSet cannot change while it is
    /// enumerated.
    /// </summary>
    protected List<FCameraShakeEntry> mEntriesToRemove = new List<FCameraShakeEntry>();

    public void Start()
    {
        mCamera = GetComponent<Camera>();
    }

    public void Update()
    {
        // Reset each frame so entries add to a fresh offset, not to last frame's.
        mOffset = Vector3.zero;
        float deltaTime = Time.deltaTime;

        foreach (FCameraShakeEntry entry in mEntries)
        {
            bool remainsActive = entry.Update(mCamera, deltaTime, ref mOffset);

            if (remainsActive == false)
            {
                mEntriesToRemove.Add(entry);
            }
        }

        foreach (FCameraShakeEntry entry in mEntriesToRemove)
        {
            mEntries.Remove(entry);
        }
        mEntriesToRemove.Clear();
    }

    public void StartShake(Vector3 position, float duration, float frequency, float magnitude)
    {
        float fade, pan;
        ComputeScreenSpaceFadePan(position, out fade, out pan);

        if (fade < FMath.Epsilon)
        {
            return;
        }

        FCameraShakeEntry entry = new FCameraShakeEntryPerlin(duration, frequency, fade * magnitude);
        mEntries.Add(entry);
    }

    public void OnPreCull()
    {
        if (GetComponent<Camera>() == null)
        {
            return;
        }

        GetComponent<Camera>().transform.position += mOffset;
    }

    public void OnPostRender()
    {
        if (GetComponent<Camera>() == null)
        {
            return;
        }

        GetComponent<Camera>().transform.position -= mOffset;
    }

    protected void ComputeScreenSpaceFadePan(Vector3 pos, out float fade, out float pan)
    {
        fade = 1.0f;
        pan = 0.0f;

        Vector3 posCVP = Vector3.zero;
        
        if (FApp.World != null)
        {
            posCVP = FUtil.WorldToCenteredViewportPoint(FApp.World.Camera, pos);
        }
        
        float crvX = posCVP.x;
        float crvY = posCVP.y;

        float maxXY = Mathf.Max(Mathf.Abs(crvX), Mathf.Abs(crvY));

        // Full strength up to 0.5 from center and zero from 1.25; a maxXY of 0.875 gives (1.25 -
        // 0.875) / 0.75 = 0.5. With no world, the point counts as centered.
        fade = Mathf.Clamp((1.25f - maxXY) / 0.75f, 0.0f, 1.0f);
        pan = crvX * 0.75f;
    }
}
