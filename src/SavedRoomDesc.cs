/// <summary>
/// A room the player has visited, saved with the player state: its "World|Room" identifier and
/// the index of the entrance last used (-1 for none).
/// </summary>
public class SavedRoomDesc
{
    public SavedRoomDesc()
    {
        ID = string.Empty;
        EntranceUsed = -1;
    }

    public SavedRoomDesc(SavedRoomDesc other)
    {
        ID = other.ID;
        EntranceUsed = other.EntranceUsed;
    }

    public string ID { get; set; }

    public int EntranceUsed { get; set; }
}
