/// <summary>
/// The kind of game a start describes; this game names none.
/// </summary>
public enum GameTypes
{
}
