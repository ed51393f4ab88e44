using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Base for unit actions; every default reports not finished, not started and no target, for
/// subclasses to override.
/// </summary>
public class FUnitActionBase
{
	#region Properties

	/// <summary>
	/// The ID of this action. All IDs are generated from the same pool of IDs,
	/// this pool of Action IDs that is couninually incremented, and allows
	/// for easy selection later on. Even when removed, actions keep their ID
	/// record so they can easily be looked up later if needed.
	/// </summary>
	public int ID { get; protected set; }

	/// <summary>
	/// Reference to the Unit that owns and is performing this action.
	/// </summary>
	protected FUnit mOwner;
	public FUnit Owner { get { return mOwner; } }

	public bool IsFailed { get { return GetIsFailed(); } }
	public bool IsSuccessful { get { return GetIsSuccessful(); } }
	public bool IsFinished { get { return GetIsFinished(); } }

	/// <summary>
	/// Does this action intercept and remove actions already in the actionlist?
	/// </summary>
	public bool DoesInterrupt { get; set; }

	#endregion Properties

	#region Public Methods

	public FUnitActionBase(int newID, FUnit owner)
	{
		ID = newID;
		mOwner = owner;
	}

	#endregion Public Methods

	#region Protected Methods

	public virtual bool GetIsFailed()
	{
		return false;
	}

	public virtual bool GetIsSuccessful()
	{
		return false;
	}

	public virtual bool GetIsFinished()
	{
		return false;
	}

	public virtual int TargetID
	{
		get { return -1; }
	}

	public virtual FPoint2 TargetTile
	{
		get { return FPoint2.invalid; }
	}

	public virtual bool IsAttack
	{
		get { return false; }
	}

	public virtual bool IsMove
	{
		get { return false; }
	}

	public virtual bool IsIdle
	{
		get { return false; }
	}

	public virtual bool Start()
	{
		return false;
	}

	public virtual void Stop()
	{
	}

	public virtual void Update(float deltaTime)
	{
	}

	/// <summary>
	/// Returns true when the action consumed the collision.
	/// </summary>
	public virtual bool CollidedWithUnit( FUnit other )
	{
		// Not interested in a collision... so, dont do anything.
		return false;
	}

	#endregion Protected Methods
}
