/*
 * Plays an FAnimation on a SpriteRenderer frame by frame in Update, timed from the clip's FPS and
 * a speed multiplier. It reports frame tags, loop ends and clip ends to an IAnimTagResponder. Play
 * picks a start frame and ForcePlay resets all playback state; Update advances time, and NextFrame
 * and CheckTags handle wraparound and tags. Playback halts while the world is paused, and
 * logic-driven clips also halt while logic is paused.
 */
using UnityEngine;

public class FAnimator : MonoBehaviour
{
    public SpriteRenderer SpriteRenderer;

    protected float mLoopWaitTime;
    protected float mTimeBetweenFrames;
    protected float mTimer;
    protected int mLoopCount;
    protected bool mPaused;
    protected float mAnimSpeed = 1.0f;

    public bool Playing
    {
        get { return CurrentAnimation != null; }
    }

    public FAnimation CurrentAnimation { get; private set; }
    public int CurrentFrame { get; private set; }

    public bool Loop { get; set; }

    public IAnimTagResponder TagResponder { get; private set; }

    public int CurrentAnimTypeID { get; set; }

    /// <summary>
    /// Taken fresh from FApp.World on every play and passed with each tag callback.
    /// </summary>
    public int CurrentAnimActionID { get; protected set; }

    public bool FireTags { get; set; }

    public bool LogicDriven { get; set; }

    void Awake()
    {
        if (!SpriteRenderer)
            SpriteRenderer = GetComponent<SpriteRenderer>();
    }

    void OnEnable()
    {
        // ForcePlay resets the speed to 1, so the speed in use is saved and reapplied after
        // restarting from the stored frame.
        if (CurrentAnimation != null)
        {
            float speed = mAnimSpeed;
            ForcePlay(CurrentAnimation, TagResponder, Loop, CurrentFrame);
            SetAnimSpeed(speed);
        }
    }

    public void Play(FAnimation animation, IAnimTagResponder responder, bool loop = true, int? startFrame = null)
    {
        if (animation != null)
        {
            if (startFrame.HasValue == false)
            {
                // Replaying the same looping clip continues from the next frame and wraps around.
                // With 6 frames, frame 2 resumes at 3 and frame 5 at 0; any other case starts at
                // 0.
                if (animation == CurrentAnimation && loop)
                {
                    startFrame = CurrentFrame + 1 < CurrentAnimation.Frames.Length ? CurrentFrame + 1 : 0;
                }
                else
                {
                    startFrame = 0;
                }
            }

            ForcePlay(animation, responder, loop, startFrame.Value);
        }
        else
        {
            Debug.LogWarning("could not find animation: " + name);
        }
    }

    public void ForcePlay(FAnimation animation, IAnimTagResponder responder, bool loop = true, int startFrame = 0)
    {
        if (animation != null)
        {
            Loop = loop;
            CurrentAnimation = animation;
            // Out-of-range starts are clamped: 10 on a 6-frame clip becomes 5, and -3 becomes 0.
            CurrentFrame = Mathf.Min(Mathf.Max(startFrame, 0), CurrentAnimation.Frames.Length - 1);

            // An empty clip gives -1 whatever the start frame (a replay passes the last frame, -1),
            // which clears playback.
            if (CurrentFrame < 0)
            {
                CurrentAnimation = null;
                return;
            }

            if (SpriteRenderer == null)
                SpriteRenderer = GetComponent<SpriteRenderer>();

            SpriteRenderer.sprite = animation.Frames[CurrentFrame];
            CurrentAnimActionID = FApp.World.GetNextActionID();

            TagResponder = responder;

            StopAllCoroutines();

            // Every play resets the speed to 1, so SetAnimSpeed must be called after it.
            mAnimSpeed = 1.0f;

            mLoopCount = 0;
            mLoopWaitTime = 0;
            SyncAnimSpeed();
            mTimer = 0;

            // Tags on the starting frame fire at once.
            CheckTags();

            UnPause();
        }
    }

    public void SetAnimSpeed(float speed)
    {
        mAnimSpeed = speed;
        if (CurrentAnimation != null)
            SyncAnimSpeed();
    }

