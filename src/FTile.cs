/*
 * Models one map cell. Its terrain passability and hole state come from a proto tile, and cosmetic
 * layers can only tighten them. Impassable cells get a static 1x1 BoxCollider2D on the Tile layer.
 * An ordered unit list drives messaging, draw order and pathing cost: AddUnit and RemoveUnit
 * notify every unit on the cell and recompute the extra pathing cost from the units not excluded
 * by ID. The GetPassable overloads answer blocking queries. Create must run before AddCosmeticTile
 * can make a cell impassable, because the collider object is parented under the world object that
 * Create stores.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using TiledSharp;
using System;

public class FTile
{
    public const int cSoftImpassableThreshold = 100;
    public const int cFXSortOrder = 200;
    public const int cPlayerSortOrder = 100;
    public const int cFriendlyUnitSortOrder = 75;
    public const int cEnemyUnitSortOrder = 50;
    public const int cEmittedUnitSortOrder = -50;

    protected GameObject mWorldGO;
    protected GameObject mGO;
    protected int mAdditionalPathingCost = 0;

    protected List<FUnit> mUnits = new List<FUnit>();
    /// <summary>
    /// IDs of occupants whose cost UpdatePathingCost leaves out; SetUnitAffectsPathingCost keeps
    /// the list free of duplicates.
    /// </summary>
    protected List<int> mUnitsNotAffectingPathingCost = new List<int>();

    /// <summary>
    /// Base for unit sorting orders; this class never changes it from -1, so unit orders start one
    /// below their category offset.
    /// </summary>
    protected int mSortingOrder = -1;

    /// <summary>
    /// A default tile has no proto tile, so calling Create on it only logs an error.
    /// </summary>
    public FTile()
    {
        Position = FPoint2.invalid;
        TerrainPassable = false;

        mGO = null;
        mUnits.Clear();
    }
    
    public FTile(FProtoTile proto, int x, int y)
    {
        ProtoTile = proto;
        if (ProtoTile != null)
        {
            TerrainPassable = ProtoTile.Passable;
            Hole = ProtoTile.Hole;
        }

        Position = new FPoint2(x, y);
        
        mUnits.Clear();
    }

    public FPoint2 Position { get; protected set; }
    public FProtoTile ProtoTile { get; protected set; }
    public bool TerrainPassable { get; protected set; }
    public bool Hole { get; protected set; }
    public List<FUnit> Units { get { return mUnits; } }
    public int AdditionalPathingCost { get { return mAdditionalPathingCost; } }

    public void Create(GameObject worldGO)
    {
        if (ProtoTile == null)
        {
            FLog.Error("FTile::Create called on tile " + Position + " with invalid proto tile or invalid sprite.");
            return;
        }

        mWorldGO = worldGO;
        SyncBoxCollider();
    }

    protected void SyncBoxCollider()
    {
        // Passable cells need no collider, so any existing object is destroyed; impassable cells
        // create the object once and reuse it.
        if (TerrainPassable)
        {
            if (mGO != null)
            {
                GameObject.Destroy(mGO);
            }
        }
        else
        {
            if (mGO == null)
            {
                mGO = new GameObject(string.Format("{0}, {1}", Position.x, Position.y));
                mGO.isStatic = true;
                mGO.transform.parent = mWorldGO.transform;
                mGO.transform.position = new Vector3(Position.x, Position.y, 0.1f);

                mGO.layer = LayerMask.NameToLayer("Tile");
            }

            var bc = FUtil.GetOrCreateComponent<BoxCollider2D>(mGO);
            bc.size = new Vector2(1f, 1f);
        }
    }

    public void AddCosmeticTile(FProtoTile proto)
    {
        // Layers can only make a cell stricter: a passable cosmetic tile never reopens blocked
        // terrain, and a hole is never cleared.
        if (TerrainPassable && !proto.Passable)
        {
            TerrainPassable = false;
            SyncBoxCollider();
        }

        if (!Hole && proto.Hole)
        {
            Hole = true;
        }
    }

    public bool AddUnit(FUnit unit)
    {
        // Duplicates are refused, so a unit is listed at most once and a false result tells the
        // caller nothing changed.
        if (mUnits.Contains(unit))
        {
            return false;
        }

        mUnits.Add(unit);
        UpdatePathingCost();

        // Set sorting orders:
        for (int i = 0; i < mUnits.Count; i++)
        {
            FUnit currUnit = mUnits[i];

            // The new unit is already in the list, so it also receives UnitAddedToTile about
            // itself, along with every other occupant.
            currUnit.ProcessMessage(new FUnitMessage()
            {
                Message = "UnitAddedToTile",
                RecipientID = currUnit.ID,
                SenderID = unit.ID
            });

            int sortOrderOffset = GetSortingOrderOffset(currUnit);
            // Order is base plus category offset plus list index plus the per-proto adjustment.
            // For example, an enemy at index 0 gets -1+50+0 = 49, and a player added next at index
            // 1 gets -1+100+1 = 100, so later units draw above earlier ones of the same kind.
            currUnit.SetSortingOrder(mSortingOrder + sortOrderOffset + i + currUnit.ProtoUnit.SortingOrderAdjust);
        }

        // Send out your location:
        if (unit.IsPlayer)
        {
            FApp.World.PlayerPositionChanged();
        }

        return true;
    }

    public void SendMessageToAllUnits(string message, int senderID = -1)
    {
        for (int i = 0; i < mUnits.Count; i++)
        {
            mUnits[i].ProcessMessage(new FUnitMessage()
            {
                Message = message,
                RecipientID = mUnits[i].ID,
                SenderID = senderID
            });
        }
    }

    public void AddPathingCost(FUnit unit)
    {
        // Adds straight to the running total; the next UpdatePathingCost recomputes from zero and
        // replaces whatever was added here.
        mAdditionalPathingCost += unit.ProtoUnit.AdditionalPathingCost;
    }

    public void SubtractPathingCost(FUnit unit)
    {
        mAdditionalPathingCost -= unit.ProtoUnit.AdditionalPathingCost;
    }

    /// <summary>
    /// Marks the unit's ID as excluded or included, then recomputes so the change takes effect at
    /// once.
    /// </summary>
    public void SetUnitAffectsPathingCost(FUnit unit, bool affects)
    {
        if (affects)
        {
            if (mUnitsNotAffectingPathingCost.Contains(unit.ID))
            {
                mUnitsNotAffectingPathingCost.Remove(unit.ID);
            }
        }
        else
        {
            if (!mUnitsNotAffectingPathingCost.Contains(unit.ID))
            {
                mUnitsNotAffectingPathingCost.Add(unit.ID);
            }
        }

        UpdatePathingCost();
    }

    protected void UpdatePathingCost()
    {
        // Rebuilds the total from zero. For example, occupants with costs 5 and 3, with the second
        // one excluded, give a total of 5.
        mAdditionalPathingCost = 0;

        foreach (FUnit unit in Units)
        {
            if (!mUnitsNotAffectingPathingCost.Contains(unit.ID))
            {
                AddPathingCost(unit);
            }
        }
    }

    /// <summary>
    /// Categories are checked in order, so a player that also carries a character tag still gets
    /// the player offset; units with none of these tags get 0.
    /// </summary>
    protected int GetSortingOrderOffset(FUnit unit)
    {

        if (unit.IsPlayer)
        {
            return cPlayerSortOrder;
        }
        else if (unit.IsTag("FriendlyCharacter"))
        {
            return cFriendlyUnitSortOrder;
        }
        else if (unit.IsTag("EnemyCharacter"))
        {
            return cEnemyUnitSortOrder;
        }
        else if (unit.IsTag("Emitted"))
        {
            return cEmittedUnitSortOrder;
        }

        return 0;
    }

    public bool RemoveUnit(FUnit unit)
    {

        if (!mUnits.Contains(unit))
        {
            return false;
        }

        for (int i = 0; i < mUnits.Count; i++)
        {
            FUnit currUnit = mUnits[i];

            // Messages go out before the removal, so the leaving unit is told about itself too.
            currUnit.ProcessMessage(new FUnitMessage()
            {
                Message = "UnitRemovedFromTile",
                RecipientID = currUnit.ID,
                SenderID = unit.ID
            });
        }

        mUnits.Remove(unit);
        UpdatePathingCost();

        return true;
    }

    public void SetTileColor(Color color, bool includeUnits = false, bool animate = false)
    {
        // The tile doesn't exist:
        if (mGO == null)
        {
            // mGO is only made for impassable cells, so on passable cells this return also skips
            // colouring the units.
            return;
        }

        SpriteRenderer[] srs = mGO.GetComponentsInChildren<SpriteRenderer>();

        foreach (SpriteRenderer sr in srs)
        {
            if (sr == null)
            {
                continue;
            }

            if (animate)
            {
                // Existing tweens on the renderer are killed first so that an older colour tween
                // cannot keep running against the new 0.2 second one.
                Go.killAllAbstractTweensWithTarget(sr);
                Go.to(sr, 0.2f, new GoTweenConfig().colorProp("color", color).setUpdateType((GoUpdateType)4));
            }
            else
            {
                sr.color = color;
            }
        }

        if (includeUnits)
        {
            for (int i = 0; i < Units.Count; i++)
            {
                FUnit unit = Units[i];

                if (unit.GO == null)
                {
                    return;
                }

                unit.SetColor(color, animate);
            }
        }
    }

    /// <summary>
    /// These overloads pass a fresh empty ignore list and no unit, so only the terrain, obstructing
    /// occupants and any given tag decide the result.
    /// </summary>
    public bool GetPassable()
    {
        return GetPassable(null, new List<int>());
    }

    public bool GetPassable(string tagToIgnore)
    {
        return GetPassable(null, new List<int>(), tagToIgnore);
    }

    public bool GetPassable(FUnit unit, List<int> ignoreUnits)
    {
        return GetPassable(unit, ignoreUnits, null);
    }

    /// <summary>
    /// Blocked terrain wins outright. Otherwise the first occupant not skipped by a rule below
    /// makes the cell impassable; the rules skip the asking unit, non-obstructing units unless
    /// includeNonObstructingUnits is set, ignored IDs, the ignored tag and IgnoreInPather. An empty
    /// cell on open terrain is passable.
    /// </summary>
    public bool GetPassable(FUnit unit, List<int> ignoreUnits, string tagToIgnore, bool includeNonObstructingUnits = false)
    {
        if (TerrainPassable == false)
        {
            return false;
        }

        for (int i = 0; i < mUnits.Count; i++)
        {
            if (mUnits[i] == unit)
            {
                continue;
            }

            // Pickups and other things so marked might stack without disrupting pathability.
            if (!mUnits[i].Obstructs && !includeNonObstructingUnits)
            {
                continue;
            }

            if (ignoreUnits != null && ignoreUnits.Contains(mUnits[i].ID))
            {
                continue;
            }

            if (FCoreUtil.Valid(tagToIgnore) && mUnits[i].IsTag(tagToIgnore))
            {
                continue;
            }

            if (mUnits[i].IsTag("IgnoreInPather"))
            {
                continue;
            }

            return false;
        }

        return true;
    }

    // Returns the last unit with the tag passed.
    public FUnit GetTopmostUnit(string tag)
    {
        // If there are no units:
        if (mUnits == null || mUnits.Count == 0)
        {
            return null;
        }

        // if there's no tag, we just want the topmost unit:
        if (String.IsNullOrEmpty(tag))
        {
            // AddUnit appends, so the last entry is the most recently added unit.
            return mUnits.Last();
        }

        // Otherwise, check the tag:
        for (int i = mUnits.Count - 1; i >= 0; i--)
        {
            // Scans from the end, so the most recently added match wins; null is returned when no
            // occupant has the tag.
            if (mUnits[i].IsTag(tag))
            {
                return mUnits[i];
            }
        }

        return null;
    }
}
