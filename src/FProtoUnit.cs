/*
 * Defines the prototype of an in-game unit. Init sets defaults, then LoadXml overrides them
 * attribute by attribute and reads child elements from one XML element. A unit is identified by a
 * numeric ID from its loader and by a Name that also becomes its base tag, and its tags are a set
 * of IDs resolved through FTagManager. Requirement lists and alternate weapons stay null until
 * their first entry, so null means none. At run time the Check methods evaluate requirements
 * against FApp.PlayerStats, and GetProtoWeapon uses each weapon's own requirements to choose
 * between the base weapon and the alternates.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

// Prototype data for a unit that will appear in game.
public class FProtoUnit
{
    /// <summary>
    /// Tag IDs this unit carries. After LoadXml it holds the base tag and FTagManager.AllTagID,
    /// plus whatever Tag children added, minus any they removed. Tags hands out this same set by
    /// reference.
    /// </summary>
    protected HashSet<int> mTags = new HashSet<int>();

    public FProtoUnit()
    {
        Init();
    }

    public int ID { get; protected set; }
    public string Name { get; protected set; }
    /// <summary>
    /// A valid CharacterSkin takes precedence; otherwise the prototype's Name is shown.
    /// </summary>
    public string DisplayName
    {
        get { return FCoreUtil.Valid(CharacterSkin) ? CharacterSkin : Name; }
    }
    public int BaseTagID { get; protected set; }
    /// <summary>
    /// LoadXml never assigns this, so it stays -1 unless a caller sets it.
    /// </summary>
    public int ParentTagID { get; set; }
    public HashSet<int> Tags
    {
        get { return mTags; }
    }

    /// <summary>
    /// Stays -1 until a Tag child with ClassTag=true names a tag; see ParseTagNode.
    /// </summary>
    public int ClassTagID      { get; protected set; }
    public string PrefabName   { get; protected set; }
    public string VisualName   { get; protected set; }
    public string CharacterSkin   { get; protected set; }
    public float Speed         { get; protected set; }
    public string AIType       { get; protected set; }
    public int LeashDistance   { get; protected set; }
    public int Health          { get; protected set; }
    public string Weapon       { get; protected set; }

    public string LootTable { get; protected set; }
    public bool ResetOnDeath { get; protected set; }
    public bool Obstructs { get; protected set; }
    public bool ImmuneToKnockback { get; protected set; }

    public bool ImmuneToStun { get; protected set; }

    public int PurchasePrice { get; protected set; }

    public string EmitUnit { get; protected set; }

    public bool KeycardUnlockable { get; protected set; }
    /// <summary>
    /// After LoadXml this includes a fixed +10 for any unit with a positive PurchasePrice.
    /// </summary>
    public int AdditionalPathingCost { get; protected set; }

    public bool BlocksProjectiles { get; protected set; }

    public bool NoWorldTint { get; protected set; }

    public float MinPatrolPointPause { get; protected set; }

    public float MaxPatrolPointPause { get; protected set; }

    // Amount of damage this unit takes, relative to normal.
    // 1.0 means its the same, 0.5 means it takes half damage, 2.0 means it takes double damage.
    public float DamageTakenModifier { get; protected set; }
    public float SpeedModifier { get; protected set; }

    public string WalkAnimOverride { get; protected set; }

    /// <summary>
    /// Names of other prototype units, taken from a comma-separated attribute. Null when that
    /// attribute is absent or invalid.
    /// </summary>
    public string[] IgnoreCollisionWithProtoUnits { get; protected set; }

    public int SortingOrderAdjust { get; protected set; }
    
    /// <summary>
    /// Holds each weapon's registered Name, or null when no AlternateWeapon children resolved;
    /// GetProtoWeapon chooses among them.
    /// </summary>
    public List<string> AlternateWeapons { get; protected set; }
    /// <summary>
    /// Each requirement list is created on its first accepted entry. A null list therefore means no
    /// requirements, and the matching Check method passes it.
    /// </summary>
    public List<FPlayerStatsRequirement> SpawnRequirements { get; protected set; }
    public List<FPlayerStatsRequirement> InteractRequirements { get; protected set; }
    public List<FPlayerStatsRequirement> UnlockRequirements { get; protected set; }

    /// <summary>
    /// Resets the scalar fields and clears the tag set. The constructor calls this, so every new
    /// prototype starts from these values before LoadXml overrides them.
    /// </summary>
    public void Init()
    {
        ID = -1;
        Name = string.Empty;

        BaseTagID = -1;
        ParentTagID = -1;
        ClassTagID = -1;
        mTags.Clear();

        PrefabName = string.Empty;
        VisualName = string.Empty;
        CharacterSkin = string.Empty;

        // Default to non-movable unless otherwise specified.
        Speed = 0.0f;
        AIType = string.Empty;
        LeashDistance = 7;
        Health = 0;
        Weapon = string.Empty;

        // No default loot table.
        LootTable = string.Empty;

        ResetOnDeath = false;
        
        // Units obstruct and block projectiles by default; an XML attribute must turn either off.
        Obstructs = true;
        ImmuneToKnockback = false;
        ImmuneToStun = false;
        PurchasePrice = 0;
        EmitUnit = string.Empty;
        KeycardUnlockable = false;
        AdditionalPathingCost = 0;
        BlocksProjectiles = true;
        NoWorldTint = false;
        MinPatrolPointPause = 0.0f;
        MaxPatrolPointPause = 0.0f;
        // 1.0 is the neutral multiplier, so taken damage and speed are unchanged unless
        // overridden.
        DamageTakenModifier = 1.0f;
        IgnoreCollisionWithProtoUnits = null;

        SpeedModifier = 1.0f;
        WalkAnimOverride = string.Empty;

        SortingOrderAdjust = 0;

        AlternateWeapons = null;
    }

    /// <summary>
    /// Builds a new prototype under newID with the same values. The tags go into a fresh HashSet,
    /// so tag edits on the copy leave the original alone. IgnoreCollisionWithProtoUnits and
    /// AlternateWeapons are assigned by reference, so both objects share those instances.
    /// </summary>
    public FProtoUnit DeepCopy(int newID)
    {
        var protoUnit = new FProtoUnit();
        protoUnit.ID = newID;
        protoUnit.Name = Name;

        protoUnit.BaseTagID = BaseTagID;
        protoUnit.ClassTagID = ClassTagID;
        foreach (var tag in mTags)
        {
            protoUnit.mTags.Add(tag);
        }

        protoUnit.PrefabName = PrefabName;
        protoUnit.VisualName = VisualName;
        protoUnit.CharacterSkin = CharacterSkin;
        protoUnit.Speed = Speed;
        protoUnit.AIType = AIType;
        protoUnit.LeashDistance = LeashDistance;
        protoUnit.Health = Health;
        protoUnit.Weapon = Weapon;
        protoUnit.LootTable = LootTable;
        protoUnit.ResetOnDeath = ResetOnDeath;
        protoUnit.Obstructs = Obstructs;
        protoUnit.ImmuneToKnockback = ImmuneToKnockback;
        protoUnit.ImmuneToStun = ImmuneToStun;
        protoUnit.PurchasePrice = PurchasePrice;
        protoUnit.EmitUnit = EmitUnit;
        protoUnit.KeycardUnlockable = KeycardUnlockable;
        protoUnit.AdditionalPathingCost = AdditionalPathingCost;
        protoUnit.BlocksProjectiles = BlocksProjectiles;
        protoUnit.NoWorldTint = NoWorldTint;
        protoUnit.MinPatrolPointPause = MinPatrolPointPause;
        protoUnit.MaxPatrolPointPause = MaxPatrolPointPause;
        protoUnit.DamageTakenModifier = DamageTakenModifier;
        protoUnit.IgnoreCollisionWithProtoUnits = IgnoreCollisionWithProtoUnits;
        protoUnit.SpeedModifier = SpeedModifier;
        protoUnit.WalkAnimOverride = WalkAnimOverride;
        protoUnit.SortingOrderAdjust = SortingOrderAdjust;
        protoUnit.AlternateWeapons = AlternateWeapons;
        return protoUnit;
    }

    /// <summary>
    /// Fills this prototype from one ProtoUnit element. An absent attribute keeps the value already
    /// held, which after construction is the Init default. Returns false, leaving a partly filled
    /// object, when Name or Prefab is missing or Name is already a tag. Child elements are handled
    /// last, in document order.
    /// </summary>
    public bool LoadXml(XmlElement root, int newID)
    {
        ID = newID;
        Name = root.GetAttrib("Name", Name);

        if (string.IsNullOrEmpty(Name))
        {
            FLog.Error("FProtoUnit::LoadXml: Failed, no Name.");
            return false;
        }

        // The Name must be new to FTagManager, because it is about to be registered as this unit's
        // own base tag.
        if (FTagManager.GetTagID(Name) >= 0)
        {
            FLog.Error("FProtoUnit::LoadXml: Error, BaseTag of '" + Name + "' is already defined.");
            return false;
        }

        // Setup BaseTag.
        BaseTagID = FTagManager.GetOrCreateTagID(Name);
        // The base tag and AllTagID are added before the Tag children are parsed. A Tag child with
        // Remove can therefore still take either of them out.
        mTags.Add(BaseTagID);
        mTags.Add(FTagManager.AllTagID);

        // Prefab is the second required attribute. When it is found missing, the base tag has
        // already been registered with FTagManager.
        PrefabName = root.GetAttrib("Prefab", PrefabName);
        if (string.IsNullOrEmpty(PrefabName))
        {
            FLog.Error("FProtoUnit::LoadXml: '" + Name + "' failed, no PrefabName.");
            return false;
        }

        VisualName = root.GetAttrib("Visual", VisualName);
        // If Visual name isn't set, default to same as Name.
        if (string.IsNullOrEmpty(VisualName))
        {
            VisualName = Name;
        }

        CharacterSkin = root.GetAttrib("CharacterSkin", CharacterSkin);
        Speed = root.GetAttrib("Speed", Speed);
        AIType = root.GetAttrib("AI", AIType);
        LeashDistance = root.GetAttrib("LeashDistance", LeashDistance);
        Health = root.GetAttrib("Health", Health);
        Weapon = root.GetAttrib("Weapon", Weapon);
        // Unlike most attributes here, LootTable defaults to empty instead of the value already
        // held.
        LootTable = root.GetAttrib("LootTable", string.Empty);
        ResetOnDeath = root.GetAttrib("ResetOnDeath", ResetOnDeath);
        Obstructs = root.GetAttrib("Obstructs", Obstructs);
        ImmuneToKnockback = root.GetAttrib("ImmuneToKnockback", ImmuneToKnockback);
        ImmuneToStun = root.GetAttrib("ImmuneToStun", ImmuneToStun);
        PurchasePrice = root.GetAttrib("PurchasePrice", PurchasePrice);
        EmitUnit = root.GetAttrib("EmitUnit", EmitUnit);
        KeycardUnlockable = root.GetAttrib("KeycardUnlockable", KeycardUnlockable);
        AdditionalPathingCost = root.GetAttrib("AdditionalPathingCost", AdditionalPathingCost);
        // Anything that costs more than 0 to purchase automatically adds 10 to the pathing cost.
        if (PurchasePrice > 0)
        {
            // Example: PurchasePrice="25" with AdditionalPathingCost="3" ends with a cost of 13,
            // while a price of 0 leaves 3.
            AdditionalPathingCost += 10;
        }
        BlocksProjectiles = root.GetAttrib("BlocksProjectiles", BlocksProjectiles);
        NoWorldTint = root.GetAttrib("NoWorldTint", NoWorldTint);
        MinPatrolPointPause = root.GetAttrib("MinPatrolPointPause", MinPatrolPointPause);
        MaxPatrolPointPause = root.GetAttrib("MaxPatrolPointPause", MaxPatrolPointPause);
        DamageTakenModifier = root.GetAttrib("DamageTakenModifier", DamageTakenModifier);
        SpeedModifier = root.GetAttrib("SpeedModifier", SpeedModifier);
        WalkAnimOverride = root.GetAttrib("WalkAnimOverride", WalkAnimOverride);
        // The XML attribute name is singular, IgnoreCollisionWithProtoUnit, unlike the property.
        var collisionList = root.GetAttrib("IgnoreCollisionWithProtoUnit", string.Empty);
        if (FCoreUtil.Valid(collisionList))
        {
            // Split keeps spaces and empty pieces: "A, B" gives "A" and " B", and "A,,B" gives an
            // empty middle entry.
            IgnoreCollisionWithProtoUnits = collisionList.Split(',');
        }
        SortingOrderAdjust = root.GetAttrib("SortingOrderAdjust", SortingOrderAdjust);

        // Elements other than the five names handled below are ignored, as are non-element nodes
        // such as comments and text.
        foreach (XmlNode node in root.ChildNodes)
        {
            if (node.NodeType != XmlNodeType.Element)
                continue;

            var element = (XmlElement)node;
            // Tag children are applied in order, so a later Tag with Remove can undo an earlier
            // add of the same name.
            if (element.Name == "Tag")
            {
                ParseTagNode(element);
            }
            else if (element.Name == "SpawnRequire")
            {
                // The factory's result is kept only when it is an FPlayerStatsRequirement. A null
                // result or any other requirement type is dropped without an error.
                var requirement = FRequirement<FPlayerStats>.CreateFromXml(element, FApp.PlayerStats) as FPlayerStatsRequirement;
                if (requirement != null)
                {
                    if (SpawnRequirements == null)
                    {
                        SpawnRequirements = new List<FPlayerStatsRequirement>();
                    }
                    SpawnRequirements.Add(requirement);
                }
            }
            else if (element.Name == "InteractRequire")
            {
                // Same filtering as SpawnRequire, done in two steps with the same outcome.
                var rawRequirement = FRequirement<FPlayerStats>.CreateFromXml(element, FApp.PlayerStats);
                if (rawRequirement != null)
                {
                    var requirement = rawRequirement as FPlayerStatsRequirement;
                    if (requirement != null)
                    {
                        if (InteractRequirements == null)
                        {
                            InteractRequirements = new List<FPlayerStatsRequirement>();
                        }
                        InteractRequirements.Add(requirement);
                    }
                }
            }
            else if (element.Name == "UnlockRequire")
            {
                var rawRequirement = FRequirement<FPlayerStats>.CreateFromXml(element, FApp.PlayerStats);
                if (rawRequirement != null)
                {
                    var requirement = rawRequirement as FPlayerStatsRequirement;
                    if (requirement != null)
                    {
                        if (UnlockRequirements == null)
                        {
                            UnlockRequirements = new List<FPlayerStatsRequirement>();
                        }
                        UnlockRequirements.Add(requirement);
                    }
                }
            }
            else if (element.Name == "AlternateWeapon")
            {
                // Resolved against FApp.ProtoWeaponManager at load time, so a name that is unknown
                // or not yet loaded is skipped silently. The registered weapon Name is stored, and
                // a repeated entry is added only once.
                var protoWeapon = FApp.ProtoWeaponManager.GetProtoWeapon(element.GetAttribute("Name"));
                if (protoWeapon != null)
                {
                    if (AlternateWeapons == null)
                    {
                        AlternateWeapons = new List<string>();
                    }

                    if (!AlternateWeapons.Contains(protoWeapon.Name))
                    {
                        AlternateWeapons.Add(protoWeapon.Name);
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Applies one Tag child. The named tag is created in FTagManager if needed, then added to
    /// mTags, or taken out of it when Remove=true.
    /// </summary>
    protected void ParseTagNode(XmlElement root)
    {
        var tagName = root.GetAttrib("Name", string.Empty);
        int tagID = FTagManager.GetOrCreateTagID(tagName);

        bool remove = root.GetAttrib("Remove", false);
        if (remove)
        {
            mTags.Remove(tagID);
        }
        else
        {
            mTags.Add(tagID);
        }

        // ClassTag=true makes this the class tag even when Remove is also set. ClassTag=false
        // leaves an earlier class tag in place, and the last Tag marked true wins.
        if (root.HasAttribute("ClassTag"))
        {
            bool classTag = root.GetAttrib("ClassTag", false);
            if (classTag)
            {
                ClassTagID = tagID;
            }
        }
    }

    public bool IsTag(int id)
    {
        return mTags.Contains(id);
    }

    /// <summary>
    /// Uses GetTagID, not GetOrCreateTagID, so testing a name never registers a new tag.
    /// </summary>
    public bool IsTag(string tag)
    {
        int tagID = FTagManager.GetTagID(tag);
        return IsTag(tagID);
    }

    /// <summary>
    /// Stops at the first missing tag; an empty sequence returns true.
    /// </summary>
    public bool HasAllTags(IEnumerable<string> tags)
    {
        foreach (var tag in tags)
        {
            if (!IsTag(tag))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Stops at the first match; an empty sequence returns false.
    /// </summary>
    public bool HasAnyTag(IEnumerable<string> tags)
    {
        foreach (var tag in tags)
        {
            if (IsTag(tag))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// FProtoUnitManager calls this on every stored unit once a whole XML pass has been read.
    /// </summary>
    public void PostLoadFixup()
    {
    }

    /// <summary>
    /// Starts from Weapon and walks every alternate in list order. Each alternate whose weapon
    /// exists and passes CheckRequirements replaces the choice, so the last passing one wins, not
    /// the first. Example: with alternates [A, B], if only A passes the result is A; if both pass
    /// it is B. Returns null when the chosen name is empty or unknown to FApp.ProtoWeaponManager.
    /// </summary>
    public FProtoWeapon GetProtoWeapon()
    {
        var weaponName = Weapon;

        // Check our alternate weapons to see if we can use one of them.
        if (AlternateWeapons != null)
        {
            foreach (var alternateWeaponName in AlternateWeapons)
            {
                var protoWeapon = FApp.ProtoWeaponManager.GetProtoWeapon(alternateWeaponName);
                if (protoWeapon == null)
                {
                    continue;
                }

                // Different weapons use different checks. I'm looking directly at the weapons requirements
                // because I really only want to evaluate those specific requirements, and not any other
                // requirements that may be attached to this protounit.
                //
                // If a future alternate weapon uses a custom requirement, we may have to come up with a better
                // way to check that this weapon is usable.
                if (!protoWeapon.CheckRequirements())
                {
                    continue;
                }

                // Use the alternate weapon name.
                weaponName = alternateWeaponName;
            }
        }

        return FApp.ProtoWeaponManager.GetProtoWeapon(weaponName);
    }

    /// <summary>
    /// Without FApp.PlayerStats the result is false, even when no spawn requirements exist.
    /// Otherwise each requirement must evaluate true, checked in order and stopping at the first
    /// failure; a null list passes.
    /// </summary>
    public bool CheckSpawnRequirements()
    {
        if (FApp.PlayerStats == null)
        {
            return false;
        }

        if (SpawnRequirements != null)
        {
            for (int i = 0, iEnd = SpawnRequirements.Count; i < iEnd; ++i)
            {
                var requirement = SpawnRequirements[i];
                bool success = requirement.Evaluate(FApp.PlayerStats);
                if (!success)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Same rules as CheckSpawnRequirements, applied to InteractRequirements.
    /// </summary>
    public bool CheckInteractRequirements()
    {
        if (FApp.PlayerStats == null)
        {
            return false;
        }

        if (InteractRequirements != null)
        {
            for (int i = 0, iEnd = InteractRequirements.Count; i < iEnd; ++i)
            {
                var requirement = InteractRequirements[i];
                bool success = requirement.Evaluate(FApp.PlayerStats);
                if (!success)
                {
                    return false;
                }
            }
        }

        return true;
    }
    /// <summary>
    /// Returns the first non-empty RequiredCharacter in list order. Gives an empty string when the
    /// list is null or none names one; the requirements are not evaluated.
    /// </summary>
    public string GetInteractRequirementsRequiredCharacter()
    {
        if (InteractRequirements == null)
        {
            return string.Empty;
        }

        for (int i = 0, iEnd = InteractRequirements.Count; i < iEnd; ++i)
        {
            var requirement = InteractRequirements[i];
            if (!string.IsNullOrEmpty(requirement.RequiredCharacter))
            {
                return requirement.RequiredCharacter;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Same rules as CheckSpawnRequirements, applied to UnlockRequirements.
    /// </summary>
    public bool CheckUnlockRequirements()
    {
        if (FApp.PlayerStats == null)
        {
            return false;
        }

        if (UnlockRequirements != null)
        {
            for (int i = 0, iEnd = UnlockRequirements.Count; i < iEnd; ++i)
            {
                var requirement = UnlockRequirements[i];
                bool success = requirement.Evaluate(FApp.PlayerStats);
                if (!success)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// These setters change this prototype object in place. Every holder of the same instance sees
    /// the change, while a DeepCopy made earlier does not.
    /// </summary>
    public void SetWeapon(string name)
    {
        Weapon = name;
    }

    public void SetDamageTakenModifier(float dmgTaken)
    {
        DamageTakenModifier = dmgTaken;
    }

    public void SetSpeedModifier(float speed)
    {
        SpeedModifier = speed;
    }

    public void SetWalkAnimOverride(string anim)
    {
        WalkAnimOverride = anim;
    }
}
