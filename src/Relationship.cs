/// <summary>
/// How the owner of a built object stands to the player; this game names none.
/// </summary>
public enum Relationship
{
}
