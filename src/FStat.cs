/*
 * Keeps game statistics as named stat items in one dictionary, plus a session count and a lifetime
 * session time. Init uses reflection to find the public FStatItem fields and registers each one
 * under its field name. GetOrCreateStat and LoadXml can add more items by name. LevelStart,
 * SessionStart and Log are passed on to every registered item. SaveXml and LoadXml write and read
 * a "Stats" element that has one "Stat" child per item, tagged with the item's type. Changes to
 * the session properties and to the wired items reach listeners through StatChangeEvent.
 */
using BXPCoreUtil;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

public class FStat
{
	public event Action StatChangeEvent;

	[JsonProperty]
	public int SessionCount
	{
		get
		{
			return mSessionCount;
		}
		protected set
		{
			mSessionCount = value;
			// PreInit and LoadXml write the backing fields directly, so resets and loads do not
			// raise StatChangeEvent.
			OnStatChange();
		}
	}

	[JsonProperty]
	public int LifetimeSessionTime
	{
		get
		{
			return mLifetimeSessionTime;
		}
		protected set
		{
			mLifetimeSessionTime = value;
			OnStatChange();
		}
	}

	protected int mSessionCount;

	protected int mLifetimeSessionTime;

	// can be defined here for auto inject
	public FStatItemCounterInt ServerRequests = new FStatItemCounterInt();
	public FStatItemCounterInt WinGame = new FStatItemCounterInt();
	public FStatItemCounterInt WinCoOp = new FStatItemCounterInt();
	public FStatItemCounterInt WinPvP = new FStatItemCounterInt();
	public FStatItemCounterInt RabbitSummons = new FStatItemCounterInt();
	public FStatItemCounterInt PirateSummons = new FStatItemCounterInt();
	public FStatItemCounterInt PeasantKills = new FStatItemCounterInt();
	public FStatItemCounterInt HeroKills = new FStatItemCounterInt();
	public FStatItemCounterInt TotemKills = new FStatItemCounterInt();
	public FStatItemCounterInt CardsPlayed = new FStatItemCounterInt();
	public FStatItemCounterInt CheapCardsPlayed = new FStatItemCounterInt();
	public FStatItemCounterInt ExpensiveCardsPlayed = new FStatItemCounterInt();
	public FStatItemCounterInt SpellsPlayed = new FStatItemCounterInt();
	public FStatItemCounterInt StepsWalked = new FStatItemCounterInt();
	public FStatItemCounterInt DamageDone = new FStatItemCounterInt();
	public FStatItemCounterInt DamageReceived = new FStatItemCounterInt();

	/// <summary>
	/// Keyed by stat name. Holds the injected counter fields, which are the same objects as the
	/// fields, and any items added by GetOrCreateStat or LoadXml.
	/// </summary>
	protected Dictionary<string, FStatItem> mItems = new Dictionary<string, FStatItem>();


	public FStat()
	{
	}


	// call before you do anything like GetOrCreateStat() or LoadXml().
	public void PreInit()
	{
		mItems.Clear();

		mSessionCount = 0;
		mLifetimeSessionTime = 0;

		// re-register the auto injected counters
		Init();
	}


