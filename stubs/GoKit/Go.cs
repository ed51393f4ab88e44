// Replaces GoKit's Go (the tweening library), with the maker's additions: killAllAbstractTweensWithTarget
// and HandleFWorldUpdate, which advances the TimeScaleIndependentFixedUpate tweens on the world's
// game clock. Go lives on its own GameObject and advances the other tweens in its Update,
// LateUpdate and FixedUpdate, each by its update type.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs every tween: starts them, advances them each frame and drops them when done or killed.
/// </summary>
public class Go : MonoBehaviour
{
    private static Go mInstance;

    protected List<AbstractGoTween> mTweens = new List<AbstractGoTween>();

    /// <summary>
    /// The one Go, made (and kept across scene loads) on first use.
    /// </summary>
    public static Go instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject go = new GameObject("GoKit");
                DontDestroyOnLoad(go);
                mInstance = go.AddComponent<Go>();
            }
            return mInstance;
        }
    }

    /// <summary>
    /// Starts a tween of the target's properties.
    /// </summary>
    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        GoTween tween = new GoTween(target, duration, config);
        addTween(tween);
        return tween;
    }

    public static void addTween(AbstractGoTween tween)
    {
        if (!instance.mTweens.Contains(tween))
        {
            instance.mTweens.Add(tween);
        }
    }

    /// <summary>
    /// Stops every tween on the target where it stands, without calling onComplete.
    /// </summary>
    public static void killAllTweensWithTarget(object target)
    {
        foreach (AbstractGoTween tween in instance.mTweens)
        {
            if (ReferenceEquals(tween.mTarget, target))
            {
                tween.mIsDone = true;
            }
        }
        instance.mTweens.RemoveAll(tween => tween.mIsDone);
    }

    /// <summary>
    /// The maker's name for killAllTweensWithTarget: every kind of tween is a GoTween here.
    /// </summary>
    public static void killAllAbstractTweensWithTarget(object target)
    {
        killAllTweensWithTarget(target);
    }

    /// <summary>
    /// Advances the TimeScaleIndependentFixedUpate tweens by the world's game-clock step.
    /// </summary>
    public void HandleFWorldUpdate(float deltaTime)
    {
        UpdateTweens(GoUpdateType.TimeScaleIndependentFixedUpate, deltaTime);
    }

    public void Update()
    {
        UpdateTweens(GoUpdateType.Update, Time.deltaTime);
    }

    public void LateUpdate()
    {
        UpdateTweens(GoUpdateType.LateUpdate, Time.deltaTime);
    }

    public void FixedUpdate()
    {
        UpdateTweens(GoUpdateType.FixedUpdate, Time.fixedDeltaTime);
    }

    protected void UpdateTweens(GoUpdateType updateType, float deltaTime)
    {
        // A copy, since completion handlers start and kill tweens.
        foreach (AbstractGoTween tween in mTweens.ToArray())
        {
            if (tween.mUpdateType == updateType && !tween.mIsDone)
            {
                tween.Tick(deltaTime);
            }
        }
        mTweens.RemoveAll(tween => tween.mIsDone);
    }
}
