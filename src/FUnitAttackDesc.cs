/// <summary>
/// Pairs an integer ID with a float Time value.
/// </summary>
public class FUnitAttackDesc
{
   public int ID { get; set; }
   public float Time { get; set; }
}
