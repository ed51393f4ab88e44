/*
 * Runs the given delegate on the first DoWork and succeeds; a null delegate just succeeds.
 */
using System;
using UnityEngine;

public class FUnitActionCallMethod : FUnitActionWork
{
	#region Properties

	protected Action mAction;

	#endregion Properties

	#region Public Methods

	public FUnitActionCallMethod(int newID, FUnit owner, Action action) : base(newID, owner, owner)
	{
		mAction = action;
	}

	#endregion Public Methods

	#region Public Overrides

	public override void DoWork()
	{
		if( mAction != null )
		{
			mAction.Invoke();
		}

		SetState( States.Success );
	}

	#endregion Public Overrides
}
