/*
 * Sends the player to another level through a pipe on "Interact". It first checks the interact
 * requirements or switches to the required character. For a player sender, it reads LeadsTo as
 * "level.entry", requests the world transition, stops the player's actions, plays a duck animation
 * and plays the entry sound.
 */
using UnityEngine;
using System.Xml.Serialization;


public class FUnitAIWillPipe : FUnitAIBase
{
	#region Properties

	protected int mNumHitsNeeded = 1;

	#endregion Properties


	#region Public Methods

	public FUnitAIWillPipe( FUnit owner ) : base(owner)
	{
	}

	public void DoOpen( FUnit triggeredBy, bool force = false )
	{
		// A missing or invalid LeadsTo makes DoOpen do nothing.
		string LeadsToProp = mOwner.StartData.GetObjectProperty< string >("LeadsTo");

		if( LeadsToProp.Valid() )
		{
			string[] Parts = LeadsToProp.Split( '.' );
			// Text without a '.' logs a warning and aborts; parts past the second are ignored.
			if( Parts.Length < 2 )
			{
				FLog.UnityWarning( "Will pipe has LeadsTo property of: " + LeadsToProp + " which is not in the correct format. Please contact your service provider." );
				return;
			}
			
			string LevelName = Parts[ 0 ];
			string EntryPoint = Parts[ 1 ];

			FPlayerStartParams pp = new FPlayerStartParams() {
				EntryPoint = EntryPoint,
				PlaySound = "Will_Pipe_Out"
			};
			mOwner.World.TryWorldTransition( LevelName, null, pp );

			triggeredBy.AI.StopActions();
			triggeredBy.PlayAnim( "Duck", false );

			FApp.SoundManager.PlaySoundSet( "Will_Pipe_In" );
		}
	}
	#endregion Public Methods
	#region Public Overrides

	public override bool ProcessMessage(FUnitMessage m)
	{
		// See if the base class handles the message at first.
		if (base.ProcessMessage(m))
		{
			return true;
		}
		
		bool handled = false;
		
		switch(m.Message)
		{
			case "Interact":

				// Interacting with the pipe does nothing
				// if your character doesn't fit in the pipes
				if(!Owner.ProtoUnit.CheckInteractRequirements() &&
					!FWorld.Player.TrySwitchToRequiredCharacter(mOwner.ProtoUnit))
				{
					break;
				}
				
				// Past the requirement check, the message counts as handled even if the sender is
				// invalid or not the player.
				handled = true;
				
				if( m.SenderID < 0)
				{
					break;
				}

				FUnit unit = Owner.World.GetUnitByID(m.SenderID);
				
				if( unit == null || !unit.IsPlayer )
				{
					break;
				}

				DoOpen( unit );

				break;
		}
		
		return handled;
	}
	#endregion Public Overrides
}
