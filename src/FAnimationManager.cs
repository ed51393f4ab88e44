/*
 * Caches sprite animations by unit name and animation entry name, building each one once from a
 * sprite sheet loaded from Resources, and counts lookups per unit. ClearLeastUsedUnits uses those
 * counts to drop whole units until at most twenty remain, then starts counting afresh.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class FAnimationManager
{
    static Dictionary<string, Dictionary<string, FAnimation>> mAnimations = new Dictionary<string, Dictionary<string, FAnimation>>();
    static Dictionary<string, int> mUnitUsages = new Dictionary<string, int>();

    public static FAnimation GetOrCreateAnimation(string unitName, FAnimEntry animEntry)
    {
        Dictionary<string, FAnimation> animations = GetOrCreateUnitDict(unitName);

        // The cache is keyed by entry name, so entries that share a name under one unit all get
        // the clip built from the first of them.
        if (!animations.ContainsKey(animEntry.Name))
        {
            Sprite[] sheet = Resources.LoadAll<Sprite>(string.Format("SpriteSheets/{0}/{1}", unitName, animEntry.SpriteSheet)).ToArray();
            List<Sprite> frames = new List<Sprite>();
            if (sheet.Length > 0)
            {
                // A bound of -1 means the sheet's own first or last sprite. For example, an
                // 8-sprite sheet with FrameStart -1, FrameEnd 3, Loops 2 and Reversed set gives
                // frames 3,2,1,0,3,2,1,0, and tag frames are then clamped to 0..7.
                int frame1 = (animEntry.FrameStart > -1) ? animEntry.FrameStart : 0;
                int frame2 = (animEntry.FrameEnd > -1) ? animEntry.FrameEnd : sheet.Length - 1;

                for (int l = 0; l < animEntry.Loops; l++)
                {
                    if (animEntry.Reversed)
                    {
                        for (int f = frame2; f >= frame1; f--)
                        {
                            frames.Add(sheet[f]);
                        }
                    }
                    else
                    {
                        for (int f = frame1; f <= frame2; f++)
                        {
                            frames.Add(sheet[f]);
                        }
                    }
                }

                animEntry.ClampTagFrames(0, frames.Count - 1);
            }
            // An empty sheet or zero loops yields an empty frame array, which FAnimator treats as
            // nothing to play.
            animations[animEntry.Name] = new FAnimation { Name = animEntry.Name, FPS = animEntry.FPS, Frames = frames.ToArray(), AnimEntry = animEntry };
        }

        if (!mUnitUsages.ContainsKey(unitName))
            mUnitUsages.Add(unitName, 0);

        // Every request counts, including cache hits.
        mUnitUsages[unitName]++;

        return animations[animEntry.Name];
    }

    public static void ClearLeastUsedUnits()
    {
        // Units are removed in ascending order of requests since the last clear. The counts are
        // then discarded, so the next clear ranks only new usage.
        var byValue = mUnitUsages.OrderBy(u => u.Value).ToList();

        while (mAnimations.Count > 20)
        {
            string unit = byValue.ElementAt(0).Key;
            mAnimations.Remove(unit);
            mUnitUsages.Remove(unit);
            byValue.RemoveAt(0);
        }

        mUnitUsages = new Dictionary<string, int>();
    }

    public static FAnimation GetAnimation(string unitName, string anim)
    {
        if (!HasAnimation(unitName, anim))
            return null;

        return GetOrCreateUnitDict(unitName)[anim];
    }

    static Dictionary<string, FAnimation> GetOrCreateUnitDict(string unitName)
    {
        if (!mAnimations.ContainsKey(unitName))
            mAnimations[unitName] = new Dictionary<string, FAnimation>();

        return mAnimations[unitName];
    }

    public static bool HasAnimation(string unitName, string anim)
    {
        return mAnimations.ContainsKey(unitName) && mAnimations[unitName].ContainsKey(anim);
    }
}

public class FAnimation
{
    public string Name { get; set; }
    public int FPS { get; set; }
    public Sprite[] Frames { get; set; }
    public FAnimEntry AnimEntry { get; set; }
}
