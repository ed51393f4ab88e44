/// <summary>
/// A node that can take a touch: offered a new touch, it claims it by returning true, and then gets
/// that touch's moves and its end.
/// </summary>
public interface FSingleTouchableInterface
{
    bool HandleSingleTouchBegan(FTouch touch);

    void HandleSingleTouchMoved(FTouch touch);

    void HandleSingleTouchEnded(FTouch touch);

    void HandleSingleTouchCanceled(FTouch touch);
}
