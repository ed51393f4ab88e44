/*
 * Plays the van boss's intro cutscene as one coroutine started from Init. The player walks to the
 * van's row and two dialogues play, with the van sliding in and freezing between them. The player
 * is then switched to the bike character and rides nine tiles right, and the van charges after.
 * Afterwards the game moves to the world named by "LeadsTo" in the load data, or rebuilds the
 * current world when there is none. GetAnimName numbers animations the same way as the plain van.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using BXPCoreUtil;
using Flow.Data;

public class FUnitAIBossVanIntro : FUnitAIBase
{
	public FUnitAIBossVanIntro(FUnit owner) : base(owner)
	{
		AnimIndex = 1;
	}

	public int AnimIndex
	{
		get;
		set;
	}

	protected override void Init()
	{
		base.Init();

		mOwner.World.StartCoroutine(DoAnimation());
	}

	protected IEnumerator DoAnimation()
	{
		FProtoUnit protoUnit = FApp.ProtoUnitManager.GetProtoUnit("Mike");
		if (protoUnit != null)
		{
			mOwner.World.SetPlayerCharacter(protoUnit);
		}

		FWorld.Player.EnableInput(false);
		mOwner.World.InputEnabled = false;

		// The visual child starts three units left and is tweened back to its origin after the
		// first dialogue, so the van appears to pull in.
		Transform vanVis = mOwner.GO.transform.Find("Vis");
		if (vanVis != null)
		{
			vanVis.localPosition += Vector3.left * 3f;
		}

		FWorld.Player.AI.DoMoveToPoint(new FPoint2(FWorld.Player.TilePosition.x, mOwner.TilePosition.y), 0);

		yield return new WaitForSeconds(2f);

		mOwner.World.TryShowDialogue(mOwner);

		// Each dialogue is waited out frame by frame before unpausing.
		while (FApp.HUD.PageLegendWorld.DialogueOnScreen)
		{
			yield return 0;
		}

		mOwner.World.UnPause();

		yield return new WaitForSeconds(0.5f);

		if (vanVis != null)
		{
			Go.to(vanVis, 0.5f,
				new GoTweenConfig()
				.localPosition(Vector3.zero, false)
				.setUpdateType((GoUpdateType)4)
				.setEaseType(GoEaseType.CircOut));
		}

		FApp.SoundManager.PlaySoundSet("BossVan_Rev");
		yield return new WaitForSeconds(0.2f);
		FApp.SoundManager.PlaySoundSet("BossVan_Horn");
		yield return new WaitForSeconds(0.3f);

		// The van's animation is frozen during the player's reaction and resumed just before the
		// charge.
		mOwner.AnimController.Animator.SetAnimSpeed(0f);

		FWorld.Player.ShowEmote("Surprise", false, -0.5f, 0.5f);
		FWorld.Player.PlayAnim("Hit", false, null, false);

		yield return new WaitForSeconds(1f);

		mOwner.World.TryShowDialogue(mOwner);

		while (FApp.HUD.PageLegendWorld.DialogueOnScreen)
		{
			yield return 0;
		}

		mOwner.World.UnPause();

		// Switch Mike to ride bike
		protoUnit = FApp.ProtoUnitManager.GetProtoUnit("MikeOnABike");
		if (protoUnit != null)
		{
			mOwner.World.SetPlayerCharacter(protoUnit);
		}

		yield return new WaitForSeconds(0.5f);
		FPoint2 endPoint = new FPoint2(FWorld.Player.TilePosition.x + 9, FWorld.Player.TilePosition.y);

		FWorld.Player.AI.DoMoveToPoint(endPoint, 0, false, false, false, string.Empty, 4f);
		yield return new WaitForSeconds(1.0f);

		mOwner.AnimController.Animator.SetAnimSpeed(1f);
		FApp.SoundManager.PlaySoundSet("BossVan_Rev");

		// Van charge
		DoMoveToPoint(endPoint, 0);
		yield return new WaitForSeconds(3);

		if (mOwner.World.ProtoWorld.LoadData.ContainsKey("LeadsTo"))
		{
			mOwner.World.TryWorldTransition(mOwner.World.ProtoWorld.LoadData["LeadsTo"]);
		}
		else
		{
			FApp.DestroyWorld(false);
			FGameUtil.StartCoroutine(FWorld.Init(FApp.PlayerStats.CurrentWorld, new FPlayerStartParams()));
		}
	}

	public override string GetAnimName(string anim)
	{
		switch (anim)
		{
			case "Walk":
				anim = "Idle";
				goto case "Transition";
			case "Transition":
			case "Idle":
			case "Swerve":
			case "Stun":
			case "Hit":
				anim += "0" + AnimIndex;
				break;
			default:
				break;
		}

		return anim;
	}
}
