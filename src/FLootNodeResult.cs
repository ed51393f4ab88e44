using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A leaf giving the result its element describes (through the manager).
/// </summary>
public class FLootNodeResult<TStats, TDesc> : FLootNode<TStats, TDesc>
{
    protected TDesc mResult;

    public FLootNodeResult(ILootTableManager<TStats, TDesc> m) : base(m)
    {
    }

    public override bool LoadXml(XmlElement element)
    {
        if (!base.LoadXml(element))
        {
            return false;
        }
        mResult = mManager.GetResultForXmlElement(element);
        return mResult != null;
    }

    protected override void EvaluateCore(TStats stats, List<TDesc> results, FRandom random)
    {
        results.Add(mResult);
    }
}
