/// <summary>
/// Fills the player's health.
/// </summary>
public class FAnimTagFillPlayerHealth : FAnimTag
{
}
