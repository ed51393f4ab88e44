using System.Collections.Generic;
using System.IO;

/// <summary>
/// Reads what FBinWriter wrote, in the same order.
/// </summary>
public class FBinReader
{
    protected BinaryReader mReader;

    public FBinReader(Stream stream)
    {
        mReader = new BinaryReader(stream);
    }

    /// <summary>
    /// True when the next item is the start of the named chunk. When it is not and the chunk is
    /// optional, the stream is left where it was.
    /// </summary>
    public bool BeginChunk(string name, bool required)
    {
        return ReadMarker("<" + name, required);
    }

    /// <summary>
    /// True when the next item is the end of the named chunk.
    /// </summary>
    public bool EndChunk(string name, bool required)
    {
        return ReadMarker(name + ">", required);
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

    public Fix64 ReadFix64()
    {
        return Fix64.FromRaw(mReader.ReadInt64());
    }

    /// <summary>
    /// A list written by FBinWriter.Write(List&lt;int&gt;); a null one comes back null when allowNull,
    /// else empty.
    /// </summary>
    public List<int> ReadIntList(bool allowNull)
    {
        int count = mReader.ReadInt32();
        if (count < 0)
        {
            return allowNull ? null : new List<int>();
        }
        List<int> values = new List<int>(count);
        for (int i = 0; i < count; i++)
        {
            values.Add(mReader.ReadInt32());
        }
        return values;
    }

    protected bool ReadMarker(string marker, bool required)
    {
        long position = mReader.BaseStream.Position;
        try
        {
            if (mReader.ReadString() == marker)
            {
                return true;
            }
        }
        catch (IOException)
        {
        }
        if (!required)
        {
            mReader.BaseStream.Position = position;
        }
        return false;
    }
}
