/*
 * Holds three settable start values, defaulting to empty strings and -1 for ShowChapterTitle.
 */
using UnityEngine;

public class FPlayerStartParams
{
	public string EntryPoint 
	{
		get; set;
	}

	public int ShowChapterTitle
	{
		get; set;
	}
	
	public string PlaySound
	{
		get; set;
	}
	
	public FPlayerStartParams ()
	{
		EntryPoint = string.Empty;
		ShowChapterTitle = -1;
		PlaySound = string.Empty;
	}
}
