/// <summary>
/// How a label lays out its text: the width at which it wraps (0: no limit).
/// </summary>
public class FTextParams
{
    public float ClipWidth { get; set; }
}
