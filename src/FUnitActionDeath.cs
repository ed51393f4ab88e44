/*
 * Kills the owner once. With a Death animation it removes the unit after that animation's length,
 * first clearing its obstruction and shadow if the world still holds it. Without one it spawns a
 * poof effect, plus a sound for enemies, and removes it at once. Stop runs the same work.
 */
using UnityEngine;

public class FUnitActionDeath : FUnitActionWork
{
	#region Properties

	protected bool mDed = false;

	#endregion Properties

	#region Public Methods

	public FUnitActionDeath(int newID, FUnit owner) : base(newID, owner, owner)
	{
	}

	#endregion Public Methods

	#region Public Overrides

	public override void DoWork()
	{
		if (mDed)
		{
			return;
		}

		// An owner already dead is skipped and mDed stays false.
		if (!mOwner.Alive)
		{
			return;
		}

		mOwner.SetAlive(false);
		float deathDelay = 0;

		if (mOwner.PlayAnim("Death", false))
		{
			deathDelay = mOwner.GetCurrentAnimLength();
			
			if (FApp.World.GetUnitByID(Owner.ID) != null)
			{
				mOwner.Obstructs = false;
				var shadow = mOwner.GO.transform.Find("Shadow");
				
				if (shadow != null)
				{
					shadow.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			string effectName = "PoofEffect";

			if (mOwner.IsTag("EnemyCharacter"))
			{
				effectName = "DeathPoofEffect";
				FApp.SoundManager.PlaySoundSet("PistolGuard_Death");
			}

			mOwner.World.SpawnEffect(effectName, mOwner.Position, 200);
		}
		
		mOwner.World.RemoveUnit(mOwner, deathDelay);
		mDed = true;
	}

	public override void Stop ()
	{
		DoWork ();
	}

	#endregion Public Overrides
}
