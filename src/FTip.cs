/// <summary>
/// A tip with a numeric ID, a name and a details text; the constructor sets the ID and empties both
/// strings.
/// </summary>
public class FTip
{
	public FTip(int id)
	{
		Initialize(id);
	}

	public int ID
	{
		get;
		set;
	}

	public string Name
	{
		get;
		set;
	}

	public string Details
	{
		get;
		set;
	}

	public void Initialize(int id)
	{
		ID = id;
		Name = string.Empty;
		Details = string.Empty;
	}
}
