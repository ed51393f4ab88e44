/*
 * Lazily created singleton that keeps one set of Decal objects for each Decal.Kind. The instance
 * getter creates an empty set for every kind, so indexing by any kind finds a set.
 */
using System.Collections.Generic;

public class DeferredDecalSystem
{
	private static DeferredDecalSystem m_Instance;

	public static DeferredDecalSystem instance
	{ 
		get
		{
			if(m_Instance == null)
			{
				m_Instance = new DeferredDecalSystem();
				foreach (Decal.Kind val in System.Enum.GetValues(typeof(Decal.Kind)))
				{
					m_Instance.mDecalLists[val] = new System.Collections.Generic.HashSet<Decal>();
				}
			}
			return m_Instance; 
		}
	}

	internal System.Collections.Generic.Dictionary<Decal.Kind, System.Collections.Generic.HashSet<Decal>> mDecalLists = 
		new System.Collections.Generic.Dictionary<Decal.Kind, System.Collections.Generic.HashSet<Decal>>();

	public void AddDecal(Decal d)
	{
		// Clearing the decal from every set first means a decal whose kind changed is held only
		// under its current kind.
		RemoveDecal(d);
		mDecalLists [d.m_Kind].Add(d);
	}

	public void RemoveDecal(Decal d)
	{
		foreach (HashSet<Decal> dlist in mDecalLists.Values)
		{
			dlist.Remove(d);
		}
	}
}
