using UnityEngine;

//---------------------------------
//An emitter fires off another unit.
//It hides the unit if it's told to be turned off.
public class FUnitEmitter : FUnit {
    protected bool mOn = true;
    protected FUnit mEmittedUnit;

    //-----------------
    //Constructors
    public FUnitEmitter(FRoom room, FProtoUnitStartData pusd, int newID) : base(room, pusd, newID) {
        EmitUnit = ProtoUnit.EmitUnit;
        // A saved "EmitterOn" value overrides the StartOff property; it must parse as a bool or
        // construction throws.
        if(pusd.GetObjectProperty<bool>("StartOff")) {
            mOn = false;
        }

        if(FCoreUtil.Valid(GetSavedUnitInfo("EmitterOn"))) {
            mOn = bool.Parse(GetSavedUnitInfo("EmitterOn"));
        }
    }

    //-----------------
    //Properties
    public bool On { get { return mOn; } }
    public string EmitUnit { get; set; }
    public FUnit EmittedUnit { get { return mEmittedUnit; } }
    public FAnimEntry.AnimFacing FacingOverride;
    /// <summary>
    /// A None override means the emitted unit uses the emitter's own facing.
    /// </summary>
    public FAnimEntry.AnimFacing EmitFacing { get { return FacingOverride == FAnimEntry.AnimFacing.None ?  Facing : FacingOverride; } }

    //--------
    public override void Trigger(int unitID = -1) {
        if(mOn) {
            //Remove unit out.
            TurnOff();
        } else {
            //Emit unit
            TurnOn();
        }
    }

    //-----------------
    //Spawning of the units themselves needs to happen in the SpawnCompleted message, as the unit
    //may himself not have been spawned from the room yet and synced.
    protected override void SpawnCompleted() {
        base.SpawnCompleted();
        if(mOn) {
            TurnOn();
        } else {
            TurnOff();
        }
    }

    //-----------------
    public bool DoEmit(FPoint2 offset = default(FPoint2)) {
        FProtoUnit pu = FApp.ProtoUnitManager.GetProtoUnit(EmitUnit);
        if(pu == null) {
            return false;
        }

        // Count is always 0, so every emitted unit gets the same name suffix.
        int count = 0;
        FPoint2 optionalOffset = offset == default(FPoint2) ? FPoint2.zero : offset;
        FProtoUnitStartData newStart = new FProtoUnitStartData {
             Position = TilePosition + optionalOffset, Facing = EmitFacing, ProtoUnit = this.EmitUnit, Name = Name + "_" + pu.Name + "_" + count
        };

        //Create a new unit from an empty src and spawn it.  Note that there are plenty
        //of reasons that source might fail (like a bad setup, or attempting to spawn
        //on a blocked tile).  In the event of a failure the src will be null.
        int newUnitID = -1;
        // Spawning can fail, e.g. on a blocked tile, leaving no emitted unit.
        FRoom.SpawnUnitResult result = this.Room.SpawnUnit(newStart, out newUnitID);
        if(result == FRoom.SpawnUnitResult.Success && newUnitID > -1) {
            mEmittedUnit = World.GetUnitByID(newUnitID);
            // The new unit gets "FirstBorn" before TurnOn shows it.
            this.SendMessage(mEmittedUnit, "FirstBorn");
            return true;
        }
        return false;
    }

    //-----------------
    public void RemoveEmitUnits() {
        if(mEmittedUnit == null) {
            return;
        }
        World.RemoveUnit(mEmittedUnit);
        mEmittedUnit = null;
    }

    //-----------------
    public void TurnOn() {
        if(mEmittedUnit == null) {
            // If spawning fails the emitter stays off and nothing is saved, so the next Trigger
            // tries again.
            if(!DoEmit()) {
                return;
            }
        }

        mOn = true;
        PlayAnim("Idle", true, null, true);
        SetSavedUnitInfo("EmitterOn", mOn.ToString());
        if(mEmittedUnit != null) {
            SendMessage(mEmittedUnit, "Show");
        }
    }

    //-----------------
    public void TurnOff() {
        // Turning off only hides the emitted unit; it stays in the world until RemoveEmitUnits.
        mOn = false;
        PlayAnim("Idle_Off", true, null, true);
        SetSavedUnitInfo("EmitterOn", mOn.ToString());
        if(mEmittedUnit != null) {
            SendMessage(mEmittedUnit, "Hide");
        }

    }
}
