/// <summary>
/// Holds the integer status and the message of a storage server error response.
/// </summary>
public class FStorageServerResponseError
{
	public int Status { get; set; }
	public string Message { get; set; }
}
