/*
 * Requirement that passes only when the player's current character has exactly the configured
 * name. It overrides RequiredCharacter with that name, so code that reads the property through the
 * base class sees the constraint. Init clears the name and LoadXml fills it from a CharacterName
 * attribute. The copy methods clone the name, and the savegame methods persist it as a string.
 */
using System.Xml;
using BXP;

public class FRequirementCurrentCharacter : FPlayerStatsRequirement
{

	// ===============================================
	//
	// Public - Constructor
	//
	// ===============================================

	public FRequirementCurrentCharacter() {}

	// ===============================================
	//
	// Public - Variables
	//
	// ===============================================

	public string CharacterName { get; protected set; }

	/// <summary>
	/// The base returns an empty string, so this override is what lets callers find out which
	/// character the requirement needs.
	/// </summary>
	public override string RequiredCharacter
	{
		get { return CharacterName; }
	}

	
	// ===============================================
	//
	// Public Methods
	//
	// ===============================================
	
	public override void Init()
	{
		base.Init();
		
		// Until XML or a savegame sets it, the name is empty.
		CharacterName = string.Empty;
	}
	
	public override bool DeepCopy( FRequirement<FPlayerStats> otherRequirement )
	{
		base.DeepCopy(otherRequirement);
		
		FRequirementCurrentCharacter character = otherRequirement as FRequirementCurrentCharacter;
		if (character == null)
		{
			return false;
		}
		
		CharacterName = character.CharacterName;
		
		return true;
	}
	
	public override FRequirement<FPlayerStats> CreateDeepCopy()
	{
		FRequirementCurrentCharacter newCharacter = new FRequirementCurrentCharacter();
		newCharacter.DeepCopy(this);
		
		return newCharacter;
	}
	
	public override bool LoadXml( XmlElement root )
	{
		bool success = base.LoadXml(root);
		if (!success)
		{
			return false;
		}
		
		// Get Character Name.
		string sTemp = root.GetAttrib("CharacterName", CharacterName );
		CharacterName = sTemp;
		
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
		
		// This is an exact, case-sensitive string comparison, so "Hero" does not match "hero".
		if (data.CurrentCharacter != CharacterName)
		{
			return EvaluateReturnCode.FAILURE;
		}
		
		return EvaluateReturnCode.SUCCESS;
	}
	
	public override void SaveInternal( FSavegameWriter writer )
	{
		base.SaveInternal(writer);
		
		// Must stay in step with the ReadString in LoadInternal.
		writer.Write(CharacterName);
	}
	
	public override void LoadInternal( FSavegameReader reader )
	{
		base.LoadInternal(reader);
		
		CharacterName = reader.ReadString();
	}
}
