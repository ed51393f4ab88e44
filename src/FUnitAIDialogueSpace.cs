/*
 * Triggers a one-time dialogue when the player steps onto this unit's tile and its requirements
 * are met, or the player switches to the required character. The next Update shows the dialogue
 * keyed by world and unit name and removes the unit.
 */
using UnityEngine;

public class FUnitAIDialogueSpace : FUnitAIBase
{
	protected bool mTriggered;

	public FUnitAIDialogueSpace(FUnit owner) : base(owner)
	{
	}

	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);

		if (mTriggered)
		{
			DoDialogue();
		}
	}

	public virtual void DoDialogue()
	{
		mOwner.World.TryShowDialogue(mOwner.World.ProtoWorld.Name, mOwner.ProtoUnit.Name);
		mOwner.World.RemoveUnit(mOwner);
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
				if (m.SenderID < 0 || m.SenderID != FWorld.Player.ID)
				{
					break;
				}
				if (!Owner.ProtoUnit.CheckInteractRequirements() && !FWorld.Player.TrySwitchToRequiredCharacter(mOwner.ProtoUnit))
				{
					break;
				}

				mTriggered = true;
				return true;
		}

		return false;
	}
}
