/*
 * Loads each tileset once from a JSON text asset under Data/Tilesets and caches it by name as a
 * map from integer tile ID to FProtoTile. AddTileset does the loading and GetTileset the lookup,
 * which returns null for an empty or unknown name, so AddTileset has to run before a tileset can
 * be found.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using TiledSharp;

public static class FTilesetManager
{
    static Dictionary<string, Dictionary<int, FProtoTile>> mTilesets = new Dictionary<string, Dictionary<int, FProtoTile>>();

    public static Dictionary<string, Dictionary<int, FProtoTile>> Tilesets { get { return mTilesets; } }

    public static Dictionary<int, FProtoTile> GetTileset(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }

        if (!mTilesets.ContainsKey(name))
        {
            return null;
        }

        return mTilesets[name];
    }

    public static bool AddTileset(string name)
    {
        // A name already cached returns false without reloading, so false means either the tileset
        // is already present or the load failed.
        if (mTilesets.ContainsKey(name))
        {
            return false;
        }

        string json = FUtil.LoadTextAsset("Data/Tilesets/" + name);
        var tileset = JsonConvert.DeserializeObject<TmxTileset>(json);

        if (tileset == null)
        {
            return false;
        }
        
        Dictionary<string, TmxTilesetTile> tiles = tileset.tiles;
        Dictionary<string, TmxTileProperties> tileproperties = tileset.tileproperties;

        // Returns before the name is registered, so a failed load leaves no entry behind.
        if (tiles == null || tileproperties == null)
        {
            return false;
        }

        mTilesets[name] = new Dictionary<int, FProtoTile>();

        foreach (KeyValuePair<string, TmxTilesetTile> pair in tiles)
        {

            // Tile keys are numeric strings; int.Parse throws on any other key.
            int id = int.Parse(pair.Key);
            TmxTileProperties tileProperties = null;
            
            // Tiles with no entry in the properties map are loaded with null properties.
            if (tileproperties.ContainsKey(pair.Key))
            {
                tileProperties = tileproperties[pair.Key];
            }

            mTilesets[name][id] = new FProtoTile();
            mTilesets[name][id].Load(pair.Value.image, tileProperties);
        }

        return true;
    }
}
