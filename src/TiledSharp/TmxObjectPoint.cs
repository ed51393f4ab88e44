/*
 * An immutable 2D point with double coordinates, built from two numbers or from an "x,y" string.
 */
namespace TiledSharp
{
    using System.Globalization;

    public class TmxObjectPoint
    {
        public TmxObjectPoint(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Parsing uses the invariant culture, so "1.5,2" gives x 1.5 and y 2 on any locale, and
        /// any fields after the second are ignored.
        /// </summary>
        public TmxObjectPoint(string s)
        {
            var coords = s.Split(',');
            x = double.Parse(coords[0], NumberStyles.Float, CultureInfo.InvariantCulture);
            y = double.Parse(coords[1], NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public double x { get; private set; }

        public double y { get; private set; }
    }
}
