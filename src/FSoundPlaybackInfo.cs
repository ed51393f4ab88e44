/*
 * Holds the volume, pitch and distance settings read from one XML element, and picks random volume
 * and pitch values from their ranges, scaled by a parent value. Sets and entries each keep one of
 * these, so their random factors multiply.
 */
using System.Xml;
using BXPCoreUtil;

public class FSoundPlaybackInfo
{
	public float MinVolume = 1.0f;
	public float MaxVolume = 1.0f;

    public float MinPitch = 1.0f;
	public float MaxPitch = 1.0f;

	public float MinAttenuateDistance = 1.0f;
	public float MaxAttenuateDistance = 1.5f;

	public bool InWorld = true;

	public void LoadXml(XmlElement xmlRoot)
	{
		float volume;

		// Volume sets both ends of the range, then MinVolume and MaxVolume can override either
		// end; Volume 0.5 with MaxVolume 0.8 gives the range 0.5 to 0.8.
		if (FParse.TryParseFloat(xmlRoot.GetAttribute("Volume"), out volume))
		{
			MinVolume = volume;
			MaxVolume = volume;
		}

		MinVolume = xmlRoot.GetAttrib("MinVolume", MinVolume);
		MaxVolume = xmlRoot.GetAttrib("MaxVolume", MaxVolume);

		// just in case
		if (MinVolume > MaxVolume)
		{
			FCoreUtil.Swap(ref MinVolume, ref MaxVolume);
		}

		float pitch;
		
		if (FParse.TryParseFloat(xmlRoot.GetAttribute("Pitch"), out pitch))
		{
			MinPitch = pitch;
			MaxPitch = pitch;
		}
		
		MinPitch = xmlRoot.GetAttrib("MinPitch", MinPitch);
		MaxPitch = xmlRoot.GetAttrib("MaxPitch", MaxPitch);

		// just in case
		if (MinPitch > MaxPitch)
		{
			FCoreUtil.Swap(ref MinPitch, ref MaxPitch);
		}

		InWorld = xmlRoot.GetAttrib("InWorld", InWorld);
		// Unlike the other fields, these go back to their defaults when the attribute is missing,
		// instead of keeping their earlier values.
		MaxAttenuateDistance = xmlRoot.GetAttrib("MaxAttenuateDistance", 1.5f);
		MinAttenuateDistance = xmlRoot.GetAttrib("MinAttenuateDistance", 1.0f);
	}

	public float GetVolume(float parentVolume)
	{
		// The value lies between MinVolume and MaxVolume, which LoadXml keeps in order, and is
		// then multiplied by the parent volume.
		float result = FRandom.Generic.RangeFloat(MinVolume, MaxVolume);
		result *= parentVolume;
		return result;
	}

	public float GetPitch(float parentPitch)
	{
		float result = FRandom.Generic.RangeFloat(MinPitch, MaxPitch);
		result *= parentPitch;
		return result;
	}
}
