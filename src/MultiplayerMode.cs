/// <summary>
/// How players of a multiplayer start are connected; this game names none.
/// </summary>
public enum MultiplayerMode
{
}
