/*
 * Builds and runs one rectangular room of a world. Create sets up the room's tile grid from its
 * proto room and tileset and collects entrance points, then queues the room's units. Queued units
 * are not created at once: they wait in a spawn queue until DoUpdate runs SpawnUnits. Removals are
 * also deferred and are timed against World.Gametime. The room's state (Unvisited, Visited,
 * Current) controls whether it is active, how strongly its sprite is covered and whether unit UI
 * nodes show. Enemy-encounter rooms lock their border entrances with generated doors while enemies
 * remain, and open them once the last enemy is removed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class FRoom : MonoBehaviour
{
    /// <summary>
    /// Current is the room the player is in. Visited rooms fade to a half cover. Unvisited rooms
    /// hide their units and, when the room fades, are deactivated.
    /// </summary>
    public enum RoomStates
    {
        Unvisited,
        Visited,
        Current
    }
    
    /// <summary>
    /// Reads through ProtoRoom, so it is only usable after Create.
    /// </summary>
    public string Name { get { return ProtoRoom.Name; }}
    public int ID { get; protected set; }
    public FWorld World { get; protected set; }
    public FProtoRoom ProtoRoom { get; protected set; }
    public bool RoomExplored { get; set; }
    public int X { get; protected set; }
    public int Y { get; protected set; }
    public int Height { get; protected set; }
    public int Width { get; protected set; }
    public RoomStates State { get; protected set; }

    /// <summary>
    /// Indexed [row][column] in room-local coordinates, so mMap[j][k] is the tile at world (X + k,
    /// Y + j). Cells whose key is negative or invalid stay null.
    /// </summary>
    protected FTile[][] mMap;
    protected List<FUnit> mUnits = new List<FUnit>();
    /// <summary>
    /// Each entry holds a unit, a delay and the Gametime it was queued at. DoUpdate removes the
    /// unit once the delay has passed.
    /// </summary>
    protected List<FUnitToRemove> mUnitsToRemove = new List<FUnitToRemove>();
    /// <summary>
    /// A spawn that returns Failure stays queued and is retried on every later SpawnUnits pass.
    /// Success and Ignored entries are dropped.
    /// </summary>
    protected List<FProtoUnitStartData> mUnitsToSpawn = new List<FProtoUnitStartData>();
	/// <summary>
	/// Filled in this order: entry data positions, then points in front of Entry_Front units, then
	/// passable border tiles. mEntranceUsed stores an index into this list, so the order matters.
	/// </summary>
	protected List<FPoint2> mEntrances = new List<FPoint2>();
	/// <summary>
	/// Start data that is queued or spawned, held once each. RemoveUnitImmediate drops the entry,
	/// and SpawnAndLockAllDoors reads the list to avoid stacking doors.
	/// </summary>
	protected List<FProtoUnitStartData> mActiveStartDatas = new List<FProtoUnitStartData>();
	public List<FUnit> Units { get { return mUnits; }}
	public List<FProtoUnitStartData> ActiveStartDatas { get { return mActiveStartDatas; }}
	protected int mEntranceUsed = -1;
	/// <summary>
	/// An unset (-1) or stale index reads as 0. For example, -1 with five entrances gives 0. With
	/// no entrances it also gives 0, which GetEntrance then rejects.
	/// </summary>
	public int EntranceUsed 
	{ 
		get 
		{ 
			if (mEntranceUsed < 0 || mEntranceUsed >= mEntrances.Count)
			{
				return 0;
			}
			return mEntranceUsed; 
		}
	}
	protected Coroutine mFadeRoomRoutine;
	/// <summary>
	/// Set when the last enemy is removed, or when the player arrives and no enemies are present.
	/// Until then doors stay locked and UnlockDoor refuses keycards.
	/// </summary>
	protected bool mRoomEncounterFinished;
	protected bool mUnitRemovedThisFrame;
    protected List<int> mUnitsWaitingForReset = new List<int>();
    protected Transform mUnitHolder;
	/// <summary>
	/// Counts SpawnUnits passes. HasSpawnedUnits treats any value above zero as meaning the queued
	/// units have been created.
	/// </summary>
	protected int mTimesSpawned;
	protected SpriteRenderer mRoomSprite;
    public SpriteRenderer RoomSprite { get { return mRoomSprite; }}
    /// <summary>
    /// False for the WorldMap pack. In that case unvisited rooms stay active and FadeRoom leaves
    /// the cover alpha alone.
    /// </summary>
    protected bool mRoomShouldFade = true;
    
    public enum SpawnUnitResult { None, Success, Failure, Ignored }
    
    /// <summary>
    /// Copies the proto bounds, truncated to ints, and restores a saved entrance index. It then
    /// adds a Unit_Holder child that spawned unit objects are parented under. Tiles load before
    /// units are queued, and mMap must exist before the first DoUpdate because SpawnUnit looks up
    /// tiles.
    /// </summary>
    public void Create(FProtoRoom protoRoom, FWorld world, int id)
    {
        ID = id;
        ProtoRoom = protoRoom;
        World = world;
        X = (int)protoRoom.Bounds.x;
        Y = (int)protoRoom.Bounds.y;
        Width = (int)protoRoom.Bounds.width;
        Height = (int)protoRoom.Bounds.height;
        SavedRoomDesc roomDesc = FApp.PlayerStats.GetRoomDesc(FApp.PlayerStats.GetRoomIdentifier(this));
        if (roomDesc != null)
        {
        	mEntranceUsed = roomDesc.EntranceUsed;
        }
        
        transform.parent = world.transform;
        transform.localPosition = new Vector3(X, Y);

        mUnitHolder = (new GameObject("Unit_Holder")).transform;
        mUnitHolder.parent = transform;
        mUnitHolder.localPosition = Vector3.zero;
        mUnitHolder.localEulerAngles = Vector3.zero;
        
        mTimesSpawned = 0;
        mRoomShouldFade = World.ProtoWorld.MapPack != "WorldMap";
        
        LoadTiles();
        LoadUnits();
    }
    
    /// <summary>
    /// Releases each unit object, skipping null slots. The room's lists are left as they are.
    /// </summary>
    public void Release()
    {
    	for (int i = 0; i < mUnits.Count; i++)
    	{
    		if (mUnits[i] == null)
    		{
    			continue;
    		}
    		mUnits[i].Release();
    	}
    }
    
    /// <summary>
    /// Removes every unit and queues them again from proto and saved data. It moves the player to
    /// the saved entrance and clears the encounter flag and spawn counter, so the next DoUpdate
    /// recreates units. A room that is not current is forced back to Unvisited.
    /// </summary>
    public void ResetRoom()
    {
    	ClearUnits();
    	LoadUnits();
    	ResetPlayerPos();
    	mRoomEncounterFinished = false;
    	mTimesSpawned = 0;
	    if (State != RoomStates.Current)
	    {
	    	SetRoomState(RoomStates.Unvisited, true);
	    }
    }
    
    /// <summary>
    /// Swaps the unit for a fresh queued copy of the same start data. The replacement only exists
    /// after the next SpawnUnits. Returns false if the unit is not in this room or has no start
    /// data.
    /// </summary>
    public bool ResetUnit(FUnit unit)
    {
    	if (!mUnits.Contains(unit))
    	{
    		return false;
    	}
    	
    	FProtoUnitStartData data = unit.StartData;
    	if (data == null)
    	{
    		return false;
    	}
    	RemoveUnitImmediate(unit);
    	AddUnit(data);
    	return true;
    }
    
    public void ResetPlayerPos()
    {
    	// EntranceUsed falls back to entrance 0. With no entrances the player is left where they are.
    	FPoint2 point = GetEntrance(EntranceUsed);
    	if (point == FPoint2.invalid)
    	{
    		return;
    	}
    	
    	// Actions stop before the teleport. Afterward SyncTilePosition brings the tile position in
    	// line with the new transform, and z is kept.
    	FWorld.Player.AI.StopActions();
	    FWorld.Player.GO.transform.position = new Vector3(point.x, point.y, FWorld.Player.GO.transform.position.z);
    	FWorld.Player.SyncTilePosition();
    }
    
	/// <summary>
	/// Setting the same state is skipped unless force is true. A running fade is stopped first, so
	/// it cannot overwrite the cover set by the new state.
	/// </summary>
	public void SetRoomState(RoomStates state, bool force = false, bool immediate = false)
	{
		if (state == State && !force)
		{
			return;
		}
		RoomStates oldState = State;
		State = state;
		
		if (mFadeRoomRoutine != null)
		{
			FGameUtil.StopCoroutine(mFadeRoomRoutine);
			mFadeRoomRoutine = null;
		}
		switch (State)
		{
			case RoomStates.Current:
	            gameObject.SetActive(true);
	 			SetCoverAlpha(0.0f);
	 			ShowUnits(true);
	 			CheckResetRoomEvents();
				break;
			case RoomStates.Visited:
				// If nothing has spawned yet, a zero-time DoUpdate creates the queued units, so
				// showing or fading acts on real units.
				if (!HasSpawnedUnits())
				{
					DoUpdate(0.0f);
				}
	            gameObject.SetActive(true);
				float delay = 0.0f;
				// The fade only gets a 0.75 delay when leaving Current without immediate.
				// PlayerLeftRoom passes immediate when the player's HP is at or below zero.
				if (!immediate && oldState == RoomStates.Current)
				{
					delay = 0.75f;
				}
	 			mFadeRoomRoutine = FGameUtil.StartCoroutine(FadeRoom(delay));
		 		CheckResetRoomEvents();
				break;
			case RoomStates.Unvisited:
				if (!HasSpawnedUnits())
				{
					DoUpdate(0.0f);
				}
			
				if (mRoomShouldFade)
				{
					gameObject.SetActive(false);
				}
				ShowUnits(false);
				break;
		}
	}
	
	/// <summary>
	/// Waits two frames per step and lerps the cover from 0 to 0.5 over the delay. For example,
	/// with delay 0.75 and 0.3 elapsed, the cover is 0.2 and the sprite alpha is 0.8. A delay of 0
	/// skips the loop, so the division is never reached.
	/// </summary>
	protected IEnumerator FadeRoom(float delay)
	{
		float finalAlpha = 0.5f;
		float delayTime = World.Gametime + delay;
		while (World.Gametime < delayTime)
		{
			yield return 0;
			yield return 0;
			SyncUnitUINodes();
			if (mRoomShouldFade)
			{
				SetCoverAlpha(Mathf.Lerp(0.0f, finalAlpha, 1.0f - (delayTime - World.Gametime) / delay));
			}
		}
		if (mRoomShouldFade)
		{
			SetCoverAlpha(finalAlpha);
		}
		ShowUnits(false);
		yield break;
	}
    
    protected void ClearUnits()
    {
		// Walks backward because RemoveUnitImmediate shrinks mUnits.
		for (int i = mUnits.Count - 1; i >= 0; i--)
	    {
		    RemoveUnitImmediate(mUnits[i]);
	    }
    }
    
    /// <summary>
    /// Queues proto units, then units saved as spawned for this room, then doors. Each is skipped
    /// if player stats report it dead or a unit with that start data already exists.
    /// </summary>
    protected void LoadUnits()
    {
	    foreach (FProtoUnitStartData pusd in ProtoRoom.ProtoUnitStartDatas)
	    {
	    	if (FApp.PlayerStats.IsUnitAlive(pusd, this) 
	    	    && GetUnitFromStartData(pusd) == null)
	    	{
	    		AddUnit(pusd);
	    	}
	    }
	    
	    FProtoUnitStartData[] spawened = FApp.PlayerStats.GetSpawnedUnitsForRoom(this);
	    foreach (FProtoUnitStartData pusd in spawened)
	    {
	    	if (FApp.PlayerStats.IsUnitAlive(pusd, this) 
	    	    && GetUnitFromStartData(pusd) == null)
	    	{
	    		AddUnit(pusd);
	    	}
	    }
	    
	    foreach (FProtoDoorStartData pdsd in ProtoRoom.ProtoDoorStartDatas)
	    {
	    	if (FApp.PlayerStats.IsUnitAlive(pdsd, this) 
	    	    && GetUnitFromStartData(pdsd) == null)
	    	{
	    		AddDoor(pdsd);
	    	}
	    }	    
    }
    
    /// <summary>
    /// Matches on start data reference, not on name.
    /// </summary>
    protected FUnit GetUnitFromStartData(FProtoUnitStartData pusd)
    {
    	foreach (FUnit unit in mUnits)
    	{
    		if (unit.StartData == pusd)
    		{
    			return unit;
    		}
    	}
    	return null;
    }
    
    /// <summary>
    /// Always queues the data, but records it as active only once.
    /// </summary>
    public void AddUnit(FProtoUnitStartData pusd)
    {
    	mUnitsToSpawn.Add(pusd);
    	if (!mActiveStartDatas.Contains(pusd))
    	{
    		mActiveStartDatas.Add(pusd);
    	}
    }
    
    public void AddDoor(FProtoDoorStartData pdsd)
    {
    	mUnitsToSpawn.Add(pdsd);
    	if (!mActiveStartDatas.Contains(pdsd))
    	{
    		mActiveStartDatas.Add(pdsd);
    	}
    }
    
    /// <summary>
    /// Builds the entrance list before the tile grid. If the tileset is missing it returns with
    /// mMap unset.
    /// </summary>
    protected void LoadTiles()
    {
		mEntrances.Clear();
		foreach (FEntryData entryData in ProtoRoom.EntryDatas)
		{
			mEntrances.Add(entryData.Position);
		}
		List<FProtoUnitStartData> unitStartDatas = new List<FProtoUnitStartData>(ProtoRoom.ProtoUnitStartDatas);
		// Doors are cast to the base start data so one loop scans both lists.
		unitStartDatas.AddRange(ProtoRoom.ProtoDoorStartDatas.Select(d => (FProtoUnitStartData)d));
		foreach (FProtoUnitStartData entryUsd in unitStartDatas)
		{
			if (entryUsd.ProtoUnit == null)
			{	// Because we could not load a proper ProtoUnit, we should bail on entrances (and thus the attempted creation of a door).
				break;
			}
			if (entryUsd.GetProtoUnit.IsTag("Entry_Front"))
			{	// This is an entrance and the facing is the direction you would have to move in to get there.
				mEntrances.Add(entryUsd.Position + FUnit.GetFPDirFromFacing(entryUsd.Facing));
			}
		}
		
        Dictionary<int, FProtoTile> tileset = FTilesetManager.GetTileset(World.ProtoWorld.Tileset);
        if (tileset == null)
        {
            return;
        }
        
        mMap = new FTile[Height][];
        for (int j = 0; j < Height; j++)
        {
            // The row length comes from Bounds.width, which matches Width after truncation.
            mMap[j] = new FTile[(int)ProtoRoom.Bounds.width];
            for (int k = 0; k < Width; k++)
            {
                int x = X + k;
                int y = Y + j;

                int tileKey = ProtoRoom.TileMap[j][k];
                if (tileKey < 0)
                {
                    continue;
                }

                if (!tileset.ContainsKey(tileKey))
                {
                    FLog.UnityError("Invalid ProtoTile Key=" + tileKey + " at [" + k + ", " + j + "].");
                    continue;
                }
                
                FProtoTile protoTile = tileset[tileKey];
                if (protoTile == null)
                {
                    FLog.UnityError("Invalid ProtoTile [" + k + ", " + j + "].");
                    continue;
                }
                mMap[j][k] = new FTile(protoTile, x, y);
                mMap[j][k].Create(gameObject);
                
                // Cosmetic layers are added only on cells whose base tile was created. A bad
                // cosmetic key is logged and skipped without affecting the base tile.
                foreach (int[][] layer in ProtoRoom.CosmeticTileLayers)
                {
                    if (layer[j][k] < 0)
                    {
                        continue;
                    }
                    tileKey = layer[j][k];
                    if (!tileset.ContainsKey(tileKey))
                    {
                        FLog.UnityError("Invalid ProtoTile Key for cosmetic tile =" + tileKey + " at [" + k + ", " + j + "].");
                        continue;
                    }
                    
                    protoTile = tileset[tileKey];
                    if (protoTile == null)
                    {
                        FLog.UnityError("Invalid ProtoTile for cosmetic tile [" + k + ", " + j + "].");
                        continue;
                    }
                    mMap[j][k].AddCosmeticTile(protoTile);
                }

                // Passable edge tiles become entrances. For example, in a room at (20, 30), local
                // cell k=0, j=3 adds (20, 33).
                if ((k == 0 || k == Width - 1 || j == 0 || j == Height - 1) 
                    && mMap[j][k].TerrainPassable)
                {
                    mEntrances.Add(new FPoint2(x, y));
                }
            }
        }
    }
    
    /// <summary>
    /// Runs due removals first, then the spawn queue, then the encounter check, then unit updates.
    /// A removal is due when Gametime minus its queue time reaches the delay: queued at 12.0 with
    /// delay 0.5, it goes at 12.5 or later.
    /// </summary>
    public void DoUpdate(float deltaTime)
    {
    	for (int i = mUnitsToRemove.Count - 1; i >= 0; i--)
    	{
    		if (World.Gametime - mUnitsToRemove[i].Time < mUnitsToRemove[i].Delay)
    		{
    			continue;
    		}
    		RemoveUnitImmediate(mUnitsToRemove[i].Unit);
    		mUnitRemovedThisFrame = true;
    		mUnitsToRemove.RemoveAt(i);
    	}
    	
    	SpawnUnits();
    	CheckRoomEvents();
    	
    	for (int i = 0; i < mUnits.Count; i++)
    	{
    		mUnits[i].Update(deltaTime);
    	}
    }
    
    /// <summary>
    /// The i-- balances RemoveAt so the next entry is not skipped. The counter rises even when the
    /// queue is empty, so the first DoUpdate marks the room as spawned.
    /// </summary>
    protected void SpawnUnits()
    {
        for (int i = 0; i < mUnitsToSpawn.Count; i++)
        {
        	int newID = -1;
        	SpawnUnitResult result = SpawnUnit(mUnitsToSpawn[i], out newID);
        	if (result == SpawnUnitResult.Failure)
        	{
        		continue;
        	}
        	
        	mUnitsToSpawn.RemoveAt(i);
        	i--;
        }
        mTimesSpawned++;
    }
    
    // NOTE: Allows us to check for a unit before spawning other units.
    // This solves some spawn order bugs in unity with the herds.
    // We still call SpawnUnits after this every frame, so don't worry.
    public bool SpawnSingleUnit()
    {
        // An Ignored result also counts as done and returns true. This path does not raise
        // mTimesSpawned.
        for (int i = 0; i < mUnitsToSpawn.Count; i++)
        {
	    	int newID = -1;
	    	SpawnUnitResult result = SpawnUnit(mUnitsToSpawn[i], out newID);
	    	if (result == SpawnUnitResult.Failure)
	    	{
	    		continue;
	    	}
	    	
	    	mUnitsToSpawn.RemoveAt(i);
        	i--;
	    	// Once we spawn a unit, we are done.
	    	return true;
        }
        return false;
    }
    
    /// <summary>
    /// force skips the collectible, requirement and obstruction checks. An already-owned
    /// collectible is Ignored and dropped. A missing proto or failed requirements gives Failure,
    /// which is retried. An obstructing non-player unit also fails while its tile's terrain is
    /// passable but the tile is currently blocked.
    /// </summary>
    public SpawnUnitResult SpawnUnit(FProtoUnitStartData pusd, out int newID, bool force = false)
    {
    	newID = -1;
    	
    	if (!force)
    	{
	    	if (!string.IsNullOrEmpty(pusd.ProtoCollectible))
	    	{
	   			if (pusd.GetProtoUnit.AIType == "Collectible" && FApp.PlayerStats.HasCollectible(pusd.ProtoCollectible))
	    		{
	    			return SpawnUnitResult.Ignored;
	    		}
    		}
    		
	        if (pusd.ProtoUnit == null 
		    	|| !pusd.GetProtoUnit.CheckSpawnRequirements())
		    {
		    	return SpawnUnitResult.Failure;
		    }
		    
	        if (!pusd.GetProtoUnit.IsTag("PlayerCharacter")
	        	&& pusd.GetProtoUnit.Obstructs)
	        {
	        	FTile bottomTile = GetTile(pusd.Position);
	        	if (bottomTile != null && bottomTile.TerrainPassable && !bottomTile.GetPassable(null, null))
	        	{
	        	 	return SpawnUnitResult.Failure;
	        	}
	        }
        }
    	
        FUnit unit = null;

    	int newUnitID = World.GetNextUnitID();
    	// Units whose proto has a valid EmitUnit become FUnitEmitter, and all others plain FUnit.
    	// Both get the next world unit ID.
    	if (FCoreUtil.Valid(pusd.GetProtoUnit.EmitUnit))
    	{
    		unit = new FUnitEmitter(this, pusd, newUnitID);
    	}
    	else
    	{
        	unit = new FUnit(this, pusd, newUnitID);
        }
        // The unit joins mUnits before Create and is then reparented under the unit holder.
        mUnits.Add(unit);
        unit.Create(gameObject);
        unit.SetTilePosition(unit.TilePosition, true);
    	unit.GO.transform.parent = mUnitHolder;

    	FProtoDoorStartData pdsd = pusd as FProtoDoorStartData;
    	if (pdsd != null)
    	{
    		if (pdsd.CloseOnSpawn)
    		{
    			unit.PlayAnim("Close", false, null, true);
    		}
    		
    		// Persisted unlocks are keyed by world name, an underscore and door name. A match
    		// spawns the door unlocked.
    		if (FApp.PlayerStats != null && FApp.PlayerStats.UnlockedDoors.Contains(World.ProtoWorld.Name+"_"+pdsd.Name))
    		{
    			unit.SetDoorLocked(false);
    		}
    	}
        newID = newUnitID;
        return SpawnUnitResult.Success;
    }

	/// <summary>
	/// Converts world coordinates to local ones. For example, in a room at (20, 30), point (23, 31)
	/// reads mMap[1][3]. Returns null outside the room or for an empty cell.
	/// </summary>
	public FTile GetTile(FPoint2 position)
	{
        position = position + new FPoint2(-X, -Y);
        if (position.y < 0 || position.y >= Height)
        {
        	return null;
		}
		if (position.x < 0 || position.x >= Width)
		{
			return null;
		}
		return mMap[position.y][position.x];
	}
	
	public FPoint2 GetClosestEntranceToPoint(FPoint2 point)
	{
		if (mEntrances == null || mEntrances.Count == 0)
		{
			return FPoint2.invalid;
		}
		// OrderBy is stable, so entrances at equal distance resolve to the earlier one in the
		// list.
		return FCoreUtil.First(mEntrances.OrderBy(e => e.DistanceTo(point)));
	}
	
	/// <summary>
	/// Filters are lazy and combined. By default only terrain is checked, while fullPassableCheck
	/// asks the tile's GetPassable with ignoreUnit. Returns null if nothing qualifies. Equal
	/// distances resolve in row-major order.
	/// </summary>
	public FTile GetClosestOpenTile(FPoint2 position, bool fullPassableCheck = false, FUnit ignoreUnit = null, bool onlyHorz = false, bool onlyVert = false, List<FPoint2> excludePoints = null)
	{
		IEnumerable<FTile> list = GetFlatTileList();
		if (excludePoints != null)
		{
			list = list.Where(t => !excludePoints.Contains(t.Position));
		}
		if (onlyHorz)
		{
			list = list.Where(t => t.Position.y == position.y);
		}
		if (onlyVert)
		{
			list = list.Where(t => t.Position.x == position.x);
		}
		if (fullPassableCheck)
		{
			list = list.Where(t => t.GetPassable(ignoreUnit, new List<int>()));
		}
		else
		{
			list = list.Where(t => t.TerrainPassable);
		}
		FTile closestTile = list.OrderBy(t => t.Position.DistanceTo(position)).FirstOrDefault();
		return closestTile;
	}
	
	public FTile GetClosestFullyOpenTile(FPoint2 position, FUnit ignoreUnit = null, List<FPoint2> excludePoints = null)
	{
		IEnumerable<FTile> list = GetFlatTileList();
		list = list.Where(t => t.GetPassable(ignoreUnit, new List<int>(), string.Empty, true));
		if (excludePoints != null)
		{
			list = list.Where(t => !excludePoints.Contains(t.Position));
		}
		FTile closestTile = list.OrderBy(t => t.Position.DistanceTo(position)).FirstOrDefault();
		return closestTile;
	}
	
	/// <summary>
	/// Row by row, from the lowest local row up, with empty cells dropped.
	/// </summary>
	public IEnumerable<FTile> GetFlatTileList()
	{
		return mMap.SelectMany(t => t).Where(t => t != null);
	}
	
	/// <summary>
	/// Depends on the object's name parsing as an FPoint2 in world coordinates.
	/// </summary>
	public FTile GetTileFromGO(GameObject go)
	{
    	FPoint2 point = FPoint2.Parse(go.name);
    	if (point == FPoint2.invalid)
    	{
    		return null;
    	}
    	return GetTile(point);
    }
	
	/// <summary>
	/// Depends on the object's name being the unit's integer ID.
	/// </summary>
	public FUnit GetUnitFromGO(GameObject go)
	{
		int unitID = -1;
        if (int.TryParse(go.name, out unitID))
        {
        	return GetUnitByID(unitID);
        }
        return null;
	}
	
	public FUnit GetUnitByID(int id)
	{
		for (int i = 0; i < mUnits.Count; i++)
		{
			if (mUnits[i].ID == id)
			{
				return mUnits[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Forces a first spawn when needed, then returns the first unit with that name.
	/// </summary>
	public FUnit GetUnitByName(string name)
	{
		EnsureUnitIsReady(name);
		
		for (int i = 0; i < mUnits.Count; i++)
		{
			if (mUnits[i].Name == name)
			{
				return mUnits[i];
			}
		}
		return null;
	}
	
	public FUnit GetUnitByUniqueID(string uniqueID)
	{
		EnsureUnitIsReadyByUniqueID(uniqueID);
		
		for (int i = 0; i < mUnits.Count; i++)
		{
			if (mUnits[i].UniqueID == uniqueID)
			{
				return mUnits[i];
			}
		}
		return null;
	}
	
	public FUnit[] GetUnitsByName(string name)
	{
		EnsureUnitIsReady(name);
		
		List<FUnit> units = new List<FUnit>();
		for (int i = 0; i < mUnits.Count; i++)
		{
			if (mUnits[i].Name == name)
			{
				units.Add(mUnits[i]);
			}
		}
		return units.ToArray();
	}
	
	/// <summary>
	/// HasUnit only scans ProtoUnitStartDatas, so the forced spawn fires only for names found
	/// there.
	/// </summary>
	protected void EnsureUnitIsReady(string name)
	{
		if (!HasSpawnedUnits() && HasUnit(name))
		{
			// Forces units to spawn so we can get a valid reference.
			// This should help with initial events when a door first spawns.
			DoUpdate(0.0f);
		}
	}
	
	protected void EnsureUnitIsReadyByUniqueID(string uniqueID)
	{
		if (!HasSpawnedUnits() && HasUnitByUniqueID(uniqueID))
		{
			// Forces units to spawn so we can get a valid reference.
			// This should help with initial events when a door first spawns.
			DoUpdate(0.0f);
		}
	}
	
	public bool HasSpawnedUnits()
	{
		return mTimesSpawned > 0;
	}
	
	public bool HasUnit(string name)
	{
		foreach (FProtoUnitStartData pusd in ProtoRoom.ProtoUnitStartDatas)
		{
			if (pusd.Name == name)
			{
				return true;
			}
		}
		return false;
	}
	
	public bool HasUnitByUniqueID(string uniqueID)
	{
		foreach (FProtoUnitStartData pusd in ProtoRoom.ProtoUnitStartDatas)
		{
			if (FApp.PlayerStats.GetUnitIdentifier(pusd, this) == uniqueID)
			{
				return true;
			}
		}
		return false;
	}
    
    /// <summary>
    /// Takes the unit off its tile, releases it, and drops it from mUnits and its start data from
    /// mActiveStartDatas. Any pending entry in mUnitsToRemove is left in place.
    /// </summary>
    protected void RemoveUnitImmediate(FUnit unit)
    {
    	unit.RemoveFromTile();
	    unit.Release();
    	mUnits.Remove(unit);
    	
	    FProtoUnitStartData pusdRemove = null;
	    for (int i = 0; i < mActiveStartDatas.Count; i++)
	    {
	    	FProtoUnitStartData pusd = mActiveStartDatas[i];
	    	if (pusd == unit.StartData)
	    	{
	    		pusdRemove = pusd;
	    		break;
	    	}
	    }
	    if (pusdRemove != null && mActiveStartDatas.Contains(pusdRemove))
	    {
	    	mActiveStartDatas.Remove(pusdRemove);
	    }
    }
        
    /// <summary>
    /// Ignores units that are not in this room or are already pending. The delay is counted from
    /// the current Gametime.
    /// </summary>
    public void RemoveUnit(FUnit unit, float delay)
    {
		if (!mUnits.Contains(unit))
		{
			return;
		}
		for (int i = 0; i < mUnitsToRemove.Count; i++)
		{
			if (mUnitsToRemove[i].Unit == unit)
			{
				return;
			}
		}
    	FUnitToRemove remove = new FUnitToRemove();
    	remove.Unit = unit;
    	remove.Delay = delay;
    	remove.Time = World.Gametime;
    	mUnitsToRemove.Add(remove);
    }
    
    /// <summary>
    /// A copy is iterated so any change to mUnits during the loop cannot break the enumeration.
    /// </summary>
    public void PlayerEnteredRoom(bool resetEnemies = true)
    {
    	SetRoomState(RoomStates.Current);
    	
    	// Reset enemies when we enter rooms.
    	if (resetEnemies)
    	{
	    	List<FUnit> units = new List<FUnit>(mUnits);
	    	foreach (FUnit unit in units)
	    	{
	    		if (unit.IsTag("EnemyCharacter"))
	    		{
	    			unit.FullReset();
	    		}
	    	}
	    }
    }
    
	/// <summary>
	/// Pending removals are flushed before the fade. An unfinished encounter in a room that
	/// IsBossRoom reports as a boss room is ended with false.
	/// </summary>
	public void PlayerLeftRoom()
	{
    	RemovePendingUnits();

		bool immediate = (FWorld.Player.HP <= 0);
    	SetRoomState(RoomStates.Visited, false, immediate);
    	
    	if (IsBossRoom() )
    	{
    		if (!mRoomEncounterFinished)
    		{
        		World.EndBossEncounter(false);
        	}
        }
	}
    
    public void RemovePendingUnits()
    {
    	// Stops at the first entry with a null unit. The queue is cleared either way.
    	foreach (FUnitToRemove unitRemove in new List<FUnitToRemove>(mUnitsToRemove))
    	{
	        if (unitRemove.Unit == null)
	        {
	        	break;
	        }
	        RemoveUnitImmediate(unitRemove.Unit);
    	}
    	mUnitsToRemove.Clear();
    }
    
    /// <summary>
    /// Hiding also queues every unit that is not AliveAndWell for removal with zero delay. That
    /// removal takes effect on the next DoUpdate or RemovePendingUnits.
    /// </summary>
    protected void ShowUnits(bool show)
    {
    	foreach (FUnit unit in mUnits)
    	{
    		if (show)
    		{
	    	    unit.ShowUINode(true);
    		}
    		else
    		{
    		 	unit.ShowUINode(false);
    		 	if (!unit.AliveAndWell)
    		 	{
    		 		RemoveUnit(unit, 0.0f);
    		 	}
    		}
    	}
    	mUnitHolder.gameObject.SetActive(show);
    }
    
    /// <summary>
    /// The argument is cover strength, and the sprite alpha is its inverse. Cover 0 makes the
    /// sprite opaque. Cover 1 makes it transparent and deactivates the room. Nothing happens until
    /// SetTexture has run.
    /// </summary>
    protected void SetCoverAlpha(float alpha)
    {
		if (mRoomSprite == null)
		{
			return;
		}
		alpha = 1.0f - alpha;
    	
		Color roomSpriteColor = mRoomSprite.color;
		mRoomSprite.color = new Color(roomSpriteColor.r, roomSpriteColor.g, roomSpriteColor.b, alpha); 
		gameObject.SetActive(alpha > 0.0f);
    }
    
    /// <summary>
    /// In an unfinished non-boss encounter, locked units are removed without animation when the
    /// room becomes Current or Visited.
    /// </summary>
    protected void CheckResetRoomEvents()
    {
	    if (!mRoomEncounterFinished && ProtoRoom.EnemyEncounterRoom && !IsBossRoom())
	    {
			OpenAllDoors(false);
	    }
    }
    
    /// <summary>
    /// Only checked on frames where a timed removal happened. The encounter ends when no unit
    /// tagged EnemyCharacter remains.
    /// </summary>
    protected void CheckRoomEvents()
    {
	    if (mUnitRemovedThisFrame)
	    {
		    if (!mRoomEncounterFinished && ProtoRoom.EnemyEncounterRoom)
		    {
				if (!mUnits.Any(u => u.IsTag("EnemyCharacter")))
				{
					CompleteEnemyEncounter();
				}
		    }
	    }
    }
    
    /// <summary>
    /// Sets the flag first, then opens every locked unit with animation.
    /// </summary>
    public void CompleteEnemyEncounter()
    {
		mRoomEncounterFinished = true;
		World.PlaySecretGet(false);
		OpenAllDoors();
    }
    
    public void PlayerEntranceComplete()
    {
    	// Doors are locked before the entrance index is saved.
    	CheckStartRoomEvents();
    	SaveEntranceUsed();
    }
    
    protected void CheckStartRoomEvents()
    {
	    // If enemies are present, the doors are locked. If there are none, the encounter is marked
	    // finished without locking.
	    if (ProtoRoom.EnemyEncounterRoom && !mRoomEncounterFinished)
	    {
			if (mUnits.Any(u => u.IsTag("EnemyCharacter")))
			{
				SpawnAndLockAllDoors();
			}
			else
			{
				mRoomEncounterFinished = true;
			}
	    }
    }
    
    /// <summary>
    /// While the boss is alive, a boss room keeps its first saved entrance. Otherwise it saves the
    /// entrance nearest the player. Ties keep the lower index, and distances of 2000 or more are
    /// never picked, which leaves index 0.
    /// </summary>
    protected void SaveEntranceUsed()
    {
    	if (mEntranceUsed > -1 && IsBossRoom())
    	{
    		return;
    	}
    	
    	float closestDist = 2000.0f;
    	int closestIndex = 0;
    	int index = 0;
    	foreach (FPoint2 point in mEntrances)
    	{
    		float dist = point.DistanceTo(FWorld.Player.TilePosition);
    		if (dist < closestDist)
    		{
    			closestIndex = index;
    			closestDist = dist;
    		}
    		index++;
    	}
		mEntranceUsed = closestIndex;
    }
    
    /// <summary>
    /// Walks backward because the non-animated path removes units from mUnits.
    /// </summary>
    public void OpenAllDoors(bool animate = true)
    {
		for (int i = mUnits.Count - 1; i >= 0; i--)
		{
			FUnit unit = mUnits[i];
			if (unit.Locked)
			{
				if (animate)
				{
					unit.OpenDoor(true);
				}
				else
				{
					RemoveUnitImmediate(unit);
				}
			}
		}
    }
    
    /// <summary>
    /// For each border entrance without a door, queues a locked AutoDoor_n facing into the room.
    /// With X=20 and Width=10, an entrance at x=20 faces East and one at x=29 faces West. The row
    /// y==Y faces South and the remaining edge faces North. Doors appear on the next SpawnUnits.
    /// </summary>
    public void SpawnAndLockAllDoors()
    {
    	int locksSpawned = 0;
    	foreach (FPoint2 entrance in mEntrances)
    	{
    		// Check to see if this entrance is on a wall.
    		if (entrance.x != X && entrance.x != X + Width - 1
    			&& entrance.y != Y && entrance.y != Y + Height - 1)
    		{
    			continue;
    		}
    		
    		// Check if there is already a door at this spot.
    		if (mActiveStartDatas.Any(sd => sd.Position == entrance && sd.GetProtoUnit.IsTag("Door")))
    		{
    			continue;
    		}
    		FTile entranceTile = GetTile(entrance);
    		if (entranceTile == null)
    		{
    			continue;
    		}
    		if (entranceTile.Units.Any(u => u.IsTag("Door")))
    		{
    			continue;
    		}
    		
    		// Everything passed, spawn a door.
    		FProtoDoorStartData pdsd = new FProtoDoorStartData();
    		pdsd.Locked = true;
    		pdsd.Name = "AutoDoor_" + locksSpawned;
    		pdsd.Position = entrance;
			string protoUnitName = FCoreUtil.Valid(ProtoRoom.EnemyEncounterDoorOverride) 
				? ProtoRoom.EnemyEncounterDoorOverride 
				: "ObjectSchoolDoorEnemyRoom";
    		pdsd.ProtoUnit = protoUnitName;
    		if (pdsd.ProtoUnit == null)
    		{	// This really should never fail.
    			FApp.ProtoUnitManager.GetProtoUnit("ObjectSchoolDoorEnemyRoom", true);
    		}
    		pdsd.CloseOnSpawn = true;
    		FAnimEntry.AnimFacing facing = FAnimEntry.AnimFacing.North;
    		if (entrance.x == X)
    		{ 
    			facing = FAnimEntry.AnimFacing.East;
    		}
    		else if (entrance.x == X + Width - 1)
    		{
    			facing = FAnimEntry.AnimFacing.West;
    		}
    		else if (entrance.y == Y)
    		{
    			facing = FAnimEntry.AnimFacing.South;
    		}
    		pdsd.Facing = facing;
    		AddDoor(pdsd);
    		locksSpawned++;
    	}
    }
    
    /// <summary>
    /// Refused during an unfinished encounter, for doors that are not keycard-unlockable, or when
    /// the player has no keycards. Otherwise it spends one keycard and records the unlock when the
    /// door's start data asks for it.
    /// </summary>
    public bool UnlockDoor(FUnit door)
    {		
	    if (ProtoRoom.EnemyEncounterRoom && !mRoomEncounterFinished)
	    {
			return false;
		}
		if (!door.ProtoUnit.KeycardUnlockable)
		{
			return false;
		}
		
		if (FApp.PlayerStats.KeyCards <= 0)
		{
			return false;
		}
		FApp.PlayerStats.KeyCards--;
		door.SetDoorLocked(false);
		if (((FProtoDoorStartData)(door.StartData)).UnlockPersists)
		{
			FApp.PlayerStats.AddUnlockedDoor(door);
		}
		
    	return true;
    }
    
    public void SetAllTileColor(Color c)
    {
    	for (int i = 0; i < mMap.Length; i++)
    	{
    		for (int k = 0; k < mMap[i].Length; k++)
    		{
    			if (mMap[i][k] == null)
    			{
    				continue;
    			}
    		    mMap[i][k].SetTileColor(c, false, false);
    		}
    	}
    }
    
    /// <summary>
    /// Tints each tile by its distance to the player. A tile at distance 0 gets the base color, one
    /// at distance 4 is halfway, and from 8 tiles on it gets the darkest shade, 10% of the base.
    /// </summary>
    public void SyncTileVisibility()
    {
		if (World == null || FWorld.Player == null)
		{
			return;
		}
		Color baseColor = Color.white;
		if (FCoreUtil.Valid(World.ProtoWorld.TintColor))
		{
			baseColor = FUtil.ColorFromHex(World.ProtoWorld.TintColor);
		}
    	Color darkColor = baseColor * new Color(0.1f, 0.1f, 0.1f);
    	
    	for (int i = 0; i < mMap.Length; i++)
    	{
    		for (int k = 0; k < mMap[i].Length; k++)
    		{
    			if (mMap[i][k] == null)
    			{
    				continue;
    			}
    			FPoint2 tilePoint = new FPoint2(X + k, Y + i);
    			float dist = tilePoint.DistanceTo(FWorld.Player.TilePosition);
			    mMap[i][k].SetTileColor(Color.Lerp(baseColor, darkColor, Mathf.InverseLerp(0.0f, 8.0f, dist)), true, true);
    		}
    	}
    }
    
    /// <summary>
    /// Clamps to the inclusive last column and row. For X=20 and Width=10, x=35 becomes 29.
    /// </summary>
    public FPoint2 ClampPoint(FPoint2 point)
    {
    	return new FPoint2(Mathf.Clamp(point.x, X, X + Width - 1), 
    		Mathf.Clamp(point.y, Y, Y + Height - 1));
    }
    
    public FPoint2 GetRandomPoint()
    {
    	return new FPoint2(FRandom.Generic.RangeInt(X, X + Width - 1), 
    		FRandom.Generic.RangeInt(Y, Y + Height - 1));
    }
    
    /// <summary>
    /// The range is half-open: for X=20 and Width=10, x from 20 to 29 inclusive is inside.
    /// </summary>
    public bool ContainsFPoint(FPoint2 point)
    {
    	return point.x >= X && point.x < X + Width 
    	    && point.y >= Y && point.y < Y + Height;
    }

	/// <summary>
	/// A set of unit IDs without duplicates. Units are tracked by ID, not by reference.
	/// </summary>
	public void UnitWaitingForReset(FUnit unit)
	{
		if (mUnitsWaitingForReset.Contains(unit.ID))
		{
			return;
		}
		mUnitsWaitingForReset.Add(unit.ID);
	}

	public void UnitHasBeenReset(FUnit unit)
	{
		if (!mUnitsWaitingForReset.Contains(unit.ID))
		{
			return;
		}
		mUnitsWaitingForReset.Remove(unit.ID);
	}

	/// <summary>
	/// True only while the room's boss start data exists and its unit is alive. After the boss dies
	/// the room is treated as ordinary, for example by SaveEntranceUsed and CheckResetRoomEvents.
	/// </summary>
	public bool IsBossRoom()
	{
		if (ProtoRoom.IsBossRoom())
		{
			FProtoUnitStartData bossPUSD = ProtoRoom.GetBossStartData();
			if (bossPUSD != null)
			{
				return FApp.PlayerStats.IsUnitAlive(bossPUSD, this);
			}
		}
		return false;
	}

	/// <summary>
	/// Returns FPoint2.invalid for any out-of-range index, including -1.
	/// </summary>
	public FPoint2 GetEntrance(int index)
	{
		if (index < 0 || index >= mEntrances.Count)
		{
			return FPoint2.invalid;
		}
		return mEntrances[index];
	}
	
	/// <summary>
	/// The west edge is checked first, then north, east and south. A corner such as (X, Y)
	/// therefore reports West.
	/// </summary>
	public FAnimEntry.AnimFacing GetSideUnitIsOn(FUnit unit)
	{
		if (unit.TilePosition.x == X)
		{
			return FAnimEntry.AnimFacing.West;
		}
		if (unit.TilePosition.y == Y)
		{
			return FAnimEntry.AnimFacing.North;
		}
		if (unit.TilePosition.x == X + Width - 1)
		{
			return FAnimEntry.AnimFacing.East;
		}
		if (unit.TilePosition.y == Y + Height - 1)
		{
			return FAnimEntry.AnimFacing.South;
		}
		return FAnimEntry.AnimFacing.Invalid;
	}
	
	public void SetTexture(Texture2D texture)
	{
		// The pivot is given as a fraction of the sprite size and is inversely proportional to the
		// room's width and height. 32 pixels map to one world unit.
		Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height),
		 	new Vector2(1.0f / (Width * 2.0f), 1.0f / (Height * 2.0f)), 32.0f);
		
		mRoomSprite = FUtil.GetOrCreateComponent<SpriteRenderer>(gameObject);
		mRoomSprite.sprite = sprite;
		// Reapplies the current state's cover to the new sprite. Unvisited is fully covered and
		// deactivates the room, Visited is half covered, and Current is left opaque.
		if (State == RoomStates.Unvisited)
		{
			SetCoverAlpha(1.0f);
		}
		else if (State == RoomStates.Visited)
		{
			SetCoverAlpha(0.5f);
		}	
	}
	
	public bool HasTexture()
	{
		return mRoomSprite != null;
	}
	
	/// <summary>
	/// FadeRoom calls this on every fade step.
	/// </summary>
	public void SyncUnitUINodes()
	{
		for (int i = 0; i < mUnits.Count; i++)
		{
			mUnits[i].SyncUINode(true);
		}
	}
}
