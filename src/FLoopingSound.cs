/*
 * Keeps one looping sound playing through a single audio helper while counting how many users want
 * it, and restarts the helper when the effect volume changes.
 */
using UnityEngine;

public class FLoopingSound
{
    protected string mSoundName = string.Empty;
    
    public FLoopingSound(string soundName)
    {
        mSoundName = soundName;
        // Init zeroes the count; callers raise it with IncrementNumPlaying.
        Init();
        FApp.SoundManager.EffectVolumeChangedAction += VolumeChanged;
    }
    
    public FAudioHelper AudioHelper { get; protected set; }

    public int NumPlaying { get; protected set; }
    
    protected void Init()
    {
        AudioHelper = FApp.SoundManager.PlaySoundSet(mSoundName, 1f, 1f, true, false);
        NumPlaying = 0;
    }
    
    public void IncrementNumPlaying()
    {
        NumPlaying++;
    }
    
    public void DecrementNumPlaying()
    {
        NumPlaying--;
    }
    
    public void ReleaseHelper()
    {
        if(AudioHelper == null) return;
        
        AudioHelper.StopAllCoroutines();
        AudioHelper.Release();
        AudioHelper = null;
    }
    
    protected void VolumeChanged(float volume)
    {
        // A loop let go by StopAllLoopingSounds keeps its count but has no helper; it stays stopped.
        if(AudioHelper == null) return;
        ReleaseHelper();
        if(NumPlaying <= 0) return;
        // Init resets the count to zero, so it is saved and restored around the restart.
        int numPlaying = NumPlaying;
        Init();
        NumPlaying = numPlaying;
    }
}
