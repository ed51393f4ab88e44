using System.Collections.Generic;

/// <summary>
/// Finds impact effects by name. An effect exists when the prefab pool has a prefab of that name;
/// each is made once and kept.
/// </summary>
public static class FImpactEffectManager
{
    private static Dictionary<string, FImpactEffect> mEffects = new Dictionary<string, FImpactEffect>();

    /// <summary>
    /// Returns null for an empty name or a name the prefab pool does not know.
    /// </summary>
    public static FImpactEffect GetImpactEffect(string name)
    {
        if (!FCoreUtil.Valid(name))
        {
            return null;
        }

        FImpactEffect effect;
        if (mEffects.TryGetValue(name, out effect))
        {
            return effect;
        }

        if (FApp.PrefabPool == null || FApp.PrefabPool.GetPrefab(name) == null)
        {
            FLog.UnityWarning("No impact effect named '" + name + "'.");
            return null;
        }

        effect = new FImpactEffect(name);
        mEffects.Add(name, effect);
        return effect;
    }
}
