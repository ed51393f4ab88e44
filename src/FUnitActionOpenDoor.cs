using UnityEngine;


/////////////////////////////////////////////
/// <summary>
/// An open door action turns the unit to face the target door and toggles it.
/// </summary>
public class FUnitActionOpenDoor : FUnitActionWork {
    //--------------------
    //Constructors
    public FUnitActionOpenDoor(int newID, FUnit owner, FUnit targetUnit)
        : base(newID, owner, targetUnit) {
    }

    //--------------------
    public override void DoWork() {
        //Make sure we're still connected to unit.
        if(mTargetUnit.GO == null) {
            SetState(States.Fail);
            return;
        }
        mOwner.SetFacing(FUnit.GetFacingFromDir(mTargetUnit.GO.transform.position - mOwner.GO.transform.position), false);

        // If the door won't toggle, the failure sound plays and the action fails.
        if(!mTargetUnit.ToggleDoor()) {
            FApp.SoundManager.PlaySoundSet("UIFail");
            SetState(States.Fail);
        }
        else {
            SetState(States.Success);
        }
    }
}
