/*
 * Runs a switch that, when triggered, plays a turn-on or turn-off animation and sends a message to
 * every unit carrying a target name from its start data. Init runs on the first Update and
 * restores the on state and the message position from saved unit info. DoTrigger starts a
 * transition, and DoTriggerUnits sends the next message in the cycle and flips the state.
 * Subclasses call TriggerUnits directly, with or without an override message.
 */
using UnityEngine;

public class FUnitAITrigger : FUnitAIBase
{
    protected bool mOn = true;
    protected bool mTransitioning;
    protected string[] mTriggerUnits;
    protected string[] mTriggerMessages;
    protected int mTriggerMessageIndex;
		
    public FUnitAITrigger(FUnit owner) : base(owner)
    {
    }

    public bool On
    {
        get { return this.mOn; }
    }
			
    public override void Update(float deltaTime)
    {
        if (!mInitialized)
        {
            Init();
        }
        CheckActions(deltaTime);
        CheckResetTimer(deltaTime);
    }
			
    protected override void Init()
    {
        this.mTriggerUnits = mOwner.StartData.GetTriggerUnits();
        this.mTriggerMessages = mOwner.StartData.GetTriggerMessages();
        // The switch starts on unless StartOff is set; a saved TriggerOn value wins unless the
        // trigger resets.
        bool isOn = !mOwner.StartData.GetObjectProperty<bool>("StartOff");
        string savedState = this.mOwner.GetSavedUnitInfo("TriggerOn");
        if (!this.DoesReset && FCoreUtil.Valid(savedState))
        {
            isOn = bool.Parse(savedState);
        }
        // Plays the animation that moves the switch from its default on state to the restored one.
        if (isOn != this.mOn)
        {
            this.mOwner.PlayAnim((this.mOn ? "TurnOff" : "TurnOn"), false, 100);
            this.mOn = isOn;
        }
        if (this.mOwner.HasSavedUnitInfo("TriggerIndex"))
        {
            this.mTriggerMessageIndex = this.mOwner.GetSavedUnitInfo<int>("TriggerIndex");
        }
        base.Init();
    }
			
    /// <summary>
    /// Ignored during a transition. If the animation plays, units get their message after the
    /// animation's length and player input is locked for at most 0.6 seconds; for example, a 1.2
    /// second animation frees input at 0.6 and sends messages at 1.2. With animate false the
    /// messages go out at once.
    /// </summary>
    public void DoTrigger(bool animate = true)
    {
        if (this.mTransitioning)
        {
            return;
        }
        RegisterInteraction(false);
        if (this.mOwner.PlayAnim(this.mOn ? "TurnOff" : "TurnOn", false, (animate ? 0 : 100)))
        {
            this.mTransitioning = true;
            if (animate)
            {
                float animLength = this.mOwner.GetCurrentAnimLength();
                FGameUtil.DelayExecute(animLength, DoTriggerUnits);
                FWorld.Player.EnableInput(false);
                animLength = Mathf.Min(.6f, animLength);
                FGameUtil.DelayExecute(animLength, () =>
                {
                    FWorld.Player.EnableInput(true);
                });
            }
            else
            {
                this.DoTriggerUnits();
            }
        }
    }

    /// <summary>
    /// Returns the current index and advances it with wraparound, saving the new position; with 3
    /// messages, for example, index 2 returns 2 and stores 0.
    /// </summary>
    protected int GetNextTriggerIndex()
    {
        int returnValue = this.mTriggerMessageIndex;
        this.mTriggerMessageIndex++;
        if (this.mTriggerMessageIndex >= this.mTriggerMessages.Length)
        {
            this.mTriggerMessageIndex = 0;
        }
        this.mOwner.SetSavedUnitInfo("TriggerIndex", this.mTriggerMessageIndex);
        return returnValue;
    }

    /// <summary>
    /// Returns false without sending when there are no target names or messages. An override
    /// message leaves the cycle index unchanged, while null uses up the next cycled message. Every
    /// unit with each target name gets the message, and messages sent while mInitialized is false
    /// carry NoReveal.
    /// </summary>
    protected bool TriggerUnits(string triggerMessageOverride = null)
    {
        if (this.mTriggerUnits == null || this.mTriggerUnits.Length == 0 || this.mTriggerMessages == null || this.mTriggerMessages.Length == 0)
        {
            return false;
        }
        string triggerMessage = triggerMessageOverride ?? this.mTriggerMessages[this.GetNextTriggerIndex()];
        for (int i = 0; i < this.mTriggerUnits.Length; i++)
        {
            string triggerUnit = this.mTriggerUnits[i];
            foreach (var unit in this.mOwner.World.GetUnitsByName(triggerUnit))
            {
                if (unit == null)
                {
                    continue;
                }
                FUnitMessage turnOn = new FUnitMessage()
                {
                    SenderID = this.mOwner.ID,
                    RecipientID = unit.ID,
                    Message = triggerMessage
                };
                if (!this.mInitialized)
                {
                    turnOn.Data = "NoReveal";
                }
                unit.ProcessMessage(turnOn);
            }
        }
        return true;
    }

    protected void DoTriggerUnits()
    {
        if (!TriggerUnits())
            return;
        // The state flips only after messages were sent, and is saved as text so Init can
        // bool.Parse it.
        this.mOn = !this.mOn;
        this.mTransitioning = false;
        this.mOwner.SetSavedUnitInfo("TriggerOn", this.mOn.ToString());
    }
			
    public override bool ProcessMessage(FUnitMessage m)
    {
        if (base.ProcessMessage(m))
        {
            return true;
        }
        bool handled = false;
        switch (m.Message)
        {
            // Attacked is always reported handled, but only a player attacker toggles the switch.
            case "Attacked":
                handled = true;
                if (m.SenderID < 0)
                {
                    break;
                }
                FUnit sender = this.Owner.World.GetUnitByID(m.SenderID);
                if (sender == null || !sender.IsPlayer)
                {
                    break;
                }
                DoTrigger();
                break;
        }
        return handled;
    }
}
