/*
 * A plain property bag for a Tiled object layer. It holds display settings, integer pixel offsets,
 * its objects in a TmxList, and custom properties with their type dictionary.
 */
namespace TiledSharp
{
    using System.Collections.Generic;

    public class TmxObjectGroup : ITmxElement 
    {
        public string name { get; set; }

        public TmxColor color { get; set; }

        /// <summary>
        /// The draw order is held as a DrawOrderType value, not as a string.
        /// </summary>
        public DrawOrderType draworder { get; set; }

        public double opacity { get; set; }

        public bool visible { get; set; }

        public int offsetx { get; set;  }

        public int offsety { get; set; }


        public TmxList<TmxObject> objects { get; set; }

        public Dictionary<string, object> properties { get; set; }

        public Dictionary<string, object> propertytypes { get; set; }        
    }
}
