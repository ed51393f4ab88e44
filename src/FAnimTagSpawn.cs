/// <summary>
/// Spawns an object from the animated one.
/// </summary>
public class FAnimTagSpawn : FAnimTag
{
}
