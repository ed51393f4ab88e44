/*
 * Drives one AudioSource as a reusable sound player. PlayAtPoint or PlayAtGameObject sets the
 * clip, volume, pitch, looping and screen-space fade range. Either one plays only when volume is
 * above FMath.Epsilon, and can schedule Release for just after the clip ends. While the source
 * plays, Update follows the tracked GameObject and recomputes fade and pan. FadeIn, FadeOut and
 * SetVolume each stop all coroutines first, which also cancels a pending self-release. Release
 * hands the helper to FApp.SoundManager, and OnReleaseObject restores the AudioSource defaults.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class FAudioHelper : MonoBehaviour
{
    public GameObject TrackGameObject { get; set; }
    /// <summary>
    /// Points that together place this sound; ComputeFadePan blends them and sends the fade to this
    /// entry's SetVolume, not to the AudioSource volume.
    /// </summary>
    public PositionalExistSoundEntry mPositionalExist;

    protected float mBaseVolume = 1.0f;
    protected bool mInWorld = true;
    /// <summary>
    /// Centered-viewport distances where fading begins (mStartFadePct) and where the sound reaches
    /// silence (mEndFadePct); the play methods set them from their attenuate-distance arguments.
    /// </summary>
    protected float mStartFadePct = 1.0f;
    protected float mEndFadePct = 1.5f;

    private void Start() { }

    /// <summary>
    /// Each frame the remaining-time ratio drops from 1 toward 0, is smoothed, and scales
    /// baseVolume. The source is then stopped, so a fadeTime of zero or less stops it at once.
    /// </summary>
    protected IEnumerator DoFadeOut(float baseVolume, float fadeTime, bool releaseWhenDone)
    {
        float fadeTimeRemaining = fadeTime;
        while (fadeTimeRemaining > 0)
        {
            float ratio = fadeTimeRemaining / fadeTime;
            ratio = FMath.smoothstep(ratio);
            GetComponent<AudioSource>().volume = ratio * baseVolume;
            fadeTimeRemaining -= Time.deltaTime;
            yield return null;
        }

        GetComponent<AudioSource>().Stop();
        if (releaseWhenDone)
        {
            Release();
        }
    }

    /// <summary>
    /// After waiting startDelayTime, plays and raises the volume toward targetVolume using one
    /// minus the smoothed remaining ratio, the mirror of DoFadeOut.
    /// </summary>
    protected IEnumerator DoFadeIn(float targetVolume, float fadeTime, float startDelayTime)
    {
        // Make sure the player doesn't jank the volume up after starting the sound
        // but before the start delay has completed by stopping the sound immediately.
        if (startDelayTime > 0)
        {
            GetComponent<AudioSource>().Stop();
        }

        float delayTimeRemaining = startDelayTime;
        while (delayTimeRemaining > 0)
        {
            delayTimeRemaining -= Time.deltaTime;
            yield return null;
        }

        GetComponent<AudioSource>().Play();
        float fadeTimeRemaining = fadeTime;
        while (fadeTimeRemaining > 0)
        {
            float ratio = fadeTimeRemaining / fadeTime;
            ratio = FMath.smoothstep(ratio);
            GetComponent<AudioSource>().volume = (1.0f - ratio) * targetVolume;
            fadeTimeRemaining -= Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// StopAllCoroutines cancels any fade or pending WaitThenRelease, so a reused helper is not
    /// faded or released by its previous use.
    /// </summary>
    public void OnReleaseObject()
    {
        GetComponent<AudioSource>().Stop();
        GetComponent<AudioSource>().clip = null;
        GetComponent<AudioSource>().pitch = 1.0f;
        GetComponent<AudioSource>().volume = 1.0f;
        GetComponent<AudioSource>().loop = false;
        TrackGameObject = null;
        StopAllCoroutines();
    }

    /// <summary>
    /// Pan is reset to center before ComputeFadePan, so a sound that is not in world plays
    /// centered. A volume at or below FMath.Epsilon skips Play, but selfDestruct still schedules
    /// Release.
    /// </summary>
    public void PlayAtPoint(AudioClip clip, Vector3 position, float volume, float pitch, bool looping = false, bool selfDestruct = true, bool inWorld = false, float minAttenuateDistance = 1f, float maxAttenuateDistance = 1.5f)
    {
        transform.position = position;
        GetComponent<AudioSource>().clip = clip;
        GetComponent<AudioSource>().volume = volume;
        GetComponent<AudioSource>().pitch = pitch;
        GetComponent<AudioSource>().loop = looping;
        GetComponent<AudioSource>().panStereo = 0.0f;

        mBaseVolume = volume;
        mInWorld = inWorld;
        mStartFadePct = minAttenuateDistance;
        mEndFadePct = maxAttenuateDistance;

        if (volume > FMath.Epsilon)
        {
            ComputeFadePan();
            GetComponent<AudioSource>().Play();
        }

        if (selfDestruct)
        {
            StartCoroutine(WaitThenRelease());
        }
    }

    /// <summary>
    /// Same setup as PlayAtPoint, except the position comes from parentGO, which Update copies
    /// while the source plays.
    /// </summary>
    public void PlayAtGameObject(AudioClip clip, GameObject parentGO, float volume, float pitch, bool looping = false, bool selfDestruct = true, bool inWorld = false, float minAttenuateDistance = 1f, float maxAttenuateDistance = 1.5f)
    {
        TrackGameObject = parentGO;

        GetComponent<AudioSource>().clip = clip;
        GetComponent<AudioSource>().volume = volume;
        GetComponent<AudioSource>().pitch = pitch;
        GetComponent<AudioSource>().loop = looping;
        GetComponent<AudioSource>().panStereo = 0.0f;

        mBaseVolume = volume;
        mInWorld = inWorld;
        mStartFadePct = minAttenuateDistance;
        mEndFadePct = maxAttenuateDistance;

        if (volume > FMath.Epsilon)
        {
            ComputeFadePan();
            GetComponent<AudioSource>().Play();
        }

        if (selfDestruct)
        {
            StartCoroutine(WaitThenRelease());
        }
    }

    /// <summary>
    /// Cancels any fade and any scheduled self-release, and restarts playback if the source had
    /// stopped.
    /// </summary>
    public void SetVolume(float volume)
    {
        StopAllCoroutines();
        if (!GetComponent<AudioSource>().isPlaying)
        {
            GetComponent<AudioSource>().Play();
        }
        GetComponent<AudioSource>().volume = volume;
    }

    /// <summary>
    /// Starts from the current volume, so a fade-out begun mid-fade-in continues from that level.
    /// </summary>
    public void FadeOut(float fadeTime, bool releaseWhenDone)
    {
        StopAllCoroutines();
        StartCoroutine(DoFadeOut(GetComponent<AudioSource>().volume, fadeTime, releaseWhenDone));
    }

    public void FadeIn(float fadeTime, float targetVolume, float startDelayTime)
    {
        StopAllCoroutines();
        // Make sure the player doesn't jank the volume up after starting the sound
        // but before the start delay has completed by stopping the sound immediately.
        if (startDelayTime > 0)
        {
            GetComponent<AudioSource>().Stop();
        }


        StartCoroutine(DoFadeIn(targetVolume, fadeTime, startDelayTime));
    }

    public void Release()
    {
        FApp.SoundManager.ReleaseHelper(this);
    }

    protected IEnumerator WaitThenRelease()
    {
        // Waits one clip length plus 0.1 seconds; a looping clip is still released after one
        // length.
        float waitTime = GetComponent<AudioSource>().clip.length + 0.1f;
        yield return new WaitForSeconds(waitTime);
        Release();
    }

    public void Update()
    {
        if (!GetComponent<AudioSource>().isPlaying)
        {
            return;
        }

        if (TrackGameObject != null)
        {
            transform.position = TrackGameObject.transform.position;
        }
        ComputeFadePan();
    }

    /// <summary>
    /// Takes the larger of abs(x) and abs(y) at the centered viewport point. Fade is 1 up to
    /// mStartFadePct and falls linearly to 0 at mEndFadePct; with 1 and 1.5, a maxXY of 1.25 gives
    /// (1.5 - 1.25) / 0.5 = 0.5. With no world, fade is 1 and pan and distance are 0.
    /// </summary>
    protected void ComputeScreenSpaceFadePan(Vector3 pos, out float fade, out float pan, out float distSS)
    {
        fade = 1.0f;
        pan = 0.0f;
        distSS = 0.0f;

        if (FApp.World == null)
        {
            return;
        }

        Vector3 posCVP = FUtil.WorldToCenteredViewportPoint(FApp.World.Camera, pos);
        float x = posCVP.x;
        float y = posCVP.y;

        distSS = Mathf.Sqrt((x * x) + (y * y));

        float maxXY = Mathf.Max(Mathf.Abs(x), Mathf.Abs(y));

        fade = Mathf.Clamp((mEndFadePct - maxXY) / (mEndFadePct - mStartFadePct), 0.0f, 1.0f);
        // Pan follows horizontal position at three-quarter strength, so x = 0.4 gives 0.3.
        pan = x * 0.75f;
    }

    /// <summary>
    /// Acts only for sounds in world that have at least one positional point; otherwise fade and
    /// pan keep their last values.
    /// </summary>
    protected void ComputeFadePan()
    {
        if (mInWorld)
        {
            float newFade = 0.0f;
            float newPan = 0.0f;

            if (mPositionalExist != null && mPositionalExist.Positions.Count > 0)
            {
                // combine the fade and pan of all positional existence points... 
                float totalWeight = 0.0f;
                for (int i = 0; i < mPositionalExist.Positions.Count; i++)
                {
                    float itemFade = 1.0f;
                    float itemPan = 0.0f;
                    float itemDistSS = 0.01f;
                    ComputeScreenSpaceFadePan(mPositionalExist.Positions[i], out itemFade, out itemPan, out itemDistSS);
                    itemDistSS = Mathf.Max(itemDistSS, 0.01f);		// don't divide by zero
                    float weight = 1.0f / itemDistSS;		// we want the closest items to have the strongest influence, so use the inverse of the screen space distance as the weight
                    newFade += (itemFade * weight);
                    newPan += (itemPan * weight);
                    totalWeight += weight;
                }

                // normalize the result to account for adding up the weighted contributions...
                newFade /= totalWeight;
                // Weights 10 (distance 0.1) and 2 (distance 0.5) with fades 1 and 0 give a fade of
                // 10 / 12, about 0.83.
                newPan /= totalWeight;

                // apply the result as our new fade and pan state...
                mPositionalExist.SetVolume(newFade);
                GetComponent<AudioSource>().panStereo = newPan;
            }
        }
    }

    /// <summary>
    /// Raises an assertion failure for any destroy while FPluginRelay.IsAppShuttingDown is false.
    /// </summary>
    public void OnDestroy()
    {
        if (FPluginRelay.IsAppShuttingDown)
        {
            return;
        }

        FAssert.Fail("AudioHelper is being destroyed before app shutdown!");
    }
}
