using System.Collections.Generic;
using System.Xml;

/// <summary>
/// A node of a loot table. Every node may carry "Require" children, read through the manager
/// when it is also an IRequirementManager; a node whose requirements are not all met by the
/// stats gives nothing. Weight (default 1) is the node's share when an Or parent picks one child.
/// </summary>
public abstract class FLootNode<TStats, TDesc>
{
    protected ILootTableManager<TStats, TDesc> mManager;
    protected List<FRequirement<TStats>> mRequirements = new List<FRequirement<TStats>>();
    protected List<FLootNode<TStats, TDesc>> mChildren = new List<FLootNode<TStats, TDesc>>();

    protected FLootNode(ILootTableManager<TStats, TDesc> manager)
    {
        mManager = manager;
        Weight = 1f;
    }

    public float Weight { get; protected set; }

    /// <summary>
    /// Adds this node's loot for stats to results.
    /// </summary>
    public void Evaluate(TStats stats, List<TDesc> results, FRandom random)
    {
        for (int i = 0; i < mRequirements.Count; i++)
        {
            if (!mRequirements[i].Evaluate(stats))
            {
                return;
            }
        }
        EvaluateCore(stats, results, random);
    }

    public virtual bool LoadXml(XmlElement element)
    {
        Weight = element.GetAttrib("Weight", 1f);

        IRequirementManager<TStats> requirementManager = mManager as IRequirementManager<TStats>;
        foreach (XmlNode node in element.ChildNodes)
        {
            XmlElement child = node as XmlElement;
            if (child == null || child.Name != "Require")
            {
                continue;
            }

            FRequirement<TStats> requirement = requirementManager != null ? requirementManager.AllocateRequirementForXmlElement(child) : null;
            if (requirement == null)
            {
                FLog.UnityError("Loot node " + element.Name + " has a requirement that cannot be built.");
                return false;
            }
            requirement.Init();
            if (!requirement.LoadXml(child))
            {
                return false;
            }
            mRequirements.Add(requirement);
        }
        return true;
    }

    protected abstract void EvaluateCore(TStats stats, List<TDesc> results, FRandom random);

    /// <summary>
    /// Loads every child element but "Require" into mChildren, for And and Or; false when one is
    /// no node or fails to load.
    /// </summary>
    protected bool LoadChildNodes(XmlElement element)
    {
        foreach (XmlNode node in element.ChildNodes)
        {
            XmlElement child = node as XmlElement;
            if (child == null || child.Name == "Require")
            {
                continue;
            }

            FLootNode<TStats, TDesc> childNode = mManager.AllocateNodeForXmlElement(child);
            if (childNode == null)
            {
                FLog.UnityError("Unknown loot node: " + child.Name);
                return false;
            }
            if (!childNode.LoadXml(child))
            {
                return false;
            }
            mChildren.Add(childNode);
        }
        return true;
    }
}
