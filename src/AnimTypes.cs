/// <summary>
/// An animation type ID taken as an enum. The IDs themselves are handed out by FAnimDefManager
/// from the type names in the animation definitions ("Idle" is 0), so no values are named here.
/// </summary>
public enum AnimTypes
{
}
