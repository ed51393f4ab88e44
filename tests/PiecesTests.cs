using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's own pieces: the player's taps through its AI, and the config console commands.
/// </summary>
public class PiecesTests
{
    /// <summary>
    /// Loads a level, as the console's Load command does, and runs frames until the player stands
    /// in it.
    /// </summary>
    private static FUnit StartLevel(string worldName)
    {
        PiecesGame.Boot();
        FConsoleCore.Execute("Load " + worldName, false);
        PiecesGame.RunUntil(() => FApp.World != null && FWorld.Player != null && FApp.World.InputEnabled, 600);
        Assert.IsType<FUnitAIPlayer>(FWorld.Player.AI);
        return FWorld.Player;
    }

    [Fact]
    public void TapsMoveThePlayerToAnOpenTileAndAttackAnAttackableUnit()
    {
        FUnit player = StartLevel(PiecesGame.cTestWorld);
        FWorld world = FApp.World;

        // A tap on an open tile two steps away walks the player there.
        FPoint2 open = player.TilePosition + new FPoint2(2, 0);
        Assert.True(world.HandleWorldTap(world.GetScreenPosition(new Vector3(open.x, open.y, 0f))));
        PiecesGame.RunUntil(() => player.TilePosition == open, 300);

        // A tap on an attackable unit starts an attack on it (after walking up to it, if need be).
        FUnit enemy = world.CurrentRoom.Units.Find(u => u != player && u.IsTag("Attackable"));
        Assert.NotNull(enemy);
        Assert.True(world.HandleWorldTap(world.GetScreenPosition(new Vector3(enemy.TilePosition.x, enemy.TilePosition.y, 0f))));
        PiecesGame.RunUntil(() => player.AI.GetHasActionOfType<FUnitActionAttack>(), 300);
        Assert.Equal(enemy.ID, player.AI.LastAttackTargetID);
    }

    [Fact]
    public void ConfigCommandsSetAKeyAndReportABadOne()
    {
        PiecesGame.Boot();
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
