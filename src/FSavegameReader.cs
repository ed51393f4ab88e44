using System;
using System.IO;

/// <summary>
/// Reads back, in the same order, what FSavegameWriter wrote to a stream.
/// </summary>
public class FSavegameReader
{
    protected BinaryReader mReader;

    public FSavegameReader(Stream stream)
    {
        mReader = new BinaryReader(stream);
    }

    public bool ReadBool()
    {
        return mReader.ReadBoolean();
    }

    public int ReadInt()
    {
        return mReader.ReadInt32();
    }

    public string ReadString()
    {
        return mReader.ReadString();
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
