/// <summary>
/// The difficulty a game starts with.
/// </summary>
public enum GameDifficulties
{
    Normal
}
