using System.Collections.Generic;

/// <summary>
/// A leaf giving nothing: under an Or, its weight is the chance of no loot.
/// </summary>
public class FLootNodeEmpty<TStats, TDesc> : FLootNode<TStats, TDesc>
{
    public FLootNodeEmpty(ILootTableManager<TStats, TDesc> m) : base(m)
    {
    }

    protected override void EvaluateCore(TStats stats, List<TDesc> results, FRandom random)
    {
    }
}
