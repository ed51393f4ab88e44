using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Gives the loot of the table named by its Name attribute, looked up when rolled so that tables
/// may include ones loaded after them.
/// </summary>
public class FLootNodeInclude<TStats, TDesc> : FLootNode<TStats, TDesc>
{
    protected string mTableName;

    public FLootNodeInclude(ILootTableManager<TStats, TDesc> m) : base(m)
    {
    }

    public override bool LoadXml(XmlElement element)
    {
        mTableName = element.GetAttrib("Name", string.Empty);
        return base.LoadXml(element) && FCoreUtil.Valid(mTableName);
    }

    protected override void EvaluateCore(TStats stats, List<TDesc> results, FRandom random)
    {
        FLootNode<TStats, TDesc> root = mManager.GetRootNode(mTableName);
        if (root == null)
        {
            FLog.UnityWarning("Loot table includes unknown table " + mTableName);
            return;
        }
        root.Evaluate(stats, results, random);
    }
}
