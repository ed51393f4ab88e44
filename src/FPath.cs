using System.Collections.Generic;

/// <summary>
/// The tiles a unit walks through, in order, one waypoint a tile; FPather fills it from the
/// unit's own tile to the last tile in range of the goal.
/// </summary>
public class FPath
{
    protected List<FPoint2> mWaypoints = new List<FPoint2>();

    public int NumberWaypoints
    {
        get { return mWaypoints.Count; }
    }

    /// <summary>
    /// FPoint2.invalid when the path is empty.
    /// </summary>
    public FPoint2 FirstWaypoint
    {
        get { return mWaypoints.Count > 0 ? mWaypoints[0] : FPoint2.invalid; }
    }

    /// <summary>
    /// FPoint2.invalid when the path is empty.
    /// </summary>
    public FPoint2 LastWaypoint
    {
        get { return mWaypoints.Count > 0 ? mWaypoints[mWaypoints.Count - 1] : FPoint2.invalid; }
    }

    public FPoint2 GetWaypoint(int index)
    {
        return mWaypoints[index];
    }

    public void AddWaypoint(FPoint2 point)
    {
        mWaypoints.Add(point);
    }

    public void AddWaypoints(List<FPoint2> points)
    {
        mWaypoints.AddRange(points);
    }

    public void Clear()
    {
        mWaypoints.Clear();
    }
}
