using System;

/// <summary>
/// An integer tile coordinate. Tile objects are named by the "x, y" text that Parse reads back,
/// and saved units carry it through the XML serializer as the public fields x and y.
/// </summary>
public struct FPoint2 : IEquatable<FPoint2>
{
    public int x;
    public int y;

    public FPoint2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public static FPoint2 zero
    {
        get { return new FPoint2(0, 0); }
    }

    /// <summary>
    /// Marks a point that was never set; no tile lies there.
    /// </summary>
    public static FPoint2 invalid
    {
        get { return new FPoint2(int.MinValue, int.MinValue); }
    }

    /// <summary>
    /// Reads "x, y" (brackets and spaces allowed, as ToString and ToStringSimple write it); any
    /// other text gives invalid.
    /// </summary>
    public static FPoint2 Parse(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return invalid;
        }

        string[] parts = s.Trim().TrimStart('(').TrimEnd(')').Split(',');
        int px;
        int py;
        if (parts.Length != 2 || !int.TryParse(parts[0].Trim(), out px) || !int.TryParse(parts[1].Trim(), out py))
        {
            return invalid;
        }
        return new FPoint2(px, py);
    }

    public float DistanceTo(FPoint2 other)
    {
        float dx = other.x - x;
        float dy = other.y - y;
        return (float)Math.Sqrt(dx * dx + dy * dy);
    }

    public int ManhattanDistanceTo(FPoint2 other)
    {
        return Math.Abs(other.x - x) + Math.Abs(other.y - y);
    }

    /// <summary>
    /// "x,y", the form unit identifiers in the save carry.
    /// </summary>
    public string ToStringSimple()
    {
        return x + "," + y;
    }

    public override string ToString()
    {
        return "(" + x + ", " + y + ")";
    }

    public static FPoint2 operator +(FPoint2 a, FPoint2 b)
    {
        return new FPoint2(a.x + b.x, a.y + b.y);
    }

    public static FPoint2 operator -(FPoint2 a, FPoint2 b)
    {
        return new FPoint2(a.x - b.x, a.y - b.y);
    }

    public static FPoint2 operator *(FPoint2 a, int s)
    {
        return new FPoint2(a.x * s, a.y * s);
    }

    public static bool operator ==(FPoint2 a, FPoint2 b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(FPoint2 a, FPoint2 b)
    {
        return !(a == b);
    }

    public bool Equals(FPoint2 other)
    {
        return this == other;
    }

    public override bool Equals(object obj)
    {
        return obj is FPoint2 && this == (FPoint2)obj;
    }

    public override int GetHashCode()
    {
        return (x * 397) ^ y;
    }
}
