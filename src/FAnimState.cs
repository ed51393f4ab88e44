/// <summary>
/// The state of an animation started on a game object (FAnimRunner.PlayAnimType); FGameObjectWrapper's
/// play call gives null.
/// </summary>
public class FAnimState
{
}