    protected void SyncAnimSpeed()
    {
        // For example, 12 FPS at speed 2 gives 1/24, about 0.042 seconds per frame.
        mTimeBetweenFrames = 1.0f / CurrentAnimation.FPS / mAnimSpeed;
    }

    /// <summary>
    /// Determines if the animation playing has a specific name.
    /// </summary>
    public bool IsPlaying(string name)
    {
        return CurrentAnimation != null && CurrentAnimation.Name == name;
    }

    public void Stop()
    {
        if (CurrentAnimation == null) return;
        Loop = false;
        // Moving past the last frame with looping off makes the next Update clear the clip. No end
        // tag fires.
        CurrentFrame = CurrentAnimation.Frames.Length;
    }

    public void Pause()
    {
        mPaused = true;
    }
    public void UnPause()
    {
        mPaused = false;
    }
    
    public void Update()
    {
        if (FApp.World == null)
            return;

        if (FApp.World.State == FWorld.GameState.ANIM_PAUSED || FApp.World.State == FWorld.GameState.PAUSED)
            return;

        if (LogicDriven && FApp.World.State == FWorld.GameState.LOGIC_PAUSED)
            return;

        float deltaTime = Time.deltaTime;

        if (Playing == false)
            return;

        if (mPaused == true)
            return;

        // A non-looping clip ends on the Update after it reaches its last frame, and the sprite
        // keeps showing that frame.
        if (Loop == false && CurrentFrame >= CurrentAnimation.Frames.Length - 1)
        {
            CurrentAnimation = null;
            return;
        }

        if (mLoopWaitTime > 0.0f)
        {
            mLoopWaitTime -= deltaTime;
            return;
        }

        // Time accumulates until it reaches the frame interval. The next Update then advances as
        // many whole intervals as have built up and draws only the final frame. For example, at
        // 0.1 s per frame, a stored 0.25 s advances two frames and keeps 0.05 s.
        if(mTimer < mTimeBetweenFrames)
        {
            mTimer += deltaTime;
            return;
        }

        int cachedFrame = CurrentFrame;
        while (mTimer > mTimeBetweenFrames)
        {
            mTimer -= mTimeBetweenFrames;
            NextFrame(CurrentAnimation);
        }

        if (cachedFrame != CurrentFrame)
        {
            SpriteRenderer.sprite = CurrentAnimation.Frames[CurrentFrame];
        }
    }

    protected void NextFrame(FAnimation animation)
    {
        CurrentFrame++;
        if (CurrentFrame >= animation.Frames.Length)
        {
            // Here CurrentFrame equals the frame count, which CheckTags reads as the loop or end
            // point.
            CheckTags();
            if (Loop)
            {
                // A loop restarts at frame 0 after the entry's LoopInterval wait. A one-shot clip
                // stays on its last frame and skips the tag check for it.
                mLoopWaitTime = CurrentAnimation.AnimEntry.LoopInterval;
                CurrentFrame = 0;
                mLoopCount++;
            }
            else
            {
                CurrentFrame = animation.Frames.Length - 1;
                return;
            }
        }

        CheckTags();
    }

    protected void CheckTags()
    {
        if (TagResponder == null)
            return;

        if (CurrentAnimation == null)
            return;

        if (FireTags == false)
            return;

        int numFrames = CurrentAnimation.Frames.Length;
        // check if the animation ended
        // CurrentFrame is one past the last valid player-facing frame
        if (CurrentFrame == numFrames)
        {
            if (Loop)
                TagResponder.FireLoopTag(CurrentAnimActionID);
            else
                TagResponder.FireEndTag(CurrentAnimActionID);
        }
        else
        {
            // The last argument tells the entry whether no loop has completed yet.
            CurrentAnimation.AnimEntry.EvaluateTags(CurrentFrame, numFrames, CurrentAnimActionID, TagResponder, mLoopCount == 0);
        }
    }

    public float GetCurrentAnimLength()
    {
        if (CurrentAnimation == null)
            return 0.0f;

        // Gives the length of one pass at the current speed, without LoopInterval: 8 frames at 0.1
        // s give 0.8 s.
        return mTimeBetweenFrames * CurrentAnimation.Frames.Length;
    }
}
