/// <summary>
/// AI of an emitted laser segment. The emitter shows and hides the segment; a hidden segment
/// leaves its tile, so a mirror on it stops reflecting, and a segment that is itself an emitter
/// passes the switch on down the beam.
/// </summary>
public class FUnitAILaserSegment : FUnitAIBase
{
    public FUnitAILaserSegment(FUnit owner) : base(owner)
    {
    }

    public override bool ProcessMessage(FUnitMessage m)
    {
        if (base.ProcessMessage(m))
        {
            return true;
        }

        FUnitEmitter emitter = mOwner as FUnitEmitter;
        switch (m.Message)
        {
            case "Show":
                mOwner.Show();
                if (emitter != null)
                {
                    emitter.TurnOn();
                }
                return true;
            case "Hide":
                mOwner.Hide();
                if (emitter != null)
                {
                    emitter.TurnOff();
                }
                return true;
        }
        return false;
    }
}
