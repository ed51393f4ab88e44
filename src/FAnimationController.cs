/*
 * Drives one unit's sprite animation. It resolves an animation type and the current facing through
 * FAnimDef into an FAnimEntry, fetches the cached clip from FAnimationManager, and starts it on an
 * FAnimator component on the GameObject. Requests can also be queued: Update plays the next one
 * only after the animator has stopped, so a looping clip holds the queue until EndCurrentLoop or
 * StopCurrentAnimation ends it. The controller is its own default tag responder and plays sound
 * tags through FApp.SoundManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class FAnimationController : IAnimTagResponder
{
    protected FAnimDef mAnimDef;
    protected FAnimator mAnimator;
    protected FAnimEntry.AnimFacing mFacing = FAnimEntry.AnimFacing.Undefined;

    protected Queue<FAnimStartData> mAnimQueue = new Queue<FAnimStartData>();

    public FAnimationController(string unitName, FAnimDef animDef, GameObject go)
    {
        UnitName = unitName;
        // GO must be assigned before AnimDef, because the AnimDef setter gets or adds the
        // FAnimator on GO.
        GO = go;
        AnimDef = animDef;
        TagResponder = this;
    }

    public string UnitName { get; set; }

    public FAnimEntry.AnimFacing Facing
    {
        get { return mFacing; }
        set { SetFacing(value); }
    }

    public FAnimDef AnimDef
    {
        get { return mAnimDef; }
        set { SetAnimDef(value); }
    }

    public GameObject GO { get; set; }
    public float AnimSpeed { get; protected set; }
    public IAnimTagResponder TagResponder { get; set; }  

    public FAnimator Animator
    {
        get { return mAnimator; }
    }

    public void SetAnimDef(FAnimDef animDef)
    {
        // A null def is ignored, keeping the previous def and its animator.
        if (animDef == null)
            return;

        this.mAnimDef = animDef;

        mAnimator = GO.GetOrCreateComponent<FAnimator>();
    }

    public bool PlayAnim(int animType, bool loop = true, int? startFrame = null, bool fromQueue = false, bool fireTags = true)
    {
        if (GO == null || AnimDef == null || mAnimator == null)
            return false;

        // Replaying the running clip type with the same loop flag counts as a continuation and
        // leaves the queue alone. Any other direct play discards the queued requests.
        bool skipsResetProtection = false;
        if (IsAnimating())
        {
            skipsResetProtection = animType == mAnimator.CurrentAnimTypeID && loop == mAnimator.Loop;
        }

        if (AnimDef.GetAnimSet(animType) == null)
            return false;

        FAnimSet animSet            = AnimDef.GetAnimSet(animType);
        if (animSet == null)
            return false;

        FAnimEntry animEntry        = animSet.GetAnimEntryByFacing(mFacing);
        if (animEntry == null)
            return false;

        FAnimation animation        = FAnimationManager.GetOrCreateAnimation(UnitName, animEntry);

        if (animation == null)
            return false;

        // The queue is cleared only after every lookup has succeeded, so a failed play leaves it
        // intact.
        if (fromQueue == false && HasAnimsInQueue() && skipsResetProtection == false)
        {
            ClearQueue();
        }
        mAnimator.LogicDriven = AnimDef.LogicDriven;
        mAnimator.FireTags = fireTags;

        if (mAnimator.SpriteRenderer != null)
        {
            mAnimator.SpriteRenderer.flipX = animEntry.FlipX;
            mAnimator.SpriteRenderer.flipY = animEntry.FlipY;
        }

        
        // The entry's rotation overwrites the animator's whole local rotation, which resets X and
        // Y to zero.
        mAnimator.transform.localEulerAngles = new Vector3(0.0f, 0.0f, animEntry.Rotation);

        mAnimator.CurrentAnimTypeID = animType;
        mAnimator.Play(animation, TagResponder, loop, startFrame);
        return true;
    }

    public bool HasAnimation(string name)
    {
        // Returns false for names FAnimDefManager does not know (a negative ID), for types missing
        // from this def, or when the current facing has no entry.
        int animType = FAnimDefManager.GetAnimTypeID(name);
        if (animType < 0)
            return false;

        if (AnimDef.GetAnimSet(animType) == null)
            return false;

        FAnimEntry animEntry = AnimDef.GetAnimSet(animType).GetAnimEntryByFacing(mFacing);
        if (animEntry == null)
            return false;


        return true;
    }

    public bool QueueAnim(int animType, bool loop = true, int? startFrame = null)
    {
        if (GO == null || AnimDef == null)
            return false;

        // Only the type is checked here. The facing entry and the clip are resolved when the
        // request is dequeued, and a request that fails then is discarded.
        if (AnimDef.GetAnimSet(animType) == null)
            return false;

        mAnimQueue.Enqueue(new FAnimStartData { AnimType = animType, Loop = loop, StartFrame = startFrame });

        return true;
    }

    public bool HasAnimsInQueue()
    {
        return mAnimQueue.Count > 0;
    }

    public void ClearQueue()
    {
        mAnimQueue.Clear();
    }

    /// <summary>
    /// Sets the facing direction and refreshes animation if one is active.
    /// </summary>
    /// <param name="force">If true, refresh even if this direction is already set</param>
    public void SetFacing(FAnimEntry.AnimFacing facing, bool force = false)
    {
        // Replays the current type from the current frame, so the new facing's entry, flips and
        // rotation take effect without restarting. For example, switching facing on frame 4
        // resumes the other entry at frame 4, clamped to its length. Because the type and loop
        // flag are unchanged, the queue is kept.
        bool refreshNeeded = mFacing != facing || force;
        mFacing = facing;

        if (refreshNeeded
            && mAnimator != null
            && mAnimator.CurrentAnimTypeID >= 0
            && mAnimator.Playing)
        {
            PlayAnim(mAnimator.CurrentAnimTypeID, mAnimator.Loop, mAnimator.CurrentFrame, fireTags: mAnimator.FireTags);
        }
    }

    public bool IsAnimating()
    {
        if (mAnimator == null)
            return false;

        return mAnimator.Playing;
    }

    public void EndCurrentLoop()
    {
        if (mAnimator != null && mAnimator.Playing)
        {
            mAnimator.Loop = false;
        }
    }

    public void StopCurrentAnimation()
    {
        if (mAnimator != null && mAnimator.Playing)
        {
            mAnimator.Stop();
        }
    }

    public void Update(float deltaTime)
    {
        // Starts at most one queued request per call. Queued plays pass fromQueue, so they do not
        // clear the rest of the queue.
        if (mAnimator != null && IsAnimating() == false && mAnimQueue.Count > 0)
        {
            FAnimStartData animData = mAnimQueue.Dequeue();
            PlayAnim(animData.AnimType, animData.Loop, animData.StartFrame, fromQueue: true);
        }
    }

    public void FireEndTag(int actionID)
    {
    }

    public void FireLoopTag(int actionID)
    {
    }

    public void FireTag(FAnimTag tag, int actionID)
    {
        switch (tag.TagType)
        {
            case AnimTagTypes.Sound:
                FAnimTagSound soundTag = tag as FAnimTagSound;
                if (soundTag != null)
                {
                    // The voice-over sound set takes precedence, and the plain set is the fallback
                    // when it is empty.
                    string soundSet = !string.IsNullOrEmpty(soundTag.SoundSetNameVO) ? soundTag.SoundSetNameVO : soundTag.SoundSetName;
                    if (!string.IsNullOrEmpty(soundSet))
                    {
                        FApp.SoundManager.PlaySoundSet(soundSet);
                    }
                }
                break;
        }
    }
}
