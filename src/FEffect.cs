/*
 * Builds effects from XML through a registry that maps an element name to a type's parameterless
 * constructor. Types must be registered with AddConstructorInfo before any loading.
 * CreateFromXmlNode then constructs the effect for an element and lets it read its own fields,
 * returning null on any failure.
 */
using System;
using System.Reflection;
using System.Xml;

using System.Collections.Generic;
 
public class FEffect
{
	protected static Dictionary<string, ConstructorInfo> mEffectConstructors;

	static FEffect()
	{
		mEffectConstructors = new Dictionary<string, ConstructorInfo>();
	}
	
	public static FEffect AllocateForXmlNode(XmlElement root)
	{
		// fill in effect-type specific fields of the node
		string localName = root.Name;
		if (localName == null)
		{
			FLog.UnityError("Missing effect type");
			return null;
		}
		
		ConstructorInfo cInfo;
		if (!mEffectConstructors.TryGetValue(localName, out cInfo))
		{
			FLog.UnityError("No constructor registered for type: " + localName + ". Add to static FEffect constructor or register somewhere at startup.");
            return null;
		}
		
        // Example: after AddConstructorInfo("Grant", typeof(FEffectGrantResource)), an element
        // named Grant yields a new FEffectGrantResource.
        return cInfo.Invoke(null) as FEffect;
    }
	
	public static void AddConstructorInfo(string name, Type type)
	{
		ConstructorInfo info = type.GetConstructor(new Type[]{});
		if (info == null)
		{
			FLog.UnityError("Did not find parameterless constructor for: " + type.Name);
			return;
		}
		
		// Dictionary.Add throws if the same name is registered twice.
		mEffectConstructors.Add(name , info);
	}
	
	public static FEffect CreateFromXmlNode(XmlElement root)
	{
		FEffect effect = AllocateForXmlNode(root);
		if (effect == null)
			return null;
		
		bool success = effect.LoadXml(root);
		if (!success)
			return null;
		
		return effect;
	}
	
	public virtual bool Apply()
	{
		return true;
	}
	
	public virtual bool LoadXml(XmlElement root)
	{
		return true;
	}
}
