/// <summary>
/// Pairs a unit with a show-until time and a despawning flag.
/// </summary>
public class FFloatyLoots
{
   public bool Despawning = false;

   public FUnit Unit { get; set; }
   public float ShowUntil { get; set; }
}
