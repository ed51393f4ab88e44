/*
 * Defines one weapon prototype. Init sets defaults, and LoadXml overrides them from an XML
 * element's attributes and collects Require children into a requirement list. Name and Prefab are
 * mandatory, and loading stops with false when either is missing. CheckRequirements evaluates that
 * list against FApp.PlayerStats; FProtoUnit.GetProtoWeapon uses it to decide whether an alternate
 * may replace a unit's base weapon. FProtoWeaponManager creates and stores instances keyed by
 * Name.
 */
using UnityEngine;

using System.Xml;
using System.Collections.Generic;

public class FProtoWeapon
{
    public static string cDefaultImpactFX = "RockImpact";

    public FProtoWeapon()
    {
        Init();
    }

    public string Name { get; protected set; }
    public string Visual { get; protected set; }
    public string PrefabName { get; protected set; }
    public float Cooldown { get; protected set; }
    public string Type { get; protected set; }
    public int Knockback { get; protected set; }
    public int Damage { get; protected set; }
    public int Range { get; protected set; }
    public int Speed { get; protected set; }
    public string Sound { get; protected set; }

    public bool SingleAxis { get; protected set; }  // Keep this weapon movement on a single axis only.

    public string AmmoResource { get; protected set; }  // Weapon QuestResource that will be spent each time the weapon damages a target.
    /// <summary>
    /// True whenever AmmoResource is non-empty.
    /// </summary>
    public bool HasAmmoResource { get { return !string.IsNullOrEmpty(AmmoResource); } }
    public string ImpactFX { get; protected set; }  // FX 'name' that will be created on impact.

    public bool CanTargetGround { get; protected set; }

    public string AttackAnimOverride { get; protected set; }

    public bool OnlyDamageTarget { get; protected set; }

    public int ChargeRange { get; protected set; }

    public string SwitchToWeaponAfterUse { get; protected set; }

    public float StunTime { get; protected set; }

    public float CritChance { get; protected set; }

    public int CritMultiplier { get; protected set; }

    public float AttackSpeedMultiplier { get; protected set; }

    public string IconOverride { get; protected set; }

    /// <summary>
    /// Created on the first accepted Require child, so null means the weapon has no requirements.
    /// </summary>
    public List<FPlayerStatsRequirement> Requirements { get; protected set; }

    /// <summary>
    /// Damage, CritMultiplier and AttackSpeedMultiplier start at 1 and every other number at 0.
    /// Requirements is left as it is.
    /// </summary>
    public void Init()
    {
        Name = string.Empty;
        Visual = string.Empty;
        PrefabName = string.Empty;
        Cooldown = 0.0f;
        Type = string.Empty;
        Knockback = 0;
        Damage = 1;
        Range = 0;
        Speed = 0;
        Sound = string.Empty;

        SingleAxis = false;
        AmmoResource = string.Empty;
        ImpactFX = string.Empty;
        CanTargetGround = false;
        AttackAnimOverride = string.Empty;
        OnlyDamageTarget = false;
        ChargeRange = 0;
        StunTime = 0;
        CritChance = 0f;
        CritMultiplier = 1;
        AttackSpeedMultiplier = 1f;
        SwitchToWeaponAfterUse = string.Empty;
        IconOverride = string.Empty;
    }

    public bool LoadXml(XmlElement root)
    {
        Name = root.GetAttrib("Name", Name);
        if (string.IsNullOrEmpty(Name))
        {
            FLog.UnityError("ProtoWeapon missing Name.");
            return false;
        }

        Visual = root.GetAttribute("Visual", Visual);
        // An invalid Visual falls back to the weapon's Name.
        if (!FCoreUtil.Valid(Visual))
        {
            Visual = Name;
        }

        PrefabName = root.GetAttrib("Prefab", PrefabName);
        if(string.IsNullOrEmpty(PrefabName))
        {
            FLog.UnityError("ProtoWeapon '" + Name +"' missing PrefabName.");
            return false;
        }

        Cooldown = root.GetAttrib("Cooldown", Cooldown);
        Type = root.GetAttrib("Type", Type);
        Knockback = root.GetAttrib("Knockback", Knockback);
        Damage = root.GetAttrib("Damage", Damage);
        // Sound, Range, Speed and SingleAxis are read against fixed defaults instead of the values
        // already held.
        Sound = root.GetAttrib("Sound", string.Empty);
        Range = root.GetAttrib("Range", 0);
        Speed = root.GetAttrib("Speed", 0);
        SingleAxis = root.GetAttrib("SingleAxis", false);
        AmmoResource = root.GetAttrib("AmmoResource", AmmoResource);
        ImpactFX = root.GetAttrib("ImpactFX", ImpactFX);
        CanTargetGround = root.GetAttrib("CanTargetGround", CanTargetGround);
        AttackAnimOverride = root.GetAttrib("AttackAnimOverride", AttackAnimOverride);
        OnlyDamageTarget = root.GetAttrib("OnlyDamageTarget", OnlyDamageTarget);
        ChargeRange = root.GetAttrib("ChargeRange", ChargeRange);
        SwitchToWeaponAfterUse = root.GetAttrib("SwitchToWeaponAfterUse", SwitchToWeaponAfterUse);
        StunTime = root.GetAttrib("StunTime", StunTime);
        CritChance = root.GetAttrib("CritChance", CritChance);
        CritMultiplier = root.GetAttrib("CritMultiplier", CritMultiplier);
        AttackSpeedMultiplier = root.GetAttrib("AttackSpeedMultiplier", AttackSpeedMultiplier);
        IconOverride = root.GetAttrib("IconOverride", IconOverride);

        // Only Require children are read; other elements and non-element nodes are ignored. A
        // requirement that is null or not an FPlayerStatsRequirement is dropped.
        foreach (XmlNode node in root.ChildNodes)
        {
            if (node.NodeType != XmlNodeType.Element)
                continue;

            var element = (XmlElement)node;
            if (element.Name == "Require")
            {
                var requirement = FRequirement<FPlayerStats>.CreateFromXml(element, FApp.PlayerStats) as FPlayerStatsRequirement;
                if (requirement != null)
                {
                    if (Requirements == null)
                    {
                        Requirements = new List<FPlayerStatsRequirement>();
                    }
                    Requirements.Add(requirement);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Gives false when FApp.PlayerStats is missing, even with no requirements. Otherwise true only
    /// if each requirement evaluates true, stopping at the first failure; a null list passes.
    /// </summary>
    public bool CheckRequirements()
    {
        if (FApp.PlayerStats == null)
        {
            return false;
        }

        if (Requirements != null)
        {
            for (int i = 0, iEnd = Requirements.Count; i < iEnd; ++i)
            {
                var requirement = Requirements[i];
                bool success = requirement.Evaluate(FApp.PlayerStats);
                if (!success)
                {
                    return false;
                }
            }
        }

        return true;
    }
}
