using System.Collections.Generic;
using System.IO;

/// <summary>
/// Writes values to a binary stream for FBinReader: little-endian numbers, length-prefixed UTF-8
/// strings, and named chunks that mark where a saved object begins and ends.
/// </summary>
public class FBinWriter
{
    protected BinaryWriter mWriter;

    public FBinWriter(Stream stream)
    {
        mWriter = new BinaryWriter(stream);
    }

    public void BeginChunk(string name)
    {
        mWriter.Write("<" + name);
    }

    public void EndChunk(string name)
    {
        mWriter.Write(name + ">");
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
    /// A null string is written as an empty one.
    /// </summary>
    public void Write(string value)
    {
        mWriter.Write(value ?? string.Empty);
    }

    public void Write(Fix64 value)
    {
        mWriter.Write(value.RawValue);
    }

    /// <summary>
    /// The count (-1 for null), then the values.
    /// </summary>
    public void Write(List<int> values)
    {
        if (values == null)
        {
            mWriter.Write(-1);
            return;
        }
        mWriter.Write(values.Count);
        foreach (int value in values)
        {
            mWriter.Write(value);
        }
    }
}
