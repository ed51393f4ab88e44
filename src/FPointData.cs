/// <summary>
/// Plain record pairing a Name with a Position, starting as an empty name and FPoint2.invalid.
/// </summary>
public class FPointData
{
    public FPointData()
    {
        Name = string.Empty;
        Position = FPoint2.invalid;
    }

    public string Name
    {
        get;
        set;
    }

    public FPoint2 Position
    {
        get;
        set;
    }

}
