using UnityEngine;

/// <summary>
/// A number label that can roll ("pinball") up or down to a new number over a short time.
/// </summary>
public class FUIPinballText : FNode
{
    public const float cRollTime = 1.0f;

    protected FLabel mLabel;
    protected int mFrom;
    protected int mTo;
    protected float mElapsed;
    protected bool mRolling;

    public FUIPinballText(string name, string font, string text, float pointSize) : base(name)
    {
        mLabel = new FLabel(name + ".Label", font, text, pointSize);
        mLabel.SetParent(this);
        mLabel.ExpandToFill(this);
    }

    public void Justify(Sides x, Sides y)
    {
        mLabel.Justify(x, y);
    }

    public void SetNumber(int number)
    {
        SetNumber(number, number, false);
    }

    /// <summary>
    /// Shows number; with animate the shown number rolls to it from from.
    /// </summary>
    public void SetNumber(int number, int from, bool animate)
    {
        mFrom = from;
        mTo = number;
        mElapsed = 0.0f;
        mLabel.Text = (animate ? from : number).ToString();
        if (animate && from != number && !mRolling)
        {
            mRolling = true;
            Futile.Instance.AddSignalUpdate(HandleUpdate);
        }
    }

    protected override void HandleUpdate()
    {
        mElapsed += Time.deltaTime;
        float t = Mathf.Clamp01(mElapsed / cRollTime);
        mLabel.Text = Mathf.RoundToInt(Mathf.Lerp(mFrom, mTo, t)).ToString();
        if (t >= 1.0f)
        {
            mRolling = false;
            Futile.Instance.RemoveSignalUpdate(HandleUpdate);
        }
    }
}
