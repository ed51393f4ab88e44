/*
 * Handles pickups. A unit arriving on the item's tile, or the item landing on a unit's tile,
 * becomes the pending collector, and Update collects once spawning has finished. Priced items
 * charge the player first. Collection then records the item and shows its dialogue, and either
 * plays a fanfare and removes the unit or tells the collector it was collected.
 */
using System;
using System.Text;
using UnityEngine;

public class FUnitAICollectible : FUnitAIBase
{
	public const float cCollectDist = 0.2f;

	protected bool mCollected;
	protected FUnit mCollectingUnit;

	// If true, the itme can only be picked up by the player and not hostile/side mobiles
	protected bool mOnlyPlayerCollectable = true;

	public FUnitAICollectible(FUnit owner) : base(owner)
	{

	}

	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);

		// Retried each frame until mCollected is set or the collector is cleared.
		if (mOwner.SpawnComplete && mCollectingUnit != null)
		{
			DoCollect(mCollectingUnit);
		}
	}

	public virtual void DoCollect(FUnit other)
	{
		if (mCollected || other == null)
		{
			return;
		}

		int price = mOwner.PurchasePrice;
		if (other.IsPlayer && price > 0)
		{
			if (FApp.PlayerStats.Coins < price)
			{
				// Clearing the collector stops the retry, so the "can't afford" text shows once
				// per arrival.
				mCollectingUnit = null;
				FApp.SoundManager.PlaySoundSet("UI.PurchaseFail");
				mOwner.World.SpawnFlyOffText(FLoc.GetString("CantAfford"), mOwner.Position, new Vector2(0, 50));

				return;
			}

			FApp.SoundManager.PlaySoundSet("UI.PurchaseSuccess");
			FApp.PlayerStats.Coins -= price;

			mOwner.ReleaseUI();
		}
		
		// With no collectible name set, the loot table picks one before it is recorded.
		if (string.IsNullOrEmpty (Owner.ProtoCollectibleName))
		{
			Owner.TryEvaluateLootTable();
		}
		

		CompleteCollect();
	}

	protected void CompleteCollect()
	{
		FApp.SoundManager.PlaySoundSet(mOwner.ProtoUnit.Name + "Pickup");

		mCollected = true;

		bool hasFanfare = false;
		string dialogueName = string.Empty;

		FApp.PlayerStats.AddCollectible(Owner.ProtoCollectibleName);

		FProtoCollectible collectible = FApp.ProtoCollectibleManager.GetProtoCollectible(Owner.ProtoCollectibleName);
		if (collectible != null)
		{
			mOwner.TryAwardDungeonItem();

			// Quest dialogue replaces the default "<name>_Collect" when a quest requires this
			// item.
			FProtoQuest quest = FApp.ProtoQuestManager.GetProtoQuestRequiresItemDBID(collectible.DBID);
			if (quest != null)
			{
				dialogueName = quest.CollectedDialogue;
			}
			else
			{
				dialogueName = collectible.Name + "_Collect";
			}
		}

		Action onComplete = new Action(delegate {
			mOwner.World.TryShowDialogue(string.Empty, dialogueName);
		});

		bool doFanfare = true;
		if ((doFanfare && mOwner.IsTag("DoFanfare")) || mOwner.StartData.DoFanfare)
		{
			mOwner.World.TryFanfareLootReveal(mOwner.ProtoUnit.Name, onComplete);
			hasFanfare = true;
		}
		else
		{
			onComplete();
		}

		// Fanfare items remove themselves; others only send a message to the collector.
		if (hasFanfare)
		{
			FApp.World.RemoveUnit(Owner);
		}
		else
		{
			mOwner.SendMessage(mCollectingUnit, "Collected");
		}
	}

	public override bool ProcessMessage(FUnitMessage m)
	{
		if (base.ProcessMessage(m))
		{
			return true;
		}

		switch (m.Message)
		{
			case "UnitAddedToTile":
				if (m.SenderID < 0)
				{
					break;
				}

				FUnit unit = null;
				// When the item itself lands, the first eligible unit already on that tile becomes
				// the collector. This branch returns false, unlike the other one.
				if (m.SenderID == mOwner.ID)
				{
					FTile tile = mOwner.World.GetTile(mOwner.TilePosition);
					if (tile != null)
					{
						for (int i = 0; i < tile.Units.Count; i++)
						{
							unit = tile.Units[i];

							if (!CanUnitCollect(unit))
							{
								continue;
							}

							mCollectingUnit = unit;
							break;
						}
					}
				}
				else
				{
					unit = Owner.World.GetUnitByID(m.SenderID);

					if (!CanUnitCollect(unit))
					{
						break;
					}

					mCollectingUnit = unit;
					return true;
				}
				break;

			default:
				break;
		}

		return false;
	}
	
	protected bool CanUnitCollect(FUnit unit)
	{
		if (unit == null)
		{
			return false;
		}

		if (unit == Owner)
		{
			return false;
		}

		if (!unit.AliveAndWell)
		{
			return false;
		}

		// With mOnlyPlayerCollectable true, only the player passes; the enemy check below matters
		// only when it is false.
		if (mOnlyPlayerCollectable && !unit.IsPlayer)
		{
			return false;
		}
		
		if (!unit.IsPlayer && !unit.IsTag("EnemyCharacter"))
		{
			return false;
		}
		
		return true;
	}
}
