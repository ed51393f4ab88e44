using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Player State data - used to save the player's current game state for saving into persistent storage and loading.
/// PlayerState changes as the player plays the game along their own timeline.
/// </summary>
[Serializable]
public class FPlayerState
{
    /// <summary>
    /// The version of the save struct changes formats for each game update.
    /// This allows us to determine what old data we need to migrate over.
    /// </summary>
    public int SaveVersion;
    public int SaveType;

    /// <summary>
    /// The overall amount of time spent playing the game.
    /// </summary>
    public double TotalGameTime;

    public int MaxHealth;
    public int Health;
    public int MaxCoins;
    public int Coins;
    public int MaxKeyCards;
    public int KeyCards;
    public List<string> Collectibles;
    public string CurrentCharacter;
    public string LastCharacter;
    public int MaxRocks;
    public int Rocks;
    public int MaxPudding;
    public int Pudding;
    public int CurrentChapter;
    public string CurrentWorld;
    public string CurrentRoom;
    public List<string> UnlockedDoors;
    public List<int> CurrentQuests;
    public List<int> CompletedQuests;
    public List<string> DeadUnits;
    public List<FProtoUnitStartData> SpawnedUnits;
    public List<string> TemporarilyDeadUnits;
    public List<SavedRoomDesc> VisitedRooms;
    public List<string> DialogueIndices;
    public List<SavedUnitInfoDesc> SavedUnitInfo;

    /// <summary>
    /// Constructor of the player state with default parameters.
    /// </summary>
    public FPlayerState()
    {
        // New states are stamped with the current save version so older saves can be told apart
        // for migration.
        SaveVersion = FPlayerStats.cCurrentSaveVersion;
        SaveType = 0;
        TotalGameTime = 0d;

        // Maximum health is hitpoints per heart times the starting hearts, and the player starts
        // at full health.
        MaxHealth = FPlayerStats.cHitpointsPerHeart * FPlayerStats.cStartingHearts;
        Health = MaxHealth;
        MaxCoins = 999;
        Coins = 0;
        MaxKeyCards = 99;
        KeyCards = 0;
        Collectibles = new List<string>();
        CurrentCharacter = "Hopper";
        // An empty room, world or last character means none has been set yet.
        CurrentRoom = string.Empty;
        MaxRocks = 20;
        Rocks = 10;
        MaxPudding = 50;
        Pudding = 0;
        CurrentChapter = 0;
        LastCharacter = string.Empty;
        CurrentWorld = string.Empty;
        UnlockedDoors = new List<string>();
        CurrentQuests = new List<int>();
        CompletedQuests = new List<int>();
        DeadUnits = new List<string>();
        TemporarilyDeadUnits = new List<string>();
        VisitedRooms = new List<SavedRoomDesc>();
        DialogueIndices = new List<string>();
        SavedUnitInfo = new List<SavedUnitInfoDesc>();
        SpawnedUnits = new List<FProtoUnitStartData>();
    }

    /// <summary>
    /// Constructor of the player state that takes another player state to copy field values from.
    /// </summary>
    public FPlayerState(FPlayerState other)
    {
        // The copy keeps the source's save version rather than stamping the current one.
        SaveVersion = other.SaveVersion;
        SaveType = other.SaveType;
        TotalGameTime = other.TotalGameTime;

        MaxHealth = other.MaxHealth;
        Health = other.Health;
        MaxCoins = other.MaxCoins;
        Coins = other.Coins;
        MaxKeyCards = other.MaxKeyCards;
        KeyCards = other.KeyCards;
        CurrentCharacter = other.CurrentCharacter;
        CurrentRoom = other.CurrentRoom;
        MaxRocks = other.MaxRocks;
        Rocks = other.Rocks;
        MaxPudding = other.MaxPudding;
        Pudding = other.Pudding;
        CurrentChapter = other.CurrentChapter;
        LastCharacter = other.LastCharacter;
        CurrentWorld = other.CurrentWorld;
        // Lists get their own instances, so adding or removing items on the copy leaves the
        // source's lists unchanged.
        CurrentQuests = new List<int>(other.CurrentQuests);
        CompletedQuests = new List<int>(other.CompletedQuests);
        DeadUnits = new List<string>(other.DeadUnits);
        UnlockedDoors = new List<string>(other.UnlockedDoors);
        Collectibles = new List<string>(other.Collectibles);
        DialogueIndices = new List<string>(other.DialogueIndices);
        // Each visited room is rebuilt through its copy constructor, so the copy does not hold the
        // same room objects as the source.
        VisitedRooms = other.VisitedRooms.ConvertAll<SavedRoomDesc>(delegate(SavedRoomDesc room) { return new SavedRoomDesc(room); });
        SavedUnitInfo = other.SavedUnitInfo.ConvertAll<SavedUnitInfoDesc>(delegate(SavedUnitInfoDesc unitInfo) { return new SavedUnitInfoDesc(unitInfo); });
        // Only the list is new here; unlike rooms and unit info, the entries are not passed
        // through a copy constructor.
        SpawnedUnits = new List<FProtoUnitStartData>(other.SpawnedUnits);
        // The copy always starts with no temporarily dead units instead of carrying over the
        // source's list.
        TemporarilyDeadUnits = new List<string>();
    }

    /// <summary>
    /// How far along the player is in their quest towards completing the game.
    /// </summary>
    public float GetPercentComplete()
    {
        // defensive: manager might not be initialized yet.
        if (FApp.ProtoCollectibleManager == null)
        {
            // Reports zero progress until the collectible manager exists.
            return 0f;
        }

        // Collected count over all defined collectibles, as a percentage; 5 of 20 gives 25. With
        // zero defined collectibles the float division yields NaN or infinity instead of throwing.
        return ((float)Collectibles.Count / (float)FApp.ProtoCollectibleManager.ProtoCollectibles.Count) * 100.0f;
    }

    public string GetPercentCompleteString(bool singleLine)
    {
        float filteredPercentCompleted = GetPercentComplete();
        string percentCompleteString = string.Empty;
        if ( singleLine == true )
        {
            // The format key is chosen by the layout, and afterwards every ".0" is removed from
            // the text, so "25.0" shows as "25".
            percentCompleteString = FLoc.Format( "PercentCompleteFormatSingleLine", filteredPercentCompleted );
        }
        else
        {
            percentCompleteString = FLoc.Format( "PercentCompleteFormat", filteredPercentCompleted );
        }
        
        //remove any .0's that come back
        return percentCompleteString.Replace(".0", string.Empty);
    }
}
