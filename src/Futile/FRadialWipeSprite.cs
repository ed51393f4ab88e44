/// <summary>
/// A sprite shown as a pie: only the given fraction (0 to 1) of the circle is visible.
/// </summary>
public class FRadialWipeSprite : FSprite
{
    protected float mPercentage = 1.0f;

    public FRadialWipeSprite(string elementName) : base(elementName)
    {
    }

    public float percentage
    {
        get { return mPercentage; }
        set { mPercentage = UnityEngine.Mathf.Clamp01(value); }
    }
}
