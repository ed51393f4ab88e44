using UnityEngine;

/// <summary>
/// The FUnityObjectTracker class maintains a number of Unity Object samples/snapshots
/// as well as difference reports between those samples.
/// In development builds the object tracker will create a report of Unity Objects that have
/// been created since the last snapshot at set intervals.
/// </summary>
public class FUnityObjectTracker
{
	protected int mSampleCount = 0;
	protected Fix64 mTimeUntilNextAutoDiff = Fix64.Zero;
	protected FUnityObjectSample mCurrentSample = new FUnityObjectSample();
	protected FUnityObjectSample mPreviousSample = new FUnityObjectSample();
	protected FUnityObjectSample mDiff = new FUnityObjectSample();
	
	/// <summary>
	/// Gets the current sample string.
	/// </summary>
	/// <value>The current sample string.</value>
	public string CurrentSampleString
	{
		get { return mCurrentSample.ToString(); }
	}
	
	/// <summary>
	/// Gets the previou sample string.
	/// </summary>
	/// <value>The previou sample string.</value>
	public string PreviouSampleString
	{
		get { return mPreviousSample.ToString(); }
	}
	
	/// <summary>
	/// Gets the diff sample string.
	/// </summary>
	/// <value>The diff sample string.</value>
	public string DiffSampleString
	{
		get { return mDiff.ToString(); }
	}
	
	/// <summary>
	/// Creates a Unity Object sample and assigns a description with the given optional comment.
	/// </summary>
	/// <param name="comment">Comment.</param>
	public void CreateSample(string comment = null,
		bool sampleAnimClip = true, bool sampleGameObject = true, bool sampleMaterial = true, bool sampleMesh = true,
		bool sampleParticleSystem = true, bool sampleShader = true, bool sampleTexture2D = true, bool sampleTransform = true)
	{
		// Swap the current and previous so we can store the new sample
		FCoreUtil.Swap(ref mCurrentSample, ref mPreviousSample);

		// The counter only grows; ClearSamples resets the samples but not this number.
		mSampleCount++;

		FUnityObjectSample.StringBuilder.Length = 0;
		FUnityObjectSample.StringBuilder.AppendFormat("Sample #{0}", mSampleCount);

		if (!string.IsNullOrEmpty(comment))
		{
			FUnityObjectSample.StringBuilder.AppendFormat(" - {0}", comment);
		}

		// The builder text is copied out with ToString before Sample runs, because CreateDiff and
		// ToString reuse the same builder.
		mCurrentSample.Sample(FUnityObjectSample.StringBuilder.ToString(),
			true, true, true, true, true, true, true, true);
	}
	
	/// <summary>
	/// A report that logs the difference between the tracker's current and previous samples
	/// to the log
	/// </summary>
	public void DiffSamples()
	{
		mDiff = FUnityObjectSample.CreateDiff(mCurrentSample, mPreviousSample);
	}
	
	/// <summary>
	/// Clears all Unity Object samples and the tracker's state
	/// </summary>
	public void ClearSamples()
	{
		mCurrentSample = new FUnityObjectSample();
		mPreviousSample = new FUnityObjectSample();
		mDiff = new FUnityObjectSample();
	}

	/// <summary>
	/// Updates the auto interval which reports Unity Objects that have been created since the last snapshot
	/// </summary>
	/// <param name="simDeltaTime">Simulator delta time in seconds.</param>
	public void UpdateAutoObjectDiff(Fix64 simDeltaTime)
	{
		// An interval below one second turns automatic reporting off entirely.
		if (FConfig.AutoObjectDiffInterval >= Fix64.One)
		{
			// Time is counted down in simulation seconds, so a paused or slowed simulation delays
			// the next report.
			mTimeUntilNextAutoDiff -= simDeltaTime;
			if (mTimeUntilNextAutoDiff <= Fix64.Zero)
			{
				// The sample and diff go through the global tracker rather than this instance, so
				// the report reflects this object only when it is that tracker.
				FApp.UnityObjectTracker.CreateSample("AutoSample");
				FLog.Log(FApp.UnityObjectTracker.CurrentSampleString);
				FApp.UnityObjectTracker.DiffSamples();
				FLog.Log(FApp.UnityObjectTracker.DiffSampleString);
				// The timer is reset to the full interval instead of adding to the overshoot, so
				// any leftover time is dropped and reports drift slightly later.
				mTimeUntilNextAutoDiff = FConfig.AutoObjectDiffInterval;
			}
		}
	}
}
