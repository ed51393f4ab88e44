/*
 * Requirement that compares a named FPlayerStats property against a threshold using the operator
 * loaded by the two-value base. Evaluation uses reflection to find the property named
 * ResourceName, whose value becomes the count being tested. It also uses the property named
 * Variable, if there is one, whose value replaces Value1 as the threshold. The values are read
 * from FApp.PlayerStats, and the data argument is only checked for null.
 */
using System;
using System.Reflection;
using System.Xml;
using BXP;

public class FRequirementResourceCount : FRequirementTwoValueIntOperator
{
	// ===============================================
	//
	// Public - Constructor
	//
	// ===============================================

	public FRequirementResourceCount() { }

	// ===============================================
	//
	// Public - Variables
	//
	// ===============================================

	public string ResourceName { get; protected set; }

	public string Variable { get; protected set; }

	
	// ===============================================
	//
	// Public Methods
	//
	// ===============================================
	
	public override void Init()
	{
		base.Init();
		
		ResourceName = string.Empty;
		// Empty names match no property, so the count stays 0 and Value1 keeps its loaded value.
		Variable = string.Empty;
	}
	
	public override bool DeepCopy( FRequirement<FPlayerStats> otherRequirement )
	{
		base.DeepCopy(otherRequirement);
		
		FRequirementResourceCount other = otherRequirement as FRequirementResourceCount;
		if (other == null)
		{
			return false;
		}
		
		// This base call goes to FRequirementTwoValueIntOperator, which copies Value1, Value2 and
		// Operator and returns false if the types do not match.
		if (!base.DeepCopy(otherRequirement))
		{
			return false;
		}
		
		ResourceName = other.ResourceName;
		Variable = other.Variable;
		
		return true;
	}
	
	public override FRequirement<FPlayerStats> CreateDeepCopy()
	{
		FRequirementResourceCount quest = new FRequirementResourceCount();
		quest.DeepCopy(this);
		
		return quest;
	}
	
	public override bool LoadXml( XmlElement root )
	{
		bool success = base.LoadXml(root);
		if (!success)
		{
			return false;
		}
		
		// Get Resource Name.
		ResourceName = root.GetAttrib("ResourceName", ResourceName );
		Variable = root.GetAttribute("Variable", Variable );
		
		return true;
	}
	
	// ===============================================
	//
	// Protected - Methods
	//
	// ===============================================
	
	protected override EvaluateReturnCode EvaluateCore( FPlayerStats data )
	{
		if (data == null)
		{
			return EvaluateReturnCode.ERROR;
		}
		
		// If no property is named ResourceName, the comparison uses 0.
		int compareValue = 0;
		
		try
		{
			// Only public properties are scanned, and the names must match exactly, so "Gold" does
			// not match "gold".
			foreach ( PropertyInfo prop in typeof(FPlayerStats).GetProperties() )
			{
				if (prop.Name == ResourceName)
				{
					// Casting the boxed value to int throws if the property is not an int, and the
					// catch below turns that into ERROR.
					compareValue = (int)prop.GetValue(FApp.PlayerStats, null);
				}
				else if (prop.Name == Variable)
				{
					// This overwrites the stored Value1, so later saves and copies carry the value
					// read here rather than the one from XML.
					Value1 = (int)prop.GetValue(FApp.PlayerStats, null);
				}
			}
		}
		catch (Exception)
		{
			return EvaluateReturnCode.ERROR;
		}
		
		// Value2 is not used; only the count, the operator and Value1 reach EvaluateCount.
		return EvaluateCount(compareValue, Operator, Value1, 0);
	}
	
	public override void SaveInternal( FSavegameWriter writer )
	{
		base.SaveInternal(writer);
		
		// The base data is written first, so LoadInternal must read the two strings in this same
		// order.
		writer.Write(ResourceName);
		writer.Write(Variable);
	}
	
	public override void LoadInternal( FSavegameReader reader )
	{
		base.LoadInternal(reader);
		
		ResourceName = reader.ReadString();
		Variable = reader.ReadString();
	}
}
