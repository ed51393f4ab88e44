/*
 * Defines console commands tagged with ConsoleCommand, registered when FConsole.Init adds this
 * type. Load swaps in a world by name, and ChangeCharacter sets the player character from a proto
 * unit found by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class FConsoleCommands
{
    /************************************************************************/
    // LOAD
    /************************************************************************/
    [ConsoleCommand("Load")]
    public static void Load(string worldName)
    {
        // Captured before DestroyWorld, so the later branch depends on whether a world existed
        // when the command started.
        bool isWorldNull = (FApp.World == null); //We don't need to destroy the world if it's already been destroyed.

        if( isWorldNull == false )
        {
            FApp.DestroyWorld(true);
        }

        // find world
        FProtoWorld protoWorld = null;
        foreach (KeyValuePair<string, FProtoWorld> preWorldPair in FApp.WorldManager.ProtoWorlds) {
            // The name match ignores case, and the first match in dictionary enumeration order
            // wins.
            if (string.Equals(preWorldPair.Key, worldName, StringComparison.OrdinalIgnoreCase)) {
                protoWorld = preWorldPair.Value;
                break;
            }
        }

        if (protoWorld == null) {
            FConsole.Error("Tried to load a world that does not exist: " + worldName);
            return;
        }

        if(FApp.HUD.PageLegendWorld != null)
            FApp.HUD.PageLegendWorld.DimWorld(1.0f, 0.0f);
        
        // if world was destroyed, load using loading screen
        if( isWorldNull == true )
        {
            // With no world at entry, the HUD level loader is used. Otherwise the world is
            // initialised by a coroutine started on Futile.Instance, and both paths then toggle
            // the console.
            FApp.HUD.LoadLevel( worldName, null, null, false );
            FApp.HUD.PageDebug.ToggleConsole();
            return;
        }
        
        // Load world, using coroutine
        (Futile.Instance).StartCoroutine( FWorld.Init( worldName ) );

        FApp.HUD.PageDebug.ToggleConsole();
    }
    
    /************************************************************************/
    // CHANGE CHARACTER
    /************************************************************************/
    [ConsoleCommand("ChangeCharacter")]
    public static void ChangeCharacter(string charName)
    {
        // Does nothing without a loaded world. An unknown name reports a console error and leaves
        // the character unchanged.
        if( FApp.World == null ) {
            return;
        }

        FProtoUnit protoUnit = FApp.ProtoUnitManager.GetProtoUnit( charName );
        if( protoUnit == null ) {
            FConsole.Error( "Invalid character name." );
            return;
        }

        FApp.World.SetPlayerCharacter( protoUnit );
    }
}
