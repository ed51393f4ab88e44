/*
 * Opens a chest once when the player interacts, saves that it was opened, and spawns its loot
 * after the open animation. At construction, a saved opened state restores the open idle.
 */
using System.Collections.Generic;
using Flow.Data;
using UnityEngine;

public class FUnitAIChest : FUnitAIBase
{
	protected bool mHasDroppedLoot;

	public FUnitAIChest(FUnit owner) : base(owner)
	{
		mHasDroppedLoot = false;

		// Open chest anim if already opened
		if (mOwner.HasSavedUnitInfo("ChestOpened"))
		{
			mHasDroppedLoot = mOwner.GetSavedUnitInfo<bool>("ChestOpened");
			mOwner.SetIdle("Idle_Opened");
		}
	}

	/// <summary>
	/// Empty override, so the base update never runs for chests.
	/// </summary>
	public override void Update(float deltaTime)
	{
	}

	public virtual void DoOpen(FUnit triggeredBy, bool force = false)
	{
		// Guards against reopening and against repeated interaction mid-animation.
		if (mHasDroppedLoot || mOwner.IsPlayingAnim("Open"))
		{
			return;
		}

		mOwner.SetIdle("Idle_Opened");
		mOwner.PlayAnim("Open", false);

		FGameUtil.DelayExecute(mOwner.GetCurrentAnimLength(), DoLoot);

		mHasDroppedLoot = true;

		mOwner.SetSavedUnitInfo("ChestOpened", true);
	}

	protected void DoLoot()
	{
		List<FProtoDroppedLootStartData> lootList = mOwner.GetLootStartDatas();
		for (int i = 0; i < lootList.Count; i++)
		{
			FProtoDroppedLootStartData loot = lootList[i];
			if (loot == null)
			{
				continue;
			}

			// Set position to player's tile position
			if (!mOwner.IsTag("DontDropLootOnPlayer"))
			{
				// Loot goes to the player's tile as non-dropped loot unless the chest is tagged to
				// keep its own positions.
				loot.Position = FWorld.Player.TilePosition;
				loot.IsDroppedLoot = false;
			}

			loot.DoFanfare = true;
			mOwner.Room.AddUnit(loot);
		}
	}

	public override bool ProcessMessage(FUnitMessage m)
	{
		if (base.ProcessMessage(m))
		{
			return true;
		}

		bool foundMessage = false;
		switch (m.Message)
		{
			case "Interact":
				if (!mOwner.ProtoUnit.CheckInteractRequirements())
				{
					break;
				}

				// Interact counts as handled once requirements pass, even if the sender turns out
				// to be missing or not the player.
				foundMessage = true;
				if (m.SenderID < 0)
				{
					break;
				}

				FUnit sender = Owner.World.GetUnitByID(m.SenderID);
				if (sender == null || !sender.IsPlayer)
				{
					break;
				}

				this.DoOpen(sender);
				break;
		}

		return foundMessage;
	}
}
