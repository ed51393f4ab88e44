using System;
using System.Collections.Generic;

/// <summary>
/// Seedable random source. Generic is the shared instance; a seeded instance gives the same
/// sequence every time. RangeInt and RangeUInt include both bounds; RangeIntExclusive excludes the
/// upper one.
/// </summary>
public class FRandom
{
    protected static FRandom mGeneric;
    protected Random mRandom;

    public FRandom(int seed)
    {
        mRandom = new Random(seed);
    }

    public static FRandom Generic
    {
        get
        {
            if (mGeneric == null)
            {
                mGeneric = new FRandom(Environment.TickCount);
            }
            return mGeneric;
        }
    }

    public void SetSeed(int seed)
    {
        mRandom = new Random(seed);
    }

    public float RangeFloat(float min, float max)
    {
        return min + (float)mRandom.NextDouble() * (max - min);
    }

    public int RangeInt(int min, int max)
    {
        if (max < min)
        {
            return min;
        }
        return (int)(min + (long)(mRandom.NextDouble() * ((long)max - min + 1)));
    }

    public int RangeIntExclusive(int min, int maxExclusive)
    {
        if (maxExclusive <= min)
        {
            return min;
        }
        return mRandom.Next(min, maxExclusive);
    }

    public uint RangeUInt(uint min, uint max)
    {
        if (max < min)
        {
            return min;
        }
        return (uint)(min + (ulong)(mRandom.NextDouble() * ((ulong)max - min + 1)));
    }

    public bool RandBool()
    {
        return mRandom.Next(2) == 0;
    }

    /// <summary>
    /// A random element of the list, or the type's default when it is empty.
    /// </summary>
    public T GetRandomElement<T>(IList<T> list)
    {
        if (list == null || list.Count == 0)
        {
            return default(T);
        }
        return list[RangeIntExclusive(0, list.Count)];
    }

    /// <summary>
    /// A direction of length one, uniform over the sphere.
    /// </summary>
    public FixVector3 RandomDirectionFixVector3()
    {
        double z = mRandom.NextDouble() * 2.0 - 1.0;
        double angle = mRandom.NextDouble() * 2.0 * Math.PI;
        double r = Math.Sqrt(1.0 - z * z);
        return new FixVector3(r * Math.Cos(angle), r * Math.Sin(angle), z);
    }
}
