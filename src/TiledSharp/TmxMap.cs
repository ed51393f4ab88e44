/*
 * A plain property bag for a whole Tiled map. It holds the map size in tiles, the tile size, the
 * background colour, the orientation and render order strings, its tilesets and layers, and two
 * property dictionaries.
 */
namespace TiledSharp 
{
    using System.Collections.Generic;

    public class TmxMap
    {
        public int version { get; set; }

        public int width { get; set; }

        public int height { get; set; }

        public int tilewidth { get; set; }

        public int tileheight { get; set; }

        public string backgroundcolor { get; set; }

        /// <summary>
        /// This is nullable, so a missing next object id can be told apart from zero.
        /// </summary>
        public int? nextobjectid { get; set; }

        public string orientation { get; set; }

        public string renderorder { get; set; }



        public TmxList<TmxTileset> tilesets { get; set; }

        public TmxList<TmxLayer> layers { get; set; }

        public Dictionary<string, object> properties { get; set; }

        public Dictionary<string, object> propertytypes { get; set; }
    }
}
