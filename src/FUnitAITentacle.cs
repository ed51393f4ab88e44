/*
 * Keeps a tentacle dead once it receives DeadFoLife: it stops obstructing and interacting, idles
 * with Idle_Dead, and records the state in saved unit info.
 */
using UnityEngine;

public class FUnitAITentacle : FUnitAIBase
{
    public FUnitAITentacle(FUnit owner) : base(owner)
    {
    }

    protected override void Init()
    {
        base.Init();
        // Restores the saved dead state on load without replaying Death.
        if (this.mOwner.GetSavedUnitInfo<bool>("DeadFoLife"))
        {
            SetDeadStuff();
        }
    }

    public override bool ProcessMessage(FUnitMessage m)
    {
        if (base.ProcessMessage(m))
        {
            return true;
        }
        if (m.SenderID < 0)
        {
            return false;
        }
        bool handled = false;
        switch (m.Message)
        {
            case "DeadFoLife":
                SetDeadStuff();
                this.mOwner.PlayAnim("Death");
                this.mOwner.AI.RegisterInteraction(true);
                this.mOwner.SetSavedUnitInfo("DeadFoLife", true);
                break;
        }
        return handled;
    }

    protected void SetDeadStuff()
    {
        this.mOwner.Obstructs = false;
        this.mOwner.Interactable = false;
        this.mOwner.SetIdle("Idle_Dead");
    }
}
