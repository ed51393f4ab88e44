using System.IO;

/// <summary>
/// Writes savegame state to a stream in binary, for FSavegameReader to read back in the same
/// order. Enums are written by name, so a reordered enum still loads.
/// </summary>
public class FSavegameWriter : FBinWriter
{
    public FSavegameWriter(Stream stream) : base(stream)
    {
    }

    public void WriteEnum<TEnum>(TEnum value) where TEnum : struct
    {
        Write(value.ToString());
    }
}
