using System.Collections.Generic;

/// <summary>
/// Finds a walkable path over the world's tiles, stepping north, east, south or west, inside a
/// search window. A step costs one plus the tile's AdditionalPathingCost when units are checked,
/// so the cheapest path wins and ties go to the shortest.
/// </summary>
public class FPather
{
    public enum PathResult
    {
        Complete,
        Partial,
        InRangeAtStart,
        Fail,
        Disabled
    }

    /// <summary>
    /// Float slack for the range test, as FUnitAIBase.cMoveTolerance gives the unit's own test.
    /// </summary>
    protected const float cRangeTolerance = 0.02f;

    protected static readonly FPoint2[] cSteps = { new FPoint2(0, 1), new FPoint2(1, 0), new FPoint2(0, -1), new FPoint2(-1, 0) };

    protected FWorld mWorld;
    protected int mStopRange;
    protected List<int> mIgnoreUnits = new List<int>();

    public FPather(FWorld world)
    {
        mWorld = world;
    }

    /// <summary>
    /// Tiles added to every range asked for, so paths stop that much short.
    /// </summary>
    public void SetStopRange(int range)
    {
        mStopRange = range;
    }

    /// <summary>
    /// Forgets the units ignored by the last search.
    /// </summary>
    public void CleanUp()
    {
        mIgnoreUnits.Clear();
    }

    /// <summary>
    /// Units with these IDs do not block a tile in the next searches.
    /// </summary>
    public void AddIgnoreUnits(List<int> unitIds, bool clearFirst)
    {
        if (clearFirst)
        {
            mIgnoreUnits.Clear();
        }
        if (unitIds != null)
        {
            mIgnoreUnits.AddRange(unitIds);
        }
    }

    /// <summary>
    /// Fills resultPath with the tiles from start to the nearest tile in range of goal, start
    /// included. In range means within range tiles of goal, or of the target unit's edge when
    /// there is one (its neighbours are 0 away), and on goal's row or column when singleAxis is
    /// set. The goal tile itself need not be walkable. When no tile in range can be reached,
    /// allowPartial gives the path to the reachable tile closest to goal.
    /// </summary>
    public PathResult FindPath(FPoint2 start, FPoint2 goal, FUnit unit, FUnit targetUnit, FPath resultPath, int range, bool allowPartial, FPoint2 searchMin, FPoint2 searchMax, bool singleAxis, bool checkUnits)
    {
        if (mWorld == null)
        {
            return PathResult.Disabled;
        }

        resultPath.Clear();
        float maxRange = range + mStopRange + cRangeTolerance;
        // A unit between tiles is measured from where it stands, as its move action measures it,
        // so a move that stopped in range is not sent on again by a path from its tile.
        bool startInRange = (unit != null && targetUnit != null && start == unit.TilePosition)
            ? unit.DistanceToUnitEdge(targetUnit, singleAxis) <= maxRange
            : IsInRange(start, goal, targetUnit != null, maxRange, singleAxis);
        if (startInRange)
        {
            return PathResult.InRangeAtStart;
        }

        // Dijkstra over the window: the windows are a few hundred tiles, so a linear scan for the
        // cheapest open tile is enough.
        Dictionary<FPoint2, int> costs = new Dictionary<FPoint2, int>();
        Dictionary<FPoint2, FPoint2> cameFrom = new Dictionary<FPoint2, FPoint2>();
        List<FPoint2> open = new List<FPoint2>();
        HashSet<FPoint2> closed = new HashSet<FPoint2>();
        costs[start] = 0;
        open.Add(start);

        FPoint2 closest = start;
        float closestDistance = start.DistanceTo(goal);

        while (open.Count > 0)
        {
            int best = 0;
            for (int i = 1; i < open.Count; i++)
            {
                if (costs[open[i]] < costs[open[best]])
                {
                    best = i;
                }
            }
            FPoint2 current = open[best];
            open.RemoveAt(best);
            closed.Add(current);

            if (current != start && IsInRange(current, goal, targetUnit != null, maxRange, singleAxis))
            {
                BuildPath(cameFrom, start, current, resultPath);
                return PathResult.Complete;
            }

            float distance = current.DistanceTo(goal);
            if (distance < closestDistance)
            {
                closest = current;
                closestDistance = distance;
            }

            for (int s = 0; s < cSteps.Length; s++)
            {
                FPoint2 next = current + cSteps[s];
                if (closed.Contains(next) || next.x < searchMin.x || next.y < searchMin.y || next.x > searchMax.x || next.y > searchMax.y)
                {
                    continue;
                }

                int stepCost;
                if (!GetStepCost(next, unit, checkUnits, out stepCost))
                {
                    continue;
                }

                int cost = costs[current] + stepCost;
                int known;
                if (costs.TryGetValue(next, out known))
                {
                    if (cost >= known)
                    {
                        continue;
                    }
                }
                else
                {
                    open.Add(next);
                }
                costs[next] = cost;
                cameFrom[next] = current;
            }
        }

        if (allowPartial && closest != start)
        {
            BuildPath(cameFrom, start, closest, resultPath);
            return PathResult.Partial;
        }
        return PathResult.Fail;
    }

    protected bool IsInRange(FPoint2 point, FPoint2 goal, bool toUnitEdge, float maxRange, bool singleAxis)
    {
        if (singleAxis && point.x != goal.x && point.y != goal.y)
        {
            return false;
        }

        float distance = point.DistanceTo(goal);
        if (toUnitEdge)
        {
            distance -= 1f;
        }
        return distance <= maxRange;
    }

    /// <summary>
    /// False when the tile is missing or blocked: by terrain, or with checkUnits by a unit that
    /// is not ignored.
    /// </summary>
    protected bool GetStepCost(FPoint2 point, FUnit unit, bool checkUnits, out int cost)
    {
        cost = 1;
        FTile tile = mWorld.GetTile(point);
        if (tile == null)
        {
            return false;
        }

        if (!checkUnits)
        {
            return tile.TerrainPassable;
        }

        if (!tile.GetPassable(unit, mIgnoreUnits))
        {
            return false;
        }
        cost += tile.AdditionalPathingCost;
        return true;
    }

    protected void BuildPath(Dictionary<FPoint2, FPoint2> cameFrom, FPoint2 start, FPoint2 end, FPath resultPath)
    {
        List<FPoint2> points = new List<FPoint2>();
        FPoint2 point = end;
        points.Add(point);
        while (point != start)
        {
            point = cameFrom[point];
            points.Add(point);
        }
        points.Reverse();
        resultPath.AddWaypoints(points);
    }
}
