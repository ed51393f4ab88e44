// Replaces Fix64 of the fixed-point math library the game used (kept in the global namespace, as the
// game names it): a signed Q31.32 fixed-point number, exact and the same on every machine.
// Epsilon and CeilToInt are the maker's additions. RawValue and FromRaw let the core's binary
// reader and writer store the exact value.
using System;
using System.Globalization;

/// <summary>
/// A signed fixed-point number: 31 integer bits and 32 fraction bits in one long.
/// </summary>
public struct Fix64 : IEquatable<Fix64>, IComparable<Fix64>
{
    private const int cFractionBits = 32;
    private const long cOneRaw = 1L << cFractionBits;

    private readonly long mRawValue;

    public static readonly Fix64 Zero = new Fix64(0L);
    public static readonly Fix64 One = new Fix64(cOneRaw);

    /// <summary>
    /// The smallest positive value, 2^-32.
    /// </summary>
    public static readonly Fix64 Epsilon = new Fix64(1L);

    private Fix64(long rawValue)
    {
        mRawValue = rawValue;
    }

    /// <summary>
    /// The value times 2^32, as stored.
    /// </summary>
    public long RawValue
    {
        get { return mRawValue; }
    }

    public static Fix64 FromRaw(long rawValue)
    {
        return new Fix64(rawValue);
    }

    /// <summary>
    /// The smallest integer at or above the value.
    /// </summary>
    public static int CeilToInt(Fix64 value)
    {
        return (int)((value.mRawValue + (cOneRaw - 1)) >> cFractionBits);
    }

    public static Fix64 operator +(Fix64 x, Fix64 y)
    {
        return new Fix64(x.mRawValue + y.mRawValue);
    }

    public static Fix64 operator -(Fix64 x, Fix64 y)
    {
        return new Fix64(x.mRawValue - y.mRawValue);
    }

    public static Fix64 operator *(Fix64 x, Fix64 y)
    {
        return new Fix64((long)(((Int128)x.mRawValue * y.mRawValue) >> cFractionBits));
    }

    /// <summary>
    /// Throws DivideByZeroException when y is zero.
    /// </summary>
    public static Fix64 operator /(Fix64 x, Fix64 y)
    {
        return new Fix64((long)(((Int128)x.mRawValue << cFractionBits) / y.mRawValue));
    }

    public static bool operator >(Fix64 x, Fix64 y)
    {
        return x.mRawValue > y.mRawValue;
    }

    public static bool operator <(Fix64 x, Fix64 y)
    {
        return x.mRawValue < y.mRawValue;
    }

    public static bool operator >=(Fix64 x, Fix64 y)
    {
        return x.mRawValue >= y.mRawValue;
    }

    public static bool operator <=(Fix64 x, Fix64 y)
    {
        return x.mRawValue <= y.mRawValue;
    }

    public static explicit operator Fix64(long value)
    {
        return new Fix64(value * cOneRaw);
    }

    /// <summary>
    /// The nearest fixed-point value, for numbers read as text.
    /// </summary>
    public static explicit operator Fix64(double value)
    {
        return new Fix64((long)Math.Round(value * cOneRaw));
    }

    public static explicit operator float(Fix64 value)
    {
        return (float)value.mRawValue / cOneRaw;
    }

    public static explicit operator double(Fix64 value)
    {
        return (double)value.mRawValue / cOneRaw;
    }

    public bool Equals(Fix64 other)
    {
        return mRawValue == other.mRawValue;
    }

    public override bool Equals(object obj)
    {
        return obj is Fix64 && Equals((Fix64)obj);
    }

    public override int GetHashCode()
    {
        return mRawValue.GetHashCode();
    }

    public int CompareTo(Fix64 other)
    {
        return mRawValue.CompareTo(other.mRawValue);
    }

    public override string ToString()
    {
        return ((double)this).ToString(CultureInfo.InvariantCulture);
    }
}
