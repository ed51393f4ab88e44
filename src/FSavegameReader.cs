using System;
using System.IO;

/// <summary>
/// Reads back, in the same order, what FSavegameWriter wrote to a stream.
/// </summary>
public class FSavegameReader : FBinReader
{
    public FSavegameReader(Stream stream) : base(stream)
    {
    }

    /// <summary>
    /// The enum value written by name; defaultValue when that name no longer exists.
    /// </summary>
    public TEnum ReadEnum<TEnum>(TEnum defaultValue) where TEnum : struct
    {
        TEnum value;
        if (Enum.TryParse(ReadString(), out value))
        {
            return value;
        }
        return defaultValue;
    }
}
