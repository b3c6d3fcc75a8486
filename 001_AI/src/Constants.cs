/*
 * Holds the game's static configuration tables: the public instance fields are the source data,
 * LoadConstants copies them into static fields and then builds index tables, and the static
 * getters answer lookups from those. Tile and resource custom info are resolved through integer
 * tables that are indexed by enum values and point into the custom-info lists, with -1 meaning no
 * entry. Items, disciplines, movement, rivers and level-up abilities are searched linearly in
 * their lists. LoadConstants must run before any getter, because every static field stays null
 * until then. Where the race and plane sets of custom entries overlap, later entries override
 * earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class Constants {
	/// <summary>
	/// The capitalised static fields are the copies that the getters read. LoadConstants sets each
	/// one from the matching lowercase instance field, and LoadDictionaries derives the sorted
	/// tables from them.
	/// </summary>
	public static DisciplineConsts DisciplineConsts;
	public static OtherConsts Other;
	public static ResourcesConsts ResourcesConsts;
	private static WorldTileDefaultInfo DefaultTileValue;
	private static List<WorldTileDefaultInfo> DefaultTilesValues;
	public static WorldTileDefaultInfo[] DefaultTilesValuesSorted;
	/// <summary>
	/// Indexed as [tile type, race, plane, 0]. Each cell holds an index into CustomTilesValues or
	/// -1. The last dimension has length 1, so its index is always 0.
	/// </summary>
	public static int[,,,] CustomTilesValuesSortedPerRacePlane;
	private static List<WorldTileCustomInfo> CustomTilesValues;
	private static WorldResourceDefaultInfo DefaultResourceValue;
	private static List<WorldResourceDefaultInfo> DefaultResourcesValues;
	public static Dictionary<WorldTileResources, WorldResourceDefaultInfo> DefaultResourceValuesSorted;
	/// <summary>
	/// Indexed as [resource, plane, 0], with the per-race table below indexed as [resource, race,
	/// 0]. Each cell holds an index into CustomResourcesValues or -1.
	/// </summary>
	public static int[,,] CustomResourceValuesSortedPerPlane;
	public static int[,,] CustomResourceValuesSortedPerRace;
	private static List<WorldResourceCustomInfo> CustomResourcesValues;
	private static List<UnitMovementInfo> DefaultMovementInfos;
	private static List<CustomUnitMovementInfo> CustomMovementInfos;
	public static List<WorldTileResources> SpecialMaterials;
	public static List<ItemSpecialAbilityInfo> ItemsSpecialAbilities;
	public static List<ItemTypeSubtypes> ItemsSubTypes;
	private static List<ItemCost> ItemsCosts;
	private static List<ItemMaterialCost> ItemsMaterialsCosts;
	private static int[] ItemsBaseModifierCosts;
	public static List<RaceParams> RaceParams;
	public static List<SorcererLordTemplate> SLTemplates;
	public static SorcererLordTemplate BaseTemplate;
	public static SpecialAbilitiesVariables SpecialAbilitiesVariablesStatic;
	public static List<RandomCityNameContainer> RandomCityNames;

	public DisciplineConsts disciplineConsts;
	public OtherConsts otherConsts;
	public ResourcesConsts resourcesConsts;
	public WorldTileDefaultInfo defaultTileValue;
	public List<WorldTileDefaultInfo> defaultTilesValues;
	public List<WorldTileCustomInfo> customTilesValues;
	public WorldResourceDefaultInfo defaultResourceValue;
	public List<WorldResourceDefaultInfo> defaultResourcesValues;
	public List<WorldResourceCustomInfo> customResourcesValues;
	public List<UnitMovementInfo> defaultMovementInfos;
	public List<CustomUnitMovementInfo> customMovementInfos;
	public List<WorldTileResources> specialMaterials;
	public List<ItemSpecialAbilityInfo> itemsSpecialAbilities;
	public List<ItemTypeSubtypes> itemsSubTypes;
	public List<ItemCost> itemsCosts;
	public List<ItemMaterialCost> itemsMaterialsCosts;
	public int[] itemsBaseModifierCosts;
	public List <RaceParams> raceParams;
	public List<SorcererLordTemplate> sLTemplates;
	public SorcererLordTemplate baseTemplate;

	private static List<DisciplineInfo> DisciplinesInfo;
	public List<DisciplineInfo> disciplinesInfo;
	public static int tilesTypesCount = 12;
	/// <summary>
	/// The instance last passed to LoadConstants, on which LoadDictionaries is then called.
	/// </summary>
	public static Constants me;
	public SpecialAbilitiesVariables specialAbilitiesVariables;
	public List<RandomCityNameContainer> cityNames;
	private static List<RiverCustomInfo> RiverInfos;
	public List<RiverCustomInfo> riverInfos;
	public static List<LvlUpAbility> LvlUpAbilities;
	public List<LvlUpAbility> lvlUpAbilities;

	public static void LoadConstants(Constants constants)
	{
		me = constants;
		DisciplineConsts = me.disciplineConsts;
		DisciplinesInfo = me.disciplinesInfo;
		Other = me.otherConsts;
		DefaultTilesValues = me.defaultTilesValues;
		DefaultTileValue = me.defaultTileValue;
		CustomTilesValues = me.customTilesValues;
		DefaultResourcesValues = me.defaultResourcesValues;
		DefaultResourceValue = me.defaultResourceValue;
		CustomResourcesValues = me.customResourcesValues;
		DefaultMovementInfos = me.defaultMovementInfos;
		CustomMovementInfos = me.customMovementInfos;
		// Duplicates in the configured material list are removed here, so each material appears
		// once.
		SpecialMaterials = me.specialMaterials.Distinct().ToList<WorldTileResources>();
		ItemsSpecialAbilities = me.itemsSpecialAbilities;
		ItemsSubTypes = me.itemsSubTypes;
		ItemsCosts = me.itemsCosts;
		ItemsMaterialsCosts = me.itemsMaterialsCosts;
		ItemsBaseModifierCosts = me.itemsBaseModifierCosts;
		ResourcesConsts = me.resourcesConsts;
		RaceParams = me.raceParams;
		RiverInfos = me.riverInfos;
		SLTemplates = me.sLTemplates;
		// Every configured lord template is flagged as a preset and given its own id as its icon
		// id.
		SLTemplates.ForEach((s) => { s.preset = true; });
        SLTemplates.ForEach((s) => { s.iconId = s.id; });
		
		SpecialAbilitiesVariablesStatic = me.specialAbilitiesVariables;
		RandomCityNames = me.cityNames;
		BaseTemplate = me.baseTemplate;
		LvlUpAbilities = me.lvlUpAbilities;

		// A matching pass value in the other-constants turns on the global dev mode flag.
		if (me.otherConsts.devModePass == "devModeEnabled")
        {
			Debug.Log(me.otherConsts.devModePass);
			WorldGlobal.devMode = true;
        }
		
		// This call must come last, because the index tables read the static lists assigned above.
		me.LoadDictionaries();
	}

	/// <summary>
	/// Builds the lookup tables from the loaded static lists, so LoadConstants must have assigned
	/// those lists first. Calling it again rebuilds every table from scratch.
	/// </summary>
	public void LoadDictionaries()
	{
		// The array is sized by the number of tile types and indexed by the enum value, so a type
		// without an entry stays null. If two
		// entries share a type, the later one wins.
		Constants.DefaultTilesValuesSorted = new WorldTileDefaultInfo[System.Enum.GetValues(typeof(WorldTileType)).Length];
		foreach (WorldTileDefaultInfo info in DefaultTilesValues)
		{
			DefaultTilesValuesSorted[(int)info.type] = info;
		}

		CustomTilesValuesSortedPerRacePlane = new int[System.Enum.GetValues(typeof(WorldTileType)).Length  , 
													  System.Enum.GetValues(typeof(FactionRace)).Length, 
													  System.Enum.GetValues(typeof(PlaneType)).Length  , 1];
		
		// Every cell starts at -1, so the getters can tell an unset combination apart from a
		// stored index of 0.
		CustomTilesValuesSortedPerRacePlane = Utils.Fill4DArray(CustomTilesValuesSortedPerRacePlane, -1);
		// Each entry is written into every cell of its tile type that its race set and plane set
		// cover, with allRaces and allPlane standing for every enum value. Entries are applied in
		// list order, so a later entry overwrites shared cells. If entry 2 covers all races and
		// planes for a type and entry 5 names one race on one plane, that single cell ends at 5
		// and the rest stay at 2.
		for (int i = 0; i < CustomTilesValues.Count; i++)
		{
			// This reads the instance list, which is the same list that LoadConstants assigned to
			// CustomTilesValues when this is called on me.
			WorldTileCustomInfo info = customTilesValues[i];

			if (info.allRaces)
			{
				foreach (FactionRace race in System.Enum.GetValues(typeof(FactionRace)))
				{
					if (info.allPlane)
					{
						foreach (PlaneType plane in System.Enum.GetValues(typeof(PlaneType)))
						{
							CustomTilesValuesSortedPerRacePlane[(int)info.type, (int)race, (int)plane, 0] = i;
						}
					}
					else
					{
						foreach (var plane in info.planes)
						{
							CustomTilesValuesSortedPerRacePlane[(int)info.type, (int)race, (int)plane, 0] = i;
						}
					}
				}
			}
			else
			{
				foreach (FactionRace race in info.races)
				{
					if (info.allPlane)
					{
						foreach (PlaneType plane in System.Enum.GetValues(typeof(PlaneType)))
						{
							CustomTilesValuesSortedPerRacePlane[(int)info.type, (int)race, (int)plane, 0] = i;
						}
					}
					else
					{
						foreach (var plane in info.planes)
						{
							CustomTilesValuesSortedPerRacePlane[(int)info.type, (int)race, (int)plane, 0] = i;
						}
					}
				}
			}
		}

		// Keyed by resource type; when a type repeats, the last entry is kept.
		DefaultResourceValuesSorted = new Dictionary<WorldTileResources, WorldResourceDefaultInfo>();
		foreach (WorldResourceDefaultInfo info in DefaultResourcesValues)
		{
			DefaultResourceValuesSorted[info.type] = info;
		}

		CustomResourceValuesSortedPerRace = new int[System.Enum.GetValues(typeof(WorldTileResources)).Length, 
													System.Enum.GetValues(typeof(FactionRace)).Length, 1];

		CustomResourceValuesSortedPerRace = Utils.Fill3DArray(CustomResourceValuesSortedPerRace, -1);

		CustomResourceValuesSortedPerPlane = new int[System.Enum.GetValues(typeof(WorldTileResources)).Length,
													System.Enum.GetValues(typeof(PlaneType)).Length, 1];

		CustomResourceValuesSortedPerPlane = Utils.Fill3DArray(CustomResourceValuesSortedPerPlane, -1);
		
		// Each custom resource entry writes both tables independently, so race coverage and plane
		// coverage are kept apart rather than stored as combinations. Later entries overwrite
		// earlier ones cell by cell.
		for (int i = 0; i < CustomResourcesValues.Count; i++)
		{
			WorldResourceCustomInfo info = CustomResourcesValues[i];

			if (info.allPlane)
			{
				foreach (PlaneType plane in System.Enum.GetValues(typeof(PlaneType)))
				{
					CustomResourceValuesSortedPerPlane[(int)info.type, (int)plane, 0] = i;
				}
			}
			else
			{
				foreach (var plane in info.planes)
				{
					CustomResourceValuesSortedPerPlane[(int)info.type, (int)plane, 0] = i;
				}
			}
			if (info.allRaces)
			{
				foreach (FactionRace race in System.Enum.GetValues(typeof(FactionRace)))
				{
					CustomResourceValuesSortedPerRace[(int)info.type, (int)race, 0] = i;
				}
			}
			else
			{
				foreach (FactionRace race in info.races)
				{
					CustomResourceValuesSortedPerRace[(int)info.type, (int)race, 0] = i;
				}
			}
		}
	}

	public static RaceParams GetRaceParam(FactionRace race)
	{
		// Returns null when no params are configured for the race.
		return RaceParams.Find(r => r.race == race);
	}

	public static int GetItemBaseCost(ItemType type, ItemSubType subType)
	{
		// An unlisted pair of type and subtype costs 0.
		ItemCost item = ItemsCosts.Find(i => i.type == type && i.subType == subType);
		if (item != null)
		{
			return item.cost;
		}

		return 0;
	}

	public static int GetItemMaterialCost(WorldTileResources resource)
	{
		// An unlisted material costs 0.
		ItemMaterialCost item = ItemsMaterialsCosts.Find(i => i.material == resource);
		if (item != null)
		{
			return item.cost;
		}

		return 0;
	}

	/// <summary>
	/// A modifier inside the table reads its cost directly, and a larger one scales the last entry
	/// linearly. With a table of 0, 10, 20, 40, modifier 2 costs 20 and modifier 6 costs 40 * 6 =
	/// 240.
	/// </summary>
	public static int GetItemModifierCost(int modifier)
	{
		if (modifier < ItemsBaseModifierCosts.Length )
		{
			return ItemsBaseModifierCosts[modifier];
		}
		else
		{
			return ItemsBaseModifierCosts[ItemsBaseModifierCosts.Length - 1] * modifier;
		}
	}

	public static int GetSpecialAbilityCostModifier(ItemSpecialAbility sa)
	{
		// An ability with no entry gets a modifier of 1.
		ItemSpecialAbilityInfo item = ItemsSpecialAbilities.Find(s => s.type == sa);

		if (item != null)
		{
			return item.basePriceModifier;
		}
		else
		{
			return 1;
		}
	}

	public static UnitMovementInfo GetMovementInfo(UnitMovementType type, FactionRace race)
	{
		// A race-specific entry takes priority over the default for the same type, and when
		// several match, the first in list order wins. If neither list has the type, First throws
		// InvalidOperationException.
		if (CustomMovementInfos.Count(m => ((m.movementInfo.type == type) && (m.race == race))) > 0 )
		{
			return CustomMovementInfos.First(m => ((m.movementInfo.type == type) && (m.race == race))).movementInfo;
		}
		else
		{
			return DefaultMovementInfos.First(m => m.type == type);
		}
	} 

	public static WorldTileDefaultInfo GetTileDefaultInfo(WorldTileType type)
	{
		// A type with no configured default is left null by LoadDictionaries and falls back to the
		// single generic DefaultTileValue.
		if (DefaultTilesValuesSorted[(int)type] != null)
		{
			return DefaultTilesValuesSorted[(int)type];
		}
		else
		{
			return DefaultTileValue;
		}
	}

	/// <summary>
	/// Looks from the most specific cell outward: first the exact type, race and plane cell, then
	/// the race-only overload, then the plane-only overload. Whenever it returns false, info is
	/// null.
	/// </summary>
	public static bool GetTileCustomInfo(WorldTileType type, FactionRace race, PlaneType plane, out WorldTileCustomInfo info)
	{
		//check for race and plane
		if (CustomTilesValuesSortedPerRacePlane[(int)type, (int)race, (int)plane, 0] != -1)
		{
			info = CustomTilesValues[Constants.CustomTilesValuesSortedPerRacePlane[(int)type, (int)race, (int)plane, 0]];
			return true;
		}
		else if (GetTileCustomInfo(type, race, out info))
		{
			return true;
		}
		else if (GetTileCustomInfo(type, plane, out info))
		{ 
			return true;
		}

		info = null;
		return false;
	}

	public static bool GetTileCustomInfo(WorldTileType type, FactionRace race, out WorldTileCustomInfo info)
	{
		// Reads this race's cell for plane value 0, so it only finds entries whose plane set
		// covers that plane.
		if (CustomTilesValuesSortedPerRacePlane[(int)type, (int)race, 0, 0] != -1)
		{
			info = CustomTilesValues[CustomTilesValuesSortedPerRacePlane[(int)type, (int)race, 0, 0]];
			return true;
		}
		else
		{
			info = null;
			return false;
		}
	}

	public static bool GetTileCustomInfo(WorldTileType type, PlaneType plane, out WorldTileCustomInfo info)
	{
		// Reads this plane's cell at race value 4, so it only finds entries whose race set covers
		// that race value.
		if (CustomTilesValuesSortedPerRacePlane[(int)type, 4, (int)plane, 0] != -1)
		{
			info = CustomTilesValues[CustomTilesValuesSortedPerRacePlane[(int)type, 4, (int)plane, 0]];
			return true;
		}
		else
		{
			info = null;
			return false;
		}
	}

	/// <summary>
	/// Returns the first river info, in list order, whose race array contains the race.
	/// </summary>
	public static bool GetRiverCustomInfo(FactionRace race,  out RiverCustomInfo info)
	{
		for (int i = 0; i < RiverInfos.Count; i++)
		{
			for (int j = 0; j < RiverInfos[i].races.Length; j++)
			{
				if (RiverInfos[i].races[j] == race)
				{
					info = RiverInfos[i];
					return true;
				}
			}
		}

		info = null;
		return false;
	}

	public static WorldResourceDefaultInfo GetResourceDefaultInfo(WorldTileResources type)
	{
		// The dictionary indexer throws KeyNotFoundException for a resource that has no default
		// entry.
		return Constants.DefaultResourceValuesSorted[type];
	}

	public static bool GetResourceCustomInfo(WorldTileResources type, FactionRace race, PlaneType plane, out WorldResourceCustomInfo info)
	{
		// Race coverage is checked before plane coverage, so a race match wins even when a
		// different entry covers the plane.
		if (GetResourceCustomInfo(type, race, out info))
		{
			return true;
		}
		else if (GetResourceCustomInfo(type, plane, out info))
		{
			return true;
		}

		info = null;
		return false;
	}

	public static bool GetResourceCustomInfo(WorldTileResources type, FactionRace race, out WorldResourceCustomInfo info)
	{
		if (CustomResourceValuesSortedPerRace[(int)type, (int)race, 0] != -1)
		{
			info = CustomResourcesValues[Constants.CustomResourceValuesSortedPerRace[(int)type, (int)race, 0]];
			return true;
		}

		info = null;
		return false;
	}

	public static bool GetResourceCustomInfo(WorldTileResources type, PlaneType plane, out WorldResourceCustomInfo info)
	{
		if (CustomResourceValuesSortedPerPlane[(int)type, (int)plane, 0] != -1)
		{
			info = info = CustomResourcesValues[Constants.CustomResourceValuesSortedPerPlane[(int)type, (int)plane, 0]];
			return true;
		}

		info = null;
		return false;
	}

	/// <summary>
	/// An ability is listed if its item types contain the type or its subtypes contain the subtype.
	/// No tier check is made here, and a subtype of NONE can match. Distinct removes the second
	/// copy that is added when both conditions hold.
	/// </summary>
	public static List<ItemSpecialAbility> PossibleSpecialAbilitiesForItemType(ItemType type, ItemSubType subType)
	{
		List<ItemSpecialAbility> result = new List<ItemSpecialAbility>();
		foreach (ItemSpecialAbilityInfo item in ItemsSpecialAbilities)
		{
			if (item.itemTypes.Contains(type))
			{
				result.Add(item.type);
			}

			if (item.itemSubTypes.Contains(subType))
			{
				result.Add(item.type);
			}
		}
		return result.Distinct().ToList();
	}

	public static List<ItemSubType> PossibleSubTypesForItemType(ItemType type)  
	{
		List<ItemSubType> result = new List<ItemSubType>();
		foreach (ItemTypeSubtypes item in ItemsSubTypes)
		{
			if (item.type == type)
			{
				result.AddRange(item.subTypes);
			}
		}

		// An item type without configured subtypes yields a single NONE, so callers always get at
		// least one choice.
		if (result.Count == 0)
		{
			result.Add(ItemSubType.NONE);
		}

		return result.Distinct().ToList();
	}

	/// <summary>
	/// With all false, an ability must pass the sorcerer's magic tier check and also match the
	/// item. With all true, only the item match is applied. Unlike
	/// PossibleSpecialAbilitiesForItemType, a NONE subtype never matches by subtype.
	/// </summary>
	public static List<ItemSpecialAbility> GetPossibleItemSpecialAbilities(WorldSorcererLord sorcerer, ItemType type, ItemSubType subType, bool all = false)
	{
		List<ItemSpecialAbility> result = new List<ItemSpecialAbility>();

		if (!all)
		{
			foreach (ItemSpecialAbilityInfo item in ItemsSpecialAbilities)
			{
				// An ability with no prerequisites passes outright; otherwise meeting any single
				// prerequisite is enough. For prerequisites of tier 3 in one circle or tier 2 in
				// another, a sorcerer with tiers 1 and 2 in those circles passes on the second.
				bool tiersCheck = item.prerequisites.Count == 0 ? true : false;

				foreach (MagicCirclePrerequisite prerequisite in item.prerequisites)
				{
					if (sorcerer.tiers[(int)prerequisite.circle] >= prerequisite.tier)
					{
						tiersCheck = true;
						break;
					}
				}

				if (tiersCheck)
				{
					if (item.itemTypes.Contains(type) || ((subType != ItemSubType.NONE) && item.itemSubTypes.Contains(subType)))
					{
						result.Add(item.type);
					}
				}
			}
		}
		else
		{
			foreach (ItemSpecialAbilityInfo item in ItemsSpecialAbilities)
			{
				if (item.itemTypes.Contains(type) || ((subType != ItemSubType.NONE) && item.itemSubTypes.Contains(subType)))
				{
					result.Add(item.type);
				}
			}
		}

		return result;
	}

	public static int GetDisciplineCost(DisciplineEnum disc)
	{
		// An unlisted discipline costs 0.
		DisciplineInfo discCost = DisciplinesInfo.Find(a => a.discipline == disc);
		if (discCost != null)
		{
			return discCost.cost;
		}
		return 0;
	}

	/// <summary>
	/// The discipline must be in the loaded list, because the result of Find is used without a null
	/// check. The check passes when the cost fits the remaining points, every discipline
	/// prerequisite is already picked, and at least one circle prerequisite is met or none are set.
	/// A cost of 5 with 4 points left fails at once.
	/// </summary>
	public static bool CheckDisciplinePrerequisite(DisciplineEnum discipline, List<DisciplineEnum> picked, int[] tiers, int remainingPoints)
	{
		DisciplineInfo discipFind = DisciplinesInfo.Find(a => a.discipline == discipline);

		if (discipFind.cost > remainingPoints)
		{
			return false;
		}

		bool discCheckPass = true;
		if (discipFind.disciplinePrerequisites != null)
		{
			foreach (var discPrerequisite in discipFind.disciplinePrerequisites)
			{
				if (!picked.Contains(discPrerequisite))
				{
					discCheckPass = false;
				}
			}
		}
		bool tierCheckPass = false;
		if (discipFind.circlePrerequisites != null && discipFind.circlePrerequisites.Count > 0)
		{
			foreach (MagicCirclePrerequisite prerequisite in discipFind.circlePrerequisites)
			{
				if (tiers[(int)prerequisite.circle] >= prerequisite.tier)
				{
					tierCheckPass = true;
					break;
				}
			}
		}
		else
		{
			tierCheckPass = true;
		}

		return tierCheckPass && discCheckPass;
	}

	public static List<DisciplineEnum> GetLoadedDisciplines()
	{
		return DisciplinesInfo.Select(d => d.discipline).ToList();
	}

	/// <summary>
	/// Builds tooltip paragraphs, each preceded by a blank line, for the circle prerequisites, the
	/// discipline prerequisites and a not-enough-points note. An empty string means none of them
	/// applies.
	/// </summary>
	public static string GetDisciplinesPrerequisitesTooltip(DisciplineEnum disc, int points, bool alreadyPicked = false)
	{
		string res = string.Empty;

		DisciplineInfo discInfo = DisciplinesInfo.Find(a => a.discipline == disc);

		//tier 
		string tierString = string.Empty;
		if (discInfo.circlePrerequisites != null && discInfo.circlePrerequisites.Count > 0)
		{
			for (int i = 0; i < discInfo.circlePrerequisites.Count; i++)
			{
				if (i != 0)
				{
					tierString += "/ ";
				}

				tierString += Localization.Localize(discInfo.circlePrerequisites[i].circle.ToString().ToLower());
			}

			// Only the first prerequisite's tier is shown, paired with all the circle names joined
			// by slashes.
			res = "\n\n" + string.Format(Localization.Localize("disciplinePrerequisitesCircle"), discInfo.circlePrerequisites[0].tier, tierString);
		}

		//discipline
		string discString = string.Empty;
		if (discInfo.disciplinePrerequisites != null && discInfo.disciplinePrerequisites.Count > 0)
		{
			for (int i = 0; i < discInfo.disciplinePrerequisites.Count; i++)
			{
				if (i != 0)
				{
					discString += ", ";
				}

				discString += Localization.Localize("discipline" + discInfo.disciplinePrerequisites[i]);
			}

			res += "\n\n" + string.Format(Localization.Localize("disciplinePrerequisitesDiscipline"), discString);
		}

		// The points warning is skipped for a discipline that is already picked.
		if (!alreadyPicked && discInfo.cost > points)
		{
			res += "\n\n" + Localization.Localize("discipline_notenough");
		}

		return res;
	}

	/// <summary>
	/// Only the unit's first character class is matched against each ability's class list. An
	/// ability is offered when the unit lacks it, meaning a value of 0 or below, or when D20Utils
	/// reports it as tiered, so it can be taken again.
	/// </summary>
	public static List<SpecialAbility> GetLvlUpAbilities(D20Stats unit)
	{
		List<SpecialAbility> result = new List<SpecialAbility>();
		foreach (var t in LvlUpAbilities)
		{
			if (t.classPrerequisite.Contains(unit.characterClasses[0].characterClass))
			{
				if (unit.specialAbilitiesArray[(int)t.ability] <= 0)
				{
					result.Add(t.ability);
				}
				else if (D20Utils.IsAbilityTiered(t.ability))
				{
					result.Add(t.ability);
				}
			}
		}

		return result;
	}

	public static string GetResourceTooltip(WorldTileResources res)
	{
		// This uses the indexer lookup, so a resource without a default entry throws here.
		WorldResourceDefaultInfo resPerks = GetResourceDefaultInfo(res);
		string tooltipText = string.Empty;

		tooltipText += Localization.Localize("resource" + res) + "\n";

		// Each perk adds a line only when it is non-zero, with Utils.SignAndValue formatting the
		// value.
		if (resPerks.foodBonus != 0.0f)
		{
			tooltipText += "\n" + string.Format(Localization.Localize("cityPerks_FoodBonus"), Utils.SignAndValue(resPerks.foodBonus));
		}
		if (resPerks.foodIncome != 0)
		{
			tooltipText += "\n" + string.Format(Localization.Localize("cityPerks_FoodIncome"), Utils.SignAndValue(resPerks.foodIncome));
		}
		if (resPerks.goldBonus != 0.0f)
		{
			tooltipText += "\n" + string.Format(Localization.Localize("cityPerks_GoldBonus"), Utils.SignAndValue(resPerks.goldBonus));
		}
		if (resPerks.goldIncome != 0)
		{
			tooltipText += "\n" + string.Format(Localization.Localize("cityPerks_GoldIncome"), Utils.SignAndValue(resPerks.goldIncome));
		}
		if (resPerks.maxPopulation != 0.0f)
		{
			tooltipText += "\n" + string.Format(Localization.Localize("cityPerks_MaxPop"), Utils.SignAndValue(resPerks.maxPopulation));
		}
		if (resPerks.populationGrowthBonus != 0.0f)
		{
			tooltipText += "\n" + string.Format(Localization.Localize("cityPerks_PopGrowthBonus"), Utils.SignAndValue(resPerks.populationGrowthBonus));
		}
		if (resPerks.powerBonus != 0.0f)
		{
			tooltipText += "\n" + string.Format(Localization.Localize("cityPerks_PowerBonus"), Utils.SignAndValue(resPerks.powerBonus));
		}
		if (resPerks.powerIncome != 0)
		{
			tooltipText += "\n" + string.Format(Localization.Localize("cityPerks_PowerIncome"), Utils.SignAndValue(resPerks.powerIncome));
		}
		if (resPerks.productionBonus != 0.0f)
		{
			tooltipText += "\n" + string.Format(Localization.Localize("cityPerks_ProductionBonus"), Utils.SignAndValue(resPerks.productionBonus));
		}
		if (resPerks.productionIncome != 0)
		{
			tooltipText += "\n" + string.Format(Localization.Localize("cityPerks_ProductionIncome"), Utils.SignAndValue(resPerks.productionIncome));
		}
		if (resPerks.neBonus != 0.0f)
		{
			tooltipText += "\n" + string.Format(Localization.Localize("cityPerks_NEBonus"), Utils.SignAndValue(resPerks.neBonus));
		}
		if (resPerks.neIncome != 0)
		{
			tooltipText += "\n" + string.Format(Localization.Localize("cityPerks_NEIncome"), Utils.SignAndValue(resPerks.neIncome));
		}

		if (resPerks.spellResistance != 0)
		{
			tooltipText += "\n" + string.Format(Localization.Localize("cityPerks_SpellResistance"), Utils.SignAndValue(resPerks.spellResistance));
		}

		// The hit bonus and AC bonus share one header, added once before them when either is
		// non-zero.
		if (resPerks.hitDamageBonus != 0 || resPerks.acBonus != 0)
		{
			tooltipText += "\n \n" + Localization.Localize("cityPerks_Alchemist");
		}
		if (resPerks.hitDamageBonus != 0)
		{
			tooltipText += "\n" + string.Format(Localization.Localize("cityPerks_HitBonus"), Utils.SignAndValue(resPerks.hitDamageBonus));
		}
		if (resPerks.acBonus != 0)
		{
			tooltipText += "\n" + string.Format(Localization.Localize("cityPerks_ACBonus"), Utils.SignAndValue(resPerks.acBonus));
		}

		return tooltipText;
	}
}
