/*
 * Runs one loaded map. Init looks up a proto world by name, ignoring case, and initializes every
 * world in its map pack. It then adds FWorld, or the subclass named by SpecialMapType, to a new
 * GameObject, and chains LoadMap (rooms and player) into PostSceneLoad (render stage, camera,
 * world map and reveal). Each FixedUpdate advances the player, the move-indicator unit, the
 * current room, game time and effects, then eases the camera toward mCurrentCenterPoint, which
 * LateUpdate keeps set from the player's clamped position. Edge and door moves end in
 * PlayerMoveComplete, which changes rooms through SetCurrentRoom or leaves the map through
 * DoWorldTransition. Those transitions destroy the world and rerun Init on FPluginRelay, while the
 * static Player and world-map objects carry over. mCameraTweening gates all automatic camera
 * motion, and mState picks which of game time, tweens and total play time advance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FWorld : MonoBehaviour
{
	/// <summary>
	/// Minimum seconds of game time between two SecretGet sounds; PlaySecretGet compares Gametime
	/// against mLastSecretGet unless forced.
	/// </summary>
	public const float cSecretGetInterval = 1f;
	/// <summary>
	/// Length of every camera pan and zoom tween started here, and the wait that reveal sequences
	/// use to let such a tween finish.
	/// </summary>
	public const float cRoomTransitionTime = 0.75f;
	/// <summary>
	/// Resting zoom. SetInputFromOrthographicSize enables input only at exactly this size, and it
	/// is the low end of both the zoom clamp and the clamp blend in GetClampedCameraPos.
	/// </summary>
	public const float cDefaultCameraOrthographicSize = 4f;
	/// <summary>
	/// Largest zoom TrySetCameraSizeDelta allows; at this size GetClampedCameraPos stops clamping
	/// to the room altogether.
	/// </summary>
	public const float cMaxCameraOrthographicSize = 10f;

	/// <summary>
	/// Overwritten in Start with a fifth of the screen height in pixels; ResetPlayer tweens the
	/// Pixelate effect to this block size when the player dies.
	/// </summary>
	public static int cMaxPixelBlockSize = 80;

	/// <summary>
	/// Static, so it outlives DestroyWorld and Init; LoadSpecialUnits reuses it when it is already
	/// set instead of creating a new unit.
	/// </summary>
	public static FUnit Player;

	/// <summary>
	/// Static world-map holder; BuildMap keeps it when it already holds a child named after the
	/// current world, otherwise destroys and rebuilds it.
	/// </summary>
	protected static GameObject mWorldMapGO;
	/// <summary>
	/// Map size, scale limits and the clamp rectangle for scrolling, written by BuildMap and
	/// SetWorldMapBounds.
	/// </summary>
	protected static WorldMapParams mWorldMapParams;
	/// <summary>
	/// Player marker on the world map, moved under the current world's map object by ShowMap and
	/// repositioned by SyncMapMarkers.
	/// </summary>
	protected static Transform mMapArrow;

	protected float mGametime;
	protected FPather mPather;
	protected Camera mCamera;
	protected int mNextSpriteID;
	/// <summary>
	/// Camera centre limits for the current room, written by SyncCameraExtents and read by
	/// GetClampedCameraPos.
	/// </summary>
	protected float mCameraMinX;
	protected float mCameraMaxX;
	protected float mCameraMinY;
	protected float mCameraMaxY;
	protected int mNextUnitID;
	protected int mNextActionID;
	protected int mNextRoomID;
	/// <summary>
	/// Tile marked by the highlight unit; at most one of this and mPlayerCurrentUnitIndicator is
	/// set, because both SetMoveIndicator overloads clear first.
	/// </summary>
	protected FTile mPlayerCurrentMoveIndicator;
	protected FUnit mPlayerCurrentUnitIndicator;
	/// <summary>
	/// Handle of the endless FlashCurrentUnit loop, kept so ClearMoveIndicator can stop it and
	/// restore the shader.
	/// </summary>
	protected Coroutine mPlayerCurrentUnitFlashRoutine;
	protected bool mInputEnabled;
	protected Transform mMapMarkerParent;
	protected SpriteRenderer mCover;
	/// <summary>
	/// Size of the visible area in world units from SyncCameraExtents; IsUnitOnScreen moves its
	/// centre to the camera before testing.
	/// </summary>
	protected Rect mCameraRect;
	protected GameState mState;
	/// <summary>
	/// While true, LateUpdate and FixedUpdate leave the camera alone, zoom deltas are ignored and
	/// PlayerMoveComplete skips room and map transitions.
	/// </summary>
	protected bool mCameraTweening;
	protected FRoom mCurrentRoom;
	protected FUnit mTileHighlight;
	protected Shader mFlashShader;
	protected Shader mDefaultShader;
	protected Coroutine mTriggerRevealRoutine;
	/// <summary>
	/// Set by HandleWorldHold and consumed by the next SetMoveIndicator(FPoint2), which then shows
	/// no tile highlight.
	/// </summary>
	protected bool mSilentMove;
	protected FPlayerStartParams mStartParams;
	protected bool mBossEncounter;
	public bool HundredPercent;
	protected FStage mRenderStage;
	protected float mLastCharacterCycle;

	protected Dictionary<string, int> mInventory = new Dictionary<string, int>();
	/// <summary>
	/// Fraction of the screen the camera viewport covers, set by InitCamera.
	/// </summary>
	protected Vector2 mCameraFactor = Vector2.zero;
	protected List<FAnimationController> mActiveEffects = new List<FAnimationController>();
	protected List<FNode> mFlyoffTexts = new List<FNode>();
	/// <summary>
	/// Camera position at which fly-off texts were last repositioned.
	/// </summary>
	protected Vector3 mLastFlyoffPosition = Vector3.zero;
	protected Color mBaseTileTint = Color.white;
	/// <summary>
	/// Scroll momentum for the world map; FixedUpdate decays it and keeps applying it while the map
	/// is open and untouched.
	/// </summary>
	protected Vector2 mMapScrollVector = Vector2.zero;
	/// <summary>
	/// Target that FixedUpdate eases the camera toward whenever no tween is running.
	/// </summary>
	protected Vector3 mCurrentCenterPoint = Vector3.zero;
	/// <summary>
	/// Rooms entered since the last save; ResetPlayer resets each of them on death, and a saving
	/// SetCurrentRoom clears the list.
	/// </summary>
	protected List<FRoom> mRoomsVisitedSinceLastSave = new List<FRoom>();
	protected List<FRoom> mRooms = new List<FRoom>();
	/// <summary>
	/// Updated only when the target has moved more than 0.2 units from it.
	/// </summary>
	protected Vector3 mLastCameraPos = Vector3.zero;
	/// <summary>
	/// Queue of pending trigger reveals; DoTriggerReveal drains as many as it found when it
	/// started.
	/// </summary>
	protected List<FUnitTriggerRevealDesc> mTriggerReveals = new List<FUnitTriggerRevealDesc>();
	/// <summary>
	/// Starts at -20 so the first PlaySecretGet is never throttled: at Gametime 0 the gap is 20,
	/// well above the one-second interval.
	/// </summary>
	protected float mLastSecretGet = -20f;
	/// <summary>
	/// Shared buffer for both circle casts; OverlapCircleNonAlloc drops hits beyond its 100 slots.
	/// </summary>
	private Collider2D[] mCollidersHit = new Collider2D[100];

	public float Gametime
	{
		get { return mGametime; }
	}

	public FProtoWorld ProtoWorld { get; protected set; }

	public Dictionary<string, int> Inventory
	{
		get { return mInventory; }
	}

	public Camera Camera
	{
		get { return mCamera; }
	}

	public Vector2 CameraFactor
	{
		get { return mCameraFactor; }
	}

	public Color BaseTileTint
	{
		get { return mBaseTileTint; }
	}

	/// <summary>
	/// A property so that MoveCameraToPosition can tween it by name with floatProp. With no camera
	/// it reads as the default size and ignores writes.
	/// </summary>
	public float CameraOrthographicSize
	{
		get
		{
			if (mCamera == null)
				return cDefaultCameraOrthographicSize;
			return mCamera.orthographicSize;
		}
		set
		{
			if (mCamera == null)
				return;
			mCamera.orthographicSize = value;
		}
	}

	/// <summary>
	/// Scale for UI nodes that follow the zoom: default size over current size, so a camera size of
	/// 8 gives 0.5. It is 1 when there is no render stage.
	/// </summary>
	public float OrthographicBasedFNodeScale
	{
		get
		{
			if (RenderStage == null)
				return 1f;
			return cDefaultCameraOrthographicSize / CameraOrthographicSize;
		}
	}

	public bool InputEnabled
	{
		get { return mInputEnabled; }
		set { mInputEnabled = value; }
	}

	public GameState State
	{
		get { return mState; }
	}

	public bool Paused
	{
		get { return mState == GameState.PAUSED; }
	}

	protected event Action mPlayerMoveCompleteAction;

	/// <summary>
	/// Adding removes the delegate first, so the same handler is subscribed at most once; if
	/// DoDoorTransition runs twice, DoorTransitionFinished still fires only once per move.
	/// </summary>
	public event Action PlayerMoveCompleteAction
	{
		add
		{
			mPlayerMoveCompleteAction -= value;
			mPlayerMoveCompleteAction += value;
		}
		remove
		{
			mPlayerMoveCompleteAction -= value;
		}
	}

	public FRoom CurrentRoom
	{
		get { return mCurrentRoom; }
	}

	public List<FRoom> Rooms
	{
		get { return mRooms; }
	}

	public bool InBossEncounter
	{
		get { return mBossEncounter; }
	}

	public FStage RenderStage
	{
		get { return mRenderStage; }
	}

	/// <summary>
	/// Coroutine that builds a world. It stops quietly when there is no world manager, no world
	/// matches the name, initialization leaves the world not Initialized, or no type named "FWorld"
	/// plus the SpecialMapType exists. Type.GetType with an unqualified name only searches the
	/// executing assembly and mscorlib.
	/// </summary>
	public static IEnumerator Init(string worldName, FPlayerStartParams startParams = null)
	{
		if (FApp.WorldManager == null)
			yield break;

		FProtoWorld worldToUse = null;
		foreach (KeyValuePair<string, FProtoWorld> entry in FApp.WorldManager.ProtoWorlds)
		{
			if (string.Equals(entry.Key, worldName, StringComparison.OrdinalIgnoreCase))
			{
				worldToUse = entry.Value;
				break;
			}
		}
		if (worldToUse == null)
			yield break;

		// Initializes all worlds sharing the pack, since BuildMap and ShowMap read sizes, load
		// data and blockers from each of them.
		foreach (FProtoWorld packWorld in FApp.WorldManager.ProtoWorlds.Values.Where(world => world.MapPack == worldToUse.MapPack))
			packWorld.Init();

		if (!worldToUse.Initialized)
			yield break;

		GameObject worldGO = new GameObject("LegendWorld");
		string worldSuffix = string.Empty;
		if (FCoreUtil.Valid(worldToUse.SpecialMapType))
			worldSuffix = worldToUse.SpecialMapType;

		Type worldType = Type.GetType("FWorld" + worldSuffix);
		if (worldType == null)
			yield break;

		// Snaps the HUD dim to fully dark before anything is built; PostSceneLoad or the chapter
		// title fades it back in.
		FApp.HUD.PageLegendWorld.DimWorld(1f, 0f);
		FWorld legendWorld = (FWorld)worldGO.AddComponent(worldType);
		FApp.World = legendWorld;
		legendWorld.ProtoWorld = worldToUse;
		legendWorld.mPather = new FPather(legendWorld);
		// A stop range of 0 means paths from this pather end on the goal tile itself.
		legendWorld.mPather.SetStopRange(0);
		// LoadMap must run first: PostSceneLoad reads mCurrentRoom and Player, which LoadMap and
		// LoadSpecialUnits set.
		legendWorld.LoadMap(startParams);
		yield return legendWorld.StartCoroutine(legendWorld.PostSceneLoad(true));
	}

	/// <summary>
	/// Teardown: stops player actions, releases each room, stops this component's coroutines and
	/// removes the render stage. Player must be set, because it is dereferenced without a check.
	/// </summary>
	public virtual void ReleaseStuff()
	{
		Player.AI.StopActions();
		for (int i = 0; i < mRooms.Count; i++)
			mRooms[i].Release();

		StopAllCoroutines();
		if (mRenderStage != null)
		{
			FLog.Log("FWorld::ReleaseStuff: Removing World Stage.", false, null);
			Futile.RemoveStage(mRenderStage);
			mRenderStage = null;
		}
		else
		{
			FLog.Log("FWorld::ReleaseStuff: World Stage is already NULL.", false, null);
		}
	}

	public virtual void Start()
	{
		// Example: a 720-pixel-high screen gives a maximum pixel block of 144.
		cMaxPixelBlockSize = Futile.Screen.IntHeight / 5;
	}

	/// <summary>
	/// Creates one FRoom per proto room with sequential room IDs and picks the start room and
	/// player tile. An entry point from startParams wins; without one, the room saved in
	/// PlayerStats for this world is used; otherwise StartRoom and ProtoWorld.Start apply. Because
	/// the loop runs over every room, the last matching room wins.
	/// </summary>
	public void LoadMap(FPlayerStartParams startParams = null)
	{
		if (ProtoWorld == null)
		{
			FLog.UnityError("Invalid ProtoWorld or Tilemap.", null);
			return;
		}

		// Unit IDs restart at 0 for each map; room IDs are not reset here.
		mNextUnitID = 0;
		mStartParams = startParams;
		FPoint2 playerStart = ProtoWorld.Start;

		foreach (FProtoRoom protoRoom in ProtoWorld.ProtoRooms)
		{
			GameObject roomGO = new GameObject(protoRoom.Name);
			FRoom room = roomGO.AddComponent<FRoom>();
			room.Create(protoRoom, this, GetNextRoomID());
			mRooms.Add(room);

			// Only the first room named StartRoom is taken as the default.
			if (mCurrentRoom == null && protoRoom.Name == ProtoWorld.StartRoom)
				mCurrentRoom = room;

			// When an entry point is given, the saved current room is not consulted for any room.
			if (startParams != null && !string.IsNullOrEmpty(startParams.EntryPoint))
			{
				FEntryData entry = protoRoom.EntryDatas.FirstOrDefault(e => e.Name == startParams.EntryPoint);
				if (entry != null)
				{
					mCurrentRoom = room;
					playerStart = entry.Position;
				}
			}
			else if (FCoreUtil.Valid(FApp.PlayerStats.CurrentRoom) && FApp.PlayerStats.CurrentWorld == ProtoWorld.Name && protoRoom.Name == FApp.PlayerStats.CurrentRoom)
			{
				mCurrentRoom = room;
				// A saved room places the player at the entrance recorded in that room's
				// EntranceUsed.
				playerStart = room.GetEntrance(room.EntranceUsed);
			}
		}

		// Shaders that DoFlashUnit and ResetUnitShader swap between.
		mFlashShader = Shader.Find("GUI/Text Shader");
		mDefaultShader = Shader.Find("Sprites/Default");
		LoadSpecialUnits(playerStart);
	}

	/// <summary>
	/// Places the player in the chosen room and creates the hidden tile-highlight unit.
	/// </summary>
	protected virtual void LoadSpecialUnits(FPoint2 playerstart)
	{
		FProtoUnitStartData playerData = new FProtoUnitStartData();
		playerData.Name = "Player";
		playerData.ProtoUnit = FApp.PlayerStats.CurrentCharacter;
		playerData.Position = playerstart;

		if (Player == null)
		{
			Player = new FUnit(mCurrentRoom, playerData, GetNextUnitID());
			Player.IsPlayer = true;
		}
		else
		{
			// The ID is still drawn, so the counter advances exactly as in the creation branch and
			// later units get the same IDs either way.
			GetNextUnitID();
			playerData.Facing = Player.Facing;
			// CurrentCharacter may hold the proto's display name; it is mapped back to the proto
			// Name before the start data is applied.
			if (Player.ProtoUnit.DisplayName == playerData.ProtoUnit)
				playerData.ProtoUnit = Player.ProtoUnit.Name;
			Player.SetStartData(playerData);
			Player.SetRoom(mCurrentRoom);
		}

		SetupPlayer();

		// Created once per world instance, starting hidden at ProtoWorld.Start, and reused by
		// every later move indicator.
		if (mTileHighlight == null)
		{
			FProtoUnitStartData highlightData = new FProtoUnitStartData();
			highlightData.Name = "MoveIndicator";
			highlightData.ProtoUnit = "MoveIndicator";
			highlightData.Position = ProtoWorld.Start;
			mTileHighlight = new FUnit(mCurrentRoom, highlightData, GetNextUnitID());
			mTileHighlight.Create(mCurrentRoom.gameObject);
			mTileHighlight.SetVisible(false);
		}
	}

	/// <summary>
	/// Resets the player fully, reapplies the character stored in PlayerStats (translated from
	/// display name to proto name when they match), then restores HP from the stats and marks the
	/// player alive.
	/// </summary>
	protected void SetupPlayer()
	{
		string characterName = FApp.PlayerStats.CurrentCharacter;
		Player.FullReset();
		if (Player.ProtoUnit.DisplayName == characterName)
			characterName = Player.ProtoUnit.Name;

		SetPlayerCharacter(FApp.ProtoUnitManager.GetProtoUnit(characterName, true), false);
		Player.HP = FApp.PlayerStats.Health;
		Player.SetAlive(true);
	}

	public void SetPlayerCharacter(string protoName, bool force = false)
	{
		FProtoUnit proto = FApp.ProtoUnitManager.GetProtoUnit(protoName, true);
		if (proto != null)
			SetPlayerCharacter(proto, force);
	}

	/// <summary>
	/// Swaps the player's proto and records it as the current character, unless the stats already
	/// hold its display name; the special weapon button is refreshed because it depends on the
	/// character.
	/// </summary>
	public void SetPlayerCharacter(FProtoUnit proto, bool force = false)
	{
		Player.ChangeProto(proto, force);
		if (FApp.PlayerStats.CurrentCharacter != proto.DisplayName)
			FApp.PlayerStats.CurrentCharacter = proto.Name;
		FApp.HUD.PageLegendWorld.ResetSpecialWeaponButton();
	}

	/// <summary>
	/// Switches to LastCharacter with a poof effect. Calls within 0.25 s of game time of the last
	/// switch are ignored, and so is a LastCharacter that is not set.
	/// </summary>
	public void CyclePlayerCharacter()
	{
		if (!FCoreUtil.Valid(FApp.PlayerStats.LastCharacter))
			return;
		if (Gametime - mLastCharacterCycle <= 0.25f)
			return;

		mLastCharacterCycle = Gametime;
		FProtoUnit proto = FApp.ProtoUnitManager.GetProtoUnit(FApp.PlayerStats.LastCharacter, true);
		if (proto == null)
			return;

		SetPlayerCharacter(proto, true);
		SpawnEffect("PoofEffect", (Vector2)Player.Position, 200);
	}

	/// <summary>
	/// Writes the player and each unit of the current room to the log, indented by two spaces.
	/// </summary>
	public void Dump()
	{
		if (mCurrentRoom == null)
		{
			FLog.Log("LegendWorld: No current room.", false, null);
			return;
		}

		FLog.Log("LegendWorld: DUMP:", false, null);
		if (Player != null)
			Player.Dump("  ");
		for (int i = 0; i < mCurrentRoom.Units.Count; i++)
			mCurrentRoom.Units[i].Dump("  ");
	}

	/// <summary>
	/// Second half of world startup. It pauses logic but not animation, adds a Z-sorted render
	/// stage and resets the HUD to the world page. It then sets up the camera and world map, starts
	/// streaming room textures and, after 0.1 s, prepares the cover and room states. Finally it
	/// either plays the chapter title or fades in and starts the world.
	/// </summary>
	protected virtual IEnumerator PostSceneLoad(bool revealWorld = true)
	{
		Pause(true, false);
		mRenderStage = new FStage("World2");
		mRenderStage.SetShouldSortByZ(true);
		Futile.AddStageAtIndex(mRenderStage, 0);
		mRenderStage.MarkDirtyRecursive();

		FApp.HUD.RemoveAllUIPages();
		FApp.HUD.PushPage(FApp.HUD.PageLegendWorld, true, false);
		FApp.HUD.PageLegendWorld.ResetSpecialWeaponButton();

		InitCamera();
		BuildMap();
		// Runs alongside this coroutine and loads one room texture per frame, nearest room first.
		StartCoroutine(LoadRoomSprites());
		yield return new WaitForSeconds(0.1f);

		FPageLegendWorld.TouchHoldInterval = 0.2f;

		// Black square parented 7 units in front of the camera and scaled by 20 to fill the view.
		// It is created once; InitCamera finds it again by the name CoverGO when the camera is
		// reused.
		if (mCover == null)
		{
			GameObject coverGO = new GameObject("CoverGO");
			coverGO.transform.parent = mCamera.transform;
			coverGO.transform.localPosition = new Vector3(0f, 0f, 7f);
			coverGO.transform.localScale = new Vector3(20f, 20f, 1f);
			mCover = FUtil.GetOrCreateComponent<SpriteRenderer>(coverGO);
			mCover.sprite = Resources.Load<Sprite>("Prefabs/UI/BlackSquare");
			mCover.sortingLayerName = "Foreground";
			mCover.sortingOrder = 500;
		}
		SetCoverAlpha(0f);

		// A valid hex TintColor on the world tints every tile and unit through TintWorld;
		// otherwise white.
		mBaseTileTint = FCoreUtil.Valid(ProtoWorld.TintColor) ? FUtil.ColorFromHex(ProtoWorld.TintColor) : Color.white;
		// shouldSave is false, so entering the first room at load does not write a save.
		SetCurrentRoom(mCurrentRoom, false, false);

		// Every room other than the current one is set to Visited or Unvisited from the saved
		// visit record.
		foreach (FRoom room in mRooms)
		{
			if (room == mCurrentRoom)
				continue;

			if (FApp.PlayerStats.HasVisitedRoom(room))
				room.SetRoomState(FRoom.RoomStates.Visited, true, true);
			else
				room.SetRoomState(FRoom.RoomStates.Unvisited, true, true);
		}

		SetCameraPosition(false, null);
		// Starts the camera at the centre point offset by twice Player.Back(); FixedUpdate's
		// easing then slides it onto the centre.
		mCamera.transform.position = mCurrentCenterPoint + (Vector3)Player.Back() * 2f;

		// Upside-down worlds turn on the camera child named "UD Particles" and disable character
		// switching; other worlds do the reverse.
		if (ProtoWorld.UpsideDown)
		{
			mCamera.transform.Find("UD Particles").gameObject.SetActive(true);
			FApp.HUD.PageLegendWorld.EnableCharacterSwitching(false);
		}
		else
		{
			mCamera.transform.Find("UD Particles").gameObject.SetActive(false);
			FApp.HUD.PageLegendWorld.EnableCharacterSwitching(true);
		}

		// The chapter title shows only when the start params ask for a chapter above the one
		// already reached. ShowChapterTitle then starts the world through FinishTitle, about six
		// seconds later.
		if (mStartParams != null && mStartParams.ShowChapterTitle > -1 && FApp.PlayerStats.CurrentChapter < mStartParams.ShowChapterTitle)
		{
			ShowChapterTitle(mStartParams.ShowChapterTitle);
		}
		else
		{
			// With revealWorld false the dim is left as Init set it.
			if (revealWorld)
				FApp.HUD.PageLegendWorld.DimWorld(0f, 0.5f);
			yield return new WaitForSeconds(0.25f);
			// Tweens the Pixelate effect back to one-pixel blocks, which clears the pixelation
			// ResetPlayer applies.
			mCamera.GetComponent<Pixelate>().TweenToBlockSize(1);
			StartWorld(0f);
		}

		// Runs right away in both branches, without waiting for the title to finish.
		mCurrentRoom.PlayerEntranceComplete();
		CheckQuestReminders();
	}

	/// <summary>
	/// Music, then the optional start sound, then input on and the state back to RUNNING.
	/// </summary>
	protected void StartWorld(float musicdelay = 0f)
	{
		PlayLevelMusic(musicdelay);
		PlayStartSound();
		InputEnabled = true;
		UnPause();
	}

	/// <summary>
	/// Chapter card timeline: the white overlay fades over 1 s starting at 1.5 s. The card grows 20
	/// times from 800 by 400 over 4 s starting at 2 s and calls FinishTitle at 6 s, while its alpha
	/// fades between 5 s and 6 s. Any missing title object makes the method return before changing
	/// anything.
	/// </summary>
	protected void ShowChapterTitle(int index)
	{
		Transform title = mCamera.transform.Find("ChapterTitle");
		if (title == null || FApp.ChapterTitleCamera == null || FApp.ChapterTitle == null || FApp.ChapterSubTitle == null)
			return;

		ChapterTitleAlphaSetter alphaSetter = title.GetComponent<ChapterTitleAlphaSetter>();
		if (alphaSetter == null)
			return;

		FApp.ChapterTitleCamera.SetActive(true);
		// Snaps to black, then fades back in over 0.5 s behind the title card.
		FApp.HUD.PageLegendWorld.DimWorld(1f, 0f);
		FApp.HUD.PageLegendWorld.DimWorld(0f, 0.5f);
		// Raising CurrentChapter here stops the same title from showing again on the next load.
		FApp.PlayerStats.CurrentChapter = index;
		// Localization keys take the form Chapter.<index>.Title and Chapter.<index>.SubTitle.
		FApp.ChapterTitle.text = FLoc.GetString("Chapter." + index + ".Title", false);
		FApp.ChapterSubTitle.text = FLoc.GetString("Chapter." + index + ".SubTitle", false);
		FApp.SoundManager.PlayMusic("FanfareTheme", 0.25f, 0.25f, true, 0.25f);
		InputEnabled = false;

		title.gameObject.SetActive(true);
		alphaSetter.Alpha = 1f;
		alphaSetter.WhiteAlpha = 1f;

		Vector3 startScale = new Vector3(800f, 400f, 1f);
		Vector3 endScale = startScale * 20f;
		title.localScale = startScale;

		Go.to(alphaSetter, 1f, new GoTweenConfig().floatProp("WhiteAlpha", 0f, false).setDelay(1.5f));
		Go.to(title, 4f, new GoTweenConfig().scale(endScale, false).setEaseType(GoEaseType.CircIn).setDelay(2f).onComplete(tween => FinishTitle()));
		Go.to(alphaSetter, 1f, new GoTweenConfig().floatProp("Alpha", 0f, false).setDelay(5f));
	}

	/// <summary>
	/// End of the title tween: starts the world with music delayed by 0.5 s, then hides the title
	/// camera and card.
	/// </summary>
	protected void FinishTitle()
	{
		StartWorld(0.5f);
		if (FApp.ChapterTitleCamera != null)
			FApp.ChapterTitleCamera.SetActive(false);

		Transform title = mCamera.transform.Find("ChapterTitle");
		if (title == null)
			return;
		title.gameObject.SetActive(false);
	}

	/// <summary>
	/// For each active quest, shows at most one reminder: the first whose CheckWaitTime passes and
	/// that names a dialogue. Dialogues are looked up with an empty world name.
	/// </summary>
	protected void CheckQuestReminders()
	{
		foreach (int questID in FApp.PlayerStats.CurrentQuests)
		{
			FProtoQuest quest = FApp.ProtoQuestManager.GetProtoQuestByDBID(questID);
			if (quest == null || quest.Reminders == null)
				continue;

			foreach (QuestReminder reminder in quest.Reminders)
			{
				if (!reminder.CheckWaitTime())
					continue;
				if (!FCoreUtil.Valid(reminder.Dialogue))
					continue;

				TryShowDialogue(string.Empty, reminder.Dialogue, null);
				break;
			}
		}
	}

	protected void PlayStartSound()
	{
		if (mStartParams != null && FCoreUtil.Valid(mStartParams.PlaySound))
			FApp.SoundManager.PlaySoundSet(mStartParams.PlaySound);
	}

	public void PlayLevelMusic(float delay = 0f)
	{
		// An empty ThemeMusic falls back to InsideTheme; the value "None" fades out any playing
		// music instead of starting a track.
		string music = string.IsNullOrEmpty(ProtoWorld.ThemeMusic) ? "InsideTheme" : ProtoWorld.ThemeMusic;
		if (music == "None")
		{
			if (FApp.SoundManager.IsMusicPlaying())
				FApp.SoundManager.FadeOutMusic(0f);
		}
		else
		{
			FApp.SoundManager.PlayMusic(music, 0.25f, 0.25f, true, delay);
		}
	}

	/// <summary>
	/// Finds or creates the scene's WorldCamera. Widescreen keeps the full height and 84% of the
	/// width; other screens use 112.5% of the width and 88.9% of the height. A newly created camera
	/// is an orthographic, solid black camera at depth 50.
	/// </summary>
	protected void InitCamera()
	{
		mCameraFactor = Vector2.one;
		if (Futile.Screen.IsWidescreen)
		{
			mCameraFactor.x = 0.84f;
		}
		else
		{
			mCameraFactor.x = 1.125f;
			mCameraFactor.y = 0.889f;
		}

		GameObject cameraGO = GameObject.Find("WorldCamera");
		if (cameraGO == null)
		{
			cameraGO = FUtil.ClonePrefab("Prefabs/System/WorldCamera", Vector3.zero);
			mCamera = cameraGO.GetComponent<Camera>();
			mCamera.name = "WorldCamera";
			mCamera.clearFlags = CameraClearFlags.SolidColor;
			mCamera.backgroundColor = Color.black;
			mCamera.depth = 50f;
			mCamera.rect = new Rect(0f, 0f, mCameraFactor.x, mCameraFactor.y);
			mCamera.orthographic = true;
			CameraOrthographicSize = cDefaultCameraOrthographicSize;
			mCamera.transform.localRotation = Quaternion.identity;
		}
		else
		{
			mCamera = cameraGO.GetComponent<Camera>();
			// A reused camera keeps the cover from the previous world, so PostSceneLoad does not
			// create a second one.
			Transform cover = mCamera.transform.Find("CoverGO");
			if (cover != null)
				mCover = cover.GetComponent<SpriteRenderer>();
		}

		// Kills camera tweens left over from a previous world before the size reset.
		Go.killAllAbstractTweensWithTarget(mCamera.transform);
		ResetCameraSize();

		Animator animator = mCamera.GetComponent<Animator>();
		if (animator != null && animator.enabled)
			animator.enabled = false;

		// Removes layers 30 and 31 from the world camera's culling mask.
		int excludedLayers = (1 << 30) | (1 << 31);
		mCamera.cullingMask = mCamera.cullingMask & ~excludedLayers;
	}

	/// <summary>
	/// Computes the view size and the range the camera centre may take in the current room;
	/// overrideOrthoSize lets callers plan for a zoom not yet reached. At size 4 on a 16:9 screen
	/// with a 0.84 viewport, halfWidth is about 5.97. For a room at x 0 and 20 wide, that gives min
	/// X 5.47 and max X 13.28. A room only 10 wide is narrower than the 11.95 view, so both limits
	/// shift by 0.97 to 4.5 and the camera stays centred on it.
	/// </summary>
	protected void SyncCameraExtents(float overrideOrthoSize = -1f)
	{
		if (mCurrentRoom == null)
			return;

		float halfHeight = overrideOrthoSize > 0f ? overrideOrthoSize : CameraOrthographicSize;
		float halfWidth = halfHeight * Futile.Screen.Width / Futile.Screen.Height * mCamera.rect.width;
		mCameraRect = new Rect(Vector2.zero, new Vector2(halfWidth * 2f, halfHeight * 2f));

		Rect bounds = mCurrentRoom.ProtoRoom.Bounds;
		// A room with a default (all-zero) Bounds is clamped against the whole world's Width and
		// Height instead.
		if (bounds != default(Rect))
		{
			mCameraMinX = bounds.x + halfWidth - 0.5f;
			mCameraMaxX = Mathf.Max(mCameraMinX, bounds.x + bounds.width - halfWidth - 0.5f - 0.25f);
			if (bounds.width < halfWidth * 2f)
			{
				mCameraMinX -= (halfWidth * 2f - bounds.width) / 2f;
				mCameraMaxX -= (halfWidth * 2f - bounds.width) / 2f;
			}

			mCameraMinY = bounds.y + halfHeight - 0.5f;
			mCameraMaxY = Mathf.Max(mCameraMinY, bounds.y + bounds.height - halfHeight - 0.5f);
			if (bounds.height < halfHeight * 2f)
			{
				mCameraMinY -= (halfHeight * 2f - bounds.height) / 2f;
				mCameraMaxY -= (halfHeight * 2f - bounds.height) / 2f;
			}
		}
		else
		{
			mCameraMinX = halfWidth - 0.5f;
			mCameraMaxX = ProtoWorld.Width - halfWidth + 2f;
			mCameraMinY = halfHeight - 0.5f;
			mCameraMaxY = ProtoWorld.Height - halfHeight - 0.5f;
		}
	}

	/// <summary>
	/// Order matters. The player leaves the old room's tile before PlayerLeftRoom. A save stores
	/// the room being left, because mCurrentRoom has not changed yet. Extents are recomputed for
	/// the new room before SetCameraPosition clamps against them. An animated move runs
	/// RoomTransitionComplete when the pan ends; otherwise the camera snaps and the caller handles
	/// PlayerEntranceComplete.
	/// </summary>
	protected void SetCurrentRoom(FRoom newRoom, bool shouldSave, bool animateCamera = false)
	{
		// Rooms are compared by ID, so re-entering the current room at load skips the leave step.
		if (mCurrentRoom != null && newRoom.ID != mCurrentRoom.ID)
		{
			Player.RemoveFromTile();
			mCurrentRoom.PlayerLeftRoom();
		}

		if (shouldSave)
		{
			FApp.PlayerStats.SavePlayerState(mCurrentRoom, true);
			mRoomsVisitedSinceLastSave.Clear();
		}

		if (!mRoomsVisitedSinceLastSave.Contains(newRoom))
			mRoomsVisitedSinceLastSave.Add(newRoom);

		mCurrentRoom = newRoom;
		Player.SetRoom(mCurrentRoom);
		Player.SyncTilePosition();
		mTileHighlight.SetRoom(mCurrentRoom);
		mCurrentRoom.PlayerEnteredRoom(shouldSave);

		SyncCameraExtents(-1f);
		SetCameraPosition(animateCamera, RoomTransitionComplete);
		if (!animateCamera)
			mCamera.transform.position = mCurrentCenterPoint;

		FApp.HUD.PageLegendWorld.RoomChanged();
		// Reapplies the world tint so the new room's tiles and units match.
		TintWorld(mBaseTileTint, false);
	}

	/// <summary>
	/// Tween callback for animated room changes: restores the camera state, then lets the room run
	/// its entrance logic.
	/// </summary>
	protected void RoomTransitionComplete(AbstractGoTween tween)
	{
		CameraMoveComplete(tween);
		mCurrentRoom.PlayerEntranceComplete();
	}

	/// <summary>
	/// Returns to the default zoom, recomputes extents, re-enables input (the size is now exactly
	/// the default) and relayouts the world page.
	/// </summary>
	public void ResetCameraSize()
	{
		CameraOrthographicSize = cDefaultCameraOrthographicSize;
		SyncCameraExtents(-1f);
		SetInputFromOrthographicSize();
		if (FApp.HUD.PageLegendWorld != null)
			FApp.HUD.PageLegendWorld.LayoutPage();
	}

	protected void SetInputFromOrthographicSize()
	{
		// An exact float comparison: any zoom other than the default leaves input off.
		if (CameraOrthographicSize == cDefaultCameraOrthographicSize)
			InputEnabled = true;
		else
			InputEnabled = false;
	}

	/// <summary>
	/// Animated calls start a 0.75 s eased tween to the clamped player position and mark the camera
	/// as tweening. Immediate calls only move mCurrentCenterPoint, which FixedUpdate eases toward.
	/// Fly-off texts are then shifted by how far the camera moved on screen, so they stay over
	/// their world point.
	/// </summary>
	protected void SetCameraPosition(bool animate = false, Action<AbstractGoTween> onComplete = null)
	{
		if (mCamera == null)
			return;

		Vector3 playerPos = Player.Position;
		Vector3 targetPos = GetClampedCameraPos(playerPos);

		if (animate)
		{
			mCameraTweening = true;
			// Without a callback, the tween still ends in CameraMoveComplete, which clears
			// mCameraTweening.
			if (onComplete == null)
				onComplete = CameraMoveComplete;

			Go.killAllAbstractTweensWithTarget(mCamera.transform);
			Go.to(mCamera.transform, cRoomTransitionTime, new GoTweenConfig().position(targetPos, false).setEaseType(GoEaseType.QuadInOut).onComplete(onComplete));
		}
		else
		{
			mCurrentCenterPoint = targetPos;
			if (Vector3.Distance(targetPos, mLastCameraPos) > 0.2f)
				mLastCameraPos = targetPos;
		}

		if (mCurrentRoom != null)
			mCurrentRoom.SyncUnitUINodes();

		// Skips repositioning when the camera has not moved, by exact or epsilon comparison.
		if (mCamera.transform.position == mLastFlyoffPosition)
			return;
		if (FUtil.EpsilonEqual(mCamera.transform.position, mLastFlyoffPosition))
			return;

		foreach (FNode flyoff in mFlyoffTexts)
			UpdateUINodePosition(flyoff, mLastFlyoffPosition, mCamera.transform.position);

		mLastFlyoffPosition = mCamera.transform.position;
	}

	/// <summary>
	/// Keeps the camera's own Z and blends the room-clamped and raw positions by zoom. At size 4
	/// the result is fully clamped, at 7 halfway, and at 10 it follows the raw position; sizes
	/// below 4, such as the zoom-in of 3, count as fully clamped.
	/// </summary>
	protected Vector3 GetClampedCameraPos(Vector3 startPos)
	{
		Vector3 unclamped = startPos + new Vector3(0f, 0f, mCamera.transform.position.z);
		Vector3 clamped = unclamped;
		clamped.x = Mathf.Clamp(unclamped.x, mCameraMinX, mCameraMaxX);
		clamped.y = Mathf.Clamp(unclamped.y, mCameraMinY, mCameraMaxY);
		return Vector3.Lerp(clamped, unclamped, Mathf.InverseLerp(cDefaultCameraOrthographicSize, cMaxCameraOrthographicSize, CameraOrthographicSize));
	}

	/// <summary>
	/// Turns input back on after a tween that had it off, except in a boss room. It also adopts the
	/// tween's end point as the new centre and recomputes extents at the current size.
	/// </summary>
	protected void CameraMoveComplete(AbstractGoTween tween)
	{
		if (!InputEnabled && mCameraTweening && !mCurrentRoom.IsBossRoom())
			InputEnabled = true;

		mCurrentCenterPoint = mCamera.transform.position;
		mCameraTweening = false;
		SyncCameraExtents(-1f);
	}

	public Vector3 GetScreenPosition(Vector3 position)
	{
		return Futile.WorldPositionToScreen(mCamera, position);
	}

	/// <summary>
	/// Looks in the current room first, then every room in list order, so a point shared by two
	/// rooms resolves to the current one.
	/// </summary>
	public FTile GetTile(FPoint2 position)
	{
		FTile tile = mCurrentRoom.GetTile(position);
		if (tile != null)
			return tile;

		for (int i = 0; i < mRooms.Count; i++)
		{
			FRoom room = mRooms[i];
			if (room == null)
				continue;

			tile = room.GetTile(position);
			if (tile != null)
				return tile;
		}
		return null;
	}

	/// <summary>
	/// Tile GameObjects are named by their coordinates; a name FPoint2.Parse cannot read gives
	/// FPoint2.invalid and so null.
	/// </summary>
	public FTile GetTileFromGO(GameObject go)
	{
		FPoint2 position = FPoint2.Parse(go.name);
		if (position == FPoint2.invalid)
			return null;
		return GetTile(position);
	}

	/// <summary>
	/// Unit GameObjects are named by their integer ID; any other name yields null.
	/// </summary>
	public FUnit GetUnitFromGO(GameObject go)
	{
		int id = -1;
		if (int.TryParse(go.name, out id))
			return GetUnitByID(id);
		return null;
	}

	/// <summary>
	/// Negative IDs are never valid. Otherwise the search order is the player, the current room,
	/// then every room.
	/// </summary>
	public FUnit GetUnitByID(int id)
	{
		if (id < 0)
			return null;
		if (Player != null && id == Player.ID)
			return Player;

		FUnit unit = null;
		if (mCurrentRoom != null)
		{
			unit = mCurrentRoom.GetUnitByID(id);
			if (unit != null)
				return unit;
		}

		for (int i = 0; i < mRooms.Count; i++)
		{
			FRoom room = mRooms[i];
			if (room == null)
				continue;

			unit = room.GetUnitByID(id);
			if (unit != null)
				return unit;
		}
		return null;
	}

	public FUnit GetUnitByName(string name)
	{
		if (Player != null && name == Player.Name)
			return Player;

		FUnit unit = null;
		if (mCurrentRoom != null)
		{
			unit = mCurrentRoom.GetUnitByName(name);
			if (unit != null)
				return unit;
		}

		for (int i = 0; i < mRooms.Count; i++)
		{
			FRoom room = mRooms[i];
			if (room == null)
				continue;

			unit = room.GetUnitByName(name);
			if (unit != null)
				return unit;
		}
		return null;
	}

	/// <summary>
	/// If the name matches the player, only the player is returned; otherwise matches from every
	/// room are gathered in room order.
	/// </summary>
	public FUnit[] GetUnitsByName(string name)
	{
		List<FUnit> units = new List<FUnit>();
		if (Player != null && name == Player.Name)
		{
			units.Add(Player);
			return units.ToArray();
		}

		for (int i = 0; i < mRooms.Count; i++)
		{
			FRoom room = mRooms[i];
			if (room == null)
				continue;
			units.AddRange(room.GetUnitsByName(name));
		}
		return units.ToArray();
	}

	/// <summary>
	/// Removing the player triggers the death sequence, after the given delay or 3 s when the delay
	/// is 0 or less. Other units are removed from whichever room holds them, current room first; a
	/// unit found in no room is left alone.
	/// </summary>
	public void RemoveUnit(FUnit unit, float delay = 0f)
	{
		if (unit == Player)
		{
			StartCoroutine(ResetPlayer(delay > 0f ? delay : 3f));
			return;
		}

		FUnit found = mCurrentRoom.GetUnitByID(unit.ID);
		if (found != null)
		{
			mCurrentRoom.RemoveUnit(unit, delay);
			return;
		}

		for (int i = 0; i < mRooms.Count; i++)
		{
			FRoom room = mRooms[i];
			if (room == null)
				continue;

			found = room.GetUnitByID(unit.ID);
			if (found != null)
			{
				room.RemoveUnit(unit, delay);
				return;
			}
		}
	}

	/// <summary>
	/// Uses the view size from the last SyncCameraExtents, centred on the camera's current X and Y.
	/// </summary>
	public bool IsUnitOnScreen(FUnit unit)
	{
		mCameraRect.center = mCamera.transform.position;
		return mCameraRect.Contains(unit.Position);
	}

	/// <summary>
	/// Death sequence: input off, wait, pixelate, dim to black and reset the stats. It ends a
	/// running boss fight as a loss and resets each room entered since the last save, which
	/// discards that progress. Then it destroys the world and rebuilds the current world.
	/// </summary>
	protected virtual IEnumerator ResetPlayer(float waitTime)
	{
		InputEnabled = false;
		yield return new WaitForSeconds(waitTime);

		mCamera.GetComponent<Pixelate>().TweenToBlockSize(cMaxPixelBlockSize);
		yield return new WaitForSeconds(0.25f);

		FApp.HUD.PageLegendWorld.DimWorld(1f, 0.5f);
		FApp.PlayerStats.Reset();
		yield return new WaitForSeconds(0.5f);

		if (mBossEncounter)
			EndBossEncounter(false);

		for (int i = 0; i < mRoomsVisitedSinceLastSave.Count; i++)
		{
			FRoom room = mRoomsVisitedSinceLastSave[i];
			room.ResetRoom();
		}

		FApp.DestroyWorld(false);
		// Init runs on FPluginRelay.Instance rather than on this world. The empty start params
		// carry no entry point, so LoadMap falls back to the saved room.
		FPluginRelay.Instance.StartCoroutine(Init(FApp.PlayerStats.CurrentWorld, new FPlayerStartParams()));
	}

	public void ResetPlayerNoSwitchRooms()
	{
		StartCoroutine(DoResetPlayerNoSwitchRooms());
	}

	/// <summary>
	/// Respawn without leaving the room: hides the boss bar, fades out, hard-saves and resets the
	/// room, rebuilds the player at the room's reset position, then fades in and hands control
	/// back.
	/// </summary>
	protected IEnumerator DoResetPlayerNoSwitchRooms()
	{
		InputEnabled = false;
		FApp.HUD.PageLegendWorld.ShowBossHealth(false);
		FApp.HUD.PageLegendWorld.DimWorld(1f, 0.5f);
		yield return new WaitForSeconds(0.5f);

		FApp.PlayerStats.HardSaveRoom(mCurrentRoom, false);
		FApp.PlayerStats.Reset();
		mCurrentRoom.ResetRoom();
		SetupPlayer();
		mCurrentRoom.ResetPlayerPos();
		FApp.HUD.PageLegendWorld.DimWorld(0f, 0.5f);
		yield return new WaitForSeconds(0.5f);

		mCurrentRoom.PlayerEntranceComplete();
		InputEnabled = true;
		Player.EnableInput(true);
	}

	/// <summary>
	/// Moves to another room with a save, reapplies the current proto and resets the player;
	/// setPlayerPos then places the player with the room's ResetPlayerPos.
	/// </summary>
	public void ForceChangeCurrentRoom(FRoom room, bool setPlayerPos = true)
	{
		SetCurrentRoom(room, true, false);
		SetPlayerCharacter(Player.ProtoUnit, false);
		SetupPlayer();
		if (setPlayerPos)
			CurrentRoom.ResetPlayerPos();
	}

	/// <summary>
	/// Linear search by room ID; a negative ID or no rooms gives null.
	/// </summary>
	public FRoom GetRoomByID(int id)
	{
		if (id < 0 || mRooms == null || mRooms.Count == 0)
			return null;
		return mRooms.FirstOrDefault(r => r.ID == id);
	}

	public FRoom GetRoomByIndex(int index)
	{
		if (index < 0 || mRooms == null || mRooms.Count == 0 || index >= mRooms.Count)
			return null;
		return mRooms[index];
	}

	/// <summary>
	/// Post-increment: the first call returns 0, the next 1, and so on. The same pattern applies to
	/// unit and room IDs.
	/// </summary>
	public int GetNextActionID()
	{
		mNextActionID++;
		return mNextActionID - 1;
	}

	public int GetNextUnitID()
	{
		mNextUnitID++;
		return mNextUnitID - 1;
	}

	public int GetNextRoomID()
	{
		mNextRoomID++;
		return mNextRoomID - 1;
	}

	/// <summary>
	/// The player, highlight and current room update every tick even while paused. Game time and Go
	/// tweens advance only when the state is RUNNING or ANIM_PAUSED, and total play time whenever
	/// the state is not PAUSED.
	/// </summary>
	public virtual void FixedUpdate()
	{
		float deltaTime = Time.fixedDeltaTime;
		Player.Update(deltaTime);
		mTileHighlight.Update(deltaTime);
		mCurrentRoom.DoUpdate(deltaTime);

		// While the map is open and not touched, momentum decays toward zero (halving in roughly a
		// third of a second) and keeps scrolling the map. This requires BuildMap to have created
		// mWorldMapGO.
		if (mWorldMapGO.activeInHierarchy && !FApp.HUD.PageWorldMap.TouchDown)
		{
			mMapScrollVector = Vector2.Lerp(mMapScrollVector, Vector2.zero, deltaTime * 2f);
			ScrollWorldMap(mMapScrollVector, true);
		}

		if (!Paused)
		{
			if (State != GameState.LOGIC_PAUSED)
			{
				mGametime += deltaTime;
				Go.instance.HandleFWorldUpdate(deltaTime);
				// One-shot: as soon as the player has control, the completion page is shown with
				// the name "100%" and the flag is cleared.
				if (HundredPercent && InputEnabled && Player.InputEnabled)
				{
					FApp.HUD.PageDungeonComplete.OverrideDungeonName = "100%";
					FApp.HUD.PushPage(FApp.HUD.PageDungeonComplete, true, false);
					FApp.SoundManager.PlaySoundSet("FanfareTheme");
					HundredPercent = false;
				}
			}
			FApp.PlayerStats.TotalGameTime += deltaTime;
		}

		UpdateEffects(deltaTime);

		// Without a tween, the camera moves 7 × deltaTime of the remaining distance each tick, 14%
		// with a 0.02 s step.
		if (mCameraTweening)
		{
			if (mCurrentRoom != null)
				mCurrentRoom.SyncUnitUINodes();
		}
		else
		{
			mCamera.transform.position = Vector3.Lerp(mCamera.transform.position, mCurrentCenterPoint, deltaTime * 7f);
		}
	}

	/// <summary>
	/// Iterates backward so RemoveAt does not skip entries; an effect's GameObject is destroyed on
	/// the first tick its animator stops playing.
	/// </summary>
	protected void UpdateEffects(float deltaTime)
	{
		for (int i = mActiveEffects.Count - 1; i >= 0; i--)
		{
			mActiveEffects[i].Update(deltaTime);
			if (!mActiveEffects[i].Animator.Playing)
			{
				Destroy(mActiveEffects[i].GO);
				mActiveEffects.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Zoom is clamped to [4, 10], so 9.5 plus 1 gives 10. It is ignored during tweens, and input
	/// is not re-evaluated here.
	/// </summary>
	public void TrySetCameraSizeDelta(float delta)
	{
		if (mCameraTweening)
			return;

		CameraOrthographicSize = Mathf.Clamp(CameraOrthographicSize + delta, cDefaultCameraOrthographicSize, cMaxCameraOrthographicSize);
		SyncCameraExtents(-1f);
	}

	/// <summary>
	/// After units move, re-targets the camera on the player unless a tween owns the camera.
	/// </summary>
	public virtual void LateUpdate()
	{
		if (!mCameraTweening)
			SetCameraPosition(false, null);
	}

	/// <summary>
	/// Both flags give PAUSED and logic alone gives LOGIC_PAUSED; animation alone and neither both
	/// give ANIM_PAUSED.
	/// </summary>
	public void Pause(bool logic = true, bool anims = true)
	{
		if (logic && anims)
			mState = GameState.PAUSED;
		else if (logic)
			mState = GameState.LOGIC_PAUSED;
		else
			mState = GameState.ANIM_PAUSED;
	}

	public void UnPause()
	{
		mState = GameState.RUNNING;
	}

	/// <summary>
	/// Taps count only with input on, not fully paused and a live player with AI. A handled tap
	/// clears the previous indicator, and mSilentMove is reset so the next target is shown.
	/// </summary>
	public virtual bool HandleWorldTap(Vector3 screenPos, bool force = false)
	{
		if (!InputEnabled || Paused)
			return false;
		if (Player == null || !Player.AliveAndWell || Player.AI == null)
			return false;

		mSilentMove = false;
		FUnitAIBase.InputResult result = Player.AI.HandleWorldTap(screenPos, true, force);
		if (result == FUnitAIBase.InputResult.Handled)
		{
			ClearMoveIndicator();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Holding works like tapping with different flags passed to the AI, and marks the move silent
	/// so its target tile is not highlighted.
	/// </summary>
	public virtual bool HandleWorldHold(Vector3 screenPos)
	{
		if (!InputEnabled || Paused)
			return false;
		if (Player == null || !Player.AliveAndWell || Player.AI == null)
			return false;

		mSilentMove = true;
		FUnitAIBase.InputResult result = Player.AI.HandleWorldTap(screenPos, false, false);
		if (result == FUnitAIBase.InputResult.Handled)
		{
			ClearMoveIndicator();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Clears the old indicator, then either consumes the silent flag and shows nothing, or moves
	/// the highlight unit onto the tile and plays its Spawn animation. Both cases report true.
	/// </summary>
	public bool SetMoveIndicator(FPoint2 point)
	{
		ClearMoveIndicator();
		if (mSilentMove)
		{
			mSilentMove = false;
			return true;
		}

		mPlayerCurrentMoveIndicator = GetTile(point);
		mTileHighlight.GO.transform.position = FPoint2Extensions.ToVector2(mPlayerCurrentMoveIndicator.Position);
		mTileHighlight.SyncTilePosition();
		mTileHighlight.SetVisible(true);
		mTileHighlight.PlayAnim("Spawn", false, null, true);
		return true;
	}

	/// <summary>
	/// Flashes the target unit until ClearMoveIndicator stops the routine.
	/// </summary>
	public bool SetMoveIndicator(FUnit unit)
	{
		ClearMoveIndicator();
		mPlayerCurrentUnitIndicator = unit;
		mPlayerCurrentUnitFlashRoutine = StartCoroutine(FlashCurrentUnit());
		return true;
	}

	/// <summary>
	/// Repeats 0.4 s flash cycles with no end; only StopCoroutine ends it.
	/// </summary>
	protected IEnumerator FlashCurrentUnit()
	{
		while (true)
			yield return StartCoroutine(DoFlashUnit(mPlayerCurrentUnitIndicator));
	}

	/// <summary>
	/// Spawns facing down, with the unit named after its proto, in the current room.
	/// </summary>
	public FRoom.SpawnUnitResult SpawnUnitAtPosition(string unitName, FPoint2 pos, out int unitID, bool force = false)
	{
		FProtoUnitStartData startData = new FProtoUnitStartData
		{
			Position = pos,
			Facing = FAnimEntry.AnimFacing.Down,
			ProtoUnit = unitName,
			Name = unitName
		};
		return CurrentRoom.SpawnUnit(startData, out unitID, force);
	}

	public void FlashUnit(FUnit unit)
	{
		StartCoroutine(DoFlashUnit(unit));
	}

	/// <summary>
	/// Waits out PAUSED and ANIM_PAUSED, then shows the unit's Vis sprite with the flash shader for
	/// 0.2 s and the default shader for 0.2 s. A unit without a GameObject or Vis child is skipped.
	/// </summary>
	protected IEnumerator DoFlashUnit(FUnit unit)
	{
		while (Paused || State == GameState.ANIM_PAUSED)
			yield return 0;

		if (unit == null || unit.GO == null)
			yield break;

		Transform vis = unit.GO.transform.Find("Vis");
		if (vis == null)
			yield break;

		Material mat = vis.GetComponent<SpriteRenderer>().material;
		mat.shader = mFlashShader;
		yield return new WaitForSeconds(0.2f);
		mat.shader = mDefaultShader;
		yield return new WaitForSeconds(0.2f);
	}

	public void ResetUnitShader(FUnit unit)
	{
		if (unit == null || unit.GO == null)
			return;

		Transform vis = unit.GO.transform.Find("Vis");
		if (vis == null)
			return;

		Material mat = vis.GetComponent<SpriteRenderer>().material;
		mat.shader = mDefaultShader;
	}

	/// <summary>
	/// A tile indicator takes precedence; only when none is set is the unit indicator cleared.
	/// Stopping its flash loop resets the shader on the unit's first child SpriteRenderer, since
	/// the loop may stop mid-flash.
	/// </summary>
	public void ClearMoveIndicator()
	{
		if (mPlayerCurrentMoveIndicator != null)
		{
			mPlayerCurrentMoveIndicator = null;
			mTileHighlight.SetVisible(false);
		}
		else if (mPlayerCurrentUnitIndicator != null && mPlayerCurrentUnitIndicator.GO != null)
		{
			if (mPlayerCurrentUnitFlashRoutine != null)
			{
				StopCoroutine(mPlayerCurrentUnitFlashRoutine);
				if (mPlayerCurrentUnitIndicator.GO != null)
					mPlayerCurrentUnitIndicator.GO.GetComponentInChildren<SpriteRenderer>().material.shader = Shader.Find("Sprites/Default");
				mPlayerCurrentUnitFlashRoutine = null;
			}
			mPlayerCurrentUnitIndicator = null;
		}
	}

	/// <summary>
	/// Called when a player move ends. It clears the indicator, notifies subscribers, then checks
	/// for a map exit on the current tile and otherwise for a room edge. Both checks are skipped
	/// while the camera is tweening.
	/// </summary>
	public void PlayerMoveComplete(bool playerInControl)
	{
		ClearMoveIndicator();
		if (mPlayerMoveCompleteAction != null)
			mPlayerMoveCompleteAction();

		if (mCameraTweening)
			return;

		FPoint2 playerPos = Player.TilePosition;
		FEntryData entry = mCurrentRoom.ProtoRoom.EntryDatas.FirstOrDefault(e => e.Position == playerPos);
		if (entry != null && FCoreUtil.Valid(entry.LeadsTo))
		{
			// LeadsTo has the form "Map.Entry"; "Cave.Door1" loads map Cave at entry point Door1.
			// Parts after the second are ignored.
			string[] parts = entry.LeadsTo.Split('.');
			if (parts.Length < 2)
			{
				FLog.UnityWarning("Entry " + entry.Name + "has LeadsTo property with incorrect formatting. Expected {Door Name}.{Target Unit Name} received : " + entry.LeadsTo, null);
			}
			else
			{
				string mapName = parts[0];
				string entryPoint = parts[1];
				FPlayerStartParams startParams = new FPlayerStartParams
				{
					EntryPoint = entryPoint,
					ShowChapterTitle = entry.ShowChapterTitle
				};
				TryWorldTransition(mapName, null, startParams);
				return;
			}
		}

		FRoom newRoom = null;
		FPoint2 newPlayerPos = FPoint2.zero;
		if (!CanTransitionToNewRoom(out newRoom, out newPlayerPos, default(FPoint2), true))
			return;

		// Edge transition: input off, actions stopped, an animated room change that saves only
		// when the player was in control, then a collision-free walk deeper into the new room.
		InputEnabled = false;
		Player.AI.StopActions();
		SetCurrentRoom(newRoom, playerInControl, true);
		ForceMovePlayerToPoint(newPlayerPos, false, null);
	}

	public void PlayerPositionChanged()
	{
	}

	/// <summary>
	/// Room grid Y grows downward: top is Y, bottom is Y + Height - 1, and leaving upward steps by
	/// (0, -1). Edges are probed left, right, top, bottom, and the first adjacent room found wins,
	/// so a corner prefers left or right. The returned point is two tiles past the edge. For a room
	/// at X 0 and 10 wide with the player at x 9, the probe is x 10 and the result x 11. A
	/// playerPos of (0, 0) equals the default and is replaced with the player's tile.
	/// </summary>
	public bool CanTransitionToNewRoom(out FRoom newRoom, out FPoint2 newPlayerPos, FPoint2 playerPos = default(FPoint2), bool requirePassableTerrain = true)
	{
		int top = mCurrentRoom.Y;
		int bottom = top + mCurrentRoom.Height - 1;
		int left = mCurrentRoom.X;
		int right = left + mCurrentRoom.Width - 1;

		if (playerPos == default(FPoint2))
			playerPos = Player.TilePosition;

		newPlayerPos = FPoint2.zero;
		newRoom = null;
		FPoint2 step = FPoint2.zero;

		if (playerPos.x == left)
		{
			step = new FPoint2(-1, 0);
			newPlayerPos = playerPos + step;
			newRoom = GetRoomFromPoint(newPlayerPos, requirePassableTerrain);
		}
		if (playerPos.x == right && newRoom == null)
		{
			step = new FPoint2(1, 0);
			newPlayerPos = playerPos + step;
			newRoom = GetRoomFromPoint(newPlayerPos, requirePassableTerrain);
		}
		if (playerPos.y == top && newRoom == null)
		{
			step = new FPoint2(0, -1);
			newPlayerPos = playerPos + step;
			newRoom = GetRoomFromPoint(newPlayerPos, requirePassableTerrain);
		}
		if (playerPos.y == bottom && newRoom == null)
		{
			step = new FPoint2(0, 1);
			newPlayerPos = playerPos + step;
			newRoom = GetRoomFromPoint(newPlayerPos, requirePassableTerrain);
		}

		newPlayerPos = newPlayerPos + step;
		return newRoom != null;
	}

	/// <summary>
	/// Same check for the player's own tile, discarding the target.
	/// </summary>
	public bool CanTransitionToNewRoom()
	{
		FPoint2 newPlayerPos = FPoint2.zero;
		FRoom newRoom = null;
		return CanTransitionToNewRoom(out newRoom, out newPlayerPos, default(FPoint2), true);
	}

	/// <summary>
	/// With checkCollision off, the player stops obstructing during the move and obstructs again on
	/// finish or failure, because the same callback is passed for both. The animation argument
	/// depends on whether the player has input.
	/// </summary>
	public void ForceMovePlayerToPoint(FPoint2 point, bool checkCollision = true, Action moveCompleteAction = null)
	{
		if (!checkCollision)
			Player.Obstructs = false;

		Action<FUnit> onFinished = unit =>
		{
			if (!checkCollision)
				Player.Obstructs = true;
			if (moveCompleteAction != null)
				moveCompleteAction();
		};

		Player.AI.DoMoveToPoint(point, 0, false, checkCollision, checkCollision, Player.InputEnabled ? null : "FAKE ANIMATION", -1f, null, onFinished, onFinished);
	}

	/// <summary>
	/// Locked doors and missing door or player units do nothing.
	/// </summary>
	public void TryDoorTransition(FUnit door)
	{
		if (Player == null || door == null || door.Locked)
			return;
		StartCoroutine(DoDoorTransition(door));
	}

	/// <summary>
	/// After 0.5 s walks the player onto the door's tile. DoorTransitionFinished re-enables input
	/// when that move completes and unsubscribes itself.
	/// </summary>
	protected IEnumerator DoDoorTransition(FUnit door)
	{
		InputEnabled = false;
		yield return new WaitForSeconds(0.5f);
		PlayerMoveCompleteAction += DoorTransitionFinished;
		ForceMovePlayerToPoint(door.TilePosition, true, null);
	}

	protected void DoorTransitionFinished()
	{
		InputEnabled = true;
		PlayerPositionChanged();
		PlayerMoveCompleteAction -= DoorTransitionFinished;
	}

	/// <summary>
	/// Boss bar values are one less than actual: a boss with 10 of 10 HP shows 9 of 9. The name
	/// comes from the localization key &lt;proto&gt;.Name.
	/// </summary>
	public void BeginBossEncounter(FUnit boss)
	{
		FApp.HUD.PageLegendWorld.ShowBossHealth(true);
		if (boss != null)
		{
			FApp.HUD.PageLegendWorld.SetBossName(FLoc.GetString(boss.ProtoUnit.Name + ".Name", false));
			FApp.HUD.PageLegendWorld.SetBossHealth(boss.HP - 1, boss.ProtoUnit.Health - 1);
		}
		FApp.SoundManager.PlayMusic("BossTheme", 0.25f, 0.25f, true, 0f);
		mBossEncounter = true;
	}

	/// <summary>
	/// A win completes the room's encounter, fades the music, plays a fanfare and schedules level
	/// music 6 s later; a loss restores level music at once. Either way the boss flag is cleared.
	/// </summary>
	public void EndBossEncounter(bool win)
	{
		FApp.HUD.PageLegendWorld.ShowBossHealth(false);
		if (win)
		{
			mCurrentRoom.CompleteEnemyEncounter();
			FApp.SoundManager.FadeOutMusic(0.25f);
			FApp.SoundManager.PlaySoundSet("FanfareTheme");
			FGameUtil.DelayExecute(6f, CompleteBossEncounterWin);
		}
		else
		{
			PlayLevelMusic(0f);
		}
		mBossEncounter = false;
	}

	/// <summary>
	/// Scheduled by a won EndBossEncounter through FGameUtil.DelayExecute.
	/// </summary>
	protected void CompleteBossEncounterWin()
	{
		// A boss fight begun in the meantime keeps its music.
		if (!mBossEncounter)
			PlayLevelMusic(0f);
	}

	/// <summary>
	/// Returns the first room, in list order, that contains the point and whose tile there is
	/// passable, or just contains it when passability is not required. Null rooms are logged and
	/// skipped.
	/// </summary>
	protected FRoom GetRoomFromPoint(FPoint2 point, bool requirePassableTerrain = true)
	{
		for (int i = 0; i < mRooms.Count; i++)
		{
			FRoom room = mRooms[i];
			if (room == null)
			{
				FLog.Error("Room is null in GetRoomFromPoint!!!", false, null);
			}
			else if (room.ContainsFPoint(point))
			{
				if (room.GetTile(point).TerrainPassable || !requirePassableTerrain)
					return room;
			}
		}
		return null;
	}

	/// <summary>
	/// Limits the search to 12 tiles left and right and 8 up and down of the start (25 by 17
	/// tiles), clamped to the current room. The result path and pather state are cleared on each
	/// call, so ignored units apply to this search only.
	/// </summary>
	public FPather.PathResult FindPath(FUnit unit, FPoint2 startPosition, FUnit targetUnit, FPoint2 goalPosition, int range, List<int> ignoreUnits, FPath resultPath, bool singleAxis, bool checkUnits = true)
	{
		FPoint2 searchMin = mCurrentRoom.ClampPoint(startPosition - new FPoint2(12, 8));
		FPoint2 searchMax = mCurrentRoom.ClampPoint(startPosition + new FPoint2(12, 8));

		resultPath.Clear();
		mPather.CleanUp();
		if (ignoreUnits != null)
			mPather.AddIgnoreUnits(ignoreUnits, false);

		FPather.PathResult result = mPather.FindPath(startPosition, goalPosition, unit, targetUnit, resultPath, range, false, searchMin, searchMax, singleAxis, checkUnits);
		return result;
	}

	/// <summary>
	/// Unknown map names are ignored; this check needs an exact key match, unlike Init's
	/// case-insensitive lookup.
	/// </summary>
	public void TryWorldTransition(string mapName, FUnit door = null, FPlayerStartParams startParams = null)
	{
		if (!FApp.WorldManager.ProtoWorlds.ContainsKey(mapName))
			return;
		StartCoroutine(DoWorldTransition(mapName, door, startParams));
	}

	/// <summary>
	/// Saves, locks input, optionally walks to the door and fades out. A different map is destroyed
	/// and rebuilt through Init. The same map instead picks the target room with the same rules as
	/// LoadMap (last match wins), teleports the player there and fades back in; if no room matches,
	/// the coroutine stops at that point.
	/// </summary>
	protected IEnumerator DoWorldTransition(string mapName, FUnit door, FPlayerStartParams startParams = null)
	{
		FApp.PlayerStats.SavePlayerState(mCurrentRoom, true);
		InputEnabled = false;
		if (door != null)
			Player.AI.DoMoveToPoint(door, 0, false);

		FApp.HUD.PageLegendWorld.DimWorld(1f, 0.5f);
		yield return new WaitForSeconds(0.5f);

		if (mapName != ProtoWorld.Name)
		{
			FApp.DestroyWorld(false);
			FPluginRelay.Instance.StartCoroutine(Init(mapName, startParams));
		}
		else
		{
			mStartParams = startParams;
			FPoint2 startPoint = FPoint2.invalid;
			FRoom newRoom = null;

			for (int i = 0; i < Rooms.Count; i++)
			{
				FRoom room = Rooms[i];
				if (startParams != null && !string.IsNullOrEmpty(startParams.EntryPoint))
				{
					FEntryData entry = room.ProtoRoom.EntryDatas.FirstOrDefault(e => e.Name == startParams.EntryPoint);
					if (entry != null)
					{
						newRoom = room;
						startPoint = entry.Position;
					}
				}
				else if (FCoreUtil.Valid(FApp.PlayerStats.CurrentRoom) && FApp.PlayerStats.CurrentWorld == ProtoWorld.Name && room.ProtoRoom.Name == FApp.PlayerStats.CurrentRoom)
				{
					newRoom = room;
					startPoint = room.GetEntrance(room.EntranceUsed);
				}
			}

			if (newRoom == null)
				yield break;

			if (newRoom != mCurrentRoom)
				ForceChangeCurrentRoom(newRoom, false);

			Player.SetTilePosition(startPoint, true);
			mCurrentRoom.PlayerEntranceComplete();
			PlayStartSound();
			FApp.HUD.PageLegendWorld.DimWorld(0f, 0.5f);
			Player.AI.StopActions();
			yield return new WaitForSeconds(0.5f);
			InputEnabled = true;
		}
	}

	public bool HasDialogue(FUnit unit)
	{
		FDialogueLine line = FApp.DialogManager.GetDialogLine(ProtoWorld.Name, unit.ProtoUnit.Name, 0);
		return line != null;
	}

	public bool HasDialogue(string dialogueName)
	{
		FDialogueLine line = FApp.DialogManager.GetDialogLine(ProtoWorld.Name, dialogueName, 0);
		return line != null;
	}

	public void TryShowDialogue(FUnit unit)
	{
		TryShowDialogue(ProtoWorld.Name, unit.ProtoUnit.Name, unit);
	}

	/// <summary>
	/// Places the dialogue on the half of the view away from the player: a player at viewport
	/// height 0.5 or above gets it at the bottom. unitTarget falls back to the player.
	/// </summary>
	public void TryShowDialogue(string world, string unit, FUnit unitTarget = null)
	{
		FDialogueLine[] lines = FApp.DialogManager.GetDialogLines(world, unit, true);
		if (lines == null)
			return;

		FPageLegendWorld.DialoguePlacement placement = mCamera.WorldToViewportPoint(Player.Position).y >= 0.5f
			? FPageLegendWorld.DialoguePlacement.BOTTOM
			: FPageLegendWorld.DialoguePlacement.TOP;
		FApp.HUD.PageLegendWorld.DisplayDialogue(lines, unitTarget ?? Player, placement);
	}

	/// <summary>
	/// Builds a one-off effect sprite under parent, at a world or local position, and plays its
	/// "Play" animation. The effect is added to mActiveEffects, where UpdateEffects advances it and
	/// destroys it when it stops. A missing anim def logs a warning; a missing "Play" type returns
	/// silently.
	/// </summary>
	public void SpawnEffect(string animDefName, Transform parent, Vector2 position, int sortingOrder = 200, bool positionIsRelative = false)
	{
		FAnimDef animDef = FAnimDefManager.GetAnimDef(animDefName);
		if (animDef == null)
		{
			FLog.UnityWarning("No anim def for visual layer '" + animDefName + "' found.", null);
			return;
		}

		int playAnimID = FAnimDefManager.GetAnimTypeID("Play");
		if (playAnimID < 0)
			return;

		GameObject effectGO = new GameObject(ProtoWorld.Name + "_EffectAnim_" + animDefName);
		FUtil.GetOrCreateComponent<SpriteRenderer>(effectGO).sortingLayerName = "Foreground";
		effectGO.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
		effectGO.transform.parent = parent;
		if (positionIsRelative)
			effectGO.transform.localPosition = position;
		else
			effectGO.transform.position = position;
		effectGO.transform.localEulerAngles = Vector3.zero;
		effectGO.transform.SetAsFirstSibling();

		FAnimationController controller = new FAnimationController(animDefName, animDef, effectGO);
		controller.SetFacing(FAnimEntry.AnimFacing.Down, false);
		controller.PlayAnim(playAnimID, false, null, false, true);
		mActiveEffects.Add(controller);
	}

	/// <summary>
	/// Effects from this overload are parented to the world object.
	/// </summary>
	public void SpawnEffect(string animDefName, Vector2 position, int sortingOrder = 200)
	{
		SpawnEffect(animDefName, transform, position, sortingOrder, false);
	}

	/// <summary>
	/// Parented to the unit so it moves with it; the start point is the unit's world position plus
	/// offset.
	/// </summary>
	public void SpawnEffect(string animDefName, FUnit unit, Vector2 offset = default(Vector2), int sortingOrder = 200)
	{
		SpawnEffect(animDefName, unit.GO.transform, (Vector2)unit.Position + offset, sortingOrder, false);
	}

	/// <summary>
	/// Like SpawnEffect but parented to the current room at its origin, playing animName, and not
	/// added to mActiveEffects. The caller gets the controller and must drive and remove it.
	/// </summary>
	public FAnimationController SpawnDiscreteAnimation(string animDefName, int sortingOrder = 200, string animName = "Play")
	{
		FAnimDef animDef = FAnimDefManager.GetAnimDef(animDefName);
		if (animDef == null)
		{
			FLog.UnityWarning("No anim def for visual layer '" + animDefName + "' found.", null);
			return null;
		}

		int animID = FAnimDefManager.GetAnimTypeID(animName);
		if (animID < 0)
			return null;

		GameObject effectGO = new GameObject(ProtoWorld.Name + "_EffectAnim_" + animDefName);
		FUtil.GetOrCreateComponent<SpriteRenderer>(effectGO).sortingLayerName = "Foreground";
		effectGO.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
		effectGO.transform.parent = mCurrentRoom.transform;
		effectGO.transform.localEulerAngles = Vector3.zero;
		effectGO.transform.SetAsFirstSibling();

		FAnimationController controller = new FAnimationController(animDefName, animDef, effectGO);
		controller.SetFacing(FAnimEntry.AnimFacing.Down, false);
		controller.PlayAnim(animID, true, null, false, true);
		return controller;
	}

	/// <summary>
	/// Queues a reveal and starts the reveal sequence unless one is already running; requests made
	/// meanwhile wait in the queue.
	/// </summary>
	public void TryTriggerReveal(FUnit door, string messageToSend = "Trigger")
	{
		if (door == null)
			return;

		mTriggerReveals.Add(new FUnitTriggerRevealDesc { Unit = door, Message = messageToSend });
		if (mTriggerRevealRoutine == null)
			mTriggerRevealRoutine = StartCoroutine(DoTriggerReveal());
	}

	/// <summary>
	/// Reveal sequence. It locks input and camera, pauses logic, plays SecretGet and waits one
	/// transition. Then it handles the queued reveals grouped by room. Afterwards it returns to the
	/// starting room if needed, zooms back onto the player, drops the handled requests and starts
	/// again when more are queued.
	/// </summary>
	protected IEnumerator DoTriggerReveal()
	{
		if (!Player.AliveAndWell)
			yield break;

		mCameraTweening = true;
		mInputEnabled = false;
		Pause(true, false);
		PlaySecretGet(false);
		yield return new WaitForSeconds(cRoomTransitionTime);

		FRoom currentRoom = mCurrentRoom;
		IGrouping<FRoom, FUnitTriggerRevealDesc>[] triggerGroups = mTriggerReveals.GroupBy(r => r.Unit.Room).ToArray();
		// Requests that come in while the sequence plays stay queued for the next one.
		int revealCount = mTriggerReveals.Count;
		// One message object is reused; its recipient and message are overwritten for each unit,
		// and Data stays "NoReveal".
		FUnitMessage unitMsg = new FUnitMessage { SenderID = 0, Data = "NoReveal" };

		for (int i = 0; i < triggerGroups.Length; i++)
		{
			// The camera targets the average position of the group's units: units at (2, 3) and
			// (4, 5) give (3, 4).
			Vector2 averagePos = triggerGroups[i].Aggregate(Vector2.zero, (pos, reveal) => pos + (Vector2)reveal.Unit.Position) / triggerGroups[i].Count();

			// Reveals in another room: fade out, unpause just long enough to update that room with
			// zero time, switch to it without saving and fade in. Then pan at default zoom, send
			// the messages, and after 1.5 s clear pending units and mark the room for saving.
			if (triggerGroups[i].Key != mCurrentRoom)
			{
				FApp.HUD.PageLegendWorld.DimWorld(1f, 0.5f);
				yield return new WaitForSeconds(0.5f);

				FRoom nextRoom = triggerGroups[i].Key;
				UnPause();
				nextRoom.DoUpdate(0f);
				Pause(true, false);
				SetCurrentRoom(nextRoom, false, false);
				FApp.HUD.PageLegendWorld.DimWorld(0f, 0.5f);
				yield return new WaitForSeconds(0.5f);

				MoveCameraToPosition(averagePos, cDefaultCameraOrthographicSize, null);
				yield return new WaitForSeconds(cRoomTransitionTime);

				foreach (FUnitTriggerRevealDesc reveal in triggerGroups[i])
				{
					unitMsg.RecipientID = reveal.Unit.ID;
					unitMsg.Message = reveal.Message;
					reveal.Unit.ProcessMessage(unitMsg);
				}
				FApp.SoundManager.PlaySoundSet("UISuccess");
				yield return new WaitForSeconds(1.5f);

				triggerGroups[i].Key.RemovePendingUnits();
				FApp.PlayerStats.AddPendingSaveRoom(triggerGroups[i].Key);
			}
			else
			{
				// Reveals in the current room zoom in to size 3 instead of changing rooms.
				MoveCameraToPosition(averagePos, 3f, null);
				yield return new WaitForSeconds(cRoomTransitionTime);

				foreach (FUnitTriggerRevealDesc reveal in triggerGroups[i])
				{
					unitMsg.RecipientID = reveal.Unit.ID;
					unitMsg.Message = reveal.Message;
					reveal.Unit.ProcessMessage(unitMsg);
				}
				FApp.SoundManager.PlaySoundSet("UISuccess");
				yield return new WaitForSeconds(cRoomTransitionTime);
			}
		}

		if (mCurrentRoom != currentRoom)
		{
			FApp.HUD.PageLegendWorld.DimWorld(1f, 0.5f);
			yield return new WaitForSeconds(0.5f);
			SetCurrentRoom(currentRoom, false, false);
			FApp.HUD.PageLegendWorld.DimWorld(0f, 0.5f);
			yield return new WaitForSeconds(0.5f);
		}

		// mCameraTweening is still true from the start, so CameraMoveComplete re-enables input
		// (outside boss rooms) when this zoom ends.
		MoveCameraToPosition(Player.Position, cDefaultCameraOrthographicSize, CameraMoveComplete);
		mTriggerReveals.RemoveRange(0, revealCount);
		// Cleared before the final wait, so a request during that wait starts its own run; the
		// null check below then avoids starting a second one.
		mTriggerRevealRoutine = null;
		yield return new WaitForSeconds(cRoomTransitionTime);
		UnPause();
		if (mTriggerRevealRoutine == null && mTriggerReveals.Count > 0)
			mTriggerRevealRoutine = StartCoroutine(DoTriggerReveal());
	}

	/// <summary>
	/// Extents are computed for the target size first, so the clamped centre fits the view after
	/// the zoom. Position and size tween together over 0.75 s, and onComplete is attached to the
	/// size tween. mCameraTweening is not set here; callers set it.
	/// </summary>
	public void MoveCameraToPosition(Vector3 pos, float orthoSize = cDefaultCameraOrthographicSize, Action<AbstractGoTween> onComplete = null)
	{
		SyncCameraExtents(orthoSize);
		mCurrentCenterPoint = GetClampedCameraPos(pos);
		Go.killAllAbstractTweensWithTarget(mCamera.transform);
		Go.to(mCamera.transform, cRoomTransitionTime, new GoTweenConfig().position(mCurrentCenterPoint, false).setEaseType(GoEaseType.QuadInOut));
		Go.to(this, cRoomTransitionTime, new GoTweenConfig().floatProp("CameraOrthographicSize", orthoSize, false).setEaseType(GoEaseType.QuadInOut).onComplete(onComplete));
	}

	/// <summary>
	/// Zooms to size 3, closer than the default, and marks the camera as tweening until ZoomOut
	/// clears it.
	/// </summary>
	public void ZoomInToPosition(Vector3 pos, Action<AbstractGoTween> onComplete = null)
	{
		mCameraTweening = true;
		MoveCameraToPosition(pos, 3f, onComplete);
	}

	/// <summary>
	/// Returns to the default size over the player and clears the tweening flag when done; input is
	/// not changed.
	/// </summary>
	public void ZoomOut()
	{
		MoveCameraToPosition(Player.Position, cDefaultCameraOrthographicSize, tween =>
		{
			mCameraTweening = false;
		});
	}

	/// <summary>
	/// Plays the loot fanfare for a proto by name; an unknown proto does nothing.
	/// </summary>
	public void TryFanfareLootReveal(string protoName, Action fanfareCompleteAction = null)
	{
		FProtoUnit proto = FApp.ProtoUnitManager.GetProtoUnit(protoName, true);
		if (proto == null)
			return;
		StartCoroutine(DoFanfareLootReveal(proto, fanfareCompleteAction));
	}

	/// <summary>
	/// Pauses logic, queues the fanfare animations and zooms onto the player. After 0.5 s a loot
	/// unit pops up 1.25 units above the player, then holds for 1.25 s. Then comes the zoom out,
	/// the loot shrinks and is removed, and the fanfare loop ends. State is unpaused only when no
	/// dialogue is on screen; input always comes back and the callback runs last.
	/// </summary>
	protected IEnumerator DoFanfareLootReveal(FProtoUnit proto, Action fanfareCompleteAction = null)
	{
		Pause(true, false);
		InputEnabled = false;
		Player.AI.StopActions();
		Player.PlayAnim("Fanfare_Intro", false, null, true);
		Player.QueueAnim("Fanfare_Idle", true);
		Player.QueueAnim("Fanfare_Outro", false);
		Player.QueueAnim("Idle", true);

		if (proto.IsTag("PlaySecretGet"))
			PlaySecretGet(true);
		else
			FApp.SoundManager.PlaySoundSet("UISuccess");

		ZoomInToPosition(Player.Position, null);
		yield return new WaitForSeconds(0.5f);

		FProtoUnitStartData tilePUSD = new FProtoUnitStartData();
		tilePUSD.Name = "LootReveal";
		tilePUSD.ProtoUnit = proto.Name;
		tilePUSD.Position = Player.TilePosition;
		tilePUSD.IsFanfareReveal = true;

		FUnit reveal = new FUnit(mCurrentRoom, tilePUSD, GetNextUnitID());
		reveal.Create(mCurrentRoom.gameObject);
		reveal.SetAI(string.Empty);
		// Added straight to the room's unit list so that RemoveUnit below finds and removes it.
		mCurrentRoom.Units.Add(reveal);
		reveal.SetSortingOrder(120);
		reveal.GO.transform.position = Player.Position + Vector3.up * 1.25f;
		reveal.GO.transform.localScale = Vector3.zero;
		Go.to(reveal.GO.transform, 0.25f, new GoTweenConfig().scale(1f, false).setEaseType(GoEaseType.BackOut));
		yield return new WaitForSeconds(1.25f);

		// This proto also shows the dungeon complete page, and the sequence waits until something
		// fully unpauses the game.
		if (proto.Name == "Eggo")
		{
			FApp.HUD.PushPage(FApp.HUD.PageDungeonComplete, true, false);
			while (Paused)
				yield return 0;
		}

		yield return new WaitForSeconds(1f);
		ZoomOut();

		float shortWait = 0.375f;
		Go.to(reveal.GO.transform, shortWait, new GoTweenConfig().scale(0f, false).setEaseType(GoEaseType.BackIn));
		yield return new WaitForSeconds(shortWait);

		RemoveUnit(reveal, 0f);
		Player.AnimController.EndCurrentLoop();
		yield return new WaitForSeconds(shortWait);

		if (!FApp.HUD.PageLegendWorld.DialogueOnScreen)
			UnPause();
		InputEnabled = true;
		if (fanfareCompleteAction != null)
			fanfareCompleteAction();
	}

	public void HackWinPrototype()
	{
		StartCoroutine(DoHackWinPrototype());
	}

	/// <summary>
	/// Waits for input to come back, giving up after about 2 s of frame time, then plays the
	/// fanfare animations and sound.
	/// </summary>
	protected IEnumerator DoHackWinPrototype()
	{
		float waitTime = 2f;
		while (waitTime > 0f && !InputEnabled)
		{
			waitTime -= Time.deltaTime;
			yield return 0;
		}

		Player.PlayAnim("Fanfare_Intro", false, null, true);
		Player.QueueAnim("Fanfare_Idle", false);
		Player.QueueAnim("Fanfare_Outro", false);
		FApp.SoundManager.PlaySoundSet("UISuccess");
	}

	public void HackDoEnding()
	{
		StartCoroutine(DoHackDoEnding());
	}

	/// <summary>
	/// After the same wait, locks input and pans the camera 6 units up over 6 s while fading to
	/// black over 4 s, then loads BasementEnding.
	/// </summary>
	protected IEnumerator DoHackDoEnding()
	{
		float waitTime = 2f;
		while (waitTime > 0f && !InputEnabled)
		{
			waitTime -= Time.deltaTime;
			yield return 0;
		}

		InputEnabled = false;
		Player.EnableInput(false);
		mCameraTweening = true;
		FApp.SoundManager.PlaySoundSet("FanfareTheme");
		Go.to(mCamera.transform, 6f, new GoTweenConfig().position(mCamera.transform.position + Vector3.up * 6f, false).setEaseType(GoEaseType.QuadInOut));
		FApp.HUD.PageLegendWorld.DimWorld(1f, 4f);
		yield return new WaitForSeconds(6f);

		FApp.DestroyWorld(false);
		FPluginRelay.Instance.StartCoroutine(Init("BasementEnding", null));
	}

	/// <summary>
	/// Collects non-trigger colliders in the circle that resolve to units by GameObject name; the
	/// lookup goes through FApp.World. The list is cleared first, and the count returned is the
	/// number of units found.
	/// </summary>
	public int GetUnitsByCircleCast(Vector2 pos, float radius, List<FUnit> unitsHit)
	{
		int hitCount = Physics2D.OverlapCircleNonAlloc(pos, radius, mCollidersHit);
		unitsHit.Clear();
		for (int i = 0; i < hitCount; i++)
		{
			Collider2D collider = mCollidersHit[i];
			if (collider.isTrigger)
				continue;

			FUnit unit = FApp.World.GetUnitFromGO(collider.gameObject);
			if (unit == null)
				continue;
			unitsHit.Add(unit);
		}
		return unitsHit.Count;
	}

	/// <summary>
	/// Same as the unit cast but resolves tiles by name; trigger colliders are kept when
	/// onlyObstructing is false.
	/// </summary>
	public int GetTilesByCircleCast(Vector2 pos, float radius, List<FTile> tilesHit, bool onlyObstructing = true)
	{
		int hitCount = Physics2D.OverlapCircleNonAlloc(pos, radius, mCollidersHit);
		tilesHit.Clear();
		for (int i = 0; i < hitCount; i++)
		{
			Collider2D collider = mCollidersHit[i];
			if (collider.isTrigger && onlyObstructing)
				continue;

			FTile tile = FApp.World.GetTileFromGO(collider.gameObject);
			if (tile == null)
				continue;
			tilesHit.Add(tile);
		}
		return tilesHit.Count;
	}

	/// <summary>
	/// Half-covers the world, or clears the cover; it does nothing before a current room exists.
	/// </summary>
	public void DimWorld(bool dim)
	{
		if (mCurrentRoom == null)
			return;
		SetCoverAlpha(dim ? 0.5f : 0f);
	}

	/// <summary>
	/// Sets the black cover to the given alpha, hides it entirely at 0 and fades the render stage
	/// inversely: 0.5 leaves the stage at half alpha, 1 hides it.
	/// </summary>
	public void SetCoverAlpha(float alpha)
	{
		if (mCover == null)
			return;

		mCover.color = new Color(0f, 0f, 0f, alpha);
		mCover.gameObject.SetActive(alpha > 0f);
		if (mRenderStage != null)
			mRenderStage.Alpha = 1f - alpha;
	}

	/// <summary>
	/// Tints the highlight, the player, the room's tiles and each room unit; force is passed only
	/// to the room units.
	/// </summary>
	public void TintWorld(Color color, bool force = false)
	{
		mTileHighlight.SetColor(color, false, false, 0.2f);
		Player.SetColor(color, false, false, 0.2f);
		mCurrentRoom.SetAllTileColor(color);
		for (int i = 0; i < mCurrentRoom.Units.Count; i++)
		{
			FUnit unit = mCurrentRoom.Units[i];
			unit.SetColor(color, false, force, 0.2f);
		}
	}

	/// <summary>
	/// Red text at the screen position of a world point. It rises 125 units and fades over 1 s
	/// while flashing from white to red in the first 0.25 s, then removes and cleans up its holder.
	/// The holder is tracked so camera motion keeps it in place.
	/// </summary>
	public void SpawnFlyOffText(string text, Vector3 position, Vector2? offset = null)
	{
		if (RenderStage == null)
			return;

		if (!offset.HasValue)
			offset = Vector2.zero;

		FNode holderNode = new FNode("FlyoffText_" + mFlyoffTexts.Count);
		holderNode.SetParent(RenderStage);

		FLabel label = new FLabel("DefaultStyle", text, 32f, false, true, false);
		label.Color = Color.red;
		label.SetParent(holderNode);

		Vector2 screenPos = GetScreenPosition(position);
		holderNode.DockInside(RenderStage, FNode.InnerDock.Center, 96f, 64f, screenPos);
		label.DockInside(holderNode, FNode.InnerDock.Center, 96f, 64f, offset.Value);

		FEntityActionSpawn tweens = new FEntityActionSpawn(new FEntityAction[]
		{
			new FEntityActionTweenPropertyToFloat(1f, "y", label.y + 125f, GoEaseType.Linear),
			new FEntityActionTweenPropertyToFloat(1f, "Alpha", 0f, GoEaseType.CircIn),
			new FEntityActionTweenPropertyToColor(0.25f, "Color", Color.white, Color.red, GoEaseType.CircIn)
		});
		FEntityActionSequence sequence = new FEntityActionSequence(new FEntityAction[]
		{
			tweens,
			new FEntityActionCallMethod(() =>
			{
				mFlyoffTexts.Remove(holderNode);
				FNode.Cleanup(holderNode);
			}, false)
		});
		label.AddAction(sequence);
		mFlyoffTexts.Add(holderNode);
	}

	/// <summary>
	/// Moves a node by the screen distance between the old and new camera positions, both measured
	/// with the current camera. If the camera moved 1 unit right, the old point lies left of
	/// centre, so the node shifts left and stays over the world.
	/// </summary>
	protected void UpdateUINodePosition(FNode node, Vector3 startPos, Vector3 currPos)
	{
		Vector3 startScreen = GetScreenPosition(startPos);
		Vector3 currScreen = GetScreenPosition(currPos);
		Vector3 delta = startScreen - currScreen;
		node.x += delta.x;
		node.y += delta.y;
	}

	/// <summary>
	/// Steps the map scale down by ScaleInterval within the scale limits and reclamps the position.
	/// It returns false when the scale would not change; with BuildMap's limits of 1 and 1, the
	/// only reachable scale is 1.
	/// </summary>
	public bool WorldMapZoomOut()
	{
		if (mWorldMapGO == null || mWorldMapParams == null)
			return false;

		float scale = Mathf.Clamp(mWorldMapGO.transform.localScale.x - mWorldMapParams.ScaleInterval, mWorldMapParams.MinScale, mWorldMapParams.MaxScale);
		if (Mathf.Approximately(scale, mWorldMapGO.transform.localScale.x))
			return false;

		mWorldMapGO.transform.localScale = Vector3.one * scale;
		SetWorldMapBounds();
		SetWorldMapPosition(mWorldMapGO.transform.position);
		return true;
	}

	public bool WorldMapZoomIn()
	{
		if (mWorldMapGO == null || mWorldMapParams == null)
			return false;

		float scale = Mathf.Clamp(mWorldMapGO.transform.localScale.x + mWorldMapParams.ScaleInterval, mWorldMapParams.MinScale, mWorldMapParams.MaxScale);
		if (Mathf.Approximately(scale, mWorldMapGO.transform.localScale.x))
			return false;

		mWorldMapGO.transform.localScale = Vector3.one * scale;
		SetWorldMapBounds();
		SetWorldMapPosition(mWorldMapGO.transform.localPosition);
		return true;
	}

	/// <summary>
	/// The holder's children are centred on its origin, so this is the range the holder may slide
	/// while keeping the map covering the view. A map 30 wide with a half view of 6 gives -9 to 9.
	/// A map 8 wide gives 2 to 2, shifted by 2 to 0, so a narrow map stays centred.
	/// </summary>
	protected void SetWorldMapBounds()
	{
		if (mWorldMapParams == null)
			return;

		float mapWidth = mWorldMapParams.Width;
		float mapHeight = mWorldMapParams.Height;
		float halfHeight = CameraOrthographicSize;
		// Uses Unity's Screen size here, whereas SyncCameraExtents uses Futile.Screen.
		float halfWidth = halfHeight * Screen.width / Screen.height * mCamera.rect.width;

		float minX = halfWidth - mapWidth / 2f;
		float minY = halfHeight - mapHeight / 2f;
		float maxX = Mathf.Max(minX, mapWidth / 2f - halfWidth);
		float maxY = Mathf.Max(minY, mapHeight / 2f - halfHeight);

		if (mapWidth < halfWidth * 2f)
		{
			minX -= (halfWidth * 2f - mapWidth) / 2f;
			maxX -= (halfWidth * 2f - mapWidth) / 2f;
		}
		if (mapHeight < halfHeight * 2f)
		{
			minY -= (halfHeight * 2f - mapHeight) / 2f;
			maxY -= (halfHeight * 2f - mapHeight) / 2f;
		}

		mWorldMapParams.Bounds = Rect.MinMaxRect(minX, minY, maxX, maxY);
	}

	/// <summary>
	/// Covers the world fully, shows the map and places the player arrow at the player's position
	/// divided by 4. It scrolls the map to bring the arrow toward the view centre and swaps the
	/// arrow head for the current character. Old markers are rebuilt, so quest markers and lock
	/// blockers reflect current progress; the world stage is then hidden.
	/// </summary>
	public void ShowMap()
	{
		SetCoverAlpha(1f);
		mMapScrollVector = Vector2.zero;
		mWorldMapGO.SetActive(true);

		Transform worldMap = mWorldMapGO.transform.Find(ProtoWorld.Name);
		if (worldMap != null)
		{
			Go.killAllAbstractTweensWithTarget(mMapArrow);
			mMapArrow.parent = worldMap;
			mMapArrow.localPosition = (Player.Position + new Vector3(0.5f, 0.5f)) / 4f;

			Vector3 arrowPos = mMapArrow.position;
			arrowPos = mCamera.transform.InverseTransformPoint(arrowPos);
			ScrollWorldMap(-arrowPos, false);

			mMapArrow.localScale = Vector3.zero;
			Go.to(mMapArrow, 0.5f, new GoTweenConfig().scale(1f, false).setEaseType(GoEaseType.BackOut));
			mMapArrow.GetComponentInChildren<SpriteRenderer>().sprite = Resources.Load<Sprite>(string.Format("Prefabs/UI/{0}_Head", FApp.PlayerStats.CurrentCharacter));
		}

		if (mMapMarkerParent == null)
		{
			mMapMarkerParent = mWorldMapGO.transform.Find("MapMarkersParent");
			if (mMapMarkerParent == null)
			{
				mMapMarkerParent = new GameObject("MapMarkersParent").transform;
				mMapMarkerParent.SetParent(mWorldMapGO.transform);
				mMapMarkerParent.localPosition = Vector3.zero;
			}
		}

		// Walks backward while destroying, and detaches each marker at once because Destroy only
		// takes effect at the end of the frame.
		for (int i = mMapMarkerParent.childCount - 1; i >= 0; i--)
		{
			Transform marker = mMapMarkerParent.GetChild(i);
			Destroy(marker.gameObject);
			marker.parent = null;
		}

		// Room pieces are shown or hidden by visit state only when the holder has exactly two
		// children.
		if (mWorldMapGO.transform.childCount == 2)
		{
			for (int i = 0; i < Rooms.Count; i++)
			{
				FRoom room = Rooms[i];
				Transform roomMap = mWorldMapGO.transform.Find(ProtoWorld.Name + "/" + room.Name);
				if (roomMap != null)
					roomMap.gameObject.SetActive(room.State != FRoom.RoomStates.Unvisited);
			}
		}

		for (int i = 0; i < FApp.PlayerStats.CurrentQuests.Count; i++)
		{
			int questID = FApp.PlayerStats.CurrentQuests[i];
			FProtoQuest quest = FApp.ProtoQuestManager.GetProtoQuestByDBID(questID);
			if (quest == null || quest.Reminders == null)
				continue;

			foreach (QuestReminder reminder in quest.Reminders)
			{
				if (!FCoreUtil.Valid(reminder.MapMarker))
					continue;
				if (!reminder.MapMarkerRevealed)
					continue;

				FMapMarker mapMarker = FApp.MapMarkerManager.GetMapMarker(reminder.MapMarker);
				if (mapMarker == null)
					continue;

				PlaceMapmarker(mapMarker.Name, mapMarker.Icon, mapMarker.Map, mapMarker.Position, true);
			}
		}

		// A lock marker is considered for each MapBlocker in the pack. It is shown when its room
		// was visited (or is the current room) or the pack is WorldMap, its spawn requirements
		// pass, and the unit is alive. Aliveness is checked on the live unit in the current room
		// and from the saved stats elsewhere.
		List<FProtoWorld> packWorlds = new List<FProtoWorld>();
		packWorlds.AddRange(FApp.WorldManager.ProtoWorlds.Values.Where(world => world.MapPack == ProtoWorld.MapPack));
		bool isWorldMapPack = ProtoWorld.MapPack == "WorldMap";

		for (int i = 0; i < packWorlds.Count; i++)
		{
			FProtoWorld packWorld = packWorlds[i];
			List<FProtoUnitStartData> blockers = packWorld.GetStartDatasWithTag("MapBlocker");
			for (int j = 0; j < blockers.Count; j++)
			{
				FProtoUnitStartData blocker = blockers[j];
				bool visited = FApp.PlayerStats.HasVisitedRoom(FApp.PlayerStats.GetRoomIdentifier(blocker.Room, packWorld.Name));
				bool inCurrentRoom = packWorld.Name == ProtoWorld.Name && blocker.Room == mCurrentRoom.Name;
				if (inCurrentRoom)
					visited = true;

				if (!isWorldMapPack && !visited)
					continue;

				bool showBlocker = blocker.GetProtoUnit.CheckSpawnRequirements();
				if (showBlocker)
				{
					if (inCurrentRoom)
					{
						FUnit unit = mCurrentRoom.GetUnitByUniqueID(FApp.PlayerStats.GetUnitIdentifier(blocker, mCurrentRoom));
						if (unit == null || !unit.AliveAndWell)
							showBlocker = false;
					}
					else
					{
						showBlocker = FApp.PlayerStats.IsUnitAlive(blocker, blocker.Room, packWorld.Name);
					}
				}

				if (showBlocker)
					PlaceMapmarker(Guid.NewGuid().ToString(), "Lock", packWorld.Name, blocker.Position, false);
			}
		}

		SyncMapMarkers();
		RenderStage.SetVisibleRecursive(false);
	}

	/// <summary>
	/// Places a marker on the named world's map. It fails on an invalid position, a missing world
	/// object or a missing sprite, and reuses a child named MapMarker_&lt;name&gt; under that world
	/// if one exists. Tile (8, 12) lands at (2.125, 3.125), the tile centre divided by 4.
	/// Reparenting to the marker parent keeps that world position. Markers that need not stay on
	/// screen are tagged DontUpdate and drawn 10 orders lower.
	/// </summary>
	protected bool PlaceMapmarker(string name, string sprite, string map, FPoint2 position, bool shouldStayOnScreen = true)
	{
		if (position == FPoint2.invalid)
			return false;

		Transform worldMap = mWorldMapGO.transform.Find(map);
		if (worldMap == null)
			return false;

		Sprite markerSprite = Resources.Load<Sprite>(string.Format("Prefabs/UI/{0}", sprite));
		if (markerSprite == null)
			return false;

		string markerName = "MapMarker_" + name;
		GameObject marker = null;
		Transform existing = worldMap.Find(markerName);
		if (existing == null)
		{
			marker = FUtil.ClonePrefab("Prefabs/UI/MapArrow", Vector3.zero);
			marker.name = markerName;
			marker.transform.parent = worldMap;
		}
		else
		{
			marker = existing.gameObject;
		}

		SpriteRenderer renderer = marker.GetComponentInChildren<SpriteRenderer>();
		if (!shouldStayOnScreen)
		{
			marker.tag = "DontUpdate";
			renderer.sortingOrder -= 10;
		}
		renderer.sprite = markerSprite;
		marker.transform.localPosition = new Vector3(position.x + 0.5f, position.y + 0.5f) / 4f;
		marker.transform.parent = mMapMarkerParent;
		return true;
	}

	/// <summary>
	/// Only acts when the map is open: hides it, clears the cover and shows the world stage again.
	/// </summary>
	public void HideMap()
	{
		if (mWorldMapGO.activeInHierarchy)
		{
			mWorldMapGO.SetActive(false);
			DimWorld(false);
			RenderStage.SetVisibleRecursive(true);
		}
	}

	/// <summary>
	/// Keeps the player arrow and the tracked markers inside the view with a 1.5-unit margin and
	/// greys any that had to be clamped, meaning their real spot is off screen. DontUpdate markers
	/// are left as placed.
	/// </summary>
	public void SyncMapMarkers()
	{
		if (mCamera == null || mMapArrow == null)
			return;

		mMapArrow.localPosition = Player.Position / 4f;
		Vector2 viewPadding = new Vector2(1.5f, 1.5f);
		Vector2 unclampedPos = mMapArrow.position;
		mMapArrow.position = FUtil.ClampToViewRect(mCamera, unclampedPos, viewPadding);

		Color offscreenColor = new Color(0.6f, 0.6f, 0.6f);
		ColorAllSprites(mMapArrow.gameObject, unclampedPos == (Vector2)mMapArrow.position ? Color.white : offscreenColor);

		if (mMapMarkerParent == null)
			return;

		for (int i = mMapMarkerParent.childCount - 1; i >= 0; i--)
		{
			Transform marker = mMapMarkerParent.GetChild(i);
			if (marker.CompareTag("DontUpdate"))
				continue;

			Transform markerVis = marker.GetChild(0);
			if (markerVis == null)
				continue;

			// Each marker's visual child is reset to the marker's own origin before clamping, so
			// an earlier clamp does not accumulate.
			markerVis.localPosition = Vector2.zero;
			unclampedPos = markerVis.position;
			markerVis.position = FUtil.ClampToViewRect(mCamera, markerVis.position, viewPadding);
			ColorAllSprites(marker.gameObject, unclampedPos == (Vector2)markerVis.position ? Color.white : offscreenColor);
		}
	}

	/// <summary>
	/// With a last play at 10 s of game time, a call at 10.8 s is skipped and one at 11.2 s plays;
	/// force skips the check.
	/// </summary>
	public void PlaySecretGet(bool force = false)
	{
		if (FApp.SoundManager == null)
			return;
		if (!force && Gametime - mLastSecretGet <= cSecretGetInterval)
			return;

		mLastSecretGet = Gametime;
		FApp.SoundManager.PlaySoundSet("SecretGet");
	}

	protected void ColorAllSprites(GameObject go, Color color)
	{
		foreach (SpriteRenderer renderer in go.GetComponentsInChildren<SpriteRenderer>())
			renderer.color = color;
	}

	/// <summary>
	/// Builds the map for the whole pack. Worlds are split into columns by LoadData Column (ordered
	/// as integers) and ordered inside a column by Index (compared as strings). They are stacked
	/// downward within a column, and columns placed left to right by the width of their last world.
	/// Sizes are divided by 4, the result is centred on the holder, and a map smaller than the view
	/// in both directions is scaled up.
	/// </summary>
	protected void BuildMap()
	{
		if (mWorldMapGO != null)
		{
			if (mWorldMapGO.transform.Find(ProtoWorld.Name) != null)
				return;
			Destroy(mWorldMapGO);
		}

		FProtoWorld[][] columns = new FProtoWorld[1][];
		string pack = ProtoWorld.MapPack;
		FProtoWorld[] packWorlds = FApp.WorldManager.ProtoWorlds.Values.Where(world => world.MapPack == pack).ToArray();

		if (packWorlds.Length > 1)
		{
			columns = packWorlds
				.OrderBy(world => int.Parse(world.LoadData["Column"]))
				.GroupBy(world => world.LoadData["Column"])
				.Select(group => group.OrderBy(world => world.LoadData["Index"]).ToArray())
				.ToArray();
		}
		else
		{
			// A pack of one world becomes a single column without reading LoadData.
			columns[0] = new FProtoWorld[] { packWorlds[0] };
		}

		int totalWidth = 0;
		int columnOffsetY = 0;
		int maxHeight = 0;

		mWorldMapGO = new GameObject("MapHolder");
		mWorldMapGO.transform.parent = mCamera.transform;
		int mapDivisor = 4;

		for (int i = 0; i < columns.Length; i++)
		{
			FProtoWorld[] column = columns[i];
			columnOffsetY = 0;
			FProtoWorld lastWorld = null;
			for (int j = 0; j < column.Length; j++)
			{
				FProtoWorld world = column[j];
				if (world == null)
					continue;

				lastWorld = world;
				// The offset drops by the height before placing, so the first world occupies 0
				// down to minus its height.
				columnOffsetY -= lastWorld.Height;
				LoadMapRooms(totalWidth, columnOffsetY, lastWorld, mWorldMapGO.transform, mapDivisor);
			}

			if (lastWorld != null)
				totalWidth += lastWorld.Width;

			int columnHeight = Mathf.Abs(columnOffsetY);
			if (columnHeight > maxHeight)
				maxHeight = columnHeight;
		}

		float mapWidth = totalWidth;
		float mapHeight = maxHeight;
		mapWidth /= mapDivisor;
		mapHeight /= mapDivisor;

		for (int i = 0; i < mWorldMapGO.transform.childCount; i++)
		{
			Transform child = mWorldMapGO.transform.GetChild(i);
			// Shifts each world object by half the map size, so a map 18 by 10 units spans -9 to 9
			// and -5 to 5 around the holder.
			child.localPosition += new Vector3(-mapWidth / 2f, mapHeight / 2f, 0f);
		}

		float viewHeight = CameraOrthographicSize * 2f * mCamera.rect.height;
		float viewWidth = viewHeight * Futile.Screen.Width / Futile.Screen.Height * mCamera.rect.width;
		float mapScale = 1f;
		// The scale is taken from the larger map dimension: a 10 by 6 map in a 16 by 8 view scales
		// by 16 / 10 = 1.6.
		if (mapHeight < viewHeight && mapWidth < viewWidth)
		{
			if (mapHeight > mapWidth)
				mapScale = viewHeight / mapHeight;
			else
				mapScale = viewWidth / mapWidth;
		}

		if (!Mathf.Approximately(mapScale, 1f))
			mWorldMapGO.transform.localScale = Vector3.one * mapScale;

		mWorldMapParams = new WorldMapParams
		{
			Width = mapWidth * mapScale,
			Height = mapHeight * mapScale,
			MinScale = 1f,
			MaxScale = 1f,
			ScaleInterval = 0.2f
		};

		// A fresh arrow is created with each rebuild and parented to the holder until ShowMap
		// moves it.
		GameObject arrow = FUtil.ClonePrefab("Prefabs/UI/MapArrow", Vector3.zero);
		arrow.name = "MapArrow";
		mMapArrow = arrow.transform;
		mMapArrow.parent = mWorldMapGO.transform;

		SetWorldMapBounds();
		SetWorldMapPosition(Vector2.zero);
		// Built hidden; ShowMap reveals it.
		mWorldMapGO.SetActive(false);
	}

	/// <summary>
	/// Loads room textures nearest first, by distance between room origins, from Resources at
	/// Worlds/&lt;world&gt;/&lt;room&gt;, one room per frame. Rooms without a texture are skipped
	/// without waiting a frame.
	/// </summary>
	protected IEnumerator LoadRoomSprites()
	{
		FPoint2 currentRoomPoint = new FPoint2(mCurrentRoom.X, mCurrentRoom.Y);
		IOrderedEnumerable<FRoom> roomsList = Rooms.OrderBy(r => new FPoint2(r.X, r.Y).DistanceTo(currentRoomPoint));

		foreach (FRoom room in roomsList)
		{
			if (room == null)
				continue;

			Texture2D tex = Resources.Load<Texture2D>("Worlds/" + ProtoWorld.Name + "/" + room.Name);
			if (tex == null)
				continue;

			room.SetTexture(tex);
			yield return 0;
		}
	}

	/// <summary>
	/// One map object per world at its column offset divided by the divisor, with one sprite per
	/// proto room. Sprites load from WorldMaps/&lt;world&gt;,Room_&lt;n&gt;, where n counts rooms
	/// in enumeration order.
	/// </summary>
	protected void LoadMapRooms(int xOffset, int yOffset, FProtoWorld world, Transform parent, float divideBy)
	{
		int roomIndex = 0;
		GameObject worldGO = new GameObject(world.Name);
		worldGO.transform.parent = parent;
		worldGO.transform.localPosition = new Vector3(xOffset / divideBy, yOffset / divideBy);

		foreach (FProtoRoom protoRoom in world.ProtoRooms)
		{
			GameObject roomGO = new GameObject("Room_" + roomIndex);
			roomGO.transform.parent = worldGO.transform;
			roomGO.transform.localPosition = new Vector3(protoRoom.Bounds.x / divideBy, protoRoom.Bounds.y / divideBy);

			SpriteRenderer renderer = FUtil.GetOrCreateComponent<SpriteRenderer>(roomGO);
			renderer.sortingLayerName = "Foreground";
			renderer.sortingOrder = 500;
			renderer.sprite = Resources.Load<Sprite>("WorldMaps/" + world.Name + ",Room_" + roomIndex);
			roomIndex++;
		}
	}

	/// <summary>
	/// Clamps the holder into the bounds from SetWorldMapBounds, keeps it 5 units in front of the
	/// camera and reclamps the markers.
	/// </summary>
	protected void SetWorldMapPosition(Vector2 pos)
	{
		pos.x = Mathf.Clamp(pos.x, mWorldMapParams.Bounds.xMin, mWorldMapParams.Bounds.xMax);
		pos.y = Mathf.Clamp(pos.y, mWorldMapParams.Bounds.yMin, mWorldMapParams.Bounds.yMax);
		mWorldMapGO.transform.localPosition = new Vector3(pos.x, pos.y, 5f);
		SyncMapMarkers();
	}

	public void ScrollWorldMap(Vector2 amt, bool countAsScroll = true)
	{
		// A counted scroll becomes the momentum that FixedUpdate keeps applying and decaying;
		// ShowMap's centring passes false so it leaves no drift.
		if (countAsScroll)
			mMapScrollVector = amt;
		SetWorldMapPosition((Vector2)mWorldMapGO.transform.localPosition + amt);
	}

	public void MapScrollEnded()
	{
	}

	/// <summary>
	/// Delays below FMath.Epsilon run at once. Longer ones are measured in game time, so they do
	/// not elapse while the state is PAUSED or LOGIC_PAUSED.
	/// </summary>
	public void DelayExecute(float delaySeconds, Action function)
	{
		if (delaySeconds < FMath.Epsilon)
		{
			function();
			return;
		}
		StartCoroutine(DoDelayExecute(delaySeconds, function));
	}

	public IEnumerator DoDelayExecute(float delaySeconds, Action function)
	{
		float endTime = Gametime + delaySeconds;
		while (Gametime < endTime)
			yield return 0;
		function();
	}

	/// <summary>
	/// Opens the pause menu when the app loses focus, but only if the world page is on top.
	/// </summary>
	public void WillResignActive()
	{
		if (FApp.HUD.TopPage == FApp.HUD.PageLegendWorld)
			FApp.HUD.PageLegendWorld.ShowPauseMenu();
	}

	/// <summary>
	/// Refills to the stats' maximum health with a pickup sound, then bounces the health display
	/// when the HUD page exists.
	/// </summary>
	public void FillPlayerHealth()
	{
		if (Player == null)
			return;

		Player.SetHP(FApp.PlayerStats.MaxHealth);
		FApp.SoundManager.PlaySoundSet("HealthPickup");
		if (FApp.HUD == null || FApp.HUD.PageLegendWorld == null)
			return;
		FApp.HUD.PageLegendWorld.BounceHealth();
	}

	/// <summary>
	/// Read by FixedUpdate and DoFlashUnit. RUNNING advances everything. PAUSED stops game time, Go
	/// tween updates, total play time and unit flashes. LOGIC_PAUSED stops game time and tweens but
	/// keeps counting total play time. ANIM_PAUSED lets game time and tweens run but holds unit
	/// flashes.
	/// </summary>
	public enum GameState
	{
		RUNNING = 0,
		PAUSED = 1,
		ANIM_PAUSED = 2,
		LOGIC_PAUSED = 3,
	}
}
