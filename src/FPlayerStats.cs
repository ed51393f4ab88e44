/*
 * Keeps the player's progress: one live FPlayerState that gameplay edits and a list of saved
 * snapshots, one per save slot. Almost every property reads or writes the live state, and the
 * clamped setters raise StatsUpdatedAction after each change. Saving queues rooms, writes visited
 * rooms, dead units and the respawn room into the live state, then copies that state into the
 * current slot. Reset goes the other way, rebuilding the live state from the slot. The class also
 * switches, duplicates and deletes slots, serializes all slots to XML, builds requirements from
 * XML and answers localisation tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using BXPCore;

/// <summary>
/// Player Stats class.
/// Stores all the stats related to the player.
/// </summary>
public class FPlayerStats : IRequirementManager<FPlayerStats>
{
    /// <summary>
    /// Deserialize drops every loaded state whose SaveVersion is below this value and sets
    /// HadOutOfDateSaves, so raising it discards older saves on the next load.
    /// </summary>
    public static int cCurrentSaveVersion = 6;

    /// <summary>
    /// CalculateMaximumHealth uses these constants. Max health is (cStartingHearts *
    /// cHeartPiecesPerHeart + collected pieces) / cHeartPiecesPerHeart * cHitpointsPerHeart. For
    /// example, 20 + 6 pieces = 26, and 26 / 4 = 6 hearts, which gives 6 hit points.
    /// </summary>
    public static int cHeartPiecesPerHeart = 4;
    public static int cStartingHearts = 5;
    public static int cHitpointsPerHeart = 1;
    /// <summary>
    /// This is computed once, when the type is initialised, from cHitpointsPerHeart above. Static
    /// initialisers run in textual order, so that field is already set, but later changes to it do
    /// not update this value.
    /// </summary>
    public static int cMaximumMaxHealth = 16 * cHitpointsPerHeart;

    /// <summary>
    /// The enum is stored as an int in FPlayerState.SaveType, so the ordinals matter: AddSaveSlot's
    /// default of 0 means NORMAL. CLASSIC changes how SaveRoom moves the respawn room and how
    /// SaveUnitState records dead enemies.
    /// </summary>
    public enum SaveTypes {
        NORMAL,
        CLASSIC
    }

    protected   string                  mName;
    public      string                  Name
    {
        get { return mName; }
        set { mName = value; }
    }

    /// <summary>
    /// Rooms waiting to be saved. SavePendingRooms flushes and clears this list, but only when
    /// SavePlayerState is given a room.
    /// </summary>
    protected   List<FRoom>             mPendingSaveRooms = new List<FRoom>();
    /// <summary>
    /// The live working state behind nearly every property. It is null after DeleteSaveSlot removes
    /// the last slot, so a slot must be added or switched to before the properties are used again.
    /// </summary>
    protected   FPlayerState            mCurrentPlayerState;
    /// <summary>
    /// Committed snapshots indexed by slot. Edits to the live state reach a slot only through
    /// SavePlayerState; Reset discards unsaved edits by rebuilding from here.
    /// </summary>
    protected   List<FPlayerState>      mSavedPlayerStates = new List<FPlayerState>();
    /// <summary>
    /// The index can equal the slot count when nothing has been saved yet. SavePlayerState then
    /// appends, and Reset does nothing.
    /// </summary>
    protected   int                     mCurrentSaveSlot;

    /// <summary>
    /// Set by Deserialize when at least one stored state was older than cCurrentSaveVersion and was
    /// dropped.
    /// </summary>
    public      bool                    HadOutOfDateSaves;

    public      SaveTypes               SaveType
    {
        get { return (SaveTypes)mCurrentPlayerState.SaveType; }
        set { mCurrentPlayerState.SaveType = (int)value; }
    }

    /// <summary>
    /// Unlike the other stats, this is read from the saved slot rather than the live state, so it
    /// is 0 until the slot holds a snapshot. The setter writes both the slot and the live state, so
    /// play time persists without a full save.
    /// </summary>
    public      double                  TotalGameTime
    {
        get 
        { 
            if (mCurrentSaveSlot < 0 || mCurrentSaveSlot >= mSavedPlayerStates.Count)
            {
                return 0;
            }
            FPlayerState state = mSavedPlayerStates[mCurrentSaveSlot];
            return state == null ? 0 : state.TotalGameTime; 
        }

        set
        {
            if (mCurrentSaveSlot < 0 || mCurrentSaveSlot >= mSavedPlayerStates.Count)
            {
                return;
            }
            FPlayerState state = mSavedPlayerStates[mCurrentSaveSlot];
            if (state == null)
            {
                return;
            }
            state.TotalGameTime = value;
            mCurrentPlayerState.TotalGameTime = value; 
        }
    }

    /// <summary>
    /// The setter stores the value without lowering Health to fit it. It raises the stats event.
    /// </summary>
    public      int                     MaxHealth
    {
        get { return mCurrentPlayerState.MaxHealth; }
        set
        {
            mCurrentPlayerState.MaxHealth = value;
            TryCallStatsUpdated();
        }
    }
    /// <summary>
    /// Writes go through SetHealth, which clamps the value to the range 0..MaxHealth.
    /// </summary>
    public      int                     Health
    {
        get { return mCurrentPlayerState.Health; }
        set
        {
            SetHealth(value, false);
        }
    }

    /// <summary>
    /// The maximum is stored without re-clamping Coins and without raising the stats event;
    /// MaxKeyCards and MaxPudding behave the same way.
    /// </summary>
    public      int                     MaxCoins
    {
        get { return mCurrentPlayerState.MaxCoins; }
        set
        {
            mCurrentPlayerState.MaxCoins = value; 
        }
    }
    public      int                     Coins
    {
        get { return mCurrentPlayerState.Coins; }
        set
        {
            SetCoins(value);
        }
    }

    public      int                     MaxKeyCards
    {
        get { return mCurrentPlayerState.MaxKeyCards; }
        set
        {
            mCurrentPlayerState.MaxKeyCards = value;
        }
    }
    public      int                     KeyCards
    {
        get { return mCurrentPlayerState.KeyCards; }
        set
        {
            SetKeyCards(value);
        }
    }

    public      int                     MaxRocks
    {
        get { return mCurrentPlayerState.MaxRocks; }
        set
        {
            mCurrentPlayerState.MaxRocks = value;
            TryCallStatsUpdated();
        }
    }
    public      int                     Rocks
    {
        get { return mCurrentPlayerState.Rocks; }
        set
        {
            SetRocks(value);
        }
    }

    public      int                     MaxPudding
    {
        get { return mCurrentPlayerState.MaxPudding; }
        set
        {
            mCurrentPlayerState.MaxPudding = value;
        }
    }
    public      int                     Pudding
    {
        get { return mCurrentPlayerState.Pudding; }
        set
        {
            SetPudding(value);
        }
    }

    public      int                     CurrentChapter
    {
        get
        {
            return mCurrentPlayerState.CurrentChapter;
        }
        set
        {
            mCurrentPlayerState.CurrentChapter = value;
        }
    }
    public      string                  CurrentCharacter
    {
        get { return mCurrentPlayerState.CurrentCharacter; }
        set 
        { 
            // The previous character is captured before the overwrite, so LastCharacter always
            // holds the one replaced by the most recent assignment.
            LastCharacter = mCurrentPlayerState.CurrentCharacter;
            mCurrentPlayerState.CurrentCharacter = value;
            TryCallStatsUpdated();
        }
    }
    public      string                  LastCharacter
    {
        get { return mCurrentPlayerState.LastCharacter; }
        set { mCurrentPlayerState.LastCharacter = value; }
    }
    public      string                  CurrentWorld
    {
        get { return mCurrentPlayerState.CurrentWorld; }
        set { mCurrentPlayerState.CurrentWorld = value; }
    }
    public      string                  CurrentRoom
    {
        get { return mCurrentPlayerState.CurrentRoom; }
        set { mCurrentPlayerState.CurrentRoom = value; }
    }
    /// <summary>
    /// This getter and the list properties below return the live state's lists by reference. Adding
    /// to them, as SaveRoom and SaveUnitState do, changes the live state directly.
    /// </summary>
    public      List<string>            UnlockedDoors
    {
        get { return mCurrentPlayerState.UnlockedDoors; }
        set { mCurrentPlayerState.UnlockedDoors = value; }
    }
    public      List<string>            Collectibles
    {
        get { return mCurrentPlayerState.Collectibles; }
        set { mCurrentPlayerState.Collectibles = value; }
    }
    public      List<int>               CurrentQuests
    {
        get { return mCurrentPlayerState.CurrentQuests; }
        set { mCurrentPlayerState.CurrentQuests = value; }
    }
    public      List<int>               CompletedQuests
    {
        get { return mCurrentPlayerState.CompletedQuests; }
        set { mCurrentPlayerState.CompletedQuests = value; }
    }
    public      List<string>            DeadUnits
    {
        get { return mCurrentPlayerState.DeadUnits; }
        set { mCurrentPlayerState.DeadUnits = value; }
    }
    public      List<string>            TemporarilyDeadUnits
    {
        get { return mCurrentPlayerState.TemporarilyDeadUnits; }
        set { mCurrentPlayerState.TemporarilyDeadUnits = value; }
    }
    public      List<SavedRoomDesc>     VisitedRooms
    {
        get { return mCurrentPlayerState.VisitedRooms; }
        set { mCurrentPlayerState.VisitedRooms = value; }
    }
    public      List<string>            DialogueIndices
    {
        get { return mCurrentPlayerState.DialogueIndices; }
        set { mCurrentPlayerState.DialogueIndices = value; }
    }
    public      List<SavedUnitInfoDesc> SavedUnitInfo
    {
        get { return mCurrentPlayerState.SavedUnitInfo; }
        set { mCurrentPlayerState.SavedUnitInfo = value; }
    }
    public      List<FProtoUnitStartData> SpawnedUnits
    {
        get { return mCurrentPlayerState.SpawnedUnits; }
        set { mCurrentPlayerState.SpawnedUnits = value; }
    }

    public      FPlayerState            CurrentPlayerState
    {
        get { return mCurrentPlayerState; }
    }

    /// <summary>
    /// Looks each collectible name up in the collectible manager and counts those whose type is
    /// Gnome. Names with no matching entry are skipped, and the count is 0 when the manager is
    /// missing.
    /// </summary>
    public      int                     NumberOfGnomes
    {
        get
        {
            if (FApp.ProtoCollectibleManager == null || Collectibles == null || Collectibles.Count == 0)
            {
                return 0;
            }
            int nNumGnomes = 0;
            foreach (string c in Collectibles)
            {
                FProtoCollectible pc = FApp.ProtoCollectibleManager.GetProtoCollectible(c);
                if (pc == null)
                {
                    continue;
                }
                if (pc.Type == FProtoCollectible.Types.Gnome)
                {
                    ++nNumGnomes;
                }
            }
            return nNumGnomes;
        }
    }
    public      bool                    IsAtMaxHealth
    {
        get { return Health >= MaxHealth; }
    }

    public      List<FPlayerState>      SavedPlayerStates
    {
        get { return mSavedPlayerStates; }
    }
    public      int                     CurrentSaveSlot
    {
        get { return mCurrentSaveSlot; }
    }

    /// <summary>
    /// Backing delegate for StatsUpdatedAction, invoked by TryCallStatsUpdated with the live state.
    /// </summary>
    protected   Action<FPlayerState>    mStatsUpdated;

    public event Action<FPlayerState> StatsUpdatedAction
    {
        // Removing before adding keeps a handler from being subscribed twice, so repeated
        // subscriptions still produce one call per update.
        add
        {
            mStatsUpdated -= value;
            mStatsUpdated += value;
        }
        remove
        {
            mStatsUpdated -= value;
        }
    }

    /// <summary>
    /// Inits this object.
    /// </summary>
    public void Init()
    {
        // SetCurrentPlayerState also applies special effects and syncs leaderboards and analytics,
        // so even a blank state gets its ammo caps and permanent unlocks.
        SetCurrentPlayerState(new FPlayerState());
    }

    /// <summary>
    /// A null state is stored and nothing else happens. Otherwise the ammo caps are recomputed and
    /// permanent unlocks are re-added before the leaderboard and analytics sync, so those syncs see
    /// the final collectibles.
    /// </summary>
    protected void SetCurrentPlayerState(FPlayerState state)
    {
        mCurrentPlayerState = state;

        if (state == null)
        {
            return;
        }

        ApplySpecialEffects();

        if (FLeaderboardManager.Initialized)
        {
            FLeaderboardManager.Sync();
        }
        if (FAnalytics.Initialized)
        {
            FAnalytics.Sync();
        }
    }
    
    public static bool      CanSaveState
    {
        get
        {
            // Saving is blocked during a boss encounter; SavePlayerState returns early and does
            // nothing while this is false.
            if (FApp.World != null && FApp.World.InBossEncounter)
            {
                return false;
            }
            return true;
        }
    }

    public void AddPendingSaveRoom(FRoom room)
    {
        // Null rooms and rooms already in the queue are ignored, so each room is saved once per
        // flush.
        if (room == null || mPendingSaveRooms.Contains(room))
        {
            return;
        }
        mPendingSaveRooms.Add(room);
    }
    /// <summary>
    /// The order matters. Queued rooms are flushed into the live state first, then caps and
    /// dialogue are updated, and only then is the live state copied into the slot and optionally
    /// persisted.
    /// </summary>
    public void SavePlayerState(FRoom currentRoom = null, bool savePlayerData = true)
    {
        if (!CanSaveState)
        {
            return;
        }

        // The queue is flushed only when a room is passed in; calls without one leave queued rooms
        // pending for a later save.
        if (currentRoom != null)
        {
            // In a NoSave world the method returns before queueing, flushing or snapshotting, so
            // the slot keeps its previous contents.
            if (currentRoom.World.ProtoWorld.NoSave)
            {
                return;
            }

            AddPendingSaveRoom(currentRoom);
            SavePendingRooms();
        }
        // Runs before the snapshot is taken so the stored caps and permanent unlocks are current.
        ApplySpecialEffects();

        if (FApp.DialogManager != null)
        {
            FApp.DialogManager.SaveDialogueIndices();
        }

        // When the slot index is at or past the end, the snapshot is appended at index Count. For
        // example, with no slots and slot 0, it lands at index 0.
        if (mSavedPlayerStates.Count <= mCurrentSaveSlot)
        {
            mSavedPlayerStates.Add(new FPlayerState(mCurrentPlayerState));
        }
        else
        {
            // The slot receives a new FPlayerState built from the live one rather than the live
            // instance itself.
            mSavedPlayerStates[mCurrentSaveSlot] = new FPlayerState(mCurrentPlayerState);
        }

        // Passing false updates the slot in memory but skips the player data save.
        if (savePlayerData && FApp.PlayerData != null)
        {
            FApp.PlayerData.Save();
        }
    }
    protected void SavePendingRooms()
    {
        // Each queued room is saved together with its unit states, and the queue is cleared
        // afterwards so the next flush starts empty.
        foreach (FRoom room in mPendingSaveRooms)
        {
            SaveRoom(room, true);
        }
        mPendingSaveRooms.Clear();
    }
    protected void SaveRoom(FRoom room, bool saveUnitStates = true)
    {
        if (saveUnitStates)
        {
            SaveUnitStates(room);
        }

        string roomIdentifier = GetRoomIdentifier(room);

        // A visited entry is created the first time a room is saved. The loop below then stores
        // the entrance used on every entry with that ID.
        bool visitedRoom = HasVisitedRoom(room);
        if (!visitedRoom)
        {
            VisitedRooms.Add(new SavedRoomDesc { ID = roomIdentifier });
        }
        for (int i = 0; i < VisitedRooms.Count; ++i)
        {
            if (VisitedRooms[i].ID == roomIdentifier)
            {
                VisitedRooms[i].EntranceUsed = room.EntranceUsed;
            }
        }

        // This relies on FRoom's implicit conversion to bool, which is required for the assignment
        // to compile.
        bool allowSetRoom = room;
        FProtoWorld previousSaveWorld = FApp.WorldManager.GetProtoWorld(CurrentWorld);
        // In CLASSIC saves, moving within the same map pack as the last saved world leaves
        // CurrentRoom and CurrentWorld unchanged. The saved room therefore moves only on entering
        // a different map pack, or when the previous world cannot be found.
        if (SaveType == SaveTypes.CLASSIC && previousSaveWorld != null && room.World.ProtoWorld.MapPack == previousSaveWorld.MapPack)
        {
            allowSetRoom = false;
        }
        if (allowSetRoom)
        {
            CurrentRoom = room.Name;
            CurrentWorld = room.World.ProtoWorld.Name;
        }
    }
    /// <summary>
    /// Saves a single room straight into the live state, without using the queue and without taking
    /// a slot snapshot.
    /// </summary>
    public void HardSaveRoom(FRoom room, bool saveUnitStates = true)
    {
        SaveRoom(room, saveUnitStates);
    }
    public void AddSpawnedUnit(FProtoUnitStartData pusd)
    {
        // Duplicates are detected by the world|room|name|position identifier, so two spawns with
        // the same name at the same position in one room count as one.
        if (SpawnedUnits.Any(su=>GetUnitIdentifier(su, su.Room, su.World) == GetUnitIdentifier(pusd, pusd.Room, pusd.World)))
        {
            return;
        }
        SpawnedUnits.Add(pusd);
    }

    protected void SaveUnitStates(FRoom currentRoom)
    {
        if (currentRoom == null) 
        { 
            return; 
        }
        List<FProtoUnitStartData> datas = currentRoom.ProtoRoom.ProtoUnitStartDatas;
        // When the world does not save unit states, only units tagged ForceSaveState are recorded.
        if (!currentRoom.World.ProtoWorld.SaveUnitStates)
        {
            datas = datas.Where(pusd => pusd.ProtoUnit != null && pusd.GetProtoUnit.IsTag("ForceSaveState")).ToList();
        }
        foreach (FProtoUnitStartData pusd in datas)
        {
            SaveUnitState(currentRoom, pusd);
        }

        // Save dynamically spawned units, too.
        FProtoUnitStartData[] spawnedUnits = GetSpawnedUnitsForRoom(currentRoom);
        foreach (FProtoUnitStartData pusd in spawnedUnits)
        {
            SaveUnitState(currentRoom, pusd);
        }

        // Save door unit states
        List<FProtoDoorStartData> doors = currentRoom.ProtoRoom.ProtoDoorStartDatas;
        // Doors get the same ForceSaveState filter. They go through SaveUnitState because door
        // start data is passed as unit start data.
        if (!currentRoom.World.ProtoWorld.SaveUnitStates)
        {
            doors = doors.Where(pusd => pusd.ProtoUnit != null && pusd.GetProtoUnit.IsTag("ForceSaveState")).Select(pusd => pusd).ToList();
        }
        foreach (FProtoDoorStartData pdsd in doors)
        {
            SaveUnitState(currentRoom, pdsd);
        }
    }
    public FProtoUnitStartData[] GetSpawnedUnitsForRoom(FRoom currentRoom)
    {
        // Matches spawned units by world name and room name against the given room.
        return SpawnedUnits.Where(pusd=>pusd.World == currentRoom.World.ProtoWorld.Name && pusd.Room == currentRoom.Name).ToArray();
    }
    /// <summary>
    /// A unit missing from the room, or not AliveAndWell, is treated as dead. It is then recorded
    /// in DeadUnits or TemporarilyDeadUnits.
    /// </summary>
    protected void SaveUnitState(FRoom currentRoom, FProtoUnitStartData pusd)
    {
        string identifier = GetUnitIdentifier(pusd, currentRoom);
        FUnit unit = currentRoom.GetUnitByUniqueID(identifier);
        if (unit == null || !unit.AliveAndWell)
        {
            // Permanent starts true only if the unit is not already in DeadUnits. A unit already
            // recorded as dead is therefore added to TemporarilyDeadUnits, if it is not already
            // listed there, instead of being added twice.
            bool permanent = !DeadUnits.Contains(identifier);
            // Units whose spawn requirements currently fail are recorded only as temporarily dead.
            if (!pusd.GetProtoUnit.CheckSpawnRequirements())
            {
                permanent = false;
            }
            if (SaveType == SaveTypes.CLASSIC)
            {
                // In CLASSIC saves, enemies outside enemy-encounter rooms are kept out of
                // DeadUnits unless they are tagged NoRespawnInClassic.
                if (!currentRoom.ProtoRoom.EnemyEncounterRoom && pusd.GetProtoUnit.IsTag("EnemyCharacter") && !pusd.GetProtoUnit.IsTag("NoRespawnInClassic"))
                {
                    permanent = false;
                }
            }
            if (permanent)
            {
                DeadUnits.Add(identifier);
            }
            else if (!TemporarilyDeadUnits.Contains(identifier))
            {
                TemporarilyDeadUnits.Add(identifier);
            }
        }
    }

    public bool     HasVisitedRoom(FRoom room)
    {
        return HasVisitedRoom(GetRoomIdentifier(room));
    }
    public bool     HasVisitedRoom(string roomIdentifier)
    {
        // Room IDs have the form world|room, as built by GetRoomIdentifier.
        return VisitedRooms.Any(r => r.ID == roomIdentifier);
    }
    public SavedRoomDesc    GetRoomDesc(string roomIdentifier)
    {
        return VisitedRooms.FirstOrDefault(r => r.ID == roomIdentifier);
    }

    /// <summary>
    /// Every unit in a room that has never been visited counts as alive. Otherwise a unit is alive
    /// unless it is in DeadUnits; TemporarilyDeadUnits is not consulted.
    /// </summary>
    public bool     IsUnitAlive(FUnit unit)
    {
        if (!HasVisitedRoom(GetRoomIdentifier(unit.Room)))
        {
            return true;
        }
        else
        {
            return !DeadUnits.Contains(GetUnitIdentifier(unit));
        }
    }
    public bool     IsUnitAlive(FProtoUnitStartData pusd, string room, string world)
    {
        if (!HasVisitedRoom(GetRoomIdentifier(room, world)))
        {
            return true;
        }
        else
        {
            return !DeadUnits.Contains(GetUnitIdentifier(pusd, room, world));
        }
    }
    public bool     IsUnitAlive(FProtoUnitStartData pusd, FRoom room)
    {
        if (!HasVisitedRoom(GetRoomIdentifier(room)))
        {
            return true;
        }
        else
        {
            return !DeadUnits.Contains(GetUnitIdentifier(pusd, room));
        }
    }

    public string   GetSavedUnitInfo(FUnit unit, string key)
    {
        // Units in boss rooms never have saved info, and an empty string is returned both for them
        // and for units with no entry.
        if (!ShouldSaveUnitInfo(unit)) { return string.Empty; }
        string identifier = GetUnitIdentifier(unit);
        SavedUnitInfoDesc info = SavedUnitInfo.FirstOrDefault(desc => desc.UnitIdentifier == identifier);
        if (info == null) { return string.Empty; }
        return info.GetValue(key);
    }
    public void     SetSavedUnitInfo(FUnit unit, string key, string value)
    {
        // Writes for boss-room units are silently ignored. An entry is created on the first write
        // for any other unit.
        if (!ShouldSaveUnitInfo(unit)) { return; }
        string identifier = GetUnitIdentifier(unit);
        SavedUnitInfoDesc info = SavedUnitInfo.FirstOrDefault(desc => desc.UnitIdentifier == identifier);
        if (info == null)
        {
            info = new SavedUnitInfoDesc { UnitIdentifier = identifier };
            SavedUnitInfo.Add(info);
        }
        info.Set(key, value);
    }
    protected bool  ShouldSaveUnitInfo(FUnit unit)
    {
        if (unit.Room != null && unit.Room.IsBossRoom()) { return false; }
        return true;
    }

    public string   GetUnitIdentifier(FUnit unit)
    {
        // Unit identifiers have the form world|room|name|position, using the unit's start data
        // rather than its current position. For example, world W, room R and unit Bat give
        // "W|R|Bat|" followed by the position text.
        return GetUnitIdentifier(unit.StartData, unit.Room);
    }
    public string   GetUnitIdentifier(FProtoUnitStartData unit, FRoom room)
    {
        return GetRoomIdentifier(room.Name, room.World.ProtoWorld.Name) + "|" + unit.Name + "|" + unit.Position.ToStringSimple();
    }
    public string   GetUnitIdentifier(FProtoUnitStartData unit, string room, string world)
    {
        return GetRoomIdentifier(room, world) + "|" + unit.Name + "|" + unit.Position.ToStringSimple();
    }

    public string   GetRoomIdentifier(FRoom room)
    {
        return GetRoomIdentifier(room.Name, room.World.ProtoWorld.Name);
    }
    public string   GetRoomIdentifier(string room, string world)
    {
        // The world comes first even though the parameters take the room first. For example, room
        // "R" in world "W" gives "W|R".
        return world + "|" + room;
    }

    /// <summary>
    /// Nothing happens if the current slot has no snapshot. Otherwise the live state is rebuilt
    /// from the slot, dialogue indices are reloaded, health is raised to a minimum and listeners
    /// are notified.
    /// </summary>
    public void Reset()
    {
        if (mSavedPlayerStates.Count <= mCurrentSaveSlot)
        {
            return;
        }
        SetCurrentPlayerState(new FPlayerState(mSavedPlayerStates[mCurrentSaveSlot]));

        if (FApp.DialogManager != null)
        {
            FApp.DialogManager.LoadDialogueIndices();
        }

        CheckLoadedPlayerState();
        TryCallStatsUpdated();
    }

    protected void CheckLoadedPlayerState()
    {
        // Health is raised to 3 through SetHealth, so it is still capped by MaxHealth; with a
        // MaxHealth of 2, the result is 2.
        if (Health < 3)
        {
            Health = 3;
        }
    }

    /// <summary>
    /// Reset runs first to load the slot. The slot is then replaced by a blank state, and that same
    /// instance becomes the live state, so further edits write into the slot object directly until
    /// the next save.
    /// </summary>
    public void WipePlayerState()
    {
        Reset();
        if (mSavedPlayerStates.Count <= mCurrentSaveSlot)
        {
            return;
        }
        mSavedPlayerStates[mCurrentSaveSlot] = new FPlayerState();
        SetCurrentPlayerState(mSavedPlayerStates[mCurrentSaveSlot]);
        if (FApp.DialogManager != null)
        {
            FApp.DialogManager.LoadDialogueIndices();
        }
    }
    /// <summary>
    /// Removes every slot and points at slot 0 but leaves the live state untouched; SavePlayerState
    /// will then append it as the first slot.
    /// </summary>
    public void FullWipePlayerState()
    {
        mSavedPlayerStates.Clear();
        mCurrentSaveSlot = 0;
    }

    public FLootDesc[]  RollLootTable(FLootTable lootTable)
    {
        // A null table yields an empty array. Otherwise the table fills the list, evaluating
        // against FApp.PlayerStats with the generic random source.
        if (lootTable == null)
        {
            return new FLootDesc[0];
        }
        List<FLootDesc> lootDescs = new List<FLootDesc>();
        lootTable.Evaluate(FApp.PlayerStats, lootDescs, FRandom.Generic);
        return lootDescs.ToArray();
    }
    public void         RollAndApplyLootTable(FLootTable lootTable)
    {
        FLootDesc[] lootDescs = RollLootTable(lootTable);
        foreach (FLootDesc lootDesc in lootDescs)
        {
            EvaluateLoot(lootDesc);
        }
    }
    public void         EvaluateLoot(FLootDesc lootDesc)
    {
        // Each named resource adds exactly one unit through the clamping setters, so a full stock
        // stays at its maximum.
        switch (lootDesc.Name)
        {
            case "Coin":
                Coins += 1;
                break;
            case "KeyCard":
                KeyCards += 1;
                break;
            case "Health":
                // Health is also pushed to the player unit so the in-world hit points match the
                // stored value.
                SetHealth(Health + 1);
                if (FWorld.Player != null)
                {
                    FWorld.Player.SetHP(Health);
                }
                break;
            case "Rocks":
                Rocks += 1;
                break;
            case "Pudding":
                Pudding += 1;
                break;
            default:
                // Any other name is accepted only if it parses as a collectible type and carries a
                // DBID of 0 or more; the collectible is then added by DBID, and anything else is
                // ignored.
                FProtoCollectible.Types type = FProtoCollectible.Types.None;
                if (FEnum.TryParse(lootDesc.Name, out type) && lootDesc.DBID > -1)
                {
                    AddCollectible(lootDesc.DBID);
                }
                break;
        }
    }

    /// <summary>
    /// Listeners always receive the live state, not a slot snapshot.
    /// </summary>
    protected void TryCallStatsUpdated()
    {
        if (mStatsUpdated != null)
        {
            mStatsUpdated(mCurrentPlayerState);
        }
    }
    /// <summary>
    /// The value is clamped before being stored. For example, with a MaxHealth of 6, a value of 9
    /// becomes 6 and -2 becomes 0; the setters below follow the same pattern.
    /// </summary>
    public void SetHealth(int v, bool updatePlayer = false)
    {
        if (v > mCurrentPlayerState.MaxHealth)
        {
            v = mCurrentPlayerState.MaxHealth;
        }
        else if (v < 0)
        {
            v = 0;
        }
        mCurrentPlayerState.Health = v;
        TryCallStatsUpdated();
    }
    public void SetCoins(int v)
    {
        if (v > mCurrentPlayerState.MaxCoins)
        {
            v = mCurrentPlayerState.MaxCoins;
        }
        else if (v < 0)
        {
            v = 0;
        }
        mCurrentPlayerState.Coins = v;
        TryCallStatsUpdated();
    }
    public void SetKeyCards(int v)
    {
        if (v > mCurrentPlayerState.MaxKeyCards)
        {
            v = mCurrentPlayerState.MaxKeyCards;
        }
        else if (v < 0)
        {
            v = 0;
        }
        mCurrentPlayerState.KeyCards = v;
        TryCallStatsUpdated();
    }
    public void AddUnlockedDoor(FUnit unit)
    {
        // The key uses the currently loaded world, not the door's room, joined with "_", and
        // duplicates are skipped.
        string identifier = FApp.World.ProtoWorld.Name + "_" + unit.Name;

        if (UnlockedDoors.Contains(identifier))
        {
            return;
        }
        UnlockedDoors.Add(identifier);
    }

    public int  GetAmmoAmount(string ammoName)
    {
        // Only "Rock" and "Pudding" are tracked; any other name returns -1.
        switch (ammoName)
        {
            case "Rock":
                return Rocks;
            case "Pudding":
                return Pudding;
        }
        return -1;
    }
    /// <summary>
    /// Spending is all or nothing: a shortfall returns false and leaves the stock unchanged. Ammo
    /// names that are not tracked return true without spending anything.
    /// </summary>
    public bool UseAmmoAmount(string ammoName, int amount)
    {
        switch (ammoName)
        {
            case "Rock":
                if (Rocks >= amount)
                {
                    Rocks -= amount;
                    return true;
                }
                return false;
            case "Pudding":
                if (Pudding >= amount)
                {
                    Pudding -= amount;
                    return true;
                }
                return false;
        }
        return true;
    }

    public void SetRocks(int v)
    {
        if (v > mCurrentPlayerState.MaxRocks)
        {
            v = mCurrentPlayerState.MaxRocks;
        }
        else if (v < 0)
        {
            v = 0;
        }
        mCurrentPlayerState.Rocks = v;
        TryCallStatsUpdated();
    }
    public void SetPudding(int v)
    {
        if (v > mCurrentPlayerState.MaxPudding)
        {
            v = mCurrentPlayerState.MaxPudding;
        }
        else if (v < 0)
        {
            v = 0;
        }
        mCurrentPlayerState.Pudding = v;
        TryCallStatsUpdated();
    }

    public bool HasCollectible(string collectibleName)
    {
        // The name is resolved through the collectible manager, and the proto's Name is then
        // checked in the list; unknown names give false.
        FProtoCollectible pc = FApp.ProtoCollectibleManager.GetProtoCollectible(collectibleName);
        if (pc == null)
        {
            return false;
        }
        return mCurrentPlayerState.Collectibles.Contains(pc.Name);
    }
    public bool HasCollectible(int dbid)
    {
        FProtoCollectible pc = FApp.ProtoCollectibleManager.GetProtoCollectibleByDBID(dbid);
        if (pc == null)
        {
            return false;
        }
        return mCurrentPlayerState.Collectibles.Contains(pc.Name);
    }
    /// <summary>
    /// Adding returns false for invalid, unknown or already owned names. On success it updates
    /// health, permanent unlocks, achievements, leaderboards, analytics and listeners before the
    /// completion check.
    /// </summary>
    public bool AddCollectible(string collectibleName)
    {
        if (!FCoreUtil.Valid(collectibleName))
        {
            return false;
        }
        FProtoCollectible pc = FApp.ProtoCollectibleManager.GetProtoCollectible(collectibleName);
        if (pc == null)
        {
            return false;
        }
        if (mCurrentPlayerState.Collectibles.Contains(collectibleName))
        {
            return false;
        }

        // Completion is measured as owned count equal to total collectible count, taken before and
        // after the add, so the HundredPercent flag is set only on the transition.
        bool hundredPercentBefore = (Collectibles.Count == FApp.ProtoCollectibleManager.ProtoCollectibles.Count);

        mCurrentPlayerState.Collectibles.Add(collectibleName);

        if (pc.NumberHeartPieces > 0)
        {
            int oldMaxHealth = MaxHealth;
            // Max health is recomputed from all heart pieces, and health rises by the same amount.
            // For example, a MaxHealth of 5 rising to 6 with Health at 3 gives Health 4, before
            // the world fills player health.
            CalculateMaximumHealth();

            if (MaxHealth > oldMaxHealth)
            {
                SetHealth(Health + MaxHealth - oldMaxHealth);
                if (FApp.World != null)
                {
                    FApp.World.FillPlayerHealth();
                }
            }
        }

        if (pc.Permanent)
        {
            // Permanent collectibles are stored in player data, and ApplySpecialEffects re-adds
            // them to every state it is applied to.
            FApp.PlayerData.AddPermanentUnlock(pc.Name);
        }

        FAchievementManager.SyncAchievements();
        FLeaderboardManager.TryPostToLeaderboard();
        FAnalytics.TrySendAnalytics();
        TryCallStatsUpdated();

        bool hundredPercent = (Collectibles.Count == FApp.ProtoCollectibleManager.ProtoCollectibles.Count);
        if (!hundredPercentBefore && hundredPercent && FApp.World != null)
        {
            FApp.World.HundredPercent = true;
        }

        return true;
    }
    public bool AddCollectible(int dbid)
    {
        FProtoCollectible pc = FApp.ProtoCollectibleManager.GetProtoCollectibleByDBID(dbid);
        if (pc == null)
        {
            return false;
        }
        return AddCollectible(pc.Name);
    }

    public bool CanStartQuest(int questDBID)
    {
        // A quest can be started only if it is neither active nor completed, so each quest is
        // started at most once per state.
        return (!CompletedQuests.Contains(questDBID) && !CurrentQuests.Contains(questDBID));
    }
    public bool StartQuest(int questDBID)
    {
        if (!CanStartQuest(questDBID))
        {
            return false;
        }
        CurrentQuests.Add(questDBID);
        TryCallStatsUpdated();
        return true;
    }
    public bool HasCompletedQuest(int questDBID)
    {
        return CompletedQuests.Contains(questDBID);
    }
    public bool HasQuest(int questDBID)
    {
        return CurrentQuests.Contains(questDBID);
    }
    /// <summary>
    /// Setting mustHaveQuest to false allows checking a quest that was never started. Unknown quest
    /// IDs and already completed quests always give false.
    /// </summary>
    public bool CanCompleteQuest(int questDBID, bool mustHaveQuest = true)
    {
        if (HasCompletedQuest(questDBID))       { return false; }
        if (mustHaveQuest && !HasQuest(questDBID))      { return false; }

        FProtoQuest pq = FApp.ProtoQuestManager.GetProtoQuestByDBID(questDBID);
        if (pq == null)                         { return false; }

        return pq.CheckRequirements();
    }
    /// <summary>
    /// On success, the quest moves from the current list to the completed list and its loot table
    /// name is returned. The stats event is not raised.
    /// </summary>
    public bool CompleteQuest(int questDBID, out string loottable)
    {
        loottable = string.Empty;
        if (!CanCompleteQuest(questDBID))
        {
            return false;
        }
        FProtoQuest pq = FApp.ProtoQuestManager.GetProtoQuestByDBID(questDBID);
        if (pq == null)
        {
            return false;
        }
        loottable = pq.LootTable;
        CurrentQuests.Remove(questDBID);
        CompletedQuests.Add(questDBID);
        return true;
    }

    public int GetNumberHeartPieceCollectibles()
    {
        // Sums the heart pieces granted by each owned collectible, skipping names the manager does
        // not know.
        int heartPieces = 0;
        for (int i = 0; i < mCurrentPlayerState.Collectibles.Count; ++i)
        {
            FProtoCollectible pc = FApp.ProtoCollectibleManager.GetProtoCollectible(mCurrentPlayerState.Collectibles[i]);
            if (pc == null)
            {
                continue;
            }
            heartPieces += pc.NumberHeartPieces;
        }
        return heartPieces;
    }
    public void CalculateMaximumHealth()
    {
        int numHeartPieces = cStartingHearts * cHeartPiecesPerHeart;
        numHeartPieces += GetNumberHeartPieceCollectibles();
        int maxHearts = numHeartPieces / cHeartPiecesPerHeart;
        this.MaxHealth = maxHearts * cHitpointsPerHeart;
    }

    /// <summary>
    /// Caps are reset before bonuses are added, so repeated calls do not stack. Rocks start at 25
    /// plus 25 for each of three collectible DBIDs owned, up to 100, and pudding starts at 50, or
    /// 100 with another DBID. Current amounts are not re-clamped.
    /// </summary>
    public void ApplySpecialEffects()
    {
        if (FApp.ProtoCollectibleManager == null)
        {
            return;
        }
        MaxRocks = 25;
        if (HasCollectible(425))
        {
            MaxRocks += 25;
        }
        if (HasCollectible(421))
        {
            MaxRocks += 25;
        }
        if (HasCollectible(420))
        {
            MaxRocks += 25;
        }

        MaxPudding = 50;
        if (HasCollectible(428))
        {
            MaxPudding += 50;
        }

        if (FApp.PlayerData == null)
        {
            return;
        }

        string[] permanentUnlocks = FApp.PlayerData.PermanentUnlocks;
        if (permanentUnlocks == null)
        {
            return;
        }

        // Re-adds each permanent unlock; ones already owned are rejected by AddCollectible's
        // duplicate check.
        for (int i = 0; i < permanentUnlocks.Length; ++i)
        {
            AddCollectible(permanentUnlocks[i]);
        }
    }

    /// <summary>
    /// Gets the percent complete.
    /// </summary>
    /// <returns>the percent complete</returns>
    public float GetPercentComplete()
    {
        return mCurrentPlayerState.GetPercentComplete();
    }
    /// <summary>
    /// Gets the percent complete string.
    /// </summary>
    /// <param name="singleLine">If enabled... in order for the leaderboards to work, this needs to be on a single line.</param>
    /// <returns>the percent complete string.</returns>
    public string GetPercentCompleteString(bool singleLine)
    {
        return mCurrentPlayerState.GetPercentCompleteString(singleLine);
    }

    public void AddSaveSlot(int saveType = 0)
    {
        // The new slot is appended at the end with the given save type as an int, and the current
        // slot does not change.
        FPlayerState newState = new FPlayerState();
        newState.SaveType = saveType;
        mSavedPlayerStates.Add(newState);
    }
    public void DuplicateSave(int slot)
    {
        if (slot < 0 || slot >= mSavedPlayerStates.Count)
        {
            return;
        }
        // The copy is appended at the end rather than next to the source slot.
        FPlayerState newState = new FPlayerState(mSavedPlayerStates[slot]);
        mSavedPlayerStates.Add(newState);
    }
    public void DeleteSaveSlot(int slot)
    {
        if (slot < 0 || slot >= mSavedPlayerStates.Count)
        {
            return;
        }
        mSavedPlayerStates.RemoveAt(slot);
        // After removal the other slots are left as they were, and play moves to slot 0.
        if (mSavedPlayerStates.Count > 0)
        {
            SwitchSaveSlot(0);
        }
        else
        {
            // With no slots left, the live state becomes null and stays that way until a slot is
            // added or switched to.
            SetCurrentPlayerState(null);
        }
    }

    public bool SwitchSaveSlot(int slot)
    {
        // An index equal to the slot count is allowed and creates a blank slot. For example, with
        // 2 slots, 2 adds a slot and switches to it, while 3 returns false.
        if (slot < 0 || slot > mSavedPlayerStates.Count)    { return false; }
        if (slot == mSavedPlayerStates.Count)               { AddSaveSlot(); }
        mCurrentSaveSlot = slot;
        // Reset loads the chosen slot into the live state, discarding any unsaved edits.
        Reset();
        return true;
    }
    public bool SwitchToFirstSaveSlotOfType(int saveType)
    {
        // Switches to the lowest-indexed slot whose save type matches, and returns false without
        // switching if there is none.
        for (int i = 0; i < mSavedPlayerStates.Count; ++i)
        {
            if (mSavedPlayerStates[i].SaveType == saveType)
            {
                SwitchSaveSlot(i);
                return true;
            }
        }
        return false;
    }

    public FRequirement<FPlayerStats> AllocateRequirementForXmlElement(XmlElement element)
    {
        // The element's Type attribute selects the requirement class, and unknown types return
        // null.
        string type = element.GetAttribute("Type");
        switch (type)
        {
            case "CurrentCharacter":                { return new FRequirementCurrentCharacter(); }
            case "Collectible":                     { return new FRequirementCollectible(); }
            case "HasQuest":                        { return new FRequirementHasQuest(); }
            case "CanStartQuest":                   { return new FRequirementCanStartQuest(); }
            case "CanCompleteQuest":                { return new FRequirementCanCompleteQuest(); }
            case "ResourceCount":                   { return new FRequirementResourceCount(); }
            case "InMapPack":                       { return new FRequirementMapPack(); }
            case "PlayerAttackTargetStunned":       { return new FRequirementPlayerAttackTargetStunned(); }
            case "PlayerAttackTargetIsTag":         { return new FRequirementPlayerAttackTargetIsTag(); }
        }
        return null;
    }

    public FPlayerStats()
    {
        // Each instance subscribes its tag handler to the localisation system when constructed.
        FLoc.SpecialXMLNodeFunc += ParseSpecialXMLTag;
    }

    public string ParseSpecialXMLTag(XmlNode node)
    {
        // CurrentCharacter tags return the current character name. CharacterStat tags with
        // WeaponDamage return that character's weapon damage, and any other tag returns null.
        if (node.Name == "CurrentCharacter")
        {
            return CurrentCharacter;
        }
        else if (node.Name == "CharacterStat")
        {
            XmlElement element = node as XmlElement;
            if (element != null)
            {
                string charName = element.GetAttrib("CharacterName", string.Empty);
                string statName = element.GetAttrib("StatName", string.Empty);
                if (FCoreUtil.Valid(charName) && FCoreUtil.Valid(statName))
                {
                    FProtoUnit pu = FApp.ProtoUnitManager.GetProtoUnit(charName, true);
                    if (pu != null)
                    {
                        switch (statName)
                        {
                            case "WeaponDamage":
                            {
                                return pu.GetProtoWeapon().Damage.ToString();
                            }
                        }
                    }
                }
            }
        }
        return null;
    }

    public string Serialize()
    {
        // Only slot snapshots are written; unsaved edits in the live state are not included.
        List<FPlayerState> savedPlayerStates = mSavedPlayerStates;

        XmlSerializer serializer = new XmlSerializer(typeof(FPlayerState[]));
        using (StringWriter writer = new StringWriter())
        using (XmlWriter xmlWriter = XmlWriter.Create(writer))
        {
            serializer.Serialize(xmlWriter, savedPlayerStates.ToArray());
            return writer.ToString();
        }
    }

    public void Deserialize(string xmlStr)
    {
        // An invalid string leaves the slots, the slot index and HadOutOfDateSaves unchanged.
        if (!FCoreUtil.Valid(xmlStr))
        {
            return;
        }

        HadOutOfDateSaves = false;

        XmlSerializer serializer = new XmlSerializer(typeof(FPlayerState[]));
        using (StringReader reader = new StringReader(xmlStr))
        using (XmlReader xmlReader = XmlReader.Create(reader))
        {
            // If the XML does not match the expected array type, the method returns with the flag
            // cleared and the existing slots kept.
            if (!serializer.CanDeserialize(xmlReader))
            {
                return;
            }
            FPlayerState[] playerStates = (FPlayerState[])serializer.Deserialize(xmlReader);
            if (playerStates == null)
            {
                return;
            }

            List<FPlayerState> states = new List<FPlayerState>();
            foreach (FPlayerState state in playerStates)
            {
                if (state.SaveVersion < FPlayerStats.cCurrentSaveVersion)
                {
                    HadOutOfDateSaves = true;
                    continue;
                }
                states.Add(state);
            }

            // The slot list is replaced and the index reset to 0, but the live state is not
            // touched, so a Reset or SwitchSaveSlot is needed to load slot 0.
            mSavedPlayerStates = states.ToList();
            mCurrentSaveSlot = 0;
        }
    }
}
