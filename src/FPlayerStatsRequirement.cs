/*
 * Defines the base for requirements checked against FPlayerStats, plus an abstract subclass for
 * requirements built from two integers and a comparison operator. The base maps an XML Type
 * attribute to a concrete requirement, reports no required character and returns no copy, so
 * subclasses override what they need. The two-value subclass resets its fields in Init and reads
 * Value, Value2 and Op from XML. It writes them to a savegame after the base data, in an order
 * LoadInternal must read back exactly.
 */
using System;
using UnityEngine;
using System.Xml;
using BXP;

public class FPlayerStatsRequirement : FRequirement<FPlayerStats>
{
	
	// ===============================================
	//
	// Public Methods
	//
	// ===============================================
	
	/// <summary>
	/// If this requirement only takes effect with a certain character, otherwise empty.
	/// </summary>
	public virtual string RequiredCharacter
	{
		// An empty string means the requirement does not depend on a character;
		// FRequirementCurrentCharacter overrides this with its own name.
		get { return string.Empty; }
	}


	public static FRequirement<FPlayerStats> AllocateRequirementForXmlElement(XmlElement element)
	{
		// Only the type "CurrentCharacter" builds a requirement, so any other value or a missing
		// attribute gives null and callers must check for it.
		switch ( element.GetAttribute("Type") )
		{
			case "CurrentCharacter":				return new FRequirementCurrentCharacter();
			default:								return null;
		}
	}

	public override FRequirement<FPlayerStats> CreateDeepCopy()
	{
		// The base cannot clone itself; each concrete subclass overrides this to build an instance
		// of its own type.
		return null;
	}
}

public abstract class FRequirementTwoValueIntOperator : FPlayerStatsRequirement
{
	// ===============================================
	//
	// Protected - Constructor
	//
	// ===============================================

	protected FRequirementTwoValueIntOperator() { }

	// ===============================================
	//
	// Public - Variables
	//
	// ===============================================

	public int Value1 { get; protected set; }

	public int Value2 { get; protected set; }

	public MathOperator Operator { get; protected set; }
	
	// ===============================================
	//
	// Public Methods
	//
	// ===============================================
	
	public override void Init()
	{
		base.Init();
		
		// -1 marks an unset value, and LoadXml uses these current values as fallbacks.
		Value1 = -1;
		Value2 = -1;
		Operator = MathOperator.Equal;
	}
	
	public override bool DeepCopy( FRequirement<FPlayerStats> otherRequirement )
	{
		// The base result is ignored; the return value reflects only whether the other requirement
		// has this type.
		base.DeepCopy(otherRequirement);
		
		FRequirementTwoValueIntOperator other = otherRequirement as FRequirementTwoValueIntOperator;
		if (other == null)
		{
			return false;
		}
		
		Value1 = other.Value1;
		Value2 = other.Value2;
		Operator = other.Operator;
		
		return true;
	}
	
	public override bool LoadXml( XmlElement root )
	{
		bool success = base.LoadXml(root);
		if (!success)
		{
			return false;
		}
		
		// Get Value.
		string stemp = root.GetAttrib("Value", Value1.ToString() );
		int itemp;
		// The fallback is Value1's own text, so a missing or non-integer attribute leaves Value1
		// unchanged.
		if ( int.TryParse(stemp, out itemp) )
		{
			Value1 = itemp;
		}
		
		// Get Value2.
		stemp = root.GetAttrib("Value2", Value2.ToString() );
		if ( int.TryParse(stemp, out itemp) )
		{
			Value2 = itemp;
		}
		
		// Get Operator.
		string op = root.GetAttrib("Op", string.Empty);
		MathOperator mathOperator;
		// If the operator text is rejected, false is returned but Value1 and Value2 read above
		// stay assigned.
		if (!base.GetMathOperator(op, out mathOperator))
		{
			return false;
		}
		
		Operator = mathOperator;
		
		return true;
	}
	
	public override void SaveInternal( FSavegameWriter writer )
	{
		base.SaveInternal(writer);
		
		// The write order here must match the read order in LoadInternal.
		writer.Write(Value1);
		writer.Write(Value2);
		writer.WriteEnum(Operator);
	}
	
	public override void LoadInternal( FSavegameReader reader )
	{
		base.LoadInternal(reader);
		
		Value1 = reader.ReadInt();
		Value2 = reader.ReadInt();
		Operator = reader.ReadEnum( MathOperator.Equal );
	}
}
