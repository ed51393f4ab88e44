using UnityEngine;


/////////////////////////////////////////////
/// <summary>
/// An interact action turns the unit to face the target unit and sends it an "Interact" message.
/// </summary>
public class FUnitActionInteract : FUnitActionWork {
    //--------------------
    //Constructors
    public FUnitActionInteract(int newID, FUnit owner, FUnit targetUnit)
        : base(newID, owner, targetUnit) {
    }

    public override void DoWork() {
        if(GetIsFinished()) {
            return;
        }

        //Make sure we're still connected to unit.
        if(mTargetUnit.GO == null) {
            SetState(States.Fail);
            return;
        }
        // Faces the target before sending the message, so any reaction to "Interact" sees the
        // owner already turned.
        mOwner.SetFacing(FUnit.GetFacingFromDir(mTargetUnit.GO.transform.position - mOwner.GO.transform.position), false);

        // The message is sent once and the action succeeds at once, whatever the target does with
        // it.
        mTargetUnit.ProcessMessage(new FUnitMessage() { SenderID = mOwner.ID, RecipientID = mTargetUnit.ID, Message = "Interact" });
        SetState(States.Success);
    }

}
