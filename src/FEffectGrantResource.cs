/*
 * An effect holding a resource type and an amount; its Apply and LoadXml only return true.
 */
using System.Xml;

public class FEffectGrantResource : FEffect
{
	public int ResourceTypeID
	{
		get; set;
	}
	
	public int Amount
	{
		get; set;
	}
	
	public override bool Apply ()
	{
        return true;
	}
	
	public override bool LoadXml (XmlElement root)
	{
        return true;
	}
}
