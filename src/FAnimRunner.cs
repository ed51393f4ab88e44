using UnityEngine;

/// <summary>
/// Runs an FAnimDef on its game object: given a definition it plays the definition's type 0
/// ("Idle"), or the type PlayAnimType asks for, in a loop, advancing the frames at the entry's
/// FPS and firing each frame's tags at TagResponder, and the loop tag each time it starts over.
/// </summary>
public class FAnimRunner : MonoBehaviour
{
    protected FAnimDef mAnimDef;
    protected int mAnimTypeID = -1;
    protected int mActionID = -1;
    protected int mFrame = -1;
    protected int mNumFrames;
    protected float mTimer;
    protected bool mFirstLoop;

    public FAnimDef AnimDef
    {
        get { return mAnimDef; }
        set
        {
            mAnimDef = value;
            PlayAnimType(0);
        }
    }

    public FAnimEntry AnimEntry { get; protected set; }

    public IAnimTagResponder TagResponder { get; set; }

    public int GetCurrentAnimTypeID()
    {
        return mAnimTypeID;
    }

    public int GetCurrentAnimActionID()
    {
        return mActionID;
    }

    public void SetCurrentAnimActionID(int actionID)
    {
        mActionID = actionID;
    }

    /// <summary>
    /// Null when the definition has no entry for the type.
    /// </summary>
    public FAnimState PlayAnimType(int animType)
    {
        AnimEntry = mAnimDef != null ? mAnimDef.SelectForType(animType, null) : null;
        mAnimTypeID = AnimEntry != null ? animType : -1;
        mNumFrames = AnimEntry != null ? FAnimationManager.GetOrCreateAnimation(mAnimDef.Name, AnimEntry).Frames.Length : 0;
        mFrame = -1;
        mTimer = 0f;
        mFirstLoop = true;
        return AnimEntry != null ? new FAnimState() : null;
    }

    void Update()
    {
        if (AnimEntry == null || mNumFrames <= 0 || AnimEntry.FPS <= 0)
        {
            return;
        }

        // The first update shows frame 0, so a responder set after the definition hears its tags.
        if (mFrame < 0)
        {
            mFrame = 0;
            AnimEntry.EvaluateTags(mFrame, mNumFrames, mActionID, TagResponder, mFirstLoop);
            return;
        }

        mTimer += Time.deltaTime;
        float timeBetweenFrames = 1f / AnimEntry.FPS;
        while (mTimer >= timeBetweenFrames)
        {
            mTimer -= timeBetweenFrames;
            mFrame++;
            if (mFrame >= mNumFrames)
            {
                mFrame = 0;
                mFirstLoop = false;
                if (TagResponder != null)
                {
                    TagResponder.FireLoopTag(mActionID);
                }
            }
            AnimEntry.EvaluateTags(mFrame, mNumFrames, mActionID, TagResponder, mFirstLoop);
        }
    }
}
