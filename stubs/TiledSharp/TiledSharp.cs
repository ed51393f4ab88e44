// Replaces the two TiledSharp types that src/TiledSharp (the game's JSON variant of that library)
// uses: the named-element interface of its lists, and the draw order of object groups as Tiled's
// JSON spells it ("topdown", "index").
using System.Runtime.Serialization;

namespace TiledSharp
{
    /// <summary>
    /// An element of a TmxList, which keys its elements by name.
    /// </summary>
    public interface ITmxElement
    {
        string name { get; }
    }

    /// <summary>
    /// The order in which an object group's objects are drawn.
    /// </summary>
    public enum DrawOrderType
    {
        UnknownOrder = -1,
        TopDown,
        [EnumMember(Value = "index")]
        IndexOrder
    }
}
