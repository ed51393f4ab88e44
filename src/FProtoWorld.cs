/*
 * Builds a map's static description from an XML entry and a Tiled JSON map. LoadXml reads the
 * entry's attributes and light settings and keeps the element, and Init, which needs LoadXml
 * first, later loads the map file and tileset. Init converts Tiled's pixel, y-down positions into
 * tile coordinates with y up. It reads the tile layers, the object layer and the room rectangles,
 * then hands each object to the first room whose bounds contain it and slices every tile layer per
 * room. After that, rooms hold the data through ProtoRooms, and repeat Init calls do nothing.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json; 

public class FProtoWorld
{
	/// <summary>
	/// Pixel size of one tile; Tiled object positions and sizes are divided by these, truncating,
	/// to get tile coordinates.
	/// </summary>
	public const int cTileWidth = 32;
	public const int cTileHeight = 32;

	protected bool mInitialized = false;

	/// <summary>
	/// Free-form key/value pairs from the XML LoadData element; empty names or values are skipped
	/// and a repeated key keeps its last value.
	/// </summary>
	public Dictionary<string, string> LoadData = new Dictionary<string, string>();

	protected List<FProtoUnitStartData> mProtoUnitStartDatas = new List<FProtoUnitStartData>();
	protected List<FProtoDoorStartData> mProtoDoorStartDatas = new List<FProtoDoorStartData>();
	protected List<FEntryData> mEntryDatas = new List<FEntryData>();
	protected List<FPointData> mPointDatas = new List<FPointData>();
	protected List<FProtoRoom> mProtoRooms = new List<FProtoRoom>();
	/// <summary>
	/// Full map tile layer with row 0 at the bottom, set by LoadTileLayer from the layer named
	/// "Tiles" and read when slicing rooms.
	/// </summary>
	protected int[][] mTileMap = null;
    /// <summary>
    /// Every other tile layer, in map order; each room gets a slice of each one at the same index.
    /// </summary>
    public List<int[][]> CosmeticTileLayers = new List<int[][]>();

	/// <summary>
	/// Kept by LoadXml so Init can read the MapFile and TileSet children later.
	/// </summary>
	protected XmlElement mRootXML = null;

	public FProtoWorld()
	{}

	public bool Initialized { get { return mInitialized; } }
	public string Name { get; protected set; }
	public int ID { get; protected set; }
	public FPoint2 Start { get; protected set; }
	public int Height { get; protected set; }
	public int Width { get; protected set; }
	public string ThemeMusic { get; protected set; }
	public bool UpsideDown { get; protected set; }
	public string Tileset { get; protected set; }
	public string TintColor { get; protected set; }
	public bool SaveUnitStates { get; protected set; }
	public bool NoSave { get; protected set; }
	public string SpecialMapType { get; protected set; }

    public string MapPack
    {
        get
        {
            // Falls back to the map's Name when LoadData has no MapPack entry.
            if (LoadData.ContainsKey("MapPack") == false)
            {
                return Name;
            }
            else
            {
                return LoadData["MapPack"];
            }
        }
    }

	public List<FProtoRoom> ProtoRooms { get { return mProtoRooms; } }
	public string StartRoom { get; protected set; }

	public bool LoadXml(XmlElement root, int id)
	{
		ID = id;
		// Only attributes and the ThemeMusic, SpecialMapType and LoadData children are read here;
		// map geometry waits for Init. SaveUnitStates defaults to true, the other flags to false.
		Name = root.GetAttrib<string>("Name", string.Empty);
        UpsideDown = root.GetAttrib<bool>("UpsideDown", false);
        TintColor = root.GetAttribute("TintColor", string.Empty);
        SaveUnitStates = root.GetAttrib<bool>("SaveUnitStates", true);
        NoSave = root.GetAttrib<bool>("NoSave", false);
		// Stays invalid until Init meets a "Start" object; Init only logs when none is found.
		Start = FPoint2.invalid;
		mRootXML = root;

		foreach(System.Xml.XmlNode childNode in mRootXML.ChildNodes)
		{
			XmlElement xmlElement = childNode as XmlElement;
			
			if(xmlElement == null)
			{
				continue;
			}

			if(xmlElement.Name == "ThemeMusic")
			{
				string musicPath = xmlElement.GetAttribute("Name", string.Empty);

				// An element without a Name is ignored, keeping any earlier value, while a later
				// valid element overwrites an earlier one.
				if(string.IsNullOrEmpty(musicPath))
				{
					continue;
				}

				ThemeMusic = musicPath;
			}

			if(xmlElement.Name == "SpecialMapType")
			{
				string specType = xmlElement.GetAttribute("Name", string.Empty);

				if(string.IsNullOrEmpty(specType))
				{
					continue;
				}

				SpecialMapType = specType;
			}
			
			if(xmlElement.Name == "LoadData")
			{
				foreach(XmlNode entry in xmlElement.Attributes)
				{
					if(string.IsNullOrEmpty(entry.Name) || string.IsNullOrEmpty(entry.Value))
					{
						continue;
					}
					
					LoadData[entry.Name] = entry.Value;
				}
			}
		}

		return true;
	}

	public bool Init()
	{
		// Returns at once on later calls, so objects are never loaded or distributed twice.
		if(mInitialized)
		{
			return true;
		}

		foreach(System.Xml.XmlNode childNode in mRootXML.ChildNodes)
		{
			XmlElement xmlElement = childNode as XmlElement;

			if(xmlElement == null)
			{
				continue;
			}

			if(xmlElement.Name == "MapFile")
			{
				string fileName = xmlElement.GetAttribute("Name", string.Empty);

				if(string.IsNullOrEmpty(fileName))
				{
					continue;
				}

				string json = FUtil.LoadTextAsset("Data/Maps/" + fileName);

                TiledSharp.TmxMap map = null;

                map = JsonConvert.DeserializeObject<TiledSharp.TmxMap>(json);
				
				// Returns false with mInitialized still false when the JSON yields no map.
				if(map == null)
				{
					return false;
				}

				// These must be set before any layer is read: LoadTileLayer sizes its arrays from
				// them and the y flip in LoadObjects and LoadRooms uses Height.
				Height = map.height;
				Width = map.width;
				
				if(map.layers != null)
				{
					foreach(var layer in map.layers)
					{
						// Objects and rooms are only collected here and matched to each other
						// after every layer is read, so their layer order in the file does not
						// matter.
						switch(layer.name)
						{
							// tiles
							case "Tiles":
							    LoadTileLayer(layer.data, out mTileMap);
								break;
                                
							// interactive objects
							case "Units":
								LoadObjects(layer.objects);
								break;

							// rooms
							case "Rooms":
								LoadRooms(layer.objects);
								break;
                            
							// cosmetic tile layers
							default:
                                // Other layers count as cosmetic only when they are tile layers;
                                // object layers with other names are skipped.
                                if (layer.type == "tilelayer")
                                {
                                    int[][] tilemap = null;
                                    LoadTileLayer(layer.data, out tilemap);
                                    CosmeticTileLayers.Add(tilemap);
                                }
								break;
						}
					}
				}
			}
			else if(xmlElement.Name == "TileSet")
			{
				string fileName = xmlElement.GetAttribute("Name", string.Empty);
				
				if(string.IsNullOrEmpty(fileName))
				{
					continue;
				}

				Tileset = fileName;
				
				FTilesetManager.AddTileset(Tileset);
			}
		}

		if(Start == FPoint2.invalid)
		{
			FLog.Log("No Start point defined for map: " + Name + "!");
		}

		// Checked before distribution, while every loaded unit is still in the world list.
		if(mProtoUnitStartDatas.Count == 0)
		{
			FLog.Log("No Units defined for map: " + Name + ". It's gonna be pretty lonely in there.");
		}

		if(ProtoRooms.Count == 0)
		{
			FLog.Log("No Rooms defined for map: " + Name + ". Will default to basic camera follow.");
			// The fallback room covers the whole map, so every object and the start inside the map
			// fall into it.
			mProtoRooms.Add(new FProtoRoom("Room_0", new Rect(0, 0, Width, Height)));
		}
        
		int roomIndex = 0;
		foreach(FProtoRoom protoRoom in mProtoRooms)
		{
			int yMin = (int)protoRoom.Bounds.yMin;
			int xMin = (int)protoRoom.Bounds.xMin;
			int yMax = (int)protoRoom.Bounds.yMax;
			int xMax = (int)protoRoom.Bounds.xMax;

			// Copies rows yMin..yMax-1 and columns xMin..xMax-1; e.g. bounds x 4..10 and y 13..18
			// give a 5x6 array whose row 0 is world row 13.
			int[][] roomTileMap = new int[yMax - yMin][];
			int yIndex = 0;
			for(int y = yMin; y < yMax; ++y)
			{
				roomTileMap[yIndex] = new int[xMax - xMin];
				
				int xIndex = 0;
				for(int x = xMin; x < xMax; ++x)
				{
					roomTileMap[yIndex][xIndex] = mTileMap[y][x];
					
					++xIndex;
				}
				
				++yIndex;
			}
			
			protoRoom.TileMap = roomTileMap;

            // Each cosmetic layer is cut with the same bounds, so room layer indices match
            // CosmeticTileLayers.
            foreach(int[][] cosmeticTileLayers in CosmeticTileLayers)
            {
                int[][] roomCosmeticTileLayers = new int[yMax - yMin][];

                yIndex = 0;
                for (int y = yMin; y < yMax; ++y)
                {
                    roomCosmeticTileLayers[yIndex] = new int[xMax - xMin];

                    int xIndex = 0;
                    for (int x = xMin; x < xMax; ++x)
                    {
                        roomCosmeticTileLayers[yIndex][xIndex] = cosmeticTileLayers[y][x];

                        ++xIndex;
                    }

                    ++yIndex;
                }

                protoRoom.CosmeticTileLayers.Add(roomCosmeticTileLayers);
            }

			// Rect.Contains includes the min edges and excludes the max edges. Matches are removed
			// after the scan because a List cannot change while it is enumerated, and with
			// overlapping rooms the earlier room in mProtoRooms keeps the object.
			List<FProtoUnitStartData> purgeUnitStarts = new List<FProtoUnitStartData>();
			foreach(FProtoUnitStartData protoUnitStart in mProtoUnitStartDatas)
			{
				if((new Rect(protoRoom.Bounds)).Contains(new Vector2(protoUnitStart.Position.x, protoUnitStart.Position.y)))
				{
					protoRoom.ProtoUnitStartDatas.Add(protoUnitStart);
					protoUnitStart.Position = new FPoint2(protoUnitStart.Position.x, protoUnitStart.Position.y);
					// Records the owning room's name, e.g. "Room_2".
					protoUnitStart.Room = protoRoom.Name;
					purgeUnitStarts.Add(protoUnitStart);
				}
			}

			foreach(FProtoUnitStartData protoUnitStart in purgeUnitStarts)
			{
				mProtoUnitStartDatas.Remove(protoUnitStart);
			}

			List<FProtoDoorStartData> purgeDoorStarts = new List<FProtoDoorStartData>();
			foreach(FProtoDoorStartData protoDoorStart in mProtoDoorStartDatas)
			{
				if((new Rect(protoRoom.Bounds)).Contains(new Vector2(protoDoorStart.Position.x, protoDoorStart.Position.y)))
				{
					protoRoom.ProtoDoorStartDatas.Add(protoDoorStart);
					protoDoorStart.Position = new FPoint2(protoDoorStart.Position.x, protoDoorStart.Position.y);
					protoDoorStart.Room = protoRoom.Name;
					purgeDoorStarts.Add(protoDoorStart);
				}
			}
			
			foreach(FProtoDoorStartData protoDoorStart in purgeDoorStarts)
			{
				mProtoDoorStartDatas.Remove(protoDoorStart);
			}

			// Entries and points are assigned the same way but get no room name; those outside
			// every room stay in the world lists, which are not cleared below.
			List<FEntryData> purgeEntryDatas = new List<FEntryData>();
			foreach(FEntryData entryData in mEntryDatas)
			{
				if((new Rect(protoRoom.Bounds)).Contains(new Vector2(entryData.Position.x, entryData.Position.y)))
				{
					protoRoom.EntryDatas.Add(entryData);
					entryData.Position = new FPoint2(entryData.Position.x, entryData.Position.y);
					purgeEntryDatas.Add(entryData);
				}
			}

			foreach(FEntryData entryData in purgeEntryDatas)
			{
				mEntryDatas.Remove(entryData);
			}

			List<FPointData> purgePointDatas = new List<FPointData>();
			foreach(FPointData pointData in mPointDatas)
			{
				if((new Rect(protoRoom.Bounds)).Contains(new Vector2(pointData.Position.x, pointData.Position.y)))
				{
					protoRoom.PointDatas.Add(pointData);
					pointData.Position = new FPoint2(pointData.Position.x, pointData.Position.y);
					purgePointDatas.Add(pointData);
				}
			}
			
			foreach(FPointData pointData in purgePointDatas)
			{
				mPointDatas.Remove(pointData);
			}

			// Start is never removed, so with overlapping rooms the last room containing it
			// becomes StartRoom; outside every room StartRoom stays unset.
			if((new Rect(protoRoom.Bounds)).Contains(new Vector2(Start.x, Start.y)))
			{
				StartRoom = protoRoom.Name;
				Start = new FPoint2(Start.x, Start.y);
			}

			++roomIndex;
		}

		// Units and doors that no room claimed are dropped here; from now on they are reachable
		// only through ProtoRooms.
		mProtoUnitStartDatas.Clear();
		mProtoDoorStartDatas.Clear();

		mInitialized = true;

		return true;
	}

	protected bool LoadRooms(TiledSharp.TmxObject[] rooms)
	{
		if(rooms == null || rooms.Length == 0)
		{
			return false;
		}

		int roomIndex = 0;
		foreach(TiledSharp.TmxObject room in rooms)
		{
            // Converts a top-left-origin pixel rectangle to y-up tile bounds: with Height 20, y 64
            // and height 160, yMax is 20-2=18 and yMin 13, covering rows 13..17.
            int xMin = room.x / FProtoWorld.cTileWidth;
            int yMax = Height - (room.y / FProtoWorld.cTileHeight);
            int height = room.height / FProtoWorld.cTileHeight;
            int width = room.width / FProtoWorld.cTileWidth;

            // Rooms one tile or less wide or tall are skipped without using a room index, so room
            // names stay consecutive.
            if(width <= 1 || height <= 1)
            {
                continue;
            }
            
            // Clamping keeps bounds inside the map so the slicing in Init stays within mTileMap.
            Rect bounds = Rect.MinMaxRect(Mathf.Clamp(xMin, 0, Width), Mathf.Clamp(yMax - height, 0, Height), Mathf.Clamp(xMin +  width, 0, Width), Mathf.Clamp(yMax, 0, Height));

            FProtoRoom protoRoom = new FProtoRoom("Room_" + roomIndex, bounds);

            // Without properties the room keeps its constructor defaults and a null AreaName.
            if (room.properties != null)
            {
                protoRoom.EnemyEncounterRoom = GetObjectProperty<bool>(room.properties, "EnemyEncounterRoom");
                protoRoom.EnemyEncounterDoorOverride = GetObjectProperty<string>(room.properties, "EnemyEncounterDoorOverride");
                protoRoom.AreaName = GetObjectProperty<string>(room.properties, "AreaName");
            }

			mProtoRooms.Add(protoRoom);
			++roomIndex;
		}

		return true;
	}

	protected bool LoadObjects(TiledSharp.TmxObject[] objs)
	{
		if(objs == null || objs.Length == 0)
		{
			return false;
		}
		
		foreach(TiledSharp.TmxObject obj in objs)
		{
            // Objects without a valid type are skipped, and types other than the five below are
            // ignored.
            string type = obj.type;

			if(type.Valid() == false)
			{
				continue;
			}
			
            int xMin = obj.x / FProtoWorld.cTileWidth;
            // The extra -1 turns the top-down pixel row into a y-up tile row: Height 20 and y 64
            // give row 2 from the top, stored as y 17, inside the LoadRooms example room.
            int yMax = Height - 1 - (obj.y / FProtoWorld.cTileHeight);
			
			switch(type)
			{
				case "Start":
					Start = new FPoint2(xMin, yMax);
					break;
			
                case "Entry":
						
                    {
                        if(obj.name.Valid() == false)
                        {
                            // continue inside the switch moves on to the next object.
                            continue;
                        }
                        
                        string leadsTo = GetObjectProperty<string>(obj.properties, "LeadsTo");
                        int chapterTitle = GetObjectProperty<int>(obj.properties, "ShowChapterTitle");
                        // A missing ShowChapterTitle also reads as 0, so both cases become -1.
                        if (chapterTitle == 0)
                        {
                            chapterTitle = -1;
                        }

                        mEntryDatas.Add(new FEntryData{Name = obj.name, Position = new FPoint2(xMin, yMax), LeadsTo = leadsTo, ShowChapterTitle = chapterTitle});
                        break;
                    }

				case "Point":
						
                    {
                        string name = obj.name;

						if(name.Valid() == false)
						{
							continue;
						}
						
						mPointDatas.Add(new FPointData{Name = name, Position = new FPoint2(xMin, yMax)});
						break;
					}

				case "Unit":
                        {
                            FProtoUnitStartData protoUnitStartData = GetUnitStartData(obj);
						
						    if(protoUnitStartData == null)
						    {
							    continue;
						    }

						    // Unnamed units get their proto unit's name plus the current unit
						    // count, e.g. a proto unit named Slime added when three units are
						    // listed becomes "Slime3".
						    if(string.IsNullOrEmpty(protoUnitStartData.Name))
						    {
							    protoUnitStartData.Name = protoUnitStartData.GetProtoUnit.Name + mProtoUnitStartDatas.Count.ToString();
						    }
						
						    mProtoUnitStartDatas.Add(protoUnitStartData);

						    break;
						}

				case "Door":
				
					{
                        // Doors reuse unit parsing, so they need a valid Proto property too; a
                        // rejected door only logs a warning.
                        FProtoUnitStartData protoUnitStartData = GetUnitStartData(obj);
						
						if(protoUnitStartData == null)
						{
                            FLog.UnityWarning("Invalid door in " + Name + "!!");
							continue;
						}
						
						// Doors face south unless a Facing property names an AnimFacing member
						// after upper-casing; Enum.Parse throws on any other name.
						FAnimEntry.AnimFacing facing = FAnimEntry.AnimFacing.SOUTH;
						
						string facingString = protoUnitStartData.GetObjectProperty<string>("Facing");
						
						if(facingString.Valid())
						{
							facing = (FAnimEntry.AnimFacing)Enum.Parse(typeof(FAnimEntry.AnimFacing), facingString.ToUpper());
						}
						
						FProtoDoorStartData protoDoorStart = new FProtoDoorStartData{Name = protoUnitStartData.Name, Position = protoUnitStartData.Position, ProtoUnit = protoUnitStartData.ProtoUnit, Locked = protoUnitStartData.GetObjectProperty<bool>("Locked"), UnlockPersists = protoUnitStartData.GetObjectProperty<bool>("UnlockPersists"), Facing = facing, PropertyKeys = protoUnitStartData.PropertyKeys, PropertyValues = protoUnitStartData.PropertyValues};
						
						// Doors go only to the door list, never to the unit list.
						mProtoDoorStartDatas.Add(protoDoorStart);

						break;
					}
			}
		}

		return true;
	}

	protected FProtoUnitStartData GetUnitStartData(TiledSharp.TmxObject unitInfo)
	{
		// Returns null when proto units cannot be looked up, the object has no properties, no
		// Proto is set or it names no known proto unit, and callers skip such objects.
		if(FApp.ProtoUnitManager == null)
		{
			return null;
		}

        Dictionary<string, object> properties = unitInfo.properties;

		if(properties == null)
		{
			return null;
		}

		FProtoUnitStartData data = new FProtoUnitStartData();
		// A Dictionary lists Keys and Values in the same order, so index i pairs the two arrays.
		data.PropertyKeys = properties.Keys.ToArray();
		data.PropertyValues = properties.Values.ToArray();

		string protoUnitName = data.GetObjectProperty<string>("Proto");

		if(string.IsNullOrEmpty(protoUnitName))
		{
			return null;
		}
		
		FProtoUnit protoUnit = FApp.ProtoUnitManager.GetProtoUnit(protoUnitName, true);
		
		if(protoUnit == null)
		{
			FLog.UnityError(Name + "::LoadObjects: '" + protoUnitName + "' is not a valid ProtoUnit.");
			return null;
		}
		
        int xMin = unitInfo.x / FProtoWorld.cTileWidth;
        int yMax = Height - 1 - (unitInfo.y / FProtoWorld.cTileHeight);
		data.ProtoUnit = protoUnitName;
		data.Position = new FPoint2(xMin, yMax);
		data.Name = unitInfo.name;
        data.LootTableOverride = data.GetObjectProperty<string>("LootTableOverride");

		string facingString = data.GetObjectProperty<string>("Facing");

		if(facingString.Valid())
		{
			data.Facing = (FAnimEntry.AnimFacing)Enum.Parse(typeof(FAnimEntry.AnimFacing), facingString.ToUpper());
		}

		// Reads PatrolPoint0 to PatrolPoint9 and stops at the first gap, so PatrolPoint2 is
		// ignored when PatrolPoint1 is missing. A plain PatrolPoint is used only when none of
		// these exist.
		for(int i = 0; i < 10; ++i)
		{
			string prop = data.GetObjectProperty<string>("PatrolPoint" + i);
			
			if(string.IsNullOrEmpty(prop))
			{
				break;
			}

			data.PatrolPoints.Add(prop);
		}

		if(data.PatrolPoints.Count <= 0)
		{
			string p = data.GetObjectProperty<string>("PatrolPoint");

			if(string.IsNullOrEmpty(p) == false)
			{
				data.PatrolPoints.Add(p);
			}
		}

		data.ProtoCollectible = data.GetObjectProperty<string>("Collectible");

		string purchasePriceString = data.GetObjectProperty<string>("PurchasePrice");
		
		if(string.IsNullOrEmpty(purchasePriceString) == false)
		{
			// Convert.ToInt32 throws on text that is not an integer, and zero or negative prices
			// leave PurchasePrice unchanged.
			int purchasePriceInt = Convert.ToInt32(purchasePriceString);
			
			if(purchasePriceInt > 0)
			{
				data.PurchasePrice = purchasePriceInt;
			}
		}
		
		return data;
	}

	public List<FProtoUnitStartData> GetStartDatasWithTag(string tag)
	{
		// Searches rooms only, since Init moves every kept unit and door into a room and clears
		// the world lists, so before Init the result is empty. Tagged doors come back as unit
		// start data.
		List<FProtoUnitStartData> startData = new List<FProtoUnitStartData>();

		foreach(FProtoRoom room in ProtoRooms)
		{
			startData.AddRange(room.ProtoUnitStartDatas.Where(pusd=>pusd.ProtoUnit != null && pusd.GetProtoUnit.IsTag(tag)));
			startData.AddRange(room.ProtoDoorStartDatas.Where(pdsd=>pdsd.ProtoUnit != null && pdsd.GetProtoUnit.IsTag(tag)).Select(pdsd=>(FProtoUnitStartData)pdsd));
		}

		return startData;
	}

	protected bool LoadTileLayer(int[] tiles, out int[][] layer)
	{
		// Tiled stores tiles row-major from the top. Subtracting 1 makes empty cells -1 and the
		// first tile 0, and the reverse puts the bottom row at index 0: Height 2, Width 3 and data
		// 1,0,2,3,3,0 give rows [2,2,-1] then [0,-1,1].
		layer = new int[Height][];
		
		for(int i = 0; i < Height; ++i)
		{
			layer[i] = new int[Width];
			
			for(int j = 0; j < Width; ++j)
			{
                layer[i][j] = tiles[i * Width + j] - 1;
			}
		}
		
		layer = layer.Reverse().ToArray();

		return true;
	}

	/// <summary>
	/// Accepts an untyped value so callers can pass properties of unknown type; anything other than
	/// a string-to-object Dictionary yields default(T).
	/// </summary>
	protected T GetObjectProperty<T>(object dictMaybe, string propName)
	{
		if(dictMaybe == null)
		{
			return default(T);
		}

		Dictionary<string, object> dict = dictMaybe as Dictionary<string, object>;

		if(dict == null)
		{
			return default(T);
		}

		return GetObjectProperty<T>(dict, propName);
	}

	protected T GetObjectProperty<T>(Dictionary<string, object> dict, string propName)
	{
		// A missing key yields default(T). A stored value of another type is converted, e.g. a
		// long 5 to int or the string "true" to bool, and Convert.ChangeType throws when no
		// conversion exists.
		object value = default(T);

		if(dict != null && dict.ContainsKey(propName))
		{
			value = dict[propName];
		}

		if(value is T)
		{
			return (T)value;
		}

		return (T)Convert.ChangeType(value, typeof(T));
	}
}
