using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The game's own pieces: the config console commands, and the player's taps through its AI with the
// game booted in this process on the engine stand-in. PIECES_LEVEL_TESTS needs a level in the data:
// the default world's start room with free ground near the start and an attackable unit, and a
// player character (Hopper) with AI="Player", a Speed and a melee Weapon; drop the #if once it is
// there.
public class PiecesTests
{
#if PIECES_LEVEL_TESTS
    private static bool sBooted;

    /// <summary>
    /// Boots the game once, as the start does (a GameObject with FBootstrap), with its own data
    /// folder, and runs frames until the HUD is up.
    /// </summary>
    private static void Boot()
    {
        if (sBooted)
        {
            return;
        }
        sBooted = true;
        string dataDir = Path.Combine(Path.GetTempPath(), "PiecesTests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        new GameObject("Bootstrap").AddComponent<FBootstrap>();
        RunUntil(() => FApp.HUD != null && FApp.HUD.Initialized, 1200);
    }

    private static void RunUntil(Func<bool> done, int maxFrames)
    {
        for (int i = 0; i < maxFrames && !done(); i++)
        {
            EngineHost.RunFrame(1f / 60f);
        }
        Assert.True(done());
    }

    /// <summary>
    /// A tap as the player makes it: a touch down and up at the tile's screen pixel.
    /// </summary>
    private static void TapTile(FPoint2 tile)
    {
        Vector3 screen = FApp.World.Camera.WorldToScreenPoint(new Vector3(tile.x, tile.y, 0f));
        EngineHost.TouchBegin(0, screen.x, screen.y);
        EngineHost.RunFrame(1f / 60f);
        EngineHost.TouchEnd(0, screen.x, screen.y);
        EngineHost.RunFrame(1f / 60f);
    }

    [Fact]
    public void TapsMoveThePlayerToAnOpenTileAndAttackAnAttackableUnit()
    {
        Boot();
        FConsoleCore.Execute("Load " + FApp.WorldManager.DefaultWorldName, false);
        RunUntil(() => FApp.World != null && FWorld.Player != null && FApp.World.InputEnabled, 1200);
        FUnit player = FWorld.Player;
        Assert.IsType<FUnitAIPlayer>(player.AI);

        // The nearest free, passable tile at least two steps from the player.
        FTile open = null;
        foreach (FTile tile in FApp.World.CurrentRoom.GetFlatTileList())
        {
            int distance = Math.Abs(tile.Position.x - player.TilePosition.x) + Math.Abs(tile.Position.y - player.TilePosition.y);
            int best = (open == null) ? int.MaxValue : Math.Abs(open.Position.x - player.TilePosition.x) + Math.Abs(open.Position.y - player.TilePosition.y);
            if (distance >= 2 && distance < best && tile.Units.Count == 0 && tile.GetPassable())
            {
                open = tile;
            }
        }
        Assert.NotNull(open);
        TapTile(open.Position);
        RunUntil(() => player.TilePosition == open.Position && !player.AI.GetHasMoveAction(), 600);

        FUnit enemy = FApp.World.CurrentRoom.Units.Find(u => u != player && u.IsTag("Attackable"));
        Assert.NotNull(enemy);
        TapTile(enemy.TilePosition);
        RunUntil(() => player.AI.GetHasActionOfType<FUnitActionAttack>(), 600);
        Assert.Equal(enemy.ID, player.AI.LastAttackTargetID);
    }
#endif

    [Fact]
    public void ConfigCommandsSetAKeyAndReportABadOne()
    {
        FConsole.Init();
        List<string> errors = new List<string>();
        Action<string> onError = text => errors.Add(text);
        FConsoleCore.ErrorEvent += onError;
        try
        {
            FConsoleCore.Execute("SetConfig PNGScreenshots true", false);
            Assert.True(FConfig.PNGScreenshots);
            Assert.Empty(errors);

            FConsoleCore.Execute("SetConfig NoSuchKey 1", false);
            FConsoleCore.Execute("SetConfig PNGScreenshots maybe", false);
            Assert.Equal(2, errors.Count);
            Assert.True(FConfig.PNGScreenshots);
        }
        finally
        {
            FConsoleCore.ErrorEvent -= onError;
            FConfig.PNGScreenshots = false;
        }
    }
}
