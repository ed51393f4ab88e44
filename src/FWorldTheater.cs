/*
 * Builds a video-backed theater world. Init finds the proto world ignoring case, hosts an
 * FWorldTheater on a new GameObject and makes it FApp.World. PostSceneLoad sets up camera and HUD,
 * spawns dimmed idle animations of unlocked "PlayerCharacter" units along the view's bottom, and
 * plays the LoadData video. Reaching the video's loop point resets the player; FixedUpdate only
 * drives the spawned animations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FWorldTheater : FWorld
{
    /// <summary>
    /// Hides the base field with its own list; only this class's FixedUpdate steps these
    /// animations.
    /// </summary>
    protected new List<FAnimationController> mCharacters = new List<FAnimationController>();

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

        GameObject worldGO = new GameObject("LegendWorld_Theater");
        FWorldTheater legendWorld = worldGO.AddComponent<FWorldTheater>();
        FApp.World = legendWorld;

        legendWorld.ProtoWorld = worldToUse;
        legendWorld.mPather = new FPather(legendWorld);
        legendWorld.mPather.SetStopRange(0);

        legendWorld.LoadMap(startParams);

        yield return legendWorld.StartCoroutine(legendWorld.PostSceneLoad());
    }

    protected override void LoadSpecialUnits(FPoint2 playerstart)
    { }

    /// <summary>
    /// Returns null if the anim def or the named animation type is missing. Otherwise it builds a
    /// Foreground-layer sprite object under this world and starts the animation facing right.
    /// </summary>
    public FAnimationController SpawnDiscreteAnimation(string animDefName, string animName, int sortingOrder = 200)
    {
        FAnimDef animDef = FAnimDefManager.GetAnimDef(animDefName);
        if (animDef == null)
        {
            FLog.UnityWarning("No anim def for visual layer '" + animDefName + "' found.");
            return null;
        }

        // Create the GO for the animation to play on
        int animTypeId = FAnimDefManager.GetAnimTypeID(animName);

        // Ensure this anim def contains the specified animation
        if (animTypeId < 0)
            return null;

        GameObject beamGO = new GameObject(ProtoWorld.Name + "_EffectAnim_" + animDefName);
        FUtil.GetOrCreateComponent<SpriteRenderer>(beamGO).sortingLayerName = "Foreground";
        beamGO.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;

        beamGO.transform.parent = transform;
        beamGO.transform.localEulerAngles = Vector3.zero;
        beamGO.transform.SetAsFirstSibling();

        FAnimationController fod = new FAnimationController(animDefName, animDef, beamGO);
        fod.SetFacing(FAnimEntry.AnimFacing.Right);
        fod.PlayAnim(animTypeId, true);

        return fod;
    }

    protected override IEnumerator PostSceneLoad(bool revealWorld = true)
    {
        InitCamera();

        FApp.HUD.RemoveAllUIPages();
        FApp.HUD.PushPage(FApp.HUD.PageLegendWorld);
        FApp.HUD.PushPage(FApp.HUD.PageTheaterWorld);

        float orthoSize = CameraOrthographicSize;
        // Orthographic size is half the view height, so scaling by aspect and viewport width gives
        // half the visible width: size 5 at 1920x1080 with a full-width rect gives about 8.89.
        float zoomWidth = orthoSize * Screen.width / Screen.height * mCamera.rect.width;

        var playerCharacters = FApp.ProtoUnitManager.GetProtoUnitsWithTag("PlayerCharacter");
        var i = 0;
        foreach(var character in playerCharacters)
        {
            if (character.CheckUnlockRequirements())
            {
                var fod = SpawnDiscreteAnimation(character.Name, "Idle");
                mCharacters.Add(fod);
                ColorAllSprites(fod.GO, new Color(0.4f, 0.4f, 0.4f));
                fod.SetFacing(FAnimEntry.AnimFacing.Forward);
                fod.GO.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);

                Vector3 pos = mCamera.transform.position;
                pos.x -= zoomWidth;
                // Characters line up from the left edge, 1 unit in and 1.5 apart. i also counts
                // locked characters, so each keeps its slot and locked ones leave gaps.
                pos.x += 1.0f + (1.5f * i);
                // Puts them 0.5 above the bottom edge of the view.
                pos.y -= orthoSize;
                pos.y += 0.5f;
                pos.z += 10;
                fod.GO.transform.position = pos;
            }
            i++;
        }

        mRenderStage = new FStage("World2");
        mRenderStage.SetShouldSortByZ(true);
        Futile.AddStageAtIndex(mRenderStage, 0);

        mRenderStage.MarkDirtyRecursive();

		// The indexer throws KeyNotFoundException if LoadData has no VideoName.
		var videoFilename = ProtoWorld.LoadData["VideoName"];
        // The handler is subscribed before playback and removes itself when called, so reaching
        // the loop point resets the player once.
        FVideoPlayer.LoopPointReachedAction += LoopPointReached;
		FVideoPlayer.PlayVideo(videoFilename);    

        InputEnabled = false;
        FApp.HUD.PageLegendWorld.DimWorld(0.0f, 0.50f);
        yield break;
    }

    public void ExitTheater()
    {
        FVideoPlayer.EndVideo();
    }

    protected void LoopPointReached()
    {
        FVideoPlayer.LoopPointReachedAction -= LoopPointReached;
        StartCoroutine(ResetPlayer(0.0f));
    }

    /// <summary>
    /// Does not call the base update; it only advances game time and steps each spawned character's
    /// animation.
    /// </summary>
    public override void FixedUpdate()
	{
        float deltaTime = Time.fixedDeltaTime;
        mGametime += deltaTime;

        foreach (var fod in mCharacters)
        {
            fod.Update(deltaTime);
        }
    }
	
	/// <summary>
	/// Empty override, so the base late update does not run for this world.
	/// </summary>
	public override void LateUpdate()
	{	 
	}
}
