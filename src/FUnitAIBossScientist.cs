/*
 * Runs a three-threshold boss fight for one enemy unit. Init drops the unit in from above and
 * plays its entrance animations, and a "StartEncounter" message begins the fight. CheckHP then
 * advances mBossStage as HP falls past 11, 6 and 1. Each stage changes how hits are handled: stage
 * 0 counter-throws vials, stage 1 also deflects ranged shots, and stage 2 throws vials on a timer
 * from idle. A thrown vial is spawned on the "SpawnVial" message and lands on the player's tile as
 * it was when the throw began, where it may leave a timed pool. Reaching stage 3 ends the
 * encounter and leads to FinishLeave, which loots and removes the unit.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class FUnitAIBossScientist : FUnitAIEnemy
{
    /// <summary>
    /// Counts from 0 and is raised only by NextBossStage; GetAnimName appends it to many animation
    /// names, and it selects the behaviour in ProcessMessage, AddIdleAction and CheckHP.
    /// </summary>
    protected int mBossStage;
    protected float mTimeSinceLastThrow;
    protected float mTimeBetweenThrows = 2.5f;
    protected bool mEncounterStarted;
    /// <summary>
    /// HP seen at the last CheckHP; an unchanged value means the hit did no damage and is shown as
    /// a deflect.
    /// </summary>
    protected int mLastHP;

    protected Coroutine mThrowVialRoutine;
    /// <summary>
    /// Counts ranged hits taken while deflecting; it resets to 0 each time the dialogue is
    /// triggered.
    /// </summary>
    protected int mNumHitsWithLucas;
    protected float mPoolDeathTime = 1.0f;

    /// <summary>
    /// Tile captured when a throw starts; SpawnVial later sends the vial here, so the vial aims
    /// where the player was, not where the player is on impact.
    /// </summary>
    protected FPoint2 mTargetPoint = FPoint2.invalid;
    /// <summary>
    /// Y taken from the start data, to which Update pins the unit once the encounter runs.
    /// </summary>
    protected float mSpawnY;

    public FUnitAIBossScientist(FUnit owner) : base(owner) {
        mShouldAggro = false;
        mLastHP = mOwner.HP;
        mSpawnY = mOwner.StartData.Position.y;
    }

    protected override void Init() {
        // Units in rooms that are not current skip setup entirely, so no entrance or input lock
        // happens for them.
        if (mOwner.Room.State != FRoom.RoomStates.Current) {
            return;
        }

        base.Init();

        FGameUtil.DelayExecute(1f, StartEnter);
        // Raised 5 units at end of frame so that StartEnter's tween back to the tile plays as a
        // drop from above.
        FGameUtil.ExecuteAtEndOfFrame(() => {
            mOwner.GO.transform.position += Vector3.up * 5f;
        });
        mOwner.World.InputEnabled = false;
    }

    protected void StartEnter() {
        mOwner.World.InputEnabled = false;
        mOwner.RemoveAnimationLayers();
        mOwner.SetObstructs(false);
        mOwner.PlayAnim("Jump_Loop", true);

        Go.killAllAbstractTweensWithTarget(mOwner.GO.transform);
        // Tweens to the tile position but keeps the current z, so only the x/y drop is animated.
        Go.to(mOwner.GO.transform, 0.25f,
            new GoTweenConfig()
            .position(new Vector3(mOwner.TilePosition.x, mOwner.TilePosition.y, mOwner.Position.z))
            .setEaseType(GoEaseType.Linear)
            .onComplete((tween) => {
                FinishEnter();
            })
            .setUpdateType(GoUpdateType.FixedUpdate));
    }

    protected void FinishEnter() {
        mOwner.World.ZoomInToPosition(mOwner.Position);
        mOwner.SetObstructs(true);
        mOwner.PlayAnim("Jump_Land");
        mOwner.QueueAnim("Taunt");
        mOwner.QueueAnim("Remote_Start");
        mOwner.QueueAnim("Remote_Loop");
        mOwner.QueueAnim("Remote_End");
    }

    protected void StartLeave() {
        mOwner.SetSortingOrder(100);
        mOwner.PlayAnim("HeadShake");

        // BossScientist2 plays Death right after HeadShake instead of queuing a jump, so it leaves
        // by the death path rather than by jumping.
        if (mOwner.ProtoUnit.Name == "BossScientist2") {
            mOwner.PlayAnim("Death");
        } else {
            mOwner.QueueAnim("Jump_Start");
            mOwner.QueueAnim("Jump_Loop", true);
        }
    }

    /// <summary>
    /// Reached from the "DeathComplete" message or when the "JumpOffscreen" tween completes; it
    /// drops loot, removes the unit and gives input back to the player.
    /// </summary>
    protected void FinishLeave() {
        if (mOwner.ProtoUnit.Name == "BossScientist2") {
            mOwner.World.SpawnEffect("DeathPoofEffect", (Vector2)mOwner.Position);
        }
        mOwner.World.ZoomOut();
        mOwner.DoLoot();
        mOwner.World.RemoveUnit(mOwner, 0f);
        mOwner.World.InputEnabled = true;
    }

    protected void StartEncounter() {
        FGameUtil.StartCoroutine(DoStartEncounter());
    }

    protected IEnumerator DoStartEncounter() {
        // From stage 1 on, the encounter restarts with the forcefield layers and an enrage loop.
        if (mBossStage >= 1) {
            mOwner.World.SpawnEffect("ForcefieldHit", mOwner);
            mOwner.AddAnimationLayer("BossScientist", "ForceField_Back");
            mOwner.AddAnimationLayer("BossScientist", "ForceField_Front", true);
            mOwner.QueueAnim("Enrage", true);
        }
        ActivateAllSwitches();
        FWorld.Player.SetObstructs(true);
        yield return new WaitForSeconds(1f);
        mOwner.World.ZoomOut();
        mOwner.World.BeginBossEncounter(mOwner);
        yield return new WaitForSeconds(1f);
        mOwner.World.InputEnabled = true;
        mEncounterStarted = true;
        // Starting the timer at the full interval lets a stage 2 boss throw on its first idle
        // check.
        mTimeSinceLastThrow = mTimeBetweenThrows;
    }

    /// <summary>
    /// Returns false when no trigger units are listed. Names with no unit or no trigger AI are
    /// skipped, so a list where none resolve returns true.
    /// </summary>
    protected bool AllSwitchesOn() {
        string[] triggerUnits = mOwner.StartData.GetTriggerUnits();
        if (triggerUnits.Length == 0) {
            return false;
        }
        for (int i = 0; i < triggerUnits.Length; i++) {
            string name = triggerUnits[i];
            FUnit triggerUnit = mOwner.World.GetUnitByName(name);
            if (triggerUnit == null) {
                continue;
            }
            FUnitAITrigger trigger = triggerUnit.AI as FUnitAITrigger;
            if (trigger == null) {
                continue;
            }
            if (!trigger.On) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Names with no unit in the world are spawned from the room's proto data, checking units first
    /// and then doors. Existing triggers that are off are switched on.
    /// </summary>
    protected void ActivateAllSwitches() {
        string[] triggerUnits = mOwner.StartData.GetTriggerUnits();
        if (triggerUnits.Length == 0) {
            return;
        }
        for (int i = 0; i < triggerUnits.Length; i++) {
            string name = triggerUnits[i];
            FUnit triggerUnit = mOwner.World.GetUnitByName(name);
            if (triggerUnit == null) {
                FProtoUnitStartData protoTriggerUnit = mOwner.Room.ProtoRoom.ProtoUnitStartDatas.FirstOrDefault(d => d.Name == name);
                if (protoTriggerUnit != null) {
                    mOwner.Room.AddUnit(protoTriggerUnit);
                } else {
                    FProtoDoorStartData protoTriggerDoor = mOwner.Room.ProtoRoom.ProtoDoorStartDatas.FirstOrDefault(d => d.Name == name);
                    if (protoTriggerDoor != null) {
                        // Set before AddDoor so the door spawns closed.
                        protoTriggerDoor.CloseOnSpawn = true;
                        mOwner.Room.AddDoor(protoTriggerDoor);
                    }
                }
            } else {
                FUnitAITrigger trigger = triggerUnit.AI as FUnitAITrigger;
                if (trigger == null) {
                    continue;
                }
                if (!trigger.On) {
                    trigger.DoTrigger(true);
                }
            }
        }
    }

    public override void Update(float deltaTime) {
        base.Update(deltaTime);

        if (!mEncounterStarted) {
            return;
        }

        // Once the encounter runs, y is forced back to mSpawnY each frame, so movement and pushes
        // can shift the boss only sideways.
        if (!Mathf.Approximately(mOwner.Position.y, mSpawnY)) {
            Vector3 pos = mOwner.GO.transform.position;
            pos.y = mSpawnY;
            mOwner.GO.transform.position = pos;
        }

        mTimeSinceLastThrow += deltaTime;
    }

    protected override void AddIdleAction(float deltaTime) {
        if (!mEncounterStarted) {
            return;
        }
        // Only stage 2 (mBossStage > 1 while the encounter runs) throws from idle. The unit must
        // be on screen and able to see the player, and at least mTimeBetweenThrows must have
        // passed.
        if (mBossStage > 1 && mOwner.IsOnScreen && mTimeSinceLastThrow >= mTimeBetweenThrows && mOwner.CanSee(FWorld.Player, true)) {
            mTimeSinceLastThrow = 0f;
            ThrowVial();
            return;
        }        
        FPoint2 pos = mOwner.StartData.Position;
        // Wanders to a tile near the start x, offset by a random value from FRandom.RangeInt(-3,
        // 4).
        pos.x += FRandom.Generic.RangeInt(-3, 4);
        DoMoveToPoint(pos, 0, true, false, false, "Walk");
    }

    protected void ThrowVial() {
        mTargetPoint = FWorld.Player.TilePosition;
        // The vial unit itself is spawned later by the "SpawnVial" message; this only fixes the
        // target and plays the windup.
        StopActions();
        mOwner.PlayAnim("Throw_WindUp");
        mOwner.QueueAnim("Throw_WindUp_Loop");
        mOwner.QueueAnim("Throw");
        AddAction(new FUnitActionWait(mOwner.World.GetNextActionID(), mOwner, 0.7f));
    }

    protected void DoTaunt() {
        StopActions();
        mOwner.PlayAnim("Taunt");
        AddAction(new FUnitActionWait(mOwner.World.GetNextActionID(), mOwner, 1f));
    }

    protected void SpawnVial() {
        int unitID = -1;
        FRoom.SpawnUnitResult spawnResult = mOwner.World.SpawnUnitAtPosition("ScienceVial", mOwner.TilePosition, out unitID);
        // A failed spawn or an id of -1 drops the vial silently.
        if (spawnResult == FRoom.SpawnUnitResult.Success && unitID > -1) {
            FUnit vial = mOwner.World.GetUnitByID(unitID);
            if (vial != null) {
                vial.AI.DoMoveToPoint(mTargetPoint, 0, false, false, false, string.Empty, -1f, null, SpawnSciencePool);
            }
        }
    }

    /// <summary>
    /// Called when the vial reaches mTargetPoint. The player takes 1 damage only when standing on
    /// the vial's tile at that moment.
    /// </summary>
    protected void SpawnSciencePool(FUnit vial) {
        if (FWorld.Player.TilePosition == vial.TilePosition) {
            FWorld.Player.OnAttacked(vial, 1, Vector2.down, 1, true);
        }
        vial.PlayAnim("Impact", true);

        // A roll above 2 spawns a pool at 80% of the impact animation's length. Any other roll
        // only marks the vial dead, so no pool appears.
        if (FRandom.Generic.RangeInt(0, 10) > 2) {
            FGameUtil.DelayExecute(vial.GetCurrentAnimLength() * 0.8f, () => {
                SpawnSciencePoolImmediate(vial.TilePosition);
            });
        } else {
            vial.SetAlive(false);
        }
    }

    protected void SpawnSciencePoolImmediate(FPoint2 pos) {
        int unitID = -1;
        FRoom.SpawnUnitResult spawnResult = mOwner.World.SpawnUnitAtPosition("SciencePool", pos, out unitID);
        if (spawnResult == FRoom.SpawnUnitResult.Success && unitID > -1) {
            FUnit unit = mOwner.World.GetUnitByID(unitID);
            if (unit != null) {
                // The pool is removed after mPoolDeathTime: 1 second at first, 3.5 from stage 2.
                FGameUtil.DelayExecute(mPoolDeathTime, () => { mOwner.World.RemoveUnit(unit, 0f); });
            }
        }
    }    

    public override bool ProcessMessage(FUnitMessage m) {
        if (base.ProcessMessage(m)) {
            return true;
        }
        bool handled = false;
        switch (m.Message) {
            case "Attacked":
                // Before the encounter starts, hits are swallowed without any reaction.
                if (!mEncounterStarted) {
                    handled = true;
                } else {
                    // Stages 0 and 1 answer each hit with a throw. A running countdown is
                    // restarted, so rapid hits give one throw after the last hit.
                    if (mBossStage < 2) {
                        if (mThrowVialRoutine != null) {
                            FGameUtil.StopCoroutine(mThrowVialRoutine);
                        }
                        mThrowVialRoutine = FGameUtil.StartCoroutine(DoThrowVial());
                    }
                    FUnit sender = mOwner.World.GetUnitByID(m.SenderID);
                    // From stage 1, ranged hits are marked handled, taunted and sent back. After
                    // every 5th such hit the "SwitchToHopper" dialogue is tried.
                    if (sender != null && mBossStage >= 1 && sender.Weapon != null && sender.Weapon.Type == "Ranged") {
                        handled = true;
                        DoTaunt();
                        DeflectProjectile(sender.Weapon);
                        mNumHitsWithLucas++;
                        if (mNumHitsWithLucas >= 5) {
                            mOwner.World.TryShowDialogue(string.Empty, "SwitchToHopper", null);
                            mNumHitsWithLucas = 0;
                        }
                    }
                    // CheckHP runs at end of frame, after the hit has had the chance to change HP,
                    // for every hit once the encounter runs.
                    FGameUtil.ExecuteAtEndOfFrame(() => {
                        CheckHP();
                    });
                    break;
                }
                break;
            case "SpawnVial":
                FGameUtil.ExecuteAtEndOfFrame(() => {
                    SpawnVial();
                });
                handled = true;
                break;
            case "StartEncounter":
                StartEncounter();
                handled = true;
                break;
            case "JumpOffscreen":
                handled = true;
                Go.to(mOwner.GO.transform, 0.5f,
                    new GoTweenConfig()
                    .position(mOwner.GO.transform.position + Vector3.up * 5f)
                    .setEaseType(GoEaseType.Linear)
                    .onComplete((tween) => {
                        FinishLeave();
                    })
                    .setUpdateType(GoUpdateType.FixedUpdate));

                // The shadow is unparented so it stays behind as the body rises. It then sinks 0.4
                // units, shrinks to zero and is destroyed.
                Transform shadow = mOwner.GO.transform.Find("Shadow");
                if (shadow != null) {
                    shadow.parent = null;
                    Go.to(shadow, 0.5f,
                        new GoTweenConfig()
                        .position(shadow.position + Vector3.down * 0.4f)
                        .setEaseType(GoEaseType.QuadIn)
                        .setUpdateType(GoUpdateType.FixedUpdate));

                    Go.to(shadow, 0.5f,
                        new GoTweenConfig()
                        .scale(0f)
                        .setEaseType(GoEaseType.QuadIn)
                        .onComplete((tween) => { GameObject.Destroy(shadow.gameObject); })
                        .setUpdateType(GoUpdateType.FixedUpdate));
                }
                break;
            case "DeathComplete":
                FinishLeave();
                break;
        }
        return handled;
    }

    /// <summary>
    /// Spawns a copy of the attacker's projectile owned by the boss, aimed randomly left or right.
    /// For x = 1 and y = 0.3 the direction normalizes to about (0.958, 0.287) before scaling by
    /// weapon speed.
    /// </summary>
    protected void DeflectProjectile(FProtoWeapon weapon) {
        mOwner.World.SpawnEffect("ForcefieldHit", mOwner);
        GameObject proj = FUtil.LoadPrefab("Prefabs/Weapons/" + weapon.PrefabName);
        // Without a prefab only the hit effect plays.
        if (proj == null) {
            return;
        }
        GameObject obj = GameObject.Instantiate(proj) as GameObject;
        FWeaponObj projectile = obj.GetComponent<FWeaponObj>();
        projectile.Owner = mOwner;
        projectile.ProtoWeapon = weapon;
        obj.transform.position = mOwner.GO.transform.position;
        Vector2 moveVect = Vector2.zero;
        moveVect.x = FRandom.Generic.RandBool() ? 1 : -1;
        moveVect.y = FRandom.Generic.RangeFloat(0f, 0.3f);
        moveVect = moveVect.normalized;
        projectile.MoveVector = moveVect * weapon.Speed;
        projectile.transform.right = moveVect;
    }

    protected IEnumerator DoThrowVial() {
        // The counter-throw waits 0.5 s in stage 0 and 1 s in stage 1.
        float delayTime = (mBossStage == 0) ? 0.5f : 1f;
        yield return new WaitForSeconds(delayTime);
        ThrowVial();
        mThrowVialRoutine = null;
    }

    protected void CheckHP() {
        if (mLastHP != mOwner.HP) {
            // Both values are shown minus 1, so HP 1, where stage 3 triggers, reads as an empty
            // bar.
            FApp.HUD.PageLegendWorld.SetBossHealth(mOwner.HP - 1, mOwner.ProtoUnit.Health - 1);
            FApp.HUD.PageLegendWorld.FlashBossHealth();
            mLastHP = mOwner.HP;
            mOwner.PlayAnim("Hit");
        } else {
            mOwner.World.SpawnFlyOffText(FLoc.GetString("Deflect"), mOwner.Position, new Vector2(0, 50f));
        }

        // Only one stage advances per call. For example, HP 5 while at stage 0 moves only to stage
        // 1, and the next hit's check then moves it to stage 2.
        if (mOwner.HP > 11) {
            return;
        } else if (mBossStage == 0) {
            NextBossStage();
        } else if (mOwner.HP > 6) {
            return;
        } else if (mBossStage == 1) {
            NextBossStage();
        } else if (mOwner.HP > 1) {
            return;
        } else if (mBossStage == 2) {
            NextBossStage();
        }
    }

    /// <summary>
    /// Pauses the fight and player input; the encounter resumes only through StartEncounter.
    /// </summary>
    protected void NextBossStage() {
        mOwner.World.InputEnabled = false;
        mEncounterStarted = false;
        StopActions();

        if (mThrowVialRoutine != null) {
            FGameUtil.StopCoroutine(mThrowVialRoutine);
            mThrowVialRoutine = null;
        }
        mOwner.World.ZoomInToPosition(mOwner.Position);
        mBossStage++;

        switch (mBossStage) {
            case 1:
                // Stage 1 forces the remote animations even if all switches are already on.
                PlayStageSwitchAnims(true);
                break;
            case 2:
                mOwner.World.SpawnEffect("PoofEffect", (Vector2)mOwner.Position);
                mOwner.World.SpawnEffect("ForcefieldHit", mOwner);
                mOwner.RemoveAnimationLayers();
                // Stage 2 makes pools last 3.5 s and spaces idle throws 3.5 s apart.
                mPoolDeathTime = 3.5f;
                mTimeBetweenThrows = 3.5f;
                PlayStageSwitchAnims(false);
                break;
            case 3:
                mOwner.World.SpawnEffect("PoofEffect", (Vector2)mOwner.Position);
                mOwner.World.SpawnEffect("ForcefieldHit", mOwner);
                mOwner.RemoveAnimationLayers();
                mOwner.PlayAnim("BeatUp", true);
                mOwner.World.EndBossEncounter(true);
                FGameUtil.DelayExecute(3f, StartLeave);
                break;
        }
    }

    protected void PlayStageSwitchAnims(bool forceButtonPress = false) {

        // A player at or above one row below the boss is pushed down. numTiles is the player's y
        // minus (room Y + 1), so with room Y 10 and player y 15 the push is 4 tiles.
        if (FWorld.Player.TilePosition.y >= mOwner.TilePosition.y - 1) {
            mOwner.PlayAnim(GetAnimName("Push"));
            FWorld.Player.SetObstructs(false);
            int numTiles = FWorld.Player.TilePosition.y - (mOwner.Room.Y + 1);
            FGameUtil.DelayExecute(0.5f, () => {
                FWorld.Player.Push(Vector2.down, numTiles);
            });
        }
        // With every switch already on and no forcing, the encounter restarts at once instead of
        // playing the remote animations.
        if (!AllSwitchesOn() || forceButtonPress) {
            mOwner.QueueAnim("Remote_Start");
            mOwner.QueueAnim("Remote_Loop");
            mOwner.QueueAnim("Remote_End");
        } else {
            StartEncounter();
        }
    }

    /// <summary>
    /// Listed names get "0" plus the stage appended, so "Walk" at stage 2 becomes "Walk02". Other
    /// names pass through unchanged.
    /// </summary>
    public override string GetAnimName(string anim) {
        switch (anim) {
            case "Enrage":
            case "Push":
            case "Walk":
            case "Throw":
            case "Throw_WindUp_Loop":
            case "Throw_WindUp":
            case "Remote_Start":
            case "Remote_Loop":
            case "Remote_End":
            case "Hit":
                anim = anim + "0" + mBossStage;
                break;
        }
        return anim;
    }
}
