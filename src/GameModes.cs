/// <summary>
/// How a game is played; a start that is not multiplayer is single-player.
/// </summary>
public enum GameModes
{
    SinglePlayer,
    Multiplayer
}
