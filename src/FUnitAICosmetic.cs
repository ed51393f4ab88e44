/*
 * Counts down a timer that resets to a random 2 to 20 seconds whenever it runs out; no other code
 * in the class reads it.
 */
using UnityEngine;

public class FUnitAICosmetic : FUnitAIBase
{
	protected float mTimer;

	protected bool mFirstUpdate;

	public FUnitAICosmetic(FUnit owner) : base(owner)
	{

	}

	public override void Update(float deltaTime)
	{
		if (mTimer <= 0)
		{
			// Reset
			mTimer = FRandom.Generic.RangeFloat(2.0f, 20.0f);

			if (mFirstUpdate)
			{
				mFirstUpdate = false;

				return;
			}
		}
		else
		{
			mTimer -= deltaTime;
		}
	}
}
