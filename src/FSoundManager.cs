/*
 * Plays sounds by set name: a request goes from the manager to an FSoundSet, then to one
 * FSoundSetEntry, then back to the manager, which takes a pooled FAudioHelper to play the clip.
 * LoadXml must run while the game is playing before anything plays, because it creates the 64
 * pooled helpers and their parent object, and ReleaseHelper relies on that parent. Music and
 * ambient bed each hold at most one looping sound and cross-fade when the set name changes. Exist
 * entries are reference counted, so one looping sound keeps playing per set name while any caller
 * holds a reference. Changes to effect volume reach the ambient bed, every exist entry and the
 * event's subscribers.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;
using BXPCoreUtil;

/// <summary>
/// Shares one looping sound among callers: the first AddRef starts it, and the ReleaseRef that
/// brings the count to zero fades it out.
/// </summary>
public class ExistSoundEntry 
{
	public ExistSoundEntry(string soundSetName)
	{
		mSoundSetName = soundSetName;
		FSoundSet set = FApp.SoundManager.GetSoundSet(mSoundSetName);
		// The set must already be loaded, because the result of GetSoundSet is used here without a
		// null check.
		mSoundSetVolume = set.PlaybackInfo.MaxVolume;
	}

	//fields
	protected int mRefCount = 0;
	protected string mSoundSetName;
	/// <summary>
	/// Non-null only while the shared loop is playing; it is cleared when the last reference is
	/// released.
	/// </summary>
	protected FAudioHelper mCurrentAudioHelper = null;
	protected float mSoundSetVolume = 1.0f;
	protected float mVolume = 1.0f;

	//methods
	public void AddRef()
	{
		if (mCurrentAudioHelper == null)
		{
			// Starts at volume 0, looping and without self-destruct, so the helper stays alive and
			// FadeIn raises it. With EffectVolume 0.8, MaxVolume 0.5 and mVolume 1, it fades up to
			// 0.4 over 0.25 seconds.
			mCurrentAudioHelper = FApp.SoundManager.PlaySoundSet(mSoundSetName, 0.0f, 1.0f, true, false);
			// PlaySoundSet returns null for an unknown set, during the set's cooldown or when the
			// pool is empty; the next AddRef then tries again.
			if (mCurrentAudioHelper != null)
			{
				mCurrentAudioHelper.FadeIn(0.25f, FApp.SoundManager.EffectVolume * mSoundSetVolume * mVolume, 0.0f);
			}
		}

		// The count goes up even if no helper started, so each AddRef still needs one matching
		// ReleaseRef.
		mRefCount++;
	}

	public void ReleaseRef()
	{
		mRefCount--;

		if (mRefCount > 0)
			return;

		// Going below zero only logs an error; the sound is still stopped below.
		if (mRefCount < 0)
		{
			FLog.UnityError("Exist sound over-released!");
		}

		if (mCurrentAudioHelper == null)
			return;

		mCurrentAudioHelper.FadeOut(0.25f, true);
		// The reference is dropped at once, so an AddRef made during the fade starts a new helper
		// instead of reusing the one that is fading out.
		mCurrentAudioHelper = null;
	}

	public void SetVolume(float volume)
	{
		mVolume = volume;
		// The final volume is the product of this value, the set's MaxVolume and EffectVolume.
		VolumeChange();
	}
	
	/// <summary>
	/// Called by the EffectVolume setter on every entry, so a live loop follows the global setting.
	/// </summary>
	public void VolumeChange()
	{
		if (mCurrentAudioHelper != null)
		{
			mCurrentAudioHelper.SetVolume(mVolume * mSoundSetVolume * FApp.SoundManager.EffectVolume);
		}
	}
}

/// <summary>
/// One looping helper per set name, placed at the first position added; later positions are only
/// recorded. Positions holds one item per reference, and duplicates are allowed.
/// </summary>
public class PositionalExistSoundEntry : ExistSoundEntry
{
	//fields
	public List<Vector3> Positions = new List<Vector3>(); // allow many positions for sounds

	//methods
	public PositionalExistSoundEntry(string soundSetName) : base(soundSetName) { }
	public void AddRefAtPos(Vector3 pos)
	{
		if (mCurrentAudioHelper == null)
		{
			mCurrentAudioHelper = FApp.SoundManager.PlaySoundSetAtPoint(mSoundSetName, pos, 0.0f, 1.0f, true, false);
			if (mCurrentAudioHelper != null)
			{
				// Gives the helper a link back to this entry.
				mCurrentAudioHelper.mPositionalExist = this;
				mCurrentAudioHelper.FadeIn(0.25f, FApp.SoundManager.EffectVolume * mSoundSetVolume * mVolume, 0.0f);
			}
		}

		Positions.Add(pos);
		mRefCount++;
	}
	public void ReleaseRefAtPos(Vector3 pos)
	{
		// Removes only the first position within epsilon of pos and releases one reference for it.
		// If nothing matches, the count stays the same and only an error is logged.
		for (int i = 0; i < Positions.Count; i++)
		{
			if (FUtil.EpsilonEqual(Positions[i], pos))
			{
                Positions.RemoveAt(i);
                ReleaseRef();
				return;
			}
		}

        FLog.UnityError("PositionalExistSoundEntry.ReleaseRefAtPos - Position not found: " + pos);
	}
}

/// <summary>
/// Holds one looping sound at a time, such as music or an ambient bed; playing a different set name
/// fades out the current one and starts the new one.
/// </summary>
public class LoopingSoundCategory
{
	//fields
	protected FAudioHelper mCurrentAudioHelper = null;
	protected string mCurrentSoundSetName = null;
	protected float mSoundSetVolume = 1.0f;

	//methods
	public LoopingSoundCategory() {}

	public void Play(string soundsetName, float volume, float fadeOutTime, float fadeInTime, bool fadeIfNotCrossFading, float fadeInStartDelay)
	{
		// Asking for the set that is already playing does nothing. FadeOut clears the name, so the
		// same set can be started again after it has faded out.
		if (soundsetName == mCurrentSoundSetName)
		{
			return;
		}

		// The fade-out happens before the lookup, so an unknown set name still stops whatever was
		// playing.
		bool wasPlaying = FadeOut(fadeOutTime);
		
		FSoundSet soundSet = FApp.SoundManager.GetSoundSet(soundsetName);
		if (soundSet == null)
		{
			FLog.UnityError("could not find sound set: " + soundsetName);
			return;
		}
		mSoundSetVolume = soundSet.PlaybackInfo.MaxVolume;
		mCurrentAudioHelper = FApp.SoundManager.PlaySoundSet(soundsetName, volume, 1f, true, false);

		if (mCurrentAudioHelper == null)
			return;
		// Fades in when replacing a playing sound or when the caller asks for it; otherwise it
		// jumps straight to the volume. With volume 0.6 and MaxVolume 0.5, the target is 0.3.
		if (wasPlaying || fadeIfNotCrossFading)
		{
			mCurrentAudioHelper.FadeIn(fadeInTime, volume * mSoundSetVolume, fadeInStartDelay);
		}
		else
		{
			mCurrentAudioHelper.SetVolume(volume * mSoundSetVolume);
		}
		// The name is only recorded once a helper has started, so a failed start lets a later call
		// with the same name try again.
		mCurrentSoundSetName = soundsetName;
	}

	/// <summary>
	/// Returns true only if a sound was playing and has now been told to fade out.
	/// </summary>
	public bool FadeOut(float fadeOutTime)
	{
		if (mCurrentAudioHelper == null)
			return false;

		mCurrentAudioHelper.FadeOut(fadeOutTime, true);
		mCurrentAudioHelper = null;

		mCurrentSoundSetName = null;
		return true;
	}

	public bool IsPlaying()
	{
		if (mCurrentAudioHelper == null)
			return false;
		// Reads the helper's AudioSource directly, so a loop that is still fading out after
		// FadeOut no longer counts, because the helper reference is already gone.
		return mCurrentAudioHelper.GetComponent<AudioSource>().isPlaying;
	}

	public void SetVolume(float volume)
	{
		if (mCurrentAudioHelper != null)
		{
			mCurrentAudioHelper.SetVolume(mSoundSetVolume * volume);
		}
	}
}

public class FSoundManager
{
	protected GameObject mAudioHelpersParent;

	public Dictionary<string, FSoundSet> SoundSets = new Dictionary<string, FSoundSet>();

	protected float mMusicVolume = FPlayerData.DefaultMusicVolume;
	public float MusicVolume
	{
		get { return this.mMusicVolume; }
		set 
		{ 
			this.mMusicVolume = value;
			// The new volume applies straight away to music that is already playing.
			mMusic.SetVolume(this.mMusicVolume);
		}
	}

	protected float mEffectVolume = FPlayerData.DefaultEffectVolume;
	public float EffectVolume
	{
		get { return mEffectVolume; }
		set 
		{ 
			mEffectVolume = value;
			// The ambient bed is scaled by effect volume, not music volume.
			mAmbientBed.SetVolume(mEffectVolume);
			
			foreach (KeyValuePair<string, ExistSoundEntry> pair in mExistSoundEntries)
			{
				pair.Value.VolumeChange();
			}
			
			foreach (KeyValuePair<string, PositionalExistSoundEntry> pair in mPositionalExistSoundEntries)
			{
				pair.Value.VolumeChange();
			}

			if (mEffectVolumeChangedAction != null)
			{
				mEffectVolumeChangedAction(mEffectVolume);
			}
		}
	}
	protected event Action<float> mEffectVolumeChangedAction;
	public event Action<float> EffectVolumeChangedAction
	{
		// Removing the delegate before adding it means a handler subscribed twice is still called
		// only once per change.
		add
		{
			mEffectVolumeChangedAction -= value;
			mEffectVolumeChangedAction += value;
		}
		
		remove
		{
			mEffectVolumeChangedAction -= value;
		}
	}

	/// <summary>
	/// Used as a stack: GetAudioHelper takes the last item and ReleaseHelper appends.
	/// </summary>
	protected List<FAudioHelper> mFreeHelpers = new List<FAudioHelper>();

	protected LoopingSoundCategory mMusic = new LoopingSoundCategory();
	protected LoopingSoundCategory mAmbientBed = new LoopingSoundCategory();

	protected Dictionary<string, ExistSoundEntry> mExistSoundEntries = new Dictionary<string, ExistSoundEntry>();

	protected Dictionary<string, PositionalExistSoundEntry> mPositionalExistSoundEntries = new Dictionary<string, PositionalExistSoundEntry>();

	public static FSoundManager CreateFromXmlFile(string filename)
	{
		FSoundManager result = new FSoundManager();
		// A missing or unreadable file gives an empty manager with no helper pool.
		XmlElement root = FUtil.LoadXmlAsset(filename);
		if (root != null)
		{
			result.LoadXml(root);	
		}

		return result;
	}
	
	public bool LoadXml(XmlElement root)
	{
		// Outside play mode, nothing is loaded and the method reports success.
		if (!Application.isPlaying)
		{
			return true;
		}

		bool hadError = false;
		foreach (XmlNode child in root.ChildNodes)
		{
			if (child.NodeType != XmlNodeType.Element)
				continue;

			FSoundSet set = new FSoundSet();
			bool success = set.LoadXml(child as XmlElement);
			if (success)
			{
				// The first set with a given name is kept; later duplicates are logged and skipped
				// without marking an error.
				if (SoundSets.ContainsKey(set.Name))
				{
					FLog.UnityError("Duplicate sound set name: " + set.Name);
					continue;
				}
				SoundSets.Add(set.Name, set);
			}
			else
			{
				// A set that fails to load marks an error, but loading carries on with the
				// remaining sets.
				hadError = true;
			}
		}

		// Requires the application to be playing for the below logic to succeed.
		if (Application.isPlaying)
		{
			GameObject helperPrefab = FApp.PrefabPool.GetPrefab("AudioHelper");
			if (helperPrefab == null)
			{
				FLog.UnityError("Couldn't find sound helper prefab");
				return false;
			}
			// Parent of all idle helpers, kept across scene loads so the pool survives.
			mAudioHelpersParent = new GameObject("zzzzzzAudioHelpers");
			GameObject.DontDestroyOnLoad(mAudioHelpersParent);

			// The pool size is fixed; once all 64 helpers are busy, every play call returns null
			// until one is released.
			int numHelpers = 64;
			for (int i = 0; i < numHelpers; i++)
			{
				GameObject go = GameObject.Instantiate(helperPrefab) as GameObject;
				go.transform.parent = mAudioHelpersParent.transform;
				FAudioHelper helper = go.GetComponent<FAudioHelper>();
				if (helper == null)
				{
					FLog.UnityError("Sound helper missing FAudioHelper");
					// Returning here leaves only the helpers created so far in the pool.
					return false;
				}

				// Putting each new helper in through ReleaseHelper makes it inactive, reset and
				// parented the same way as a returned one.
				ReleaseHelper(helper);
			}
		}

		// Returns false if any sound set failed, even though the helper pool was built.
		return hadError ? false : true;
	}
	
	public FSoundSet GetSoundSet(string name)
	{
		FSoundSet set = null;
		// Returns null for unknown names; callers such as PlaySoundSetAtPoint reject a null name
		// before this lookup.
		if (SoundSets.TryGetValue(name, out set))
		{
			return set;
		}

		return null;
	}

	public FAudioHelper PlaySoundSet(string soundSetName)
	{
		// Plays once at full volume and pitch and releases itself when done.
		return PlaySoundSetAtPoint(soundSetName, Vector3.zero, 1.0f, 1.0f, false, true);
	}

	public FAudioHelper PlaySoundSet(string soundSetName, float volume, float pitch, bool looping = false, bool selfDestruct = true)
	{
		return PlaySoundSetAtPoint(soundSetName, Vector3.zero, volume, pitch, looping, selfDestruct);
	}

	/// <summary>
	/// Returns null for a null name, an unknown set, or when the set does not play (no entries,
	/// cooldown, no free helper).
	/// </summary>
	public FAudioHelper PlaySoundSetAtPoint(string soundSetName, Vector3 position, float volume = 1f, float pitch = 1f, bool looping = false, bool selfDestruct = true)
	{
		if (soundSetName == null)
		{
			return null;
		}

		FSoundSet set = GetSoundSet(soundSetName);
		if (set == null)
		{
			return null;
		}
		
		FAudioHelper result = set.PlayAtPoint(position, volume, pitch, looping, selfDestruct);
		return result;
	}

	public FAudioHelper PlaySoundSetAtGameObject(string soundSetName, GameObject parentGO, float volume = 1f, float pitch = 1f, bool looping = false, bool selfDestruct = true)
	{
		if (soundSetName == null)
		{
			return null;
		}

		FSoundSet set = GetSoundSet(soundSetName);
		if (set == null)
		{
			return null;
		}
		
		FAudioHelper result = set.PlayAtGameObject(parentGO, volume, pitch, looping, selfDestruct);
		return result;
	}

	public FAudioHelper GetAudioHelper()
	{
		int last = mFreeHelpers.Count - 1;
		// An empty pool gives null, which callers pass on as no sound.
		if (last < 0)
			return null;

		FAudioHelper helper = mFreeHelpers[last];
		// A free helper should be inactive with no clip; this check only logs the error and still
		// hands the helper out.
		if (helper.gameObject.activeInHierarchy || helper.GetComponent<AudioSource>().clip != null)
		{
			FLog.UnityError("GetAudioHelper is returning a clip that is already playing: " + helper.GetComponent<AudioSource>().clip.name + " This shouldn't be possible!");
		}

		helper.gameObject.SetActive(true);
		mFreeHelpers.RemoveAt(last);
		return helper;
	}

	public FAudioHelper PlayClipAtPoint(AudioClip clip, Vector3 position, float volume, float pitch, bool looping, bool selfDestruct, bool inWorld,
		float minAttenuateDistance, float maxAttenuateDistance)
	{
		FAudioHelper helper = GetAudioHelper();
		if (helper == null)
			return null;
		
		// Effect volume is applied last. For example, caller 1, set volume 0.8, entry volume 0.5
		// and EffectVolume 0.5 play at 0.2.
		helper.PlayAtPoint(clip, position, volume * EffectVolume, pitch, looping, selfDestruct, inWorld, minAttenuateDistance, maxAttenuateDistance);
		return helper;
	}

	public FAudioHelper PlayClipAtGameObject(AudioClip clip, GameObject parentGO, float volume, float pitch, bool looping, bool selfDestruct, bool inWorld,
	                                         float minAttenuateDistance, float maxAttenuateDistance)
	{
		FAudioHelper helper = GetAudioHelper();
		if (helper == null)
			return null;
		
		helper.PlayAtGameObject(clip, parentGO, volume * EffectVolume, pitch, looping, selfDestruct, inWorld, minAttenuateDistance, maxAttenuateDistance);
		return helper;
	}

	/// <summary>
	/// Returns a helper to the pool: it goes back under the shared parent, is reset by
	/// OnReleaseObject, is made inactive and is pushed onto the free list.
	/// </summary>
	public void ReleaseHelper(FAudioHelper helper)
	{
		helper.transform.parent = mAudioHelpersParent.transform;
		helper.OnReleaseObject();
		helper.gameObject.SetActive(false);
		mFreeHelpers.Add(helper);
	}

	public void PlayMusic(string soundsetName, float fadeOutTime = 1.0f, float fadeInTime = 0.25f, bool fadeIfNotCrossFading = false, float fadeInStartDelay = 1f)
	{
		// When music is turned off in the config, this call is ignored entirely; the same flag
		// also controls PlayAmbientBed.
		if (!FConfig.Music)
			return;

		mMusic.Play(soundsetName, MusicVolume, fadeOutTime, fadeInTime, fadeIfNotCrossFading, fadeInStartDelay);
	}

	public bool FadeOutMusic(float fadeTime)
	{
		return mMusic.FadeOut(fadeTime);
	}

	public bool IsMusicPlaying()
	{
		return mMusic.IsPlaying();
	}
	
	public void PlayAmbientBed(string soundsetName, float fadeOutTime = 0.25f, float fadeInTime = 0.25f, bool fadeIfNotCrossFading = false, float fadeInStartDelay = 0f)
	{
		if (!FConfig.Music)
			return;

		mAmbientBed.Play(soundsetName, EffectVolume, fadeOutTime, fadeInTime, fadeIfNotCrossFading, fadeInStartDelay);
	}
	
	public bool FadeOutAmbientBed(float fadeTime)
	{
		return mAmbientBed.FadeOut(fadeTime);
	}
	
	/// <summary>
	/// Entries are created on first use and kept in the dictionary afterwards, so later plays reuse
	/// the same entry and its count.
	/// </summary>
	public void PlayExistSound(string soundSetName)
	{
		ExistSoundEntry entry;
		if (!mExistSoundEntries.TryGetValue(soundSetName, out entry))
		{
			entry = new ExistSoundEntry(soundSetName);
			mExistSoundEntries.Add(soundSetName, entry);
		}

		entry.AddRef();
	}
	
	public void StopExistSound(string soundSetName)
	{
		ExistSoundEntry entry;
		// An unknown name leaves entry null, which is logged below.
		mExistSoundEntries.TryGetValue(soundSetName, out entry);
		if (entry == null)
		{
			FLog.UnityError("Tried to remove ref on sound set that had none: " + soundSetName);
			return;
		}

		entry.ReleaseRef();
	}
	
	/// <summary>
	/// Each call adds one reference at this position; stopping it needs the same set name and a
	/// position within epsilon.
	/// </summary>
	public void PlayExistSoundAtPoint(string soundSetName, Vector3 position)
	{
		PositionalExistSoundEntry entry;
		if (!mPositionalExistSoundEntries.TryGetValue(soundSetName, out entry))
		{
			entry = new PositionalExistSoundEntry(soundSetName);
			mPositionalExistSoundEntries.Add(soundSetName, entry);
		}
		
		entry.AddRefAtPos(position);
	}
	
	public void StopExistSoundAtPoint(string soundSetName, Vector3 position)
	{
		PositionalExistSoundEntry entry;
		mPositionalExistSoundEntries.TryGetValue(soundSetName, out entry);
		if (entry == null)
		{
			FLog.UnityError("Tried to remove ref on sound set that had none: " + soundSetName);
			return;
		}
		
		entry.ReleaseRefAtPos(position);
	}
}
