/*
 * Loads tips from localized strings keyed "Tip.0000", "Tip.0001" and onward, stopping at the first
 * key whose string is not valid. Tips are then handed out either in rotation or at random. The
 * rotation position is read from and written back to FApp.PlayerData.TipIndex, so it carries over
 * between runs.
 */
using BXPCoreUtil;
using UnityEngine;
using System;
using System.Collections.Generic;


public class FTipManager
{
	protected static List<FTip> mTips = new List<FTip>();

	protected static int mCurrentIndex = 0;

	/**
	 * public API
	*/
	public FTipManager()
	{
	}


	public static bool Init()
	{
		mCurrentIndex = FApp.PlayerData.TipIndex;

		// keep loading keys, until we don't have a valid string loaded
		bool get_next_key = true;
		int current_key_index = 0;
		while (get_next_key == true)
		{
			// D4 pads the index to four digits, so index 7 gives "Tip.0007".
			string loading_str_key = "Tip." + string.Format("{0:D4}", current_key_index);

			string found_str = FLoc.GetString(loading_str_key, true);
			if (FCoreUtil.Valid(found_str) == false)
			{
				// stop at the first missing tip
				break;
			}

			// The ID is the tip's position in mTips.
			FTip newTip = new FTip(mTips.Count);
			newTip.Name = loading_str_key;
			newTip.Details = found_str;
			mTips.Add(newTip);

			current_key_index++;
		}

		return true;
	}


	public static FTip GetNextTip()
	{
		if( mTips.Count == 0 )
		{
			return null;
		}

		// The index moves forward before it is read, so the first call after Init returns the tip
		// after the saved one. With 3 tips and a saved index of 2, it wraps and returns index 0.
		mCurrentIndex = mCurrentIndex + 1;
		if( mCurrentIndex >= mTips.Count )
		{
			mCurrentIndex = 0;
		}

		FApp.PlayerData.TipIndex = mCurrentIndex;

		return mTips[mCurrentIndex];
	}


	public static FTip GetRandomTip()
	{
		if( mTips.Count == 0 )
		{
			return null;
		}

		int randomIndex = FRandom.Generic.RangeIntExclusive(0, mTips.Count);

		return mTips[randomIndex];
	}
}
