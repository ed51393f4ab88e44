/// <summary>
/// Plain settable record of a Name, a Position and a LeadsTo string. Position starts invalid,
/// LeadsTo starts empty and ShowChapterTitle starts at -1.
/// </summary>
public class FEntryData
{
    public FEntryData()
    {
        Position = FPoint2.invalid;
        LeadsTo = string.Empty;
        ShowChapterTitle = -1;
    }

    public string Name { get; set; }

    public FPoint2 Position { get; set; }

    public string LeadsTo { get; set; }

    public int ShowChapterTitle { get; set; }

}
