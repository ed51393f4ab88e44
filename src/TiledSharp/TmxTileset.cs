using System.Collections.Generic;

namespace TiledSharp
{
    /// <summary>
    /// Represents a Tiled tileset.
    /// </summary>
    public class TmxTileset : ITmxElement
    {
        /// <summary>
        /// The first global tile ID of this tileset; this global ID maps to the 
        /// first tile in this tileset.
        /// </summary>
        public int firstgid { get; set; }

        /// <summary>
        /// The name of this tileset.
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// The (maximum) width of the tiles in this tileset.
        /// </summary>
        public int tilewidth { get; set; }

        /// <summary>
        /// The (maximum) height of the tiles in this tileset.
        /// </summary>
        public int tileheight { get; set; }

        /// <summary>
        /// The spacing in pixels between the tiles in this tileset.
        /// </summary>
        public int spacing { get; set; }

        /// <summary>
        /// The margin around the tiles in this tileset (applies to the tileset image).
        /// </summary>
  		public int margin { get; set; }

        /// <summary>
        /// The number of tile columns in the tileset. For image collection tilesets
        /// it is editable and is used when displaying the tileset.
        /// </summary>
        public int columns { get; set; }

        /// <summary>
        /// The number of tiles in the tileset.
        /// </summary>
        public int tilecount { get; set; }


        public string source { get; set; }

        /// <summary>
        /// Keyed by local tile id written as a string, as in the map editor's tileset format.
        /// </summary>
        public Dictionary<string, TmxTilesetTile> tiles { get; set; }

        /// <summary>
        /// Values are untyped objects, so callers must cast to the type each property holds.
        /// </summary>
        public Dictionary<string, object> properties { get; set; }

        /// <summary>
        /// Keyed by local tile id as a string. Tiles with no entry carry no Passable, Hole or
        /// TileType values.
        /// </summary>
        public Dictionary<string, TmxTileProperties> tileproperties { get; set; }
        public Dictionary<string, TmxTilePropertyTypes> tilepropertytypes { get; set; }


        public TmxImage image { get; set; }
    }

    public class TmxTilesetTile
    {
        public string image { get; set; }
    }

    public class TmxTileProperties
    {
        public bool Passable { get; set; }
        public bool Hole { get; set; }
        public string TileType { get; set; }
    }

    /// <summary>
    /// Names the type of each property in TmxTileProperties. A property added there needs a
    /// matching entry here.
    /// </summary>
    public class TmxTilePropertyTypes
    {
        public string Passable = "bool";
        public string Hole = "bool";
        public string TileType = "string";
    }
}
