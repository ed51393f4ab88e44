/*
 * Drives the game's animation tags, pathfinder, requirements and loot tables directly, without a
 * run from the start. Both classes join the Rules collection, so xUnit runs them one after
 * another, never side by side. That matters because they change shared static state:
 * FAnimDefManager's loaded defs, FApp.PlayerStats and FApp.LootTableManager. RulesGameTests builds
 * its room by setting private members through reflection with Set.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using Xunit;
using UnityEngine;

// The game's own rules and error paths that no run from the start reaches: a tag fired on the first loop
// only and an unknown tag, a path into a closed room or in range at the start, a requirement without its
// operator, loot rolled from a seed.
[Collection("Rules")]
public class RulesAnimationTests : IAnimTagResponder
{
    /// <summary>
    /// Each tag passed to FireTag is recorded as "Type@Frame", in firing order, for
    /// TagsFireOnTheirFrame to compare.
    /// </summary>
    private List<string> mFired = new List<string>();

    void IAnimTagResponder.FireTag(FAnimTag tag, int actionID) { mFired.Add(tag.TagType + "@" + tag.Frame); }
    /// <summary>
    /// Loop and end tags are ignored, so only frame tags reach mFired.
    /// </summary>
    void IAnimTagResponder.FireLoopTag(int actionID) { }
    void IAnimTagResponder.FireEndTag(int actionID) { }

    /// <summary>
    /// Parses the text and returns its root element; RulesGameTests uses it too.
    /// </summary>
    internal static XmlElement Xml(string text)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(text);
        return doc.DocumentElement;
    }

    [Fact]
    public void TagsFireOnTheirFrame()
    {
        // Bogus is an unknown tag; the test expects it to fire nothing while the known tags still
        // work.
        FAnimDefManager.LoadXml(Xml(
            "<AnimDefs><AnimDef Name='RulesHero'>" +
            "<Anim Type='Attack' Facing='south' FrameStart='0' FrameEnd='3'>" +
            "<Attack Frame='2'/><PlaySound Frame='3' SoundSetName='Swing' FirstLoopOnly='true'/><Bogus/>" +
            "</Anim></AnimDef></AnimDefs>"));

        int attack = FAnimDefManager.GetAnimTypeID("Attack");
        // The entry is looked up by DOWN, the facing the def gives as south.
        FAnimEntry entry = FAnimDefManager.GetAnimDef("RulesHero").GetAnimSet(attack).GetAnimEntryByFacing(FAnimEntry.AnimFacing.DOWN);

        // Frames 0 to 3 are evaluated in turn with true as the last argument. The extra call at
        // frame 3 with false must add nothing, because PlaySound is FirstLoopOnly, so it appears
        // only once in the expected list.
        for (int frame = 0; frame < 4; frame++)
        {
            entry.EvaluateTags(frame, 4, 1, this, true);
        }
        entry.EvaluateTags(3, 4, 1, this, false);
        Assert.Equal(new[] { "Attack@2", "PlaySound@3" }, mFired);
    }
}

[Collection("Rules")]
public class RulesGameTests
{
    private static void Set(object target, string name, object value)
    {
        // Walks from the runtime type up through its base types, because DeclaredOnly finds only
        // members declared on that exact type. The first field, or else property, with the name is
        // set; if no type has one, nothing happens.
        for (System.Type type = target.GetType(); type != null; type = type.BaseType)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            FieldInfo field = type.GetField(name, flags);
            if (field != null) { field.SetValue(target, value); return; }
            PropertyInfo property = type.GetProperty(name, flags);
            if (property != null) { property.SetValue(target, value); return; }
        }
    }

    /// <summary>
    /// A world whose current room is drawn by rows from the top, '#' for a wall.
    /// </summary>
    private static FWorld MakeWorld(params string[] rows)
    {
        FRoom room = new GameObject("Room").AddComponent<FRoom>();
        FTile[][] map = new FTile[rows.Length][];
        for (int y = 0; y < rows.Length; y++)
        {
            // Rows are given top first but map[y] counts from the bottom: with three rows, map[0]
            // is the last string.
            string row = rows[rows.Length - 1 - y];
            map[y] = new FTile[row.Length];
            for (int x = 0; x < row.Length; x++)
            {
                FProtoTile proto = new FProtoTile();
                proto.LoadProperties(new TiledSharp.TmxTileProperties { Passable = row[x] != '#' });
                map[y][x] = new FTile(proto, x, y);
            }
        }
        Set(room, "mMap", map);
        // Width comes from the first row, so every row should be the same length.
        Set(room, "Width", rows[0].Length);
        Set(room, "Height", rows.Length);
        FWorld world = new GameObject("World").AddComponent<FWorld>();
        Set(world, "mCurrentRoom", room);
        return world;
    }

    [Fact]
    public void PathFailsIntoAClosedRoomAndIsInRangeAtStart()
    {
        // Column 4 is wall in all three rows, so column 5 is cut off and the path to (5,0) fails.
        // (0,2) lies two tiles above the start, and with 2 passed as the range the second call
        // reports InRangeAtStart.
        FPather pather = new FPather(MakeWorld(
            "....#.",
            ".#..#.",
            ".#..#."));
        FPath path = new FPath();
        FPoint2 min = FPoint2.zero, max = new FPoint2(5, 2);

        Assert.Equal(FPather.PathResult.Fail, pather.FindPath(FPoint2.zero, new FPoint2(5, 0), null, null, path, 0, false, min, max, false, true));
        Assert.Equal(FPather.PathResult.InRangeAtStart, pather.FindPath(FPoint2.zero, new FPoint2(0, 2), null, null, path, 2, false, min, max, true, true));
    }

    private static FPlayerStats MakeStats()
    {
        // One slot is added, selected and wiped, and the stats are installed as FApp.PlayerStats,
        // which each call replaces.
        FPlayerStats stats = new FPlayerStats();
        stats.AddSaveSlot();
        stats.SwitchSaveSlot(0);
        stats.WipePlayerState();
        FApp.PlayerStats = stats;
        return stats;
    }

    [Fact]
    public void RequirementFromXmlPassesAndFails()
    {
        FPlayerStats stats = MakeStats();
        FRequirement<FPlayerStats> hasQuest = FRequirement<FPlayerStats>.CreateFromXml(RulesAnimationTests.Xml("<Require Type='HasQuest' DBID='7'/>"), stats);
        Assert.False(hasQuest.Evaluate(stats));
        stats.StartQuest(7);
        Assert.True(hasQuest.Evaluate(stats));

        // Without Op, CreateFromXml gives null rather than a requirement.
        Assert.Null(FRequirement<FPlayerStats>.CreateFromXml(RulesAnimationTests.Xml("<Require Type='ResourceCount' ResourceName='Coins' Value='1'/>"), stats));
        FRequirement<FPlayerStats> coins = FRequirement<FPlayerStats>.CreateFromXml(RulesAnimationTests.Xml("<Require Type='ResourceCount' ResourceName='Coins' Op='&gt;=' Value='1'/>"), stats);
        // The wiped state holds no coins, so the check for at least 1 fails.
        Assert.False(coins.Evaluate(stats));
    }

    [Fact]
    public void LootTableRollsTheSameForTheSameSeed()
    {
        FPlayerStats stats = MakeStats();
        FApp.LootTableManager = new FLootTableManager();
        // Chest always yields Key, then Or picks Coin (weight 3) or Empty, then includes Extra,
        // whose Gem needs quest 1.
        Assert.True(FApp.LootTableManager.LoadXml(RulesAnimationTests.Xml(
            "<Loot><T Name='Chest'><LootDesc Name='Key'/><Or><Result Name='Coin' Weight='3'/><Empty/></Or><Include Name='Extra'/></T>" +
            "<T Name='Extra'><Result Name='Gem'><Require Type='HasQuest' DBID='1'/></Result></T></Loot>")));
        FLootTable chest = FApp.LootTableManager.GetLootTable("Chest");

        List<string> first = new List<string>(), second = new List<string>();
        // Both generators share seed 5, so each round's two rolls must match.
        FRandom a = new FRandom(5), b = new FRandom(5);
        for (int i = 0; i < 20; i++)
        {
            List<FLootDesc> resultA = new List<FLootDesc>(), resultB = new List<FLootDesc>();
            chest.Evaluate(stats, resultA, a);
            chest.Evaluate(stats, resultB, b);
            Assert.Equal("Key", resultA[0].Name);
            first.Add(string.Join(",", resultA.ConvertAll(d => d.Name)));
            second.Add(string.Join(",", resultB.ConvertAll(d => d.Name)));
        }
        Assert.Equal(first, second);
        // Over 20 rolls both Or branches occur: Key with Coin, and Key alone.
        Assert.Contains("Key,Coin", first);
        Assert.Contains("Key", first);

        stats.StartQuest(1);
        List<FLootDesc> withQuest = new List<FLootDesc>();
        // With quest 1 started, Gem passes its requirement and, coming from the included table, is
        // the last result.
        chest.Evaluate(stats, withQuest, a);
        Assert.Equal("Gem", withQuest[withQuest.Count - 1].Name);
    }
}
