/// <summary>
/// Plays an impact effect on the object.
/// </summary>
public class FAnimTagImpactEffect : FAnimTag
{
}
