/*
 * Holds an optional fixed-point range read from a pair of XML attributes, where -1 marks an unset
 * end. It turns a quality factor into a value within the range and saves and loads both ends in
 * binary.
 */
using BXPCoreUtil;
using System.Xml;

public class Fix64MinMax
{
    protected Fix64 mMin = (Fix64)(-1);
    protected Fix64 mMax = (Fix64)(-1);

    public bool HasValue
    {
        // Depends on the minimum only.
        get { return HasMin; }
    }

    public bool HasMin
    {
        get { return mMin >= Fix64.Zero; }
    }

    public Fix64 Min
    {
        get { return mMin; }
        set { mMin = value; }
    }

    public bool HasMax
    {
        get { return mMax >= Fix64.Zero; }
    }

    public Fix64 Max
    {
        get { return mMax; }
        set { mMax = value; }
    }

    public void ParseXml(XmlElement root, string attributeName)
    {
        // Reads the named attribute and the same name plus 2, such as Damage and Damage2. Missing
        // attributes keep the current values.
        mMin = root.GetAttrib(attributeName, mMin);
        mMax = root.GetAttrib(attributeName + "2", mMax);
    }

    public Fix64MinMax DeepCopy()
    {
        Fix64MinMax val = new Fix64MinMax();
        val.mMin = mMin;
        val.mMax = mMax;
        return val;
    }

    public Fix64 GetValue(Fix64 qualityFactor)
    {
        Fix64 value;

        // Interpolates from Min to Max: Min 10, Max 20 and a factor of 0.5 give 15. Without a Max,
        // Min is returned as is.
        if (HasMax)
        {
            value = mMax - mMin;
            value *= qualityFactor;
            value += mMin;
        }
        else
        {
            value = mMin;
        }

        return value;
    }

    public void Save(FBinWriter writer)
    {
        // Load reads in the same order.
        writer.Write(mMin);
        writer.Write(mMax);
    }

    public void Load(FBinReader reader)
    {
        mMin = reader.ReadFix64();
        mMax = reader.ReadFix64();
    }
}
