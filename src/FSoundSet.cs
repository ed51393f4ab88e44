/*
 * A named group of clips loaded from XML. Each play picks one entry by weighted random, by cycling
 * in order, or by cycling with a reshuffle at each wrap, picks the set's random volume and pitch,
 * and passes them to the entry, which plays through the sound manager's pool. A play is refused if
 * it comes within MinTimeBetweenPlays of the last play that succeeded.
 */
using System.Collections.Generic;
using System.Xml;
using BXPCoreUtil;
using UnityEngine;

public class FSoundSet
{
	public enum SelectType
	{
		Random,
		Cycle,
		ShuffledCycle,
	}

	public string Name;
	public List<FSoundSetEntry> Entries = new List<FSoundSetEntry>();
	public FSoundPlaybackInfo PlaybackInfo = new FSoundPlaybackInfo();

	protected SelectType mSelectType;

	protected int mCurrentIndex;

	protected int mTotalWeight;

	public float MinTimeBetweenPlays = 0.01f;
    protected float mLastTimePlayed = float.NegativeInfinity;

    public bool LoadXml(XmlElement xmlRoot)
	{
		Name = xmlRoot.GetAttribute("Name");

		FEnum.TryParse<SelectType>(xmlRoot.GetAttribute("SelectType"), out mSelectType);
        MinTimeBetweenPlays = xmlRoot.GetAttrib("MinTimeBetweenPlays", MinTimeBetweenPlays);
        PlaybackInfo.LoadXml(xmlRoot);
        foreach (XmlNode child in xmlRoot.ChildNodes)
		{
			if (child.NodeType != XmlNodeType.Element)
				continue;

			if (child.Name == "Sound")
			{
				FSoundSetEntry entry = new FSoundSetEntry();
				bool success = entry.LoadXml(child as XmlElement);
				if (success)
				{
					Entries.Add(entry);
					// Only entries that loaded count toward the total weight used by SelectRandom.
					mTotalWeight += entry.Weight;
				}
			}
		}

		// we play index 0 first, so set the index to the end
		mCurrentIndex = Entries.Count;
		
		return true;
	}
	
	protected FSoundSetEntry SelectRandom()
	{
		// Walks the running sum of weights; with weights 3 and 1, an index of 2 lands on the first
		// entry (running sum 3) and an index of 3 on the second (running sum 4).
		int weightedIndex = FRandom.Generic.RangeInt(0, mTotalWeight - 1);
		int currentWeight = 0;
		foreach (FSoundSetEntry entry in Entries)
		{
			currentWeight += entry.Weight;
			if (weightedIndex < currentWeight)
			{
				return entry;
			}
		}

		// this will probably only happen with an empty list?
		return null;
	}

	/// <summary>
	/// LoadXml leaves the index at Entries.Count, so the first call wraps around to entry 0.
	/// </summary>
	protected FSoundSetEntry SelectCycle(bool shuffleOnRollover)
	{
		mCurrentIndex++;
		if (mCurrentIndex >= Entries.Count)
		{
			if (shuffleOnRollover)
			{
				// With two entries or fewer the order is never shuffled, and the cycle just
				// alternates or repeats.
				if (Entries.Count > 2)
				{
					// Randomize the first element with an element that's not the first or last, since the last is the previous first.
					int randomElement = (int) FRandom.Generic.RangeUInt(0, (uint)(Entries.Count - 2));
					
					FSoundSetEntry temp = Entries[randomElement];
					Entries[randomElement] = Entries[0];
					Entries[0] = temp;
					
					// Shuffle the rest but skip the first and last, skipping first because of above code and skipping last to prevent repeats.
					Entries.Shuffle<FSoundSetEntry>(1, -1);
				}
			}

			mCurrentIndex = 0;
		}

		return Entries[mCurrentIndex];
	}

	protected FSoundSetEntry Select()
	{
        switch (mSelectType)
		{
		case SelectType.Random:
			return SelectRandom();
		case SelectType.Cycle:
			return SelectCycle(false);
		case SelectType.ShuffledCycle:
			return SelectCycle(true);
		}

		// Only reached for a value outside the enum; callers treat null as nothing to play.
		return null;
	}

	public FAudioHelper PlayAtPoint(Vector3 position, float parentVolume = 1f, float parentPitch = 1f, bool looping = false, bool selfDestruct = true)
	{
		if (Entries.Count <= 0)
			return null;

        // mLastTimePlayed starts at negative infinity, so the first play always passes. With
        // MinTimeBetweenPlays 0.01, a second call in the same frame is refused.
        float timeDelta = Time.time - mLastTimePlayed;

        if (timeDelta < MinTimeBetweenPlays)
        {
            return null;
        }

		FSoundSetEntry entry = Select();
		if (entry == null)
		{
			return null;
		}
		// The set's random volume and pitch become the parent values, which the entry multiplies
		// by its own random values.
		FAudioHelper helper = entry.PlayAtPoint(position, PlaybackInfo.GetVolume(parentVolume), PlaybackInfo.GetPitch(parentPitch), looping, selfDestruct, PlaybackInfo.InWorld, PlaybackInfo.MinAttenuateDistance, PlaybackInfo.MaxAttenuateDistance);

        if (helper == null)
        {
            return null;
        }

        // The time is recorded only when a helper was obtained, so a play that fails because the
        // pool is empty does not start the cooldown.
        mLastTimePlayed = Time.time;

		return helper;
	}

	/// <summary>
	/// Works the same as PlayAtPoint, except the helper follows parentGO instead of a fixed point;
	/// both methods share one cooldown timestamp.
	/// </summary>
	public FAudioHelper PlayAtGameObject(GameObject parentGO, float parentVolume = 1f, float parentPitch = 1f, bool looping = false, bool selfDestruct = true)
	{
		if (Entries.Count <= 0)
			return null;
		
		float timeDelta = Time.time - mLastTimePlayed;
		
		if (timeDelta < MinTimeBetweenPlays)
		{
			return null;
		}
		
		FSoundSetEntry entry = Select();
		if (entry == null)
		{
			return null;
		}
		FAudioHelper helper = entry.PlayAtGameObject(parentGO, PlaybackInfo.GetVolume(parentVolume), PlaybackInfo.GetPitch(parentPitch), looping, selfDestruct,
		                                             PlaybackInfo.InWorld, PlaybackInfo.MinAttenuateDistance, PlaybackInfo.MaxAttenuateDistance);
		
		if (helper == null)
		{
			return null;
		}
		
		mLastTimePlayed = Time.time;
		
		return helper;
	}
}
