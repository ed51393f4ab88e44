/*
 * Base for tracked statistics: a named item with a change event and hooks for level start, session
 * start, XML save and load, and logging. The generic counter keeps lifetime, session and current
 * values of type T along with level and session counts; LevelStart and SessionStart increase those
 * counts and then call the subclass hooks. The JsonProperty attributes let Json.NET read and write
 * these values through their properties.
 */
using System;
using Newtonsoft.Json;
using System.Xml;

public abstract class FStatItem
{
	public event Action ChangeEvent;

	public string Name { get; set; }

    /// <summary>
    /// Subclasses call this to notify listeners; the null check covers the case with no
    /// subscribers.
    /// </summary>
    protected void FireChangeEvent()
	{
		if (ChangeEvent != null)
		{
			ChangeEvent();
		}
	}

	public abstract void LevelStart();
	public abstract void SessionStart();
	public abstract void SaveXml(XmlElement root);
	public abstract void LoadXml(XmlElement root);
	public abstract void Log();
}

public abstract class FStatItemCounter<T> : FStatItem
{
	protected T mLifetimeTotal;
	protected T mLifetimeLevelMax;
	protected T mLifetimeSessionMax;

	protected T mSessionTotal;
	protected T mSessionLevelMax;

	protected T mCurrent;

	protected int mLifetimeLevelCount;
	protected int mLifetimeSessionCount;
	protected int mSessionLevelCount;

	// Use a property instead of these to allow other coding styles to make modifications.
	[JsonProperty] public T LifetimeTotal { get { return this.mLifetimeTotal; } protected set { mLifetimeTotal = value; } }
	[JsonProperty] public T LifetimeLevelMax { get { return this.mLifetimeLevelMax; } protected set { mLifetimeLevelMax = value; } }
	[JsonProperty] public T LifetimeSessionMax { get { return this.mLifetimeSessionMax; } protected set { mLifetimeSessionMax = value; } }

	[JsonProperty] public T SessionTotal { get { return this.mSessionTotal; } protected set { mSessionTotal = value; } }
	[JsonProperty] public T SessionLevelMax { get { return this.mSessionLevelMax; } protected set { mSessionLevelMax = value; } }

	[JsonProperty] public T Current { get { return this.mCurrent; } protected set { mCurrent = value; } }

	[JsonProperty] public int LifetimeLevelCount { get { return this.mLifetimeLevelCount; } protected set { mLifetimeLevelCount = value; } }
	[JsonProperty] public int LifetimeSessionCount { get { return this.mLifetimeSessionCount; } protected set { mLifetimeSessionCount = value; } }
	[JsonProperty] public int SessionLevelCount { get { return this.mSessionLevelCount; } protected set { mSessionLevelCount = value; } }

	/// <summary>
	/// The counts are increased before the hook, so InternalLevelStart already sees the new level
	/// number.
	/// </summary>
	public override void LevelStart()
	{
		mLifetimeLevelCount++;
		mSessionLevelCount++;

		InternalLevelStart();
	}

	public override void SessionStart()
	{
		// Session start leaves the session fields and mSessionLevelCount unchanged here; any reset
		// is left to InternalSessionStart.
		mLifetimeSessionCount++;

		InternalSessionStart();
	}

    /// <summary>
    /// Subclasses define how an amount changes Current and the totals, since adding values of type
    /// T needs a concrete type.
    /// </summary>
    public abstract void Add(T amount);

	public abstract void Clear();

	public abstract void InternalLevelStart();

	public abstract void InternalSessionStart();	
}
