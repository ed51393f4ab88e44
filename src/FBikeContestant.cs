/*
 * Holds one bike-contest contestant's state: a state enum, the FUnit it drives, and its speed,
 * lane and shake timing values.
 */
using UnityEngine;

public class FBikeContestant
{
    public enum ContestantStates
    {
        IDLE,
        STUNNED,
        CHARGING,
        FIRING,
    }

    public ContestantStates State;
    public FUnit Unit { get; set; }
    /// <summary>
    /// Forwards to Unit; with no Unit it reads false and ignores writes.
    /// </summary>
    public bool InputEnabled
    {
        get
        {
            if (Unit == null)
                return false;

            return Unit.InputEnabled;
        }
        set
        {
            if (Unit == null)
                return;

            Unit.EnableInput(value);
        }
    }

    public float MoveSpeed { get; set; }
    public float LastLaneCheck { get; set; }
    public int CurrentLane { get; set; }
    public float ShakeUntilTime { get; set; }
}
