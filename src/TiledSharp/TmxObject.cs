/*
 * A plain property bag for one Tiled object: id, name, type, integer position and size, and custom
 * properties with their types.
 */
namespace TiledSharp
{
    using System.Collections.Generic;

    public class TmxObject : ITmxElement
    {
        public int id { get; set; }

        public string name { get; set; }

        public string type { get; set; }

        public int x { get; set; }

        public int y { get; set; }

        public int width { get; set; }

        public int height { get; set; }

        /// <summary>
        /// Rotation, visibility and ellipse are nullable, so null can stand for an unset value,
        /// apart from zero or false.
        /// </summary>
        public double? rotation { get; set; }

        public bool? visible { get; set; }

        public bool? ellipse { get; set; }

        public Dictionary<string, object> properties { get; set; }

        public Dictionary<string, object> propertytypes { get; set; }
    }
}
