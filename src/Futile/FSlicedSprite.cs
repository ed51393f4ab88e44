/// <summary>
/// A nine-slice sprite: the element's corners keep their size (times the slice scale) while the
/// middle stretches to the sprite's size.
/// </summary>
public class FSlicedSprite : FSprite
{
    protected float mSliceScale;

    public FSlicedSprite(string elementName, float sliceScale = 1) : this(elementName, elementName, sliceScale)
    {
    }

    public FSlicedSprite(string name, string elementName, float sliceScale = 1) : base(name, elementName)
    {
        mSliceScale = sliceScale;
    }
}
