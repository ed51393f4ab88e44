/// <summary>
/// A named tag with a numeric ID.
/// </summary>
public class FTag
{
    public int ID { get; set; }
    public string Name { get; set; }
}
