// Replaces GoKit's GoSpline (the tweening library): a path through world points that a
// positionPath tween follows. The game builds three-point arcs whose middle point is the control
// point, so a curved path is the Bezier curve of its nodes; with straight lines it runs along the
// segments at an even speed.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A path from the first node to the last, curved or along straight segments.
/// </summary>
public class GoSpline
{
    protected Vector3[] mNodes;
    protected bool mUseStraightLines;
    protected float[] mSegmentLengths;
    protected float mLength;

    public GoSpline(List<Vector3> nodes, bool useStraightLines = false)
    {
        mNodes = nodes.ToArray();
        mUseStraightLines = useStraightLines;
        mSegmentLengths = new float[Math.Max(0, mNodes.Length - 1)];
        for (int i = 0; i < mSegmentLengths.Length; i++)
        {
            Vector3 d = mNodes[i + 1] - mNodes[i];
            mSegmentLengths[i] = MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
            mLength += mSegmentLengths[i];
        }
    }

    /// <summary>
    /// The point at fraction t (0 = first node, 1 = last node) of the path.
    /// </summary>
    internal Vector3 GetPoint(float t)
    {
        t = Math.Max(0f, Math.Min(1f, t));
        if (mNodes.Length == 1)
        {
            return mNodes[0];
        }
        if (mUseStraightLines)
        {
            float distance = t * mLength;
            for (int i = 0; i < mSegmentLengths.Length; i++)
            {
                if (distance <= mSegmentLengths[i] || i == mSegmentLengths.Length - 1)
                {
                    float f = mSegmentLengths[i] > 0f ? Math.Min(1f, distance / mSegmentLengths[i]) : 1f;
                    return Vector3.Lerp(mNodes[i], mNodes[i + 1], f);
                }
                distance -= mSegmentLengths[i];
            }
        }

        // De Casteljau: repeated interpolation between neighbouring nodes down to one point.
        Vector3[] points = (Vector3[])mNodes.Clone();
        for (int count = points.Length - 1; count > 0; count--)
        {
            for (int i = 0; i < count; i++)
            {
                points[i] = Vector3.Lerp(points[i], points[i + 1], t);
            }
        }
        return points[0];
    }
}
