/*
 * Holds the effects built from an XML element's child elements and applies them in order.
 */
using System.Xml;
using System.Collections.Generic;

public class FEffectList
{
	protected List<FEffect> mEffects = new List<FEffect>();
	
	public bool Apply()
	{
		// Each effect's result is ignored, and the list always reports success.
		foreach (FEffect fx in mEffects)
		{
			fx.Apply();
		}
		return true;
	}
	
	public int GetNumEffects()
	{
		return mEffects.Count;
	}
	
	public FEffect GetEffect(int index)
	{
		return mEffects[index];
	}
	
	/// <summary>
	/// Children that fail to build are skipped, and this always returns true, so CreateFromXml
	/// never returns null.
	/// </summary>
	public bool LoadXml(XmlElement root)
	{
		foreach (XmlNode node in root.ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element)
				continue;
			
			XmlElement element = node as XmlElement;
			FEffect effect = FEffect.CreateFromXmlNode(element);
			
			if (effect == null)
				continue;
			
			mEffects.Add(effect);
		}
		
		return true;
	}
	
	public static FEffectList CreateFromXml(XmlElement root)
	{
		FEffectList list = new FEffectList();
		bool success = list.LoadXml(root);
		
		if (!success)
			return null;
		
		return list;
	}
}
