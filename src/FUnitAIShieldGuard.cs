/*
 * Gives an enemy a shield that blocks damage on Attacked messages. Once the shield breaks, the
 * guard spawns a shield unit that bounces off and vanishes. Animation names carry a 01 suffix
 * while the shield holds and 02 after it breaks.
 */
using UnityEngine;

public class FUnitAIShieldGuard : FUnitAIEnemy 
{
	protected int mShieldHealth = 1;
	
	public FUnitAIShieldGuard(FUnit owner) : base(owner)
	{
	}
	
	public override bool ProcessMessage(FUnitMessage m)
	{
		if (base.ProcessMessage(m))
			return true;
		
		if (m.SenderID < 0)
			return false;
		FUnit sender = mOwner.World.GetUnitByID(m.SenderID);
		if (sender == null)
			return false;
		
		bool handled = true;
		switch (m.Message)
		{
			// Only adjusts the owner's per-hit damage cap, and the message is still reported
			// unhandled. The hit that breaks the shield still sets the cap to 0; the cap of -1
			// applies from the next Attacked.
			case "Attacked":
			{
                if (mShieldHealth > 0)
                {
                    mOwner.MaxDamageTakenPerHit = 0;
					mOwner.World.SpawnFlyOffText(FLoc.GetString("Blocked"), mOwner.Position, new Vector2(0f, 50f));
					// The shield wears down only when the current character is Nancy; for any
					// other character every hit is blocked.
					if (FApp.PlayerStats.CurrentCharacter == "Nancy")
						mShieldHealth--;
					if (mShieldHealth <= 0)
					{
						mOwner.World.SpawnEffect("PoofEffect", mOwner.Position, 200);
						mOwner.PlayAnim("Hit");
						BounceAwayUnit("ShieldGuardShield");
					}
				}
				else
				{
                    mOwner.MaxDamageTakenPerHit = -1;
				}
				handled = false;
				break;
			}
			default: 
			{
				handled = false;
				break;
			}
		}
		return handled;
	}

	protected void BounceAwayUnit(string unitName)
	{
		int id = -1;
        var spawnResult = mOwner.World.SpawnUnitAtPosition(unitName, mOwner.TilePosition, out id);
        if (spawnResult == FRoom.SpawnUnitResult.Success && id > -1)
        {
            var unit = mOwner.World.GetUnitByID(id);
            if (unit != null)
            {
                // The shield starts half a unit above the guard. Two 1-second tweens then run
                // together: x moves 2 to the left or right, and y drops 0.5 with a bounce. When
                // the second tween completes, the unit is removed.
                unit.GO.transform.position = mOwner.Position + Vector3.up / 2;
                Go.to(unit.GO.transform, 1f, new GoTweenConfig().vector3XProp("localPosition", FRandom.Generic.RandBool() ? -2 : 2, true).setEaseType(GoEaseType.QuadOut));
                Go.to(unit.GO.transform, 1f, new GoTweenConfig().vector3YProp("position", -0.5f, true).setEaseType(GoEaseType.BounceOut).onComplete((tween) =>
                {
                    PoofAwayUnit(unit);
                }));
            }
        }
	}

	protected void PoofAwayUnit(FUnit unit)
	{
		unit.SyncTilePosition();
		mOwner.World.SpawnEffect("PoofEffect", unit.Position, 200);
		unit.Die();
	}
	
	/// <summary>
	/// For example, Walk becomes Walk01 with the shield and Walk02 after it breaks; names not in
	/// the list pass through unchanged.
	/// </summary>
	public override string GetAnimName(string anim)
	{
		int levelSuffix = 1;
		if (mShieldHealth <= 0)
			levelSuffix++;
		switch (anim)
		{
			case "Transition":
			case "Attack":
			case "Idle":
			case "Charge":
			case "ChargeWindUp":
			case "Walk":
			case "Stun":
			case "Hit":
				anim += "0" + levelSuffix;
				break;
		}
		return anim;
	}
}
