using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's statistics and achievements, kept locally in PlayerPrefs: a stat is a running
/// total ("stat_" + name), an achievement an unlocked mark ("ach_" + name). A stat can also record
/// which ids it was counted for ("statIds_" + name), so that an "all of them" achievement unlocks
/// once every id of its mask has been seen. The player's name and id are local too.
/// </summary>
public static class StatsAndAchievements
{
	/// <summary>
	/// An achievement that unlocks when a stat has been counted for every id of the mask.
	/// </summary>
	public class Achievement
	{
		public string name;
		public HashSet<int> mask;

		public Achievement(string name, HashSet<int> mask)
		{
			this.name = name;
			this.mask = mask;
		}
	}

	private const string StatPrefix = "stat_";
	private const string StatIdsPrefix = "statIds_";
	private const string AchievementPrefix = "ach_";
	private const string UserNameKey = "UserName";
	private const string UserIdKey = "UserId";

	/// <summary>
	/// Set while a saved game loads, so that replaying its state unlocks and counts nothing.
	/// </summary>
	public static bool temporaryDisableAchievements = false;

	/// <summary>
	/// Ids of the unit templates that a city can recruit (filled by SetAllUnits).
	/// </summary>
	public static HashSet<int> allUnitsMask = new HashSet<int>();

	/// <summary>
	/// Ids of all loaded tactical and strategic spells.
	/// </summary>
	public static HashSet<int> allSpellsMask
	{
		get
		{
			HashSet<int> ids = new HashSet<int>();
			if (SpellManager.tacticalSpellDictionary != null)
			{
				ids.UnionWith(SpellManager.tacticalSpellDictionary.Keys);
			}
			if (SpellManager.strategicSpellDictionary != null)
			{
				ids.UnionWith(SpellManager.strategicSpellDictionary.Keys);
			}
			return ids;
		}
	}

	/// <summary>
	/// Fills allUnitsMask from the loaded unit templates: the non-hero units of the playable races
	/// that have a production cost and whose content is owned.
	/// </summary>
	public static void SetAllUnits()
	{
		allUnitsMask.Clear();
		if (Singleton<WorldArmyManager>.Me == null || Singleton<WorldArmyManager>.Me.unitsTemplate == null)
		{
			return;
		}
		foreach (WorldUnitTemplate template in Singleton<WorldArmyManager>.Me.unitsTemplate.Values)
		{
			if (template.productionCost <= 0 || template.battleStats == null || template.battleStats.IsHero)
			{
				continue;
			}
			if (DLCManager.availableStartRaces != null && !DLCManager.availableStartRaces.Contains(template.race))
			{
				continue;
			}
			if (!DLCManager.IsAvailable(template))
			{
				continue;
			}
			allUnitsMask.Add(template.id);
		}
	}

	public static Achievement GetAchievement(string name, HashSet<int> mask)
	{
		return new Achievement(name, mask);
	}

	/// <summary>
	/// The stat's total so far.
	/// </summary>
	private static int GetStat(string name)
	{
		return PlayerPrefs.GetInt(StatPrefix + name, 0);
	}

	private static bool IsAchievementUnlocked(string name)
	{
		return PlayerPrefs.GetInt(AchievementPrefix + name, 0) == 1;
	}

	/// <summary>
	/// Adds the amount to the stat. With an id (0 or more) the id is recorded as counted, and the
	/// given achievement unlocks when all ids of its mask are recorded. store writes PlayerPrefs to
	/// disk at once; otherwise SendStats does it (at the end of the player's turn).
	/// </summary>
	public static void UpdateStat(string name, int amount, int id = -1, bool store = true, Achievement achievement = null)
	{
		if (temporaryDisableAchievements || string.IsNullOrEmpty(name))
		{
			return;
		}
		PlayerPrefs.SetInt(StatPrefix + name, GetStat(name) + amount);
		if (id >= 0)
		{
			HashSet<int> ids = GetStatIds(name);
			if (ids.Add(id))
			{
				PlayerPrefs.SetString(StatIdsPrefix + name, string.Join(",", ids.OrderBy(i => i).Select(i => i.ToString()).ToArray()));
			}
			if (achievement != null && achievement.mask != null && achievement.mask.Count > 0 && achievement.mask.IsSubsetOf(ids))
			{
				UnlockAchievement(achievement.name);
			}
		}
		if (store)
		{
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Marks the achievement as unlocked (once) and stores it.
	/// </summary>
	public static void UnlockAchievement(string name)
	{
		if (temporaryDisableAchievements || string.IsNullOrEmpty(name) || IsAchievementUnlocked(name))
		{
			return;
		}
		PlayerPrefs.SetInt(AchievementPrefix + name, 1);
		PlayerPrefs.Save();
		Debug.Log("Achievement unlocked: " + name);
	}

	/// <summary>
	/// Stores the stats counted since the last store.
	/// </summary>
	public static void SendStats()
	{
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The player's name: the one set in PlayerPrefs ("UserName"), else the name of the system
	/// user.
	/// </summary>
	public static string GetUserName()
	{
		string name = PlayerPrefs.GetString(UserNameKey, string.Empty);
		if (string.IsNullOrEmpty(name))
		{
			name = Environment.UserName;
		}
		return name;
	}

	/// <summary>
	/// The player's id: made once at random and kept in PlayerPrefs ("UserId").
	/// </summary>
	public static ulong GetUserId()
	{
		ulong id;
		if (ulong.TryParse(PlayerPrefs.GetString(UserIdKey, string.Empty), out id) && id != 0)
		{
			return id;
		}
		do
		{
			id = BitConverter.ToUInt64(Guid.NewGuid().ToByteArray(), 0);
		}
		while (id == 0);
		PlayerPrefs.SetString(UserIdKey, id.ToString());
		PlayerPrefs.Save();
		return id;
	}

	private static HashSet<int> GetStatIds(string name)
	{
		HashSet<int> ids = new HashSet<int>();
		string stored = PlayerPrefs.GetString(StatIdsPrefix + name, string.Empty);
		foreach (string part in stored.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
		{
			int value;
			if (int.TryParse(part, out value))
			{
				ids.Add(value);
			}
		}
		return ids;
	}
}
