/*
 * An integer counter tracked at three scopes: the current level, the session and the lifetime. It
 * keeps running totals and the highest values reached. Add updates every scope at once. Level and
 * session starts reset only their own scope, and the values are saved to and read from XML
 * attributes.
 */
using BXPCoreUtil;
using System.Xml;


public class FStatItemCounterInt : FStatItemCounter<int>
{
	public FStatItemCounterInt()
	{
	}


	/// <summary>
	/// Worked example from a fresh session: Add(5) then Add(-2). This gives Current 3, SessionTotal
	/// 3 and LifetimeTotal 3, while SessionLevelMax, LifetimeLevelMax and LifetimeSessionMax stay
	/// at 5. Maxima never go down here, even when the amount is negative.
	/// </summary>
	public override void Add(int amount)
	{
		mCurrent += amount;
		if (mCurrent > mSessionLevelMax)
		{
			mSessionLevelMax = mCurrent;
		}
		if (mCurrent > mLifetimeLevelMax)
		{
			mLifetimeLevelMax = mCurrent;
		}

		mSessionTotal += amount;
		if (mSessionTotal > mLifetimeSessionMax)
		{
			mLifetimeSessionMax = mSessionTotal;
		}

		mLifetimeTotal += amount;

		FireChangeEvent();
	}


	/// <summary>
	/// Only the per-level value resets; the level maxima carry over so they can be compared across
	/// levels.
	/// </summary>
	public override void InternalLevelStart()
	{
		mCurrent = 0;
	}


	/// <summary>
	/// Resets session totals and maxima; lifetime values and Current are left untouched.
	/// </summary>
	public override void InternalSessionStart()
	{
		mSessionTotal = 0;
		mSessionLevelMax = 0;
		mSessionLevelCount = 0;
	}


	/// <summary>
	/// Zeroes all nine values without calling FireChangeEvent.
	/// </summary>
	public override void Clear()
	{
		mCurrent = 0;
		mSessionTotal = 0;
		mSessionLevelMax = 0;
		mSessionLevelCount = 0;
		mLifetimeTotal = 0;
		mLifetimeLevelMax = 0;
		mLifetimeSessionMax = 0;
		mLifetimeLevelCount = 0;
		mLifetimeSessionCount = 0;
	}


	public override void SaveXml(XmlElement root)
	{
		root.AddAttribute("Current", Current);
		root.AddAttribute("SessionTotal", SessionTotal);
		root.AddAttribute("SessionLevelMax", SessionLevelMax);
		root.AddAttribute("SessionLevelCount", SessionLevelCount);
		root.AddAttribute("LifetimeTotal", LifetimeTotal);
		root.AddAttribute("LifetimeLevelMax", LifetimeLevelMax);
		root.AddAttribute("LifetimeSessionMax", LifetimeSessionMax);
		root.AddAttribute("LifetimeLevelCount", LifetimeLevelCount);
		root.AddAttribute("LifetimeSessionCount", LifetimeSessionCount);
	}


	/// <summary>
	/// Each attribute defaults to the value already held, so a missing attribute leaves that field
	/// unchanged.
	/// </summary>
	public override void LoadXml(XmlElement root)
	{
		mCurrent = root.GetAttrib("Current", Current);
		mSessionTotal = root.GetAttrib("SessionTotal", SessionTotal);
		mSessionLevelMax = root.GetAttrib("SessionLevelMax", SessionLevelMax);
		mSessionLevelCount = root.GetAttrib("SessionLevelCount", mSessionLevelCount);
		mLifetimeTotal = root.GetAttrib("LifetimeTotal", LifetimeTotal);
		mLifetimeLevelMax = root.GetAttrib("LifetimeLevelMax", LifetimeLevelMax);
		mLifetimeSessionMax = root.GetAttrib("LifetimeSessionMax", LifetimeSessionMax);
		mLifetimeLevelCount = root.GetAttrib("LifetimeLevelCount", mLifetimeLevelCount);
		mLifetimeSessionCount = root.GetAttrib("LifetimeSessionCount", mLifetimeSessionCount);
	}


	/// <summary>
	/// Logs every tracked value on one warning line, prefixed by the item's name.
	/// </summary>
	public override void Log()
	{
		FLog.UnityWarning(Name +
		"--" +
		"  Current:" + Current +
		"  SessionTotal:" + SessionTotal +
		"  SessionLevelMax:" + SessionLevelMax +
		"  SessionLevelCount:" + SessionLevelCount +
		"  LifetimeTotal:" + LifetimeTotal +
		"  LifetimeLevelMax:" + LifetimeLevelMax +
		"  LifetimeSessionMax:" + LifetimeSessionMax +
		"  LifetimeLevelCount:" + LifetimeLevelCount +
		"  LifetimeSessionCount:" + LifetimeSessionCount);
	}
}
