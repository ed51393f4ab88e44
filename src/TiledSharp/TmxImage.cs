using System;
using System.Xml.Linq;
using System.IO;

namespace TiledSharp
{
    /// <summary>
    /// Represents a Tiled image element.
    /// </summary>
    public class TmxImage
    {
        /// <summary>
        /// The reference to the tileset image.
        /// </summary>
        public string Source { get; private set; }

        /// <summary>
        /// The image width in pixels.
        /// </summary>
        public int Width { get; private set; }

        /// <summary>
        /// The image height in pixels.
        /// </summary>
        public int Height { get; private set; }

        public string Format { get; private set; }

        public Stream Data { get; private set; }

        /// <summary>
        /// The image's transparent colour, taken from the tileset's "trans" attribute.
        /// </summary>
        public TmxColor Trans { get; private set; }
    }

    public class TmxColor
    {
        /// <summary>
        /// Reads "#RRGGBB" with the '#' optional. Example: "#ff8000" gives R 255, G 128, B 0. A
        /// null attribute leaves all three at 0. Fewer than six hex digits makes Substring throw.
        /// </summary>
        public TmxColor(XAttribute xColor)
        { 
            if (xColor != null)
            {
                string hex = ((string)xColor).TrimStart("#".ToCharArray());
                R = int.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                G = int.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                B = int.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
            }
        }

        public int R { get; private set; }
        public int G { get; private set; }
        public int B { get; private set; }
    }
}
