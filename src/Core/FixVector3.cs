using UnityEngine;

/// <summary>
/// A vector of three fixed-point numbers.
/// </summary>
public struct FixVector3
{
    public Fix64 x;
    public Fix64 y;
    public Fix64 z;

    public FixVector3(double x, double y, double z)
    {
        this.x = (Fix64)x;
        this.y = (Fix64)y;
        this.z = (Fix64)z;
    }

    public Vector3 ToVector3()
    {
        return new Vector3((float)x, (float)y, (float)z);
    }
}
