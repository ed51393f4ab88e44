/*
 * Rolls every child in turn into one shared results list; loading fails unless both the base
 * element and its child nodes load.
 */
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Gives the loot of every child.
/// </summary>
public class FLootNodeAnd<TStats, TDesc> : FLootNode<TStats, TDesc>
{
    public FLootNodeAnd(ILootTableManager<TStats, TDesc> m) : base(m)
    {
    }

    public override bool LoadXml(XmlElement element)
    {
        return base.LoadXml(element) && LoadChildNodes(element);
    }

    protected override void EvaluateCore(TStats stats, List<TDesc> results, FRandom random)
    {
        for (int i = 0; i < mChildren.Count; i++)
        {
            // Children share one random source in list order, so their order can change what later
            // children roll.
            mChildren[i].Evaluate(stats, results, random);
        }
    }
}
