/// <summary>
/// A named message between units, addressed by sender and recipient IDs that default to -1.
/// </summary>
public class FUnitMessage {
    public int SenderID { get; set; }
    public int RecipientID { get; set; }
    public string Message { get; set; }
    public string Data { get; set; }
	public FUnitMessage() {
		SenderID = -1;
		RecipientID = -1;
		Message = string.Empty;
		Data = string.Empty;
	}
}
