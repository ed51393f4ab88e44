/// <summary>
/// Told by a running animation when one of its tags is reached, when a looping animation starts
/// over and when one that does not loop ends. actionID names the play the tag belongs to.
/// </summary>
public interface IAnimTagResponder
{
    void FireTag(FAnimTag tag, int actionID);
    void FireLoopTag(int actionID);
    void FireEndTag(int actionID);
}