	public void Init()
	{
		// auto inject into all fields of this type
		FieldInfo[] fields = typeof(FStat).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static);
		foreach (FieldInfo field in fields)
		{
			if (typeof(FStatItem).IsAssignableFrom(field.FieldType))
			{
				// so you can access items in our self's variable
				FStatItem item = field.GetValue(this) as FStatItem;
				mItems[field.Name] = item;

				// our dictionary key doesn't have to match name, but helps on auto inject, overwrite it anyway
				item.Name = field.Name;

				// forward item changes as stat changes
				item.ChangeEvent -= OnStatChange;
				// Unsubscribing first leaves exactly one handler per item, even when Init runs
				// again through PreInit.
				item.ChangeEvent += OnStatChange;
			}
		}
	}


	/// <summary>
	/// If the name already exists, the item is returned whatever its type, even if that is not T. A
	/// newly created item is only added to the dictionary and named; its ChangeEvent is not hooked
	/// to OnStatChange here.
	/// </summary>
	public FStatItem GetOrCreateStat<T>(string name) where T : FStatItem, new()
	{
		FStatItem item = GetStat(name);
		if (item != null)
		{
			return item;
		}

		item = new T();

		mItems[name] = item;
		item.Name = name;

		return item;
	}


	public FStatItem GetStat(string name)
	{
		FStatItem item = null;
		// TryGetValue leaves item null when the name is missing, so callers get null for an
		// unknown stat.
		mItems.TryGetValue(name, out item);

		return item;
	}


	public void LevelStart()
	{
		foreach (KeyValuePair<string, FStatItem> pair in mItems)
		{
			pair.Value.LevelStart();
		}
	}


	public void SessionStart()
	{
		FLog.UnityLog("FStat SessionStart");
		// Goes through the property so StatChangeEvent fires before the items reset their session
		// values.
		SessionCount++;

		foreach (KeyValuePair<string, FStatItem> pair in mItems)
		{
			pair.Value.SessionStart();
		}
	}


	public void Log()
	{
		foreach (KeyValuePair<string, FStatItem> pair in mItems)
		{
			pair.Value.Log();
		}
	}


	public void SaveXml(XmlElement root)
	{
		XmlElement statsRoot = root.AddChild("Stats");

		statsRoot.AddAttribute("SessionCount", mSessionCount);
		statsRoot.AddAttribute("LifetimeSessionTime", mLifetimeSessionTime);

		foreach (KeyValuePair<string, FStatItem> pair in mItems)
		{
			// The Name attribute carries the dictionary key; LoadXml uses it to find the existing
			// item or create a new one.
			XmlElement e = statsRoot.AddChild("Stat", null, new object[]{
				"Name", pair.Key,
			});

			// For FStatItemCounterInt, which is declared outside any namespace, this writes
			// "FStatItemCounterInt", the only name GetTypeFromName accepts.
			e.AddAttribute("Type", pair.Value.GetType().ToString());

			pair.Value.SaveXml(e);
		}
	}


	/// <summary>
	/// Maps a saved type name back to a type. Any name other than FStatItemCounterInt returns null,
	/// and LoadXml then logs the name and skips that stat.
	/// </summary>
	public Type GetTypeFromName(string typeName)
	{
		if (typeName == "FStatItemCounterInt")
		{
			return typeof(FStatItemCounterInt);
		}

		return null;
	}


	public void LoadXml(XmlElement root)
	{
		// With no "Stats" child, nothing changes; existing values and items are kept.
		root = root.GetChild("Stats");
		if (root == null)
		{
			return;
		}

		// When an attribute is missing, the current value is used as the default and stays as it
		// is.
		mSessionCount = root.GetAttrib("SessionCount", mSessionCount);
		mLifetimeSessionTime = root.GetAttrib("LifetimeSessionTime", mLifetimeSessionTime);

		foreach (XmlNode node in root.ChildNodes)
		{
			if (node.NodeType != XmlNodeType.Element)
			{
				continue;
			}

			XmlElement e = node as XmlElement;

			string statName = e.GetAttrib("Name");
			if (statName == null)
			{
				continue;
			}

			string typeName = e.GetAttrib("Type");
			if (typeName == null)
			{
				continue;
			}

			Type type = GetTypeFromName(typeName);
			if (type == null)
			{
				FLog.UnityError("unknown type: " + typeName + " for " + statName);
				continue;
			}

			// An existing item is reused, so the injected fields still point at the objects being
			// loaded. A saved type that differs from the live item's type is skipped with an
			// error.
			FStatItem item = GetStat(statName);
			if (item != null)
			{
				if (type != item.GetType())
				{
					FLog.UnityError("stat item " + statName + " has mismatched type");
					continue;
				}
			}
			else
			{
				item = Activator.CreateInstance(type) as FStatItem;
				mItems[statName] = item;
				item.Name = statName;
			}

			// it might exist but we just over write it with data from disk
			item.LoadXml(e);
		}
	}


	protected void OnStatChange()
	{
		// The null check covers the case of no subscribers; invoking a null event would throw.
		if (StatChangeEvent != null)
		{
			StatChangeEvent();
		}
	}


	public void TrackCardPlayed(string cardName)
	{
	}


	public void TrackStepsWalked(int count)
	{
		// Add raises the counter's change event, which Init forwarded to StatChangeEvent.
		StepsWalked.Add(count);
	}


	public void TrackDamageDone(int count)
	{
		DamageDone.Add(count);
	}


	public void TrackDamageReceived(int count)
	{
		DamageReceived.Add(count);
	}
}
