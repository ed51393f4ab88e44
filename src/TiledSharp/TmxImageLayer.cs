namespace TiledSharp
{
    using System.Collections.Generic;

    public class TmxImageLayer : ITmxElement
    {
        public string name { get; set; }

        /// <summary>
        /// Width and height are nullable here, unlike the plain int sizes on TmxLayer.
        /// </summary>
        public int? width { get; set; }

        public int? height { get; set; }

        public bool visible { get; set; }

        /// <summary>
        /// Offsets on this layer are doubles, while TmxLayer and TmxObjectGroup use ints.
        /// </summary>
        public double opacity { get; set; }

        /// <summary>
        /// Horizontal offset for this layer in pixels.
        /// </summary>
        /// <value>The offset x.</value>
        public double offsetX { get; set; }

        /// <summary>
        /// Vertical offset for this layer in pixels.
        /// </summary>
        /// <value>The offset y.</value>
        public double offsetY { get; set; }

        /// <summary>
        /// The image associated with this layer using <see cref="TmxImage"/>.
        /// </summary>
        /// <value>The image.</value>
        public TmxImage image { get; set; }

        public Dictionary<string, object> properties { get; set; }
    }
}
