/// <summary>
/// The state of an animation started on a game object; the play calls that return it give null.
/// </summary>
public class FAnimState
{
}
