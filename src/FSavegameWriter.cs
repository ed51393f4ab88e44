using System.IO;

/// <summary>
/// Writes savegame state to a stream in binary, for FSavegameReader to read back in the same
/// order. Enums are written by name, so a reordered enum still loads.
/// </summary>
public class FSavegameWriter
{
    protected BinaryWriter mWriter;

    public FSavegameWriter(Stream stream)
    {
        mWriter = new BinaryWriter(stream);
    }

    public void Write(bool value)
    {
        mWriter.Write(value);
    }

    public void Write(int value)
    {
        mWriter.Write(value);
    }

    /// <summary>
    /// Null is written as the empty string.
    /// </summary>
    public void Write(string value)
    {
        mWriter.Write(value ?? string.Empty);
    }

    public void WriteEnum<TEnum>(TEnum value) where TEnum : struct
    {
        mWriter.Write(value.ToString());
    }
}
