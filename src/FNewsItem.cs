/// <summary>
/// One news item of the news feed. Items with a higher ID are newer; Popup items are shown
/// unasked when they are new.
/// </summary>
public class FNewsItem
{
    public int ID { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    public string URL { get; set; }
    public bool Popup { get; set; }
}
