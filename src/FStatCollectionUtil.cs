/*
 * Extension methods that merge one stat collection into another. For dictionaries, each key keeps
 * the larger value: merging {a:5, b:1} into {a:3} gives {a:5, b:1}. For lists, items not already
 * present are appended.
 */
using System;
using System.Collections.Generic;

public static class FStatCollectionUtil
{
	public static void ConsolidateStats<TKey>(this Dictionary<TKey, ulong> dictionary, Dictionary<TKey, ulong> newDictionary)
	{
		foreach (KeyValuePair<TKey, ulong> newStat in newDictionary)
		{
			if (dictionary.ContainsKey(newStat.Key))
			{
				// Only a strictly larger incoming value replaces the stored one; smaller or equal
				// values are ignored.
				if (newStat.Value > dictionary[newStat.Key])
				{
					dictionary[newStat.Key] = newStat.Value;
				}
			}
			else
			{
				dictionary.Add(newStat.Key, newStat.Value);
			}
		}
	}


	public static void ConsolidateStats<TKey>(this List<TKey> list, List<TKey> newList)
	{
		for (int i = 0; i < newList.Count; ++i)
		{
			if (!list.Contains(newList[i]))
			{
				list.Add(newList[i]);
			}
		}
	}
}
