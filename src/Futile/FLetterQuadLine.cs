/// <summary>
/// One laid-out line of a label, with its letters (the visible characters), for per-letter effects.
/// </summary>
public struct FLetterQuadLine
{
    public string Text;

    public int QuadCount;
}
