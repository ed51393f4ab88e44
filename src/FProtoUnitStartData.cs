/*
 * Serializable per-placement record for spawning a unit in a level: which prototype by name,
 * where, facing, patrol points, and overrides such as price and loot table. XmlInclude lets
 * XmlSerializer read and write the door and dropped-loot subclasses through the base type.
 * Free-form editor properties live in two parallel arrays, read back by GetObjectProperty and by
 * the trigger helpers that split its comma lists. GetProtoUnit looks the prototype up again
 * through FApp.ProtoUnitManager on every access.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

// Start data defined in a map file for spawning ProtoUnits in levels.
[XmlInclude(typeof(FProtoDoorStartData))]
[XmlInclude(typeof(FProtoDroppedLootStartData))]
[System.Serializable]
public class FProtoUnitStartData
{
    public FProtoUnitStartData()
    {
        ProtoUnit = null;
        Position = FPoint2.invalid;
        Name = string.Empty;
        Facing = 0;
        PatrolPoints.Clear();
        ProtoCollectible = string.Empty;
        PurchasePrice = 0;
        LootTableOverride = string.Empty;
        IsFanfareReveal = false;
        DoFanfare = false;
        World = string.Empty;
        Room = string.Empty;
    }

    // Basic actor settings.
    public string ProtoUnit { get; set; }
    public FPoint2 Position { get; set; }
    public string Name { get; set; }
    public FAnimEntry.AnimFacing Facing { get; set; }
    /// <summary>
    /// Null when ProtoUnit is invalid, when the manager does not exist yet, or when no unit has
    /// that exact, case-sensitive name.
    /// </summary>
    public FProtoUnit GetProtoUnit
    {
        get
        {
            if (!FCoreUtil.Valid(ProtoUnit))
            {
                return null;
            }

            if (FApp.ProtoUnitManager == null)
            {
                return null;
            }

            return FApp.ProtoUnitManager.GetProtoUnit(ProtoUnit);
        }
    }

    // Key-Value pairs read from File Editor, to be -passed- to Actor instances.
    public string[] PropertyKeys { get; set; }
    /// <summary>
    /// Parallel to PropertyKeys: the value at index i belongs to the key at index i.
    /// </summary>
    public object[] PropertyValues { get; set; }

    public List<string> PatrolPoints { get { return mPatrolPoints; } }
    /// <summary>
    /// PatrolPoints has no setter and exposes this list by reference, so callers fill it in place.
    /// </summary>
    protected List<string> mPatrolPoints = new List<string>();

    public string ProtoCollectible { get; set; }

    public int PurchasePrice { get; set; }

    public string LootTableOverride { get; set; }

    public bool IsFanfareReveal { get; set; }

    public bool DoFanfare { get; set; }

    public string World { get; set; }
    public string Room { get; set; }

    /// <summary>
    /// Returns the value of the first key equal to propName, converting it with Convert.ChangeType
    /// when it is not already a T. Example: a stored string "5" read as int gives 5. Missing arrays
    /// or a missing key give default(T) for value types and null for reference types. A value that
    /// cannot convert throws.
    /// </summary>
    public T GetObjectProperty<T>(string propName)
    {
        object retVal = default(T);

        if (PropertyKeys == null || PropertyValues == null)
        {
            return (T)retVal;
        }

        // Find the key, break.
        int i = 0;
        foreach (string k in PropertyKeys)
        {
            if (k == propName)
            {
                // A key whose index is past the end of PropertyValues throws, so both arrays must
                // keep the same length.
                retVal = PropertyValues[i];
                break;
            }
            ++i;
        }

        if (retVal is T)
        {
            return (T)retVal;
        }

        return (T)System.Convert.ChangeType(retVal, typeof(T));
    }

    public string[] GetTriggerUnits()
    {
        var triggerUnitProperty = GetObjectProperty<string>("TriggerUnit");
        if (!FCoreUtil.Valid(triggerUnitProperty))
        {
            return null;
        }

        // Empty pieces are dropped but spaces are kept: "A,,B" gives A and B, while "A, B" gives A
        // and " B". An absent property gives null, not an empty array.
        return triggerUnitProperty.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
    }

    public string[] GetTriggerMessages()
    {
        var messageProperty = GetObjectProperty<string>("TriggerMessage");
        if (!FCoreUtil.Valid(messageProperty))
        {
            return null;
        }

        return messageProperty.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// True only when ProtoCollectible names a collectible that FApp.ProtoCollectibleManager finds.
    /// </summary>
    public bool IsSecret()
    {
        if (!FCoreUtil.Valid(ProtoCollectible))
        {
            return false;
        }

        var protoCollectible = FApp.ProtoCollectibleManager.GetProtoCollectible(ProtoCollectible);
        if(protoCollectible == null)
        {
            return false;
        }

        return true;
    }
}

/// <summary>
/// Door placement adds lock, close-on-spawn and unlock-persistence flags, all starting false.
/// </summary>
[System.Serializable]
public class FProtoDoorStartData : FProtoUnitStartData
{
    public FProtoDoorStartData()
    {
        Locked = false;
        CloseOnSpawn = false;
        UnlockPersists = false;
    }

    public bool Locked { get; set; }
    public bool CloseOnSpawn { get; set; }

    public bool UnlockPersists { get; set; }
}

/// <summary>
/// Dropped-loot placement records where the loot came from; PositionSpawnedFrom starts invalid.
/// </summary>
[System.Serializable]
public class FProtoDroppedLootStartData : FProtoUnitStartData
{
    public FProtoDroppedLootStartData()
    {
        IsDroppedLoot = false;
        PositionSpawnedFrom = FPoint2.invalid;
        AutoAwardToPlayer = false;
    }

    public bool IsDroppedLoot { get; set; }

    public FPoint2 PositionSpawnedFrom { get; set; }

    public bool AutoAwardToPlayer { get; set; }
}
