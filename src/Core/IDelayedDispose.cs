/// <summary>
/// An object whose disposal FDelayedDestroyQueue runs on a later frame.
/// </summary>
public interface IDelayedDispose
{
    void DelayedDispose();
}
