/*
 * Holds one room of a loaded map: its tile-space bounds, its main and cosmetic tile layers sliced
 * from the world map, and the unit, door, entry and point records that fall inside it.
 * FProtoWorld.Init fills these lists and layers after construction. Name lookups return the first
 * match or null, and a room is a boss room when any of its units' proto units carries the "Boss"
 * tag.
 */
using UnityEngine;
using System.Collections.Generic;

public class FProtoRoom
{
	protected List<FProtoUnitStartData> mProtoUnitStartDatas = new List<FProtoUnitStartData>();
	protected List<FProtoDoorStartData> mProtoDoorStartDatas = new List<FProtoDoorStartData>();
	protected List<FEntryData> mEntryDatas = new List<FEntryData>();
	protected List<FPointData> mPointDatas = new List<FPointData>();
    public List<int[][]> CosmeticTileLayers = new List<int[][]>();

	public FProtoRoom(string name, Rect bounds)
	{
		Name = name;
		Bounds = bounds;

        EnemyEncounterRoom = false;
        // Starts empty, but FProtoWorld.LoadRooms overwrites it from the room's properties, where
        // a missing property yields null.
        EnemyEncounterDoorOverride = string.Empty;
	}

	public string Name { get; protected set; }
	public Rect Bounds { get; protected set; }
    public bool EnemyEncounterRoom { get; set; }
    public string EnemyEncounterDoorOverride { get; set; }
	/// <summary>
	/// Row-major slice of the world tile map, with row 0 at the room's bottom edge and column 0 at
	/// its left edge.
	/// </summary>
	public int[][] TileMap { get; set; }
    public string AreaName { get; set; }

	public List<FProtoUnitStartData> ProtoUnitStartDatas { get { return mProtoUnitStartDatas; } }
	public List<FProtoDoorStartData> ProtoDoorStartDatas { get { return mProtoDoorStartDatas; } }
	public List<FEntryData> EntryDatas { get { return mEntryDatas; } }
	public List<FPointData> PointDatas { get { return mPointDatas; } }

	public FProtoUnitStartData GetUnitStartData(string name)
	{
		for(int i = 0; i < mProtoUnitStartDatas.Count; ++i)
		{
			if(mProtoUnitStartDatas[i].Name == name)
			{
				return mProtoUnitStartDatas[i];
			}
		}

		return null;
	}

	public FPointData GetPointData(string name)
	{
		for(int i = 0; i < mPointDatas.Count; ++i)
		{
			if(mPointDatas[i].Name == name)
			{
				return mPointDatas[i];
			}
		}

		return null;
	}

	public bool IsBossRoom()
	{
		return GetBossStartData() != null;
	}

	/// <summary>
	/// Scans units in list order and returns the first one tagged "Boss", so with several bosses
	/// only the earliest added is found.
	/// </summary>
	public FProtoUnitStartData GetBossStartData()
	{
		if(ProtoUnitStartDatas == null) { return null; }

		foreach(FProtoUnitStartData pusd in ProtoUnitStartDatas)
		{
			if(pusd.GetProtoUnit.IsTag("Boss"))
			{
				return pusd;
			}
		}

		return null;
	}
}
