/*
 * One clip in a sound set, loaded from Resources under Sounds/ using its Name attribute, with its
 * own volume and pitch ranges and a selection weight. Playing it multiplies its own random values
 * onto the ones the set already chose and asks the sound manager for a pooled helper.
 */
using UnityEngine;
using System.Xml;

public class FSoundSetEntry
{
	public AudioClip Clip;
    public FSoundPlaybackInfo PlaybackInfo = new FSoundPlaybackInfo();
	public int Weight = 1;

	public bool LoadXml(XmlElement xmlRoot)
	{
		string filename = xmlRoot.GetAttribute("Name");
		if (filename == null)
			return false;

        // This only supports loading from the Resources folder
        Clip = Resources.Load("Sounds/" + filename) as AudioClip;
		if (Clip == null)
		{
			FLog.UnityError("failed to load sound: " + filename);
			// A clip that fails to load makes the set skip this entry, so it adds nothing to the
			// set's weight.
			return false;
		}

		PlaybackInfo.LoadXml(xmlRoot);
	    // The weight stays 1 unless the attribute sets it; the set adds it to its total weight.
	    Weight = xmlRoot.GetAttrib("Weight", Weight);
        return true;
	}

	public FAudioHelper PlayAtPoint(Vector3 position, float parentVolume, float parentPitch, bool looping, bool selfDestruct, bool inWorld, float minAttenuateDistance, float maxAttenuateDistance)
	{
		// Returns null when the pool has no free helper.
		FAudioHelper helper = FApp.SoundManager.PlayClipAtPoint(Clip, position, PlaybackInfo.GetVolume(parentVolume), PlaybackInfo.GetPitch(parentPitch), looping, selfDestruct, inWorld, minAttenuateDistance, maxAttenuateDistance);
		return helper;
	}

	public FAudioHelper PlayAtGameObject(GameObject parentGO, float parentVolume, float parentPitch, bool looping, bool selfDestruct, bool inWorld, float minAttenuateDistance, float maxAttenuateDistance)
	{
		FAudioHelper helper = FApp.SoundManager.PlayClipAtGameObject(Clip, parentGO, PlaybackInfo.GetVolume(parentVolume), PlaybackInfo.GetPitch(parentPitch), looping, selfDestruct, inWorld, minAttenuateDistance, maxAttenuateDistance);
		return helper;
	}
}
