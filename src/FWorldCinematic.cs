/*
 * Runs a timed, non-interactive world. Init finds the proto world by case-insensitive name, hosts
 * an FWorldCinematic on a new GameObject and makes it FApp.World. PostSceneLoad hides the player
 * and reads the watch time and optional dialogue from LoadData. FixedUpdate then counts down,
 * paused while dialogue shows, and transitions away once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FWorldCinematic : FWorld
{	
    protected bool mStarted = false;
    /// <summary>
    /// Seconds left to watch once started; defaults to 5 and is replaced by the LoadData "Time"
    /// value.
    /// </summary>
    protected float mWatchTime = 5.0f;


    /// <summary>
    /// Takes the first world whose name matches ignoring case; with no world manager or no match
    /// the coroutine ends without creating a world.
    /// </summary>
    public static IEnumerator Init(string worldName, FPlayerStartParams startParams = null)
    {
        if (FApp.WorldManager == null)
            yield break;

        FProtoWorld worldToUse = null;
        foreach (KeyValuePair<string, FProtoWorld> kvp in FApp.WorldManager.ProtoWorlds)
        {
            if (string.Equals(kvp.Key, worldName, System.StringComparison.InvariantCultureIgnoreCase))
            {
                worldToUse = kvp.Value;
                break;
            }
        }

        if (worldToUse == null)
            yield break;

        GameObject worldGO = new GameObject("LegendWorld_Cinematic");
        FWorldCinematic legendWorld = worldGO.AddComponent<FWorldCinematic>();
        FApp.World = legendWorld;

        legendWorld.ProtoWorld = worldToUse;
        legendWorld.mPather = new FPather(legendWorld);
        legendWorld.mPather.SetStopRange(0);

        legendWorld.LoadMap(startParams);

        yield return legendWorld.StartCoroutine(legendWorld.PostSceneLoad());
    }

    protected override IEnumerator PostSceneLoad(bool revealWorld = true)
    {
        FWorld.Player.SetVisible(false);
        FWorld.Player.SetObstructs(false);
        InputEnabled = false;

        yield return StartCoroutine(base.PostSceneLoad());

        FApp.HUD.PageTheaterWorld.ShowCloseButton(false);
        
        if (ProtoWorld.LoadData.ContainsKey("Time"))
        {
            // int.Parse needs whole-number text: "12" gives 12 seconds, but "2.5" throws a
            // FormatException.
            mWatchTime = int.Parse(ProtoWorld.LoadData["Time"]);
        }

        // Set again after the base coroutine, so input ends up off whatever the base load did.
        InputEnabled = false;
        mStarted = true;

        if (ProtoWorld.LoadData.ContainsKey("Dialogue"))
        {
            FGameUtil.DelayExecute(2.0f, TryStartDialogue);
        }
    }

    protected void TryStartDialogue()
    {
        TryShowDialogue(string.Empty, ProtoWorld.LoadData["Dialogue"], null);
    }


    public override void FixedUpdate()
    {
        base.FixedUpdate();
        float deltaTime = Time.fixedDeltaTime;

        // Wait for the dialogue to complete before we start watching
        if (mStarted == false || FApp.HUD.PageLegendWorld.DialogueOnScreen)
            return;

        // The countdown only runs on ticks with no dialogue; at Unity's default 0.02 s fixed step,
        // 5 seconds take 250 such ticks.
        mWatchTime -= deltaTime;
        if (mWatchTime <= 0)
        {
            FApp.HUD.PageLegendWorld.Color = Color.white;
            // Clearing mStarted makes the transition fire once; later ticks return early.
            mStarted = false;

            if (ProtoWorld.LoadData.ContainsKey("LeadsTo"))
            {
                TryWorldTransition(ProtoWorld.LoadData["LeadsTo"]);
            }
            else
            {
                // With no LeadsTo, returns to the player's current world through the normal
                // world transition.
                TryWorldTransition(FApp.PlayerStats.CurrentWorld);
            }
        }
    }
}
