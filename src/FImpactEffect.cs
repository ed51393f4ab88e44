using UnityEngine;

/// <summary>
/// A named impact effect (dust, sparks, debris puffs): a prefab of the prefab pool that is placed
/// where something hits and handed back to the pool after its lifetime.
/// </summary>
public class FImpactEffect
{
    /// <summary>
    /// Seconds a spawned effect stays out before it goes back to the pool.
    /// </summary>
    public const float cLifetime = 3.0f;

    public FImpactEffect(string name)
    {
        Name = name;
    }

    public string Name { get; protected set; }

    public void SpawnAtPosition(Vector3 position, Quaternion rotation)
    {
        GameObject effect = FApp.PrefabPool.GetObject(Name);
        if (effect == null)
        {
            return;
        }

        effect.transform.position = position;
        effect.transform.rotation = rotation;
        FGameUtil.DelayExecute(cLifetime, () => FApp.PrefabPool.ReleaseObject(effect));
    }

    /// <summary>
    /// Spawns with the prefab's own rotation, or with randomRotation turned by a random angle
    /// about the view axis.
    /// </summary>
    public void SpawnAtPosition(Vector3 position, bool randomRotation)
    {
        Quaternion rotation = Quaternion.identity;
        if (randomRotation)
        {
            rotation = Quaternion.AngleAxis(Random.Range(0.0f, 360.0f), Vector3.forward);
        }
        else
        {
            GameObject prefab = FApp.PrefabPool.GetPrefab(Name);
            if (prefab != null)
            {
                rotation = prefab.transform.rotation;
            }
        }
        SpawnAtPosition(position, rotation);
    }
}
