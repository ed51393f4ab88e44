using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Gives the loot of one child, picked at random by the children's weights; an Empty child is
/// the chance of nothing.
/// </summary>
public class FLootNodeOr<TStats, TDesc> : FLootNode<TStats, TDesc>
{
    public FLootNodeOr(ILootTableManager<TStats, TDesc> m) : base(m)
    {
    }

    public override bool LoadXml(XmlElement element)
    {
        return base.LoadXml(element) && LoadChildNodes(element);
    }

    protected override void EvaluateCore(TStats stats, List<TDesc> results, FRandom random)
    {
        float totalWeight = 0f;
        for (int i = 0; i < mChildren.Count; i++)
        {
            totalWeight += mChildren[i].Weight;
        }
        if (totalWeight <= 0f)
        {
            return;
        }

        float roll = random.RangeFloat(0f, totalWeight);
        for (int i = 0; i < mChildren.Count; i++)
        {
            roll -= mChildren[i].Weight;
            if (roll < 0f || i == mChildren.Count - 1)
            {
                mChildren[i].Evaluate(stats, results, random);
                return;
            }
        }
    }
}
