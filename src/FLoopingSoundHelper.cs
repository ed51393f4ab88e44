/*
 * Shares one FLoopingSound per sound name and reference-counts its users, so several callers can
 * start and stop the same loop independently.
 */
using UnityEngine;
using System.Collections.Generic;

public class FLoopingSoundHelper
{
    protected Dictionary<string, FLoopingSound> mSounds = new Dictionary<string, FLoopingSound>();
    
    public FLoopingSoundHelper()
    {
    }
    
    // API ------------------------------------------------------------------------
    
    public void PlayLoopingSound(string soundName)
    {
        // The first request creates and starts the loop; later requests only add to its count.
        if(!mSounds.ContainsKey(soundName))
            mSounds[soundName] = new FLoopingSound(soundName);
        mSounds[soundName].IncrementNumPlaying();
    }
    
    //--------------------------------------------------------------------------
    public void StopLoopingSound(string soundName)
    {
        if(!mSounds.ContainsKey(soundName))
            return;
        if(mSounds[soundName] != null)
        {
            mSounds[soundName].DecrementNumPlaying();
            // E.g. two plays then one stop leave a count of 1 and the loop running; the second
            // stop releases the helper and removes the entry.
            if(mSounds[soundName].NumPlaying <= 0)
            {
                mSounds[soundName].ReleaseHelper();
                mSounds.Remove(soundName);
            }
        }
    }
    
    //--------------------------------------------------------------------------
    public bool IsPlaying(string soundName)
    {
        // True while any user holds the name, since entries are removed when their count reaches
        // zero.
        return mSounds.ContainsKey(soundName);
    }

    //--------------------------------------------------------------------------
    public void StopAllLoopingSounds()
    {
        foreach (FLoopingSound sound in mSounds.Values)
        {
            sound.ReleaseHelper();
        }

        // Clears every entry regardless of its count.
        mSounds.Clear();
    }
}
