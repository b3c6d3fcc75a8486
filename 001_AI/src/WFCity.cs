/*
 * Models one city on the world map: its population and how citizens split into farmers, workers
 * and researchers, its buildings and build queue, the per-turn income it draws from nearby tiles,
 * resources, buildings and spells, and the 3D objects and HUD that show it. LoadAdjacentTiles
 * fills the tile area that the tile-based properties read, and RefreshBuildingAbilities rebuilds
 * the per-type ability index that every income helper reads. CheckResources combines all of these
 * into the *FromCity totals, and CollectResources then applies growth and pays the owner.
 * HandleBuildQueue spends production on the head of buildQueue, and HandleFirstBuildQueueEntry
 * sets up whatever comes next. Most members assume CapturedBy is set, and several assume the owner
 * is a WorldSorcererLord.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WFCity : WorldFeature
{
	/// <summary>
	/// Callback type for supplying extra guardian unit data; nothing in this class calls the stored
	/// delegate.
	/// </summary>
	public delegate List<WorldUnitData> AdditionalCityGuardians ();
	public AdditionalCityGuardians additionalCityGuardians;
	/// <summary>
	/// Indexed by (int)WorldTileType and sized to the enum's value count. GetFoodBonusFromTile,
	/// GetProductionBonusFromTile and GetGoldBonusFromTile add the entry for a tile's type after
	/// their own nonzero check.
	/// </summary>
	public WorldTileDefaultInfo[] additionalTileBonuses = new WorldTileDefaultInfo[Enum.GetValues(typeof(WorldTileType)).Length];

	/// <summary>
	/// Flat view range added on top of the base range and building bonuses in ViewDistance.
	/// </summary>
	public int viewDistanceBonusFromSpells;

	/// <summary>
	/// One list per WFCityBuildingAbilityType, indexed by the enum cast to int. It stays null until
	/// RefreshBuildingAbilities runs, and after that every slot holds a list, possibly empty. Only
	/// finished buildings contribute.
	/// </summary>
	public List<WFCityBuildingAbility>[] buildingAbilities;

	public float populationGrowthMultiplier;
	public float religiousBuildingMultiplier;

	/// <summary>
	/// Summed with goldIncomeMultiplierFromEvents by GoldIncomeMultiplier, which CheckResources
	/// adds to goldBonus.
	/// </summary>
	public float goldIncomeMultiplierFromSpells;
	public float goldIncomeMultiplierFromEvents;
	public float foodIncomeMultiplier;
	public float productionIncomeMultiplier;
	public float researchIncomeMultiplier;
	public float foodMultiplierFromSpells;
	public float foodMultiplierEvents;
	public float powerIncomeMultiplier;
	public float negativeEnergyIncomeMultiplier;
	public float productionMultiplierSpells;
	public float productionMultiplierEvents;
	public float productionMultiplierBuildings;
	public float researchMultiplierSpells;
	public float researchMultiplierEvents;
	public float researchBuildingsMultiplier;
	/// <summary>
	/// Set by CheckResources to the extra religious-building power that the Pious discipline
	/// accounts for. It is a breakdown figure and is not added into powerFromCity.
	/// </summary>
	public float powerFromDisciplines;
	public float neBuildingsMultiplier;
	public float neMultiplierSpells;
	public float neMultiplierEvents;
	/// <summary>
	/// Flat spell income. CheckResources zeroes it before running spell effects and adds it
	/// directly to the gold total.
	/// </summary>
	public float goldIncomeFromSpells;
	public float foodIncomeFromSpells;
	/// <summary>
	/// The fields from here through productionFromDisciplines split the bonus totals by source
	/// (buildings, tiles, resources, disciplines). CheckResources recomputes them on each call.
	/// </summary>
	public float goldMultiplierFromBuildings;
	public float foodMultiplierFromBuildings;
	public float goldMultiplierTiles;
	public float goldMultiplierResources;
	public float foodMultiplierTiles;
	public float foodMultiplierResources;
	public float productionMultiplierTiles;
	public float productionMultiplierResources;
	public float researchMultiplierTiles;
	public float researchMultiplierResources;
	public float goldFromDisciplines;
	public float foodFromDisciplines;
	public float productionFromDisciplines;
	public float neTilesMultiplier;
	/// <summary>
	/// Upkeep totals written by CheckMaintainBuildings as negative sums of the floored per-building
	/// costs.
	/// </summary>
	public float buildingsGoldCost;
	public float buildingsNECost;
	public float buildingsManaCost;
	public float buildingsFoodCost;

	/// <summary>
	/// Decides where RefreshMinimalFarmerCount puts spare citizens: 0 makes them farmers, 1
	/// workers, 2 researchers; any other value leaves them unassigned.
	/// </summary>
	public int defaultWorkerMode = 1;

	public CityHUD cityHUD;

	public List<int> spellsToCastAtCombatStart = new List<int> ();
	/// <summary>
	/// Per-tile-type bonus entries merged by AddCustomTileInfo and reduced by RemoveCustomTileInfo.
	/// </summary>
	public List<WorldTileCustomInfo> extraTileBonuses = new List<WorldTileCustomInfo> ();
	/// <summary>
	/// Lords in this list may open the city screen through Interact even though they don't own the
	/// city.
	/// </summary>
	public List<WorldSorcererLord> lordsWithScrying = new List<WorldSorcererLord> ();
	public float[] terrainBonusModifiers = new float[Enum.GetNames (typeof(WorldTileType)).Length];

	/// <summary>
	/// Radius of the city's tile area. LoadAdjacentTiles adds an extra ring for each value from 3
	/// up to this, and SpawnCityGOS uses the regular range graphic at exactly 2 and the extended
	/// one above 2.
	/// </summary>
	public int influenceRange = 2;

	public List<OnCreateBuff> onCreateBuffs = new List<OnCreateBuff> ();

	/// <summary>
	/// Allocated with 10 slots in Awake and indexed by WFCityCustomFlags values. WallLevel also
	/// reads slot 6 directly, so any read before Awake completes throws.
	/// </summary>
	public int[] localFlags;

	/// <summary>
	/// Base view range that the ViewDistance setter writes. The other field holds the value read at
	/// the start of UpdateVisibleTiles so the scan uses one radius throughout.
	/// </summary>
	private int viewDistance = 0;
	private int _viewDistance;

	/// <summary>
	/// Base range plus the intValues[0] of every VIEW_RANGE_BONUS ability on finished buildings,
	/// plus the spell bonus. For example, base 2, two abilities of 1 and a spell bonus of 1 give 5.
	/// GetBuildingAbility scans the buildings list directly, so this works before the ability index
	/// is built.
	/// </summary>
	public int ViewDistance {
		get {
		
			int addViewDistance = 0;
			List<WFCityBuildingAbility> abilities;
			if (GetBuildingAbility (WFCityBuildingAbilityType.VIEW_RANGE_BONUS, out abilities)) {
				foreach (WFCityBuildingAbility abi in abilities) {
					addViewDistance += abi.intValues [0];
				}
			}
			return viewDistance + addViewDistance + viewDistanceBonusFromSpells;
		}
		set {
			viewDistance = value;
		}
	}

	/// <summary>
	/// Per-turn totals computed by CheckResources; food and NE already have one unit per man of
	/// upkeep deducted.
	/// </summary>
	public float foodFromCity;
	public float neFromCity;
	public float productionFromCity;
	public float goldFromCity;
	public float powerFromCity;
	public int researchFromCity;

	/// <summary>
	/// The growth level whose model is currently spawned; UpdateCityLevel compares it with
	/// GrowthLevel to decide when to respawn.
	/// </summary>
	public int lastGrowthLevel = 0;

	/// <summary>
	/// The multiplier getters below add their spell and event parts; CheckResources and
	/// RefreshMinimalFarmerCount add these sums to the base-income multipliers, which start at 1.0.
	/// </summary>
	public float GoldIncomeMultiplier {
		get {
			return goldIncomeMultiplierFromEvents + goldIncomeMultiplierFromSpells;
		}
	}

	public float FoodIncomeMultiplier {
		get {
			return foodMultiplierFromSpells + foodMultiplierEvents;
		}
	}

	public float ProductionIncomeMultiplier {
		get {
			return productionMultiplierSpells + productionMultiplierEvents;
		}
	}

	public float ResearchIncomeMultiplier {
		get {
			return researchMultiplierSpells + researchMultiplierEvents;
		}
	}

	public float NEIncomeMultiplier {
		get {
			return neMultiplierSpells + neMultiplierEvents;
		}
	}

	/// <summary>
	/// Levels come from currentPopulation against tier1 and tier2 scaled by 1000: with tiers 5 and
	/// 15, 4999 gives 1, 5000 gives 2, and 15000 or more gives 3.
	/// </summary>
	public int GrowthLevel {
		get { 
			if (currentPopulation >= tier2 * 1000) {
				return 3;
			}
			if (currentPopulation >= tier1 * 1000) {
				return 2;
			}
			return 1;
		}	
	}

	public GameObject wallGO;
	public GameObject mainCityGO;
	public GameObject towerGO;

	public GameObject progressParticles;
	public float particlesDelay = 0;

	public CityLevelsContainer clc;

	public GameObject cityRange;

	/// <summary>
	/// Raw population, where 1000 counts as one citizen. Writing the field directly skips the model
	/// update that the property setter triggers through UpdateCityLevel.
	/// </summary>
	public float currentPopulation = 0f;
	public float CurrentPopulation { 
		get { 
			return currentPopulation;
		}
		set {
			currentPopulation = value;
			UpdateCityLevel ();
		}
	}
	public int farmerCount = 0;
	public int workerCount = 0;
	public int researcherCount = 0;

	/// <summary>
	/// Fewest farmers needed to feed the city, set by RefreshMinimalFarmerCount. The WithoutRebels
	/// variant is the value before it is clamped to the citizens left after rebels.
	/// </summary>
	public int minimalFarmerCount = 0;
	public int minimalFarmerCountWithoutRebels = 0;

	private int baseSpellResistance = 0;

	/// <summary>
	/// Zero for UNHALLOWED cities; otherwise MenCount times Unrest rounded to the nearest integer,
	/// for example 7 men at 0.3 unrest give 2 rebels. Unrest is clamped to 0..1, so this never
	/// exceeds MenCount.
	/// </summary>
	public int RebelsCount { 
		get {
			if (race == FactionRace.UNHALLOWED) {
				return 0;
			}
			return Mathf.RoundToInt ((float)MenCount * Unrest);
		}
	}

	/// <summary>
	/// Whole citizens only: 4999 population counts as 4.
	/// </summary>
	public int MenCount {
		get {
			return Mathf.FloorToInt (CurrentPopulation / 1000f);
		}
	}

	/// <summary>
	/// Base value from the setter, plus SPELL_RESISTANCE_BONUS abilities of finished buildings,
	/// plus the spellResistance of each resource on a usable tile. A race- and plane-specific
	/// resource entry is used when one exists, else the default entry. Reads the cached usable-tile
	/// array.
	/// </summary>
	public int SpellResistance {
		get {
			int resInsculp = 0;
			List<WFCityBuildingAbility> abilities;
			if (GetBuildingAbility (WFCityBuildingAbilityType.SPELL_RESISTANCE_BONUS, out abilities)) {
				foreach (WFCityBuildingAbility abi in abilities) {
					resInsculp += abi.intValues [0];
				}
			}
			foreach (WorldTileData tile in _AdjacentTileListUsable) {
				if (tile.resource != WorldTileResources.NONE) {
					WorldResourceCustomInfo info;
					if (Constants.GetResourceCustomInfo (tile.resource, race, tile.plane.type, out info)) {
						resInsculp += info.spellResistance;
					} else {
						WorldResourceDefaultInfo info2 = Constants.GetResourceDefaultInfo (tile.resource);
						resInsculp += info2.spellResistance;
					}
				}
			}
			
			
			return baseSpellResistance + resInsculp;
		}
		set {
			baseSpellResistance = value;
		}
	}

	/// <summary>
	/// Citizens free to reassign once minimal farmers and rebels are taken out. It is not clamped,
	/// so it goes negative if minimalFarmerCount was left at MenCount by RefreshMinimalFarmerCount
	/// while there are rebels.
	/// </summary>
	public int FlexibleMenCount {
		get {
			if (MenCount == 0) {
				return 0;
			}
			return MenCount - minimalFarmerCount - RebelsCount;
		}
	}

	/// <summary>
	/// Population change per turn, in the same raw units as currentPopulation; computed by
	/// CheckResources and applied by CollectResources.
	/// </summary>
	public float populationGrowth = 0;
	/// <summary>
	/// Number of thousands that CustomAddPopulation adds.
	/// </summary>
	public int populationAdder = 50;

	/// <summary>
	/// Base incomes come from citizens and tax; CheckResources multiplies only these, plus research
	/// building income, by the matching *Bonus multiplier.
	/// </summary>
	public float productionBaseIncome = 0;
	public float goldBaseIncome = 0;
	public float foodBaseIncome = 0;
	public float powerBaseIncome = 0;
	public float researchBaseIncome = 0;
	public float neBaseIncome = 0;

	public float goldFeaturesIncome = 0;
	public float foodFeaturesIncome = 0;
	public float powerFeaturesIncome = 0;
	public float researchFeaturesIncome = 0;
	public float neFeaturesIncome = 0;

	public float productionTileIncome = 0;
	public float goldTileIncome = 0;
	public float foodTileIncome = 0;
	public float powerTileIncome = 0;
	public float researchTileIncome = 0;
	public float neTileIncome = 0;

	public float productionResourceIncome = 0;
	public float goldResourceIncome = 0;
	public float foodResourceIncome = 0;
	public float powerResourceIncome = 0;
	public float researchResourceIncome = 0;
	public float neResourceIncome = 0;

	public float productionBuildingIncome = 0;
	public float goldBuildingIncome = 0;
	public float foodBuildingIncome = 0;
	public float powerBuildingIncome = 0;
	public float researchBuildingIncome = 0;
	public float neBuildingIncome = 0;

	/// <summary>
	/// Total multipliers. CheckResources resets each to 1.0, adds tile, resource, building and
	/// city-level fractions, and rounds to two decimals.
	/// </summary>
	public float productionBonus = 0;
	public float goldBonus = 0;
	public float foodBonus = 0;
	public float powerBonus = 0;
	public float researchBonus = 0;
	public float neBonus = 0;

	/// <summary>
	/// Flat growth added in CheckResources before the growth multiplier applies.
	/// </summary>
	public float populationFlatIncome = 0;
	public float powerFromSpells = 0;

	/// <summary>
	/// Cache behind _AdjacentTileListUsable. CheckResources refreshes it on every call.
	/// </summary>
	private WorldTileData[] _adjacentTileListUsable;

	/// <summary>
	/// The unit or building the head of buildQueue is producing. Its productionCost is the
	/// remaining cost, which HandleBuildQueue lowers each turn.
	/// </summary>
	public WorldUnitData constructedUnit;
	public WFCityBuilding constructedBuilding;

	public List<WorldUnitTemplate> avaliableUnits = new List<WorldUnitTemplate> ();

	/// <summary>
	/// Index 0 is the entry in progress. Entries carry a building template, a unit template, or one
	/// of the housing and tradeGoods modes.
	/// </summary>
	public List<WFCityBuildQueueEntry> buildQueue = new List<WFCityBuildQueueEntry> ();

	public List<WFCityBuilding> buildings = new List<WFCityBuilding> ();

	/// <summary>
	/// Modes set by HandleFirstBuildQueueEntry. tradeGoods adds half the production base income to
	/// gold; housing raises population growth in proportion to the worker share.
	/// </summary>
	public bool housing = false;
	public bool tradeGoods = false;

	/// <summary>
	/// Sum of the intValues[0] of FOOD_CAPACITY abilities. Needs buildingAbilities to be built, or
	/// it throws on the null array.
	/// </summary>
	public int MaxFoodStorage { 
		get {
			int maxFood = 0;
			for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.FOOD_CAPACITY].Count; i++) {
				maxFood += buildingAbilities [(int)WFCityBuildingAbilityType.FOOD_CAPACITY] [i].intValues [0];
			}
			return maxFood;
		}
	}

	public WFCityBuildQueueEntry CurrentBuildEntry { 
		get {
			if (buildQueue.Count > 0) {
				return buildQueue [0];
			}
			return null;
		}
	}

	public int UnitsInProductionCount { 
		get {
			return buildQueue.Count (u => u.unit != null);
		}
	}

	/// <summary>
	/// Remaining cost divided by full cost, so it falls from 1 toward 0 as work proceeds; for
	/// example 30 left of 120 gives 0.25. It returns 0 for an empty queue or a housing or
	/// tradeGoods head. It expects the matching constructed object to be set.
	/// </summary>
	public float CurrentConstructionProgress { 
		get {
			if (buildQueue.Count > 0) {
				if (CurrentBuildEntry.building != null) {
					return constructedBuilding.productionCost / CurrentBuildEntry.building.productionCost;
				} else if (CurrentBuildEntry.unit != null) {
					return constructedUnit.productionCost / CurrentBuildEntry.unit.ProductionCost (this);
				}
				return 0;
			}
			return 0;
		}
	}

	/// <summary>
	/// Remaining production of the head entry, read from the constructed object rather than from
	/// the template.
	/// </summary>
	public float CurrentConstructionCost { 
		get {
			if (buildQueue.Count > 0) {
				if (CurrentBuildEntry.building != null) {
					return constructedBuilding.productionCost;
				} else if (CurrentBuildEntry.unit != null) {
					return constructedUnit.productionCost;
				}
				return 0;
			}
			return 0;
		}
	}

	public string name;
	public FactionRace race;
	public Transform displayParent;
	public Transform scriptsParent;

	/// <summary>
	/// These checks dereference CapturedBy, so a city without an owner throws here.
	/// </summary>
	public bool IsCapital { 
		get {
			return CapturedBy.IsSorcerer && (CapturedBy as WorldSorcererLord).capital == this;
		}
	}

	public bool IsAICapital { 
		get {
			return CapturedBy.IsSorcerer && (CapturedBy as WorldSorcererLord).AICapital == this;
		}
	}

	public bool IsSummonedTo { 
		get {
			if (CapturedBy.IsSorcerer) {
				return (CapturedBy as WorldSorcererLord).summmoningCircle == this;
			}
			return false;
		}
	}

	public List<WorldTileData> AdjacentTileList { 
		get {
			return adjacentTileList;
		}
	}

	/// <summary>
	/// Filters adjacentTileList into a new array each time it is read. UNHALLOWED cities keep
	/// corrupted tiles, other races keep uncorrupted ones, and AIR, LAVA, QUICKSAND and SEA tiles
	/// are kept for both. The array is allocated at full size and trimmed to the kept count.
	/// </summary>
	public WorldTileData[] AdjacentTileListUsable {
		get {
			WorldTileData[] result = new WorldTileData[adjacentTileList.Count];
			WorldTileData tile;
			int index = 0;
			if (race == FactionRace.UNHALLOWED) {
				for (int i = 0; i < adjacentTileList.Count; i++) {
					tile = adjacentTileList [i];
					if (tile.Corrupted || tile.Type == WorldTileType.AIR || tile.Type == WorldTileType.LAVA || tile.Type == WorldTileType.QUICKSAND || tile.Type == WorldTileType.SEA) {
						result [index++] = tile;
					}
				}
			} else {
				for (int i = 0; i < adjacentTileList.Count; i++) {
					tile = adjacentTileList [i];
					if (!tile.Corrupted || tile.Type == WorldTileType.AIR || tile.Type == WorldTileType.LAVA || tile.Type == WorldTileType.QUICKSAND || tile.Type == WorldTileType.SEA) {
						result [index++] = tile;
					}
				}
			}
			Array.Resize<WorldTileData>(ref result,index);
			return result;
		}
	}

	/// <summary>
	/// Cached form of AdjacentTileListUsable. The cached array is returned whenever it is non-null,
	/// including when it is empty, and only a null cache triggers recomputation. Assigning null
	/// through the setter forces a rebuild on the next read.
	/// </summary>
	public WorldTileData[] _AdjacentTileListUsable {
		get {
			if (_adjacentTileListUsable != null || (_adjacentTileListUsable != null && _adjacentTileListUsable.Length > 0)) {
				return _adjacentTileListUsable;
			}
			_adjacentTileListUsable = AdjacentTileListUsable;
			return _adjacentTileListUsable;
		}
		set {
			_adjacentTileListUsable = value;
		}
	}

	/// <summary>
	/// Highest intValues[0] among the ADD_WALLS abilities of finished buildings, or -1 when there
	/// are none, plus localFlags slot 6. For example, abilities of 0 and 1 with the flag at 1 give
	/// 2. WallSpawner treats -1 as no walls, 0 as a palisade and anything higher as a wall.
	/// </summary>
	public int WallLevel { 
		get {
			int wallLevel = -1;
			
			List<WFCityBuildingAbility> abilities;
			if (GetBuildingAbility (WFCityBuildingAbilityType.ADD_WALLS, out abilities)) {
				foreach (WFCityBuildingAbility abi in abilities) {
					if (abi.intValues [0] > wallLevel) {
						wallLevel = abi.intValues [0];
					}
				}
			}
			wallLevel += localFlags [6];
			return wallLevel;


		}
	}

	/// <summary>
	/// Same maximum but counting buildings still under construction, and without the localFlags
	/// addition.
	/// </summary>
	public int WallLevelIncludeNotBuilded { 
		get {
			int wallLevel = -1;
		
			List<WFCityBuildingAbility> abilities;
			if (GetBuildingAbility (WFCityBuildingAbilityType.ADD_WALLS, out abilities, true)) {
				foreach (WFCityBuildingAbility abi in abilities) {
					if (abi.intValues [0] > wallLevel) {
						wallLevel = abi.intValues [0];
					}
				}
			}
			return wallLevel;
			
			
		}
	}

	/// <summary>
	/// Buildings the city could start now: race templates not yet finished whose required types are
	/// all finished. Templates already being built or queued are then dropped, and so are sea-only
	/// ones without sea access. Queued buildings do not satisfy prerequisites here.
	/// </summary>
	public List<WFCityBuildingTemplate> BuildingsToBuildWithoutQueue { 
		get {
			List<WFCityBuildingTemplate> buildingsAvaliable = new List<WFCityBuildingTemplate> ();
			if (!WorldFeaturesManager.buildings.ContainsKey (race)) {
				return buildingsAvaliable;
			}
			List<WFCityBuildingTemplate> availableBuildings = new List<WFCityBuildingTemplate> (WorldFeaturesManager.buildings [race].Values);
			List<WFCityBuildingTemplate> alreadyBuildedBuildings = new List<WFCityBuildingTemplate> ();
			List<WFCityBuildingType> buildedTypes = new List<WFCityBuildingType> ();
			foreach (WFCityBuilding building in buildings) {
				if (!building.underConstruction) {
					alreadyBuildedBuildings.Add (building.template);
					buildedTypes.Add (building.type);
				}
			}
			foreach (WFCityBuildingTemplate buildingTemplate in availableBuildings) {
				if (!alreadyBuildedBuildings.Contains (buildingTemplate)) {
					bool avaliable = true;
					if (buildingTemplate.requiredBuildings.Count > 0) {
						foreach (WFCityBuildingType buildedType in buildingTemplate.requiredBuildings) {
							if (!buildedTypes.Contains (buildedType)) {
								avaliable = false;
								break;
							}
						}
					}
					if (avaliable) {
						buildingsAvaliable.Add (buildingTemplate);
					}
				}
			}
			if (constructedBuilding != null && buildingsAvaliable.Contains (constructedBuilding.template)) {
				buildingsAvaliable.Remove (constructedBuilding.template);
			}
			foreach (WFCityBuildQueueEntry entry in buildQueue) {
				if (entry.building != null) {
					if (buildingsAvaliable.Contains (entry.building)) {
						buildingsAvaliable.Remove (entry.building);
					}
				}
			}
			if (!HasSeaAccess) {
				buildingsAvaliable = buildingsAvaliable.Where (t => !t.needSeaAccess).ToList ();
			}
			return buildingsAvaliable;
		}
	}
	
	/// <summary>
	/// Same as BuildingsToBuildWithoutQueue except that queued buildings count as finished, both
	/// for exclusion and as prerequisites. A building whose prerequisite is only queued therefore
	/// shows up here but not there. HandleBuildQueue uses an empty result for the completion
	/// achievement.
	/// </summary>
	public List<WFCityBuildingTemplate> BuildingsToBuild { 
		get {
			List<WFCityBuildingTemplate> buildingsAvaliable = new List<WFCityBuildingTemplate> ();
			if (!WorldFeaturesManager.buildings.ContainsKey (race)) {
				return buildingsAvaliable;
			}
			List<WFCityBuildingTemplate> availableBuildings = new List<WFCityBuildingTemplate> (WorldFeaturesManager.buildings [race].Values);
			List<WFCityBuildingTemplate> alreadyBuildedBuildings = new List<WFCityBuildingTemplate> ();
			List<WFCityBuildingType> buildedTypes = new List<WFCityBuildingType> ();
			foreach (WFCityBuilding building in buildings) {
				if (!building.underConstruction) {
					alreadyBuildedBuildings.Add (building.template);
					buildedTypes.Add (building.type);
				}
			}
			foreach (WFCityBuildQueueEntry entry in buildQueue.Where(en=>en.building != null)) {
				alreadyBuildedBuildings.Add (entry.building);
				buildedTypes.Add (entry.building.type);
			}
			foreach (WFCityBuildingTemplate buildingTemplate in availableBuildings) {

				if (!alreadyBuildedBuildings.Contains (buildingTemplate)) {
					bool avaliable = true;
					if (buildingTemplate.requiredBuildings.Count > 0) {
						foreach (WFCityBuildingType buildedType in buildingTemplate.requiredBuildings) {
							if (!buildedTypes.Contains (buildedType)) {
								avaliable = false;
								break;
							}
						}
					}
					if (avaliable) {
						buildingsAvaliable.Add (buildingTemplate);
					}
				}
			}
			if (constructedBuilding != null && buildingsAvaliable.Contains (constructedBuilding.template)) {
				buildingsAvaliable.Remove (constructedBuilding.template);
			}
			foreach (WFCityBuildQueueEntry entry in buildQueue) {
				if (entry.building != null) {
					if (buildingsAvaliable.Contains (entry.building)) {
						buildingsAvaliable.Remove (entry.building);
					}
				}
			}
			if (!HasSeaAccess) {
				buildingsAvaliable = buildingsAvaliable.Where (t => !t.needSeaAccess).ToList ();
			}
			return buildingsAvaliable;
		}
	}

	/// <summary>
	/// Clamped to 0..1. Adds the stored base unrest, the owner's tax unrest, building effects,
	/// global flags, nearby features, the tyrant penalty and racial friction, and subtracts for the
	/// garrison. Returns 0 while the ability index is missing or empty.
	/// </summary>
	public float Unrest { 
		get {
			if (buildingAbilities == null || buildingAbilities.Length == 0) {
				return 0;
			}
			float buildingsInfluence = 0;
			WFCityBuildingAbility ability;
			// Each UNREST_REDUCTION ability adds values[0]/100. Religious buildings are scaled by
			// religiousBuildingMultiplier, count nothing while a city or global HERETIC flag is
			// set, and count twice under FULLY_HERETIC. For example, 20 at multiplier 1.5 adds
			// 0.3, or 0.6 when fully heretic.
			for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.UNREST_REDUCTION].Count; i++) {
				ability = buildingAbilities [(int)WFCityBuildingAbilityType.UNREST_REDUCTION] [i];
				int[] values = ability.intValues;
				// ability.building is the back-reference that RefreshBuildingAbilities sets.
				if (ability.building.HasAbility (WFCityBuildingAbilityType.RELIGIOUS)) {
					if (localFlags [(int)WFCityCustomFlags.HERETIC] <= 0 && WorldGlobal.flags [(int)FactionCustomFlags.HERETIC] <= 0) {
						buildingsInfluence += (values [0] * religiousBuildingMultiplier) / 100;
						if (WorldGlobal.flags [(int)FactionCustomFlags.FULLY_HERETIC] > 0) {
							buildingsInfluence += (values [0] * religiousBuildingMultiplier) / 100;
						}
					}
				} else {
					buildingsInfluence += (float)values [0] / 100;
				}
			}
			
			float additionalUnrest = 0;
			if (WorldGlobal.flags [(int)FactionCustomFlags.SCARLET_VOICE] > 0) {
				additionalUnrest += 0.2f;
			}
			if (WorldGlobal.flags [(int)FactionCustomFlags.PYRAMIDS] > 0) {
				additionalUnrest += 0.5f;
			}
			// GLOBAL_UNREST_BONUS is stored in percent: 25 adds 0.25.
			additionalUnrest += WorldGlobal.flags [(int)FactionCustomFlags.GLOBAL_UNREST_BONUS] / 100f;
			
			for (int i = 0; i < affectingFeatures.Count; i++) {
				additionalUnrest += affectingFeatures [i].cityIncomeBonuses.unrest;
			}
			
			// The tyrant penalty hits every city of a Tyrant lord except its capital.
			if (CapturedBy.IsSorcerer && (CapturedBy as WorldSorcererLord).HasTyrant && (CapturedBy as WorldSorcererLord).capital != this) {
				additionalUnrest += Constants.DisciplineConsts.disciplineTyrantPenalty;
			}
			// raceParams and rrp are cached and reloaded only when the city race or the owner race
			// differs from the last one checked. The race cache is shared with
			// RefreshMinimalFarmerCount.
			if (CapturedBy.race != race) {
				
				if (!checkedRace || (checkedRace && lastCheckedRace != race)) {
					checkedRace = true;
					lastCheckedRace = race;
					raceParams = Constants.GetRaceParam (race);
				}
				if (!checkedOtherRace || (checkedOtherRace && lastCheckedOtherRace != CapturedBy.race)) {
					checkedOtherRace = true;
					lastCheckedOtherRace = CapturedBy.race;
					rrp = raceParams.GetOtherRaceParams (CapturedBy.race);
				}
				
				if (rrp != null) {
					additionalUnrest += rrp.racialUnrest;
				}
			}
			// Uses the army on the city's own tile, whatever its faction. Integer division means 5
			// units give 2 × 0.1 = 0.2 less unrest, and a single unit gives none.
			if (tile.army != null && tile.army.units != null) {
				additionalUnrest -= (tile.army.units.Count / 2) * 0.1f;
			}
			return Mathf.Clamp01 (unrest + CapturedBy.unrestFromTaxes + buildingsInfluence + additionalUnrest);
		}
		set {
			unrest = value;
		}
	}
		
	/// <summary>
	/// Base unrest written by the Unrest setter; it is stored unclamped and clamped only when read.
	/// </summary>
	public float unrest;

	public WFCityProgression cityProgression;
	
	public FactionRace lastCheckedOtherRace;
	public bool checkedOtherRace;
	public RaceRaceParams rrp;

	public int maxPopulationBonus = 0;
	
	/// <summary>
	/// For each usable tile, sums the tile's maxPopulation and its resource's maxPopulation, plus
	/// the river value on river tiles, each from a race- and plane-specific entry when one exists.
	/// MAX_POPULATION_BONUS abilities and maxPopulationBonus are added, the total is capped at 25
	/// and rounded up: 12.3 gives 13. Lookups use the city tile's plane, not each tile's.
	/// </summary>
	public int MaxPopulation {
		get {
			float result = 0;
			foreach (WorldTileData tile in _AdjacentTileListUsable) {
				WorldTileCustomInfo info;
			
				if (Constants.GetTileCustomInfo (tile.Type, race, this.tile.plane.type, out info)) {
					result += info.maxPopulation;
					
				} else {
					WorldTileDefaultInfo info2 = Constants.GetTileDefaultInfo (tile.Type);
					result += info2.maxPopulation;
				}
				WorldResourceCustomInfo info4;
				if (Constants.GetResourceCustomInfo (tile.resource, race, this.tile.plane.type, out info4)) {
					result += info4.maxPopulation;
					
				} else {
					WorldResourceDefaultInfo info3 = Constants.GetResourceDefaultInfo (tile.resource);
					result += info3.maxPopulation;
				}
				if (tile.isRiver) {
					RiverCustomInfo rci;
					Constants.GetRiverCustomInfo (race, out rci);
					if (rci != null) {
						result += rci.maxPopulation;
					}
				}
			}
			for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.MAX_POPULATION_BONUS].Count; i++) {
				result += buildingAbilities [(int)WFCityBuildingAbilityType.MAX_POPULATION_BONUS] [i].floatValues [0];
			}

			result += maxPopulationBonus;

			if (result > 25) {
				result = 25;
			}
			return Mathf.CeilToInt (result);
		}
	}
	
	
	/// <summary>
	/// Distinct resource kinds on usable tiles; AllAdjacentResources below keeps one entry per
	/// tile.
	/// </summary>
	public List<WorldTileResources> AdjacentResources {
		get {
			List<WorldTileResources> res = new List<WorldTileResources> ();
			foreach (WorldTileData tile in _AdjacentTileListUsable) {
				if (tile.resource != WorldTileResources.NONE) {
					res.Add (tile.resource);	
				}
			}
			return res.Distinct ().ToList ();
		}
	}
	
	public List<WorldTileResources> AllAdjacentResources {
		get {
			List<WorldTileResources> res = new List<WorldTileResources> ();
			foreach (WorldTileData tile in _AdjacentTileListUsable) {
				if (tile.resource != WorldTileResources.NONE) {
					res.Add (tile.resource);	
				}
			}
			return res;
		}
	}

	/// <summary>
	/// Checks the whole adjacent list, not the usable one: any SEA tile counts, and so does a SHORE
	/// tile when the plane's generated sea type is SEA.
	/// </summary>
	public bool HasSeaAccess {
		get {


			for (int i = 0; i < adjacentTileList.Count; i++) {
				if (adjacentTileList [i].Type == WorldTileType.SEA || (adjacentTileList [i].Type == WorldTileType.SHORE && tile.plane.generatorInfo.seaType == WorldTileType.SEA)) {
					return true;
				}
			}
			return false;
		}
	}
	
	
	/// <summary>
	/// Filled by LoadAdjacentTiles; the city's own tile is part of it.
	/// </summary>
	List<WorldTileData> adjacentTileList = new List<WorldTileData> ();
	
	public int lastWallsLevel = -1;
	/// <summary>
	/// Growth thresholds in thousands of population, read by GrowthLevel.
	/// </summary>
	int tier1 = 5;
	int tier2 = 15;
	public List<int> avaliableSmallSpawns = new List<int> ();
	public List<int> avaliableMidSpawns = new List<int> ();
	public List<int> avaliableBigSpawns = new List<int> ();

	/// <summary>
	/// Nearby features whose cityIncomeBonuses feed unrest, farmer needs and income.
	/// </summary>
	public List<CityAffectingWorldFeature> affectingFeatures = new List<CityAffectingWorldFeature> ();

	/// <summary>
	/// Finds the fewest farmers whose output covers MenCount, then fits the current job split to
	/// the citizens not in revolt. UNHALLOWED cities use negative energy in place of food. It is
	/// called by CheckResources before the base incomes are computed, because those depend on the
	/// counts it adjusts.
	/// </summary>
	public void RefreshMinimalFarmerCount ()
	{
		if (buildingAbilities == null) {
			RefreshBuildingAbilities ();
		}



		
		// Flat food (or NE) from usable tiles, features and finished buildings. UNHALLOWED
		// building NE upkeep is subtracted here.
		float clearMoneyPerCytizen = 0;
		// Starts at 1.0 and collects the per-tile and per-building food (or NE) multipliers before
		// the city-level multiplier is added.
		float additionalMoneyMultiplier = 1.0f;

		if (!checkedRace || (checkedRace && lastCheckedRace != race)) {
			checkedRace = true;
			lastCheckedRace = race;
			raceParams = Constants.GetRaceParam (race);
		}


		foreach (WorldTileData tile in _AdjacentTileListUsable) {
			if (race == FactionRace.UNHALLOWED) {
				clearMoneyPerCytizen += GetNEIncomeFromTile (tile) + GetNEIncomeFromResource (tile);
				additionalMoneyMultiplier += GetNEBonusFromTile (tile) + GetNEBonusFromResource (tile);
			} else {
				clearMoneyPerCytizen += GetFoodIncomeFromTile (tile) + GetFoodIncomeFromResource (tile);
				additionalMoneyMultiplier += GetFoodBonusFromTile (tile) + GetFoodBonusFromResource (tile);
			}
							

		}
		foreach (CityAffectingWorldFeature cawf in affectingFeatures) {
			if (race == FactionRace.UNHALLOWED) {
				clearMoneyPerCytizen += cawf.cityIncomeBonuses.ne;
			} else {
				clearMoneyPerCytizen += cawf.cityIncomeBonuses.food;
			}
		}
		
		foreach (WFCityBuilding building in buildings) {
			if (!building.underConstruction) {
				if (race == FactionRace.UNHALLOWED) {
					clearMoneyPerCytizen += building.neIncome;
					additionalMoneyMultiplier += building.neBonus;
					
					clearMoneyPerCytizen -= Mathf.FloorToInt (building.neCost);

				} else {
					clearMoneyPerCytizen += building.foodIncome;
					additionalMoneyMultiplier += building.foodBonus;
				}

			}
		}

		if (race != FactionRace.UNHALLOWED) {
			clearMoneyPerCytizen += foodIncomeFromSpells;
		}
	
		// Non-UNHALLOWED cities get the food multiplier, plus 0.1 under LORDS_OF_HEARTWOOD;
		// UNHALLOWED cities get negativeEnergyIncomeMultiplier.
		additionalMoneyMultiplier += race == FactionRace.UNHALLOWED ? negativeEnergyIncomeMultiplier : WorldGlobal.flags [(int)FactionCustomFlags.LORDS_OF_HEARTWOOD] > 0 ? FoodIncomeMultiplier + 0.1f : FoodIncomeMultiplier;

		if (CapturedBy.IsSorcerer && (CapturedBy as WorldSorcererLord).HasOpulent && race != FactionRace.UNHALLOWED) {
			additionalMoneyMultiplier -= Constants.DisciplineConsts.disciplineOpulentPenalty;
			additionalMoneyMultiplier = (float)Math.Round (additionalMoneyMultiplier, 2);
		} else {
			additionalMoneyMultiplier = (float)Math.Round (additionalMoneyMultiplier, 2);
		}
		// Tries 0..MenCount farmers and keeps the first count whose floored output reaches
		// MenCount. For example, with 6 men, 2 per farmer, multiplier 1.0 and flat 1, the outputs
		// are 1, 3, 5, 7, so 3 farmers are needed.
		for (int i = 0; i <= MenCount; i++) {
			float cmi = Mathf.FloorToInt (i * raceParams.foodNEIncomePerFarmer * additionalMoneyMultiplier + clearMoneyPerCytizen);
			if (cmi >= MenCount) {
				minimalFarmerCountWithoutRebels = i;
				// Clamping to MenCount - RebelsCount keeps the minimum within the citizens who can
				// work.
				minimalFarmerCount = Mathf.Clamp (minimalFarmerCountWithoutRebels, 0, MenCount - RebelsCount);
				farmerCount = Mathf.Clamp (farmerCount, minimalFarmerCount, MenCount - RebelsCount);
				// Citizens not yet assigned go to the job picked by defaultWorkerMode.
				if (farmerCount + workerCount + researcherCount < MenCount - RebelsCount) {
					int i1 = MenCount - RebelsCount - workerCount - researcherCount - farmerCount;
					
					
					if (i1 != 0) {
						switch (defaultWorkerMode) {
						case 0:
							farmerCount += i1;
							break;
						case 1:
							workerCount += i1;
							break;
						case 2:
							researcherCount += i1;
							break;
						}
					}
				} else {
					// Too many assigned: one is removed per pass, researchers first, then workers,
					// then farmers. With no men, or once every count reaches zero, all counts are
					// zeroed and the loop stops.
					if (farmerCount + workerCount + researcherCount > MenCount - RebelsCount || MenCount == 0) {
						do {
							if (researcherCount > 0) {
								researcherCount--;
							} else if (workerCount > 0) {
								workerCount--;
							} else if (farmerCount > 0) {
								farmerCount--;
							}
							if (MenCount == 0 || farmerCount + workerCount + researcherCount == 0) {
								researcherCount = 0;
								workerCount = 0;
								farmerCount = 0;
								break;
							}
						} while (farmerCount + workerCount + researcherCount > MenCount - RebelsCount);
					}

				}
				return;
			}

		}
		// No farmer count fed the city: every citizen is marked as needed on farms, and the job
		// counts are left as they were.
		minimalFarmerCount = MenCount;
	}

	/// <summary>
	/// Uses the city tile for both sides, so every tile in range is first cleared and then marked
	/// visible again by the owner.
	/// </summary>
	public void UpdateVisibleTiles ()
	{
		UpdateVisibleTiles (tile, tile, false, false, false);
	}

	/// <summary>
	/// Walks _viewDistance steps left and down to the corner of a (2d+1)-wide square, scans it
	/// column by column, and applies changes only to tiles whose plane distance is within d. Per
	/// tile, removal comes before addition, so a tile in both areas stays visible. Callers pass
	/// skipAdd before a range change and skipRemove after it. Each call rereads ViewDistance, so
	/// the old radius is cleared and the new one added.
	/// </summary>
	public void UpdateVisibleTiles (WorldTileData tileToAdd, WorldTileData tileToRemove, bool skipAdd = false, bool skipRemove = false, bool refreshVisiblity = false)
	{
		if (!CapturedBy.IsSorcerer) {
			return;
		}
		_viewDistance = ViewDistance;
		WorldTileData columnStartToAdd, columnStartToRemove;
		WorldTileData centerToAdd = tileToAdd;
		WorldTileData centerToRemove = tileToRemove;
		for (int i = 0; i < _viewDistance; i++) {
			tileToAdd = tileToAdd.left;
			tileToRemove = tileToRemove.left;
		}
		for (int i = 0; i < _viewDistance; i++) {
			tileToAdd = tileToAdd.down;
			tileToRemove = tileToRemove.down;
		}
		for (int x = 0; x < _viewDistance * 2 + 1; x++) {
			columnStartToAdd = tileToAdd;
			columnStartToRemove = tileToRemove;
			for (int y = 0; y < _viewDistance * 2 + 1; y++) {
				if (!skipRemove && tile.plane.Distance (tileToRemove, centerToRemove, false) <= _viewDistance) {
					tileToRemove.SetVisibleBy ((WorldSorcererLord)CapturedBy, false, true);
				}
				if (!skipAdd && tile.plane.Distance (tileToAdd, centerToAdd, false) <= _viewDistance) {
					tileToAdd.SetVisibleBy ((WorldSorcererLord)CapturedBy, true, true);
				}
				tileToAdd = tileToAdd.up;
				tileToRemove = tileToRemove.up;
			}
			tileToAdd = columnStartToAdd.right;
			tileToRemove = columnStartToRemove.right;
		}
		// The map refresh runs only when asked and only when this city belongs to the current
		// player.
		if (refreshVisiblity && (object)CapturedBy == (object)WorldGlobal.currentPlayerFaction) {
			WorldGlobal.mapControl.RefreshVisibilityPlanes ();
		}
	}

	/// <summary>
	/// Does nothing when the features manager or the world global is missing, which also leaves
	/// localFlags null. Otherwise it creates the city HUD under the world HUD and points its follow
	/// script at this city, using the game camera for this object's layer and the UI camera.
	/// </summary>
	public override void Awake ()
	{

		if (Singleton<WorldFeaturesManager>.Me == null || WorldGlobal.me == null) {
			return;
		}
		interactionType = FeatureInteractionType.SamePlayerInteraction;
		localFlags = new int[10];
		displayParent = transform.FindChild ("displayParent");
		scriptsParent = transform.FindChild ("scriptsParent");

		cityHUD = ((GameObject)Instantiate (Singleton<WorldFeaturesManager>.Me.cityHUDObject)).GetComponent<CityHUD> ();
		cityHUD.transform.parent = WorldGlobal.gui.worldHUD.transform;
		cityHUD.gameObject.transform.localScale = Vector3.one;
		cityHUD.gameObject.GetComponent<CityHUDFollowTarget> ().gameCamera = NGUITools.FindCameraForLayer (gameObject.layer);
		cityHUD.gameObject.GetComponent<CityHUDFollowTarget> ().uiCamera = GameObject.FindGameObjectWithTag ("UICamera").GetComponent<Camera> ();
		cityHUD.gameObject.GetComponent<CityHUDFollowTarget> ().target = gameObject.transform;
		cityHUD.gameObject.GetComponent<CityHUDFollowTarget> ().targetCity = this;
	}

	/// <summary>
	/// Turns until a new unit of template t would finish if queued last. It adds the current
	/// entry's remaining cost, every other entry's BuildCost and t's cost, then divides by
	/// productionFromCity and rounds up: 20 + 40 + 30 = 90 at 25 per turn gives 4.
	/// </summary>
	public int GetProductionTimeOfUnit (WorldUnitTemplate t)
	{
		float f = CurrentConstructionCost;
		foreach (WFCityBuildQueueEntry entry in buildQueue) {
			if (entry == CurrentBuildEntry) {
				continue;
			}
			f += entry.BuildCost;
		}
		f += t.ProductionCost (this);
		return Mathf.CeilToInt (f / productionFromCity);

	}
	/// <summary>
	/// Creates the building script under scriptsParent. ManualStart runs before citySpawn and city
	/// are assigned. With isActive false the building starts under construction and adds no
	/// abilities until it finishes.
	/// </summary>
	public WFCityBuilding AddBuilding (WFCityBuildingTemplate template, int parcelNumber, bool reSpawn = false, bool isActive = false)
	{
		WFCityBuilding building = Singleton<WorldFeaturesManager>.Me.GetBuildingScriptInstance (template.type);
		building.transform.parent = scriptsParent;
		building.parcelNumber = parcelNumber;
		building.template = template;
		building.ManualStart ();
		building.citySpawn = Singleton<WorldFeaturesManager>.Me.GetBuildingCitySpawn (template.spawnId, template.race);
		building.city = this;
		building.underConstruction = !isActive;
		// For an active building with a view bonus, the old range is cleared before the building
		// joins the list and the larger range is added after, so the ViewDistance read in each
		// call matches its step.
		bool updateViewDistance = building.HasAbility (WFCityBuildingAbilityType.VIEW_RANGE_BONUS);
		if (updateViewDistance && isActive) {
			bool refreshVisiblity = CityGlobal.showedCity == null;
			UpdateVisibleTiles (tile, tile, true, false, refreshVisiblity);
		}
		buildings.Add (building);
		if (updateViewDistance && isActive) {
			UpdateVisibleTiles (tile, tile, false, true, CityGlobal.showedCity == null);
		}

		// Both refreshes follow the list change: abilities come only from finished buildings, and
		// unit availability depends on building types.
		RefreshBuildingAbilities ();
		RefreshAvaliableUnits (false);

		return building;
	}
	
	/// <summary>
	/// Looks the template up by the city's race and the type.
	/// </summary>
	public WFCityBuilding AddBuilding (WFCityBuildingType type, int parcelNumber, bool reSpawn = false, bool isActive = false)
	{
		return AddBuilding (WorldFeaturesManager.buildings [race] [type], parcelNumber, reSpawn, isActive);
	}

	public void RemoveCurrentlyBuildedBuildings ()
	{
		// Gathered first because RemoveBuilding edits the list being enumerated.
		List<WFCityBuilding> buildingsToRemove = new List<WFCityBuilding> ();
		foreach (WFCityBuilding building in buildings) {
			if (building.underConstruction) {
				buildingsToRemove.Add (building);
			}
		}
		foreach (WFCityBuilding building in buildingsToRemove) {
			RemoveBuilding (building, true);
		}
	}
	/// <summary>
	/// Removes one building with the same view-range bracketing as AddBuilding. Unity's Destroy
	/// takes effect at the end of the frame, so the building's fields can still be read after the
	/// call. The queue is then pruned, since prerequisites may have vanished, and the ability index
	/// is rebuilt.
	/// </summary>
	public void RemoveBuilding (WFCityBuilding building, bool refreshVisibility = true)
	{
		int index = buildings.IndexOf (building);
		if (index != -1) {
			bool updateViewDistance = building.HasAbility (WFCityBuildingAbilityType.VIEW_RANGE_BONUS);
			if (updateViewDistance && !building.underConstruction) {
				bool refreshVisiblity = CityGlobal.showedCity == null;
				UpdateVisibleTiles (tile, tile, true, false, refreshVisiblity);
			}

			Destroy (building);
			buildings.RemoveAt (index);
			if (updateViewDistance && !building.underConstruction) {
				UpdateVisibleTiles (tile, tile, false, true, CityGlobal.showedCity == null);
			}

			RefreshBuildQueue ();
			RefreshBuildingAbilities ();
		}
	}

	/// <summary>
	/// Drops queued buildings whose required types are neither finished nor queued ahead of them.
	/// For example, [Barracks, Stable needing Barracks] keeps Stable, but [Stable, Barracks] drops
	/// it. Unit availability is then recomputed, and unit entries no longer available are dropped.
	/// If the head entry is removed, HandleFirstBuildQueueEntry sets up the new head.
	/// </summary>
	public void RefreshBuildQueue ()
	{
		bool firstEntryUpdated = false;
		List<WFCityBuildQueueEntry> entriesToRemove = new List<WFCityBuildQueueEntry> ();
		foreach (WFCityBuildQueueEntry entry in buildQueue) {
			if (entry.building != null) {
				bool needToRemove = false;
				foreach (WFCityBuildingType req in entry.building.requiredBuildings) {
					if (buildings.Count (b => b.type == req && !b.underConstruction) <= 0) {
						if (buildQueue.Count (en => en.building != null && en.building.type == req) > 0 && buildQueue.FindIndex (en => en.building != null && en.building.type == req) != -1) {
							if (buildQueue.IndexOf (entry) > buildQueue.FindIndex (en => en.building != null && en.building.type == req)) {
								// Continues the requirement loop: this requirement is met by an
								// earlier queued entry.
								continue;
							}
						}
						needToRemove = true;
						break;
					}
				}
				if (needToRemove) {
					if (entry == CurrentBuildEntry) {
						firstEntryUpdated = true;
					}
					entriesToRemove.Add (entry);
					continue;
				}
			}
		}
		foreach (WFCityBuildQueueEntry entry in entriesToRemove) {
			buildQueue.Remove (entry);
		}

		
		if (firstEntryUpdated) {
			HandleFirstBuildQueueEntry ();
		}
		RefreshAvaliableUnits (false);
		entriesToRemove.Clear ();
		foreach (WFCityBuildQueueEntry entry in buildQueue) {
			if (entry.unit != null) {
				if (!avaliableUnits.Contains (entry.unit)) {
					if (entry == CurrentBuildEntry) {
						firstEntryUpdated = true;
					}
					entriesToRemove.Add (entry);
				}
			}
		}
		foreach (WFCityBuildQueueEntry entry in entriesToRemove) {
			buildQueue.Remove (entry);
		}
		if (firstEntryUpdated) {
			HandleFirstBuildQueueEntry ();
		}
	}

	/// <summary>
	/// Builds the tile area: tile.Neighbours24 without the four tiles two diagonal steps away, plus
	/// the city tile. Each ring from 3 to influenceRange is then traced as an octagon. For ring 3
	/// the walk starts three tiles left and goes one down, two down-right, two right, two up-right,
	/// two up, two up-left, two left and two down-left, adding 16 tiles. Duplicates are removed at
	/// the end.
	/// </summary>
	[ContextMenu("refreshTiles")]
	public void LoadAdjacentTiles () //done
	{
		adjacentTileList.Clear ();
		
		adjacentTileList = new List<WorldTileData> (tile.Neighbours24);
		adjacentTileList.Remove (tile.upLeft.upLeft);
		adjacentTileList.Remove (tile.upRight.upRight);
		adjacentTileList.Remove (tile.downRight.downRight);
		adjacentTileList.Remove (tile.downLeft.downLeft);
		adjacentTileList.Add (tile);
		for (int i = 3; i <= influenceRange; i++) {
			WorldTileData t = tile.left.left;
			for (int j = 2; j < i; j++) {
				t = t.left;
			}
			adjacentTileList.Add (t);
			t = t.down;
			adjacentTileList.Add (t);
			for (int j = 0; j < i - 1; j++) {
				t = t.downRight;
				adjacentTileList.Add (t);
			}
			
			t = t.right;
			adjacentTileList.Add (t);
			t = t.right;
			adjacentTileList.Add (t);
			for (int j = 0; j < i - 1; j++) {
				t = t.upRight;
				adjacentTileList.Add (t);
			}
			t = t.up;
			adjacentTileList.Add (t);
			t = t.up;
			adjacentTileList.Add (t);
			for (int j = 0; j < i - 1; j++) {
				t = t.upLeft;
				adjacentTileList.Add (t);
			}
			t = t.left;
			adjacentTileList.Add (t);
			t = t.left;
			adjacentTileList.Add (t);
			for (int j = 0; j < i - 1; j++) {
				t = t.downLeft;
				adjacentTileList.Add (t);
			}
		}
		adjacentTileList = adjacentTileList.Distinct ().ToList ();
	}

	/// <summary>
	/// Flat food a tile gives. Matching TILE_FOOD_INCOME_BONUS and RESOURCE_FOOD_INCOME_BONUS
	/// abilities add intValues[0] to the result, the two MULTIPLY types add to bonus, and then the
	/// tile's own foodIncome is added. bonus is added, not multiplied, and only when the result is
	/// nonzero: ability 1 + tile 2 + bonus 1 gives 4, but with 0 + 0 the bonus is dropped.
	/// Abilities match on ability.adjacentTile equal to the tile type.
	/// </summary>
	public int GetFoodIncomeFromTile (WorldTileData t) //done
	{
		int result = 0;
		
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_INCOME_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_INCOME_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}

			if (ability.intValues.Length >= 1) {
				result += ability.intValues [0];
			}
		}


		int bonus = 0;
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_INCOME_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_INCOME_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 1) {
				bonus += ability.intValues [0];
			}
		}

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_INCOME_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_INCOME_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 1) {
				result += ability.intValues [0];
			}
		}


		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_INCOME_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_INCOME_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 1) {
				bonus += ability.intValues [0];
			}
		}

        // A race- and plane-specific entry replaces the default tile info when one exists.
        WorldTileCustomInfo info;
        if (Constants.GetTileCustomInfo(t.Type, race, t.plane.type, out info))
        {
            result += info.foodIncome;
            if (result != 0)
            {
                result += bonus;
            }
        }
        else
        {
            WorldTileDefaultInfo info2 = Constants.GetTileDefaultInfo(t.Type);

            result += info2.foodIncome;
            if (result != 0)
            {
                result += bonus;
            }
        }
		return result;
	}
	
	/// <summary>
	/// Flat food from a tile's resource, using the TILE_RESOURCE and RESOURCE_RESOURCE ability
	/// families. The EXPLOITED_RESOURCES flag counts the resource's own food twice before the
	/// nonzero check: base 2 becomes 4, plus a bonus of 1 gives 5. There is no NONE check here; the
	/// caller skips only tiles with blockedResource.
	/// </summary>
	public int GetFoodIncomeFromResource (WorldTileData t) //done
	{
		int result = 0;
		

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_INCOME_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_INCOME_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 1) {
				result += ability.intValues [0];
			}
		}

		int bonus = 0;
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_INCOME_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_INCOME_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 1) {
				bonus += ability.intValues [0];
			}
		}

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_RESOURCE_FOOD_INCOME_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_RESOURCE_FOOD_INCOME_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 1) {
				result += ability.intValues [0];
			}
		}

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_RESOURCE_FOOD_INCOME_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_RESOURCE_FOOD_INCOME_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 1) {
				bonus += ability.intValues [0];
			}
		}

		WorldResourceCustomInfo info;
		
		
		if (Constants.GetResourceCustomInfo (t.resource, race, t.plane.type, out info)) {
			result += info.foodIncome;
			if (localFlags [(int)WFCityCustomFlags.EXPLOITED_RESOURCES] > 0) {
				result += info.foodIncome;
			}
			if (result != 0)
			result += bonus;
		} else {
			WorldResourceDefaultInfo info2 = Constants.GetResourceDefaultInfo (t.resource);

			result += info2.foodIncome;
			if (localFlags [(int)WFCityCustomFlags.EXPLOITED_RESOURCES] > 0) {
				result += info2.foodIncome;
			}
			if (result != 0)
			result += bonus;
		}
		
		return result;
	}
	
	/// <summary>
	/// Same pattern as the food version. The TILE_FOOD_INCOME abilities hold one value per income
	/// kind (food 0, production 1, gold 2, power 3, NE 4), and this reads slot 1. The
	/// RESOURCE_FOOD_INCOME loops read slot 0 as in the food version.
	/// </summary>
	public int GetProductionIncomeFromTile (WorldTileData t) //done
	{
		int result = 0;
		

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_INCOME_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_INCOME_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 2) {
				result += ability.intValues [1];
			}
		}

		int bonus = 0;
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_INCOME_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_INCOME_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 2) {
				bonus += ability.intValues [1];
			}
		}

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_INCOME_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_INCOME_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 1) {
				result += ability.intValues [0];
			}
		}

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_INCOME_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_INCOME_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 1) {
				bonus += ability.intValues [0];
			}
		}

        WorldTileCustomInfo info;
        if (Constants.GetTileCustomInfo(t.Type, race, t.plane.type, out info))
        {
            result += info.productionIncome;
            if (result != 0)
            {
                result += bonus;
            }

        }
        else
        {
            WorldTileDefaultInfo info2 = Constants.GetTileDefaultInfo(t.Type);

            result += info2.productionIncome;
            if (result != 0)
            {
                result += bonus;
            }

        }
		return result;
	}
	
	/// <summary>
	/// Resource counterpart for production: slot 1 of the TILE_RESOURCE abilities, a doubled base
	/// under EXPLOITED_RESOURCES, and the bonus added only when the result is nonzero.
	/// </summary>
	public int GetProductionIncomeFromResource (WorldTileData t) //done
	{
		int result = 0;

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_INCOME_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_INCOME_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 2) {
				result += ability.intValues [1];
			}
		}

		int bonus = 0;
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_INCOME_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_INCOME_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 2) {
				bonus += ability.intValues [1];
			}
		}
		
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_RESOURCE_FOOD_INCOME_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_RESOURCE_FOOD_INCOME_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 1) {
				result += ability.intValues [0];
			}
		}

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_RESOURCE_FOOD_INCOME_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_RESOURCE_FOOD_INCOME_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 1) {
				bonus += ability.intValues [0];
			}
		}

		WorldResourceCustomInfo info;
		
		
		if (Constants.GetResourceCustomInfo (t.resource, race, t.plane.type, out info)) {
			result += info.productionIncome;
			if (localFlags [(int)WFCityCustomFlags.EXPLOITED_RESOURCES] > 0) {
				result += info.productionIncome;
			}
		} else {
			WorldResourceDefaultInfo info2 = Constants.GetResourceDefaultInfo (t.resource);

			result += info2.productionIncome;
			if (localFlags [(int)WFCityCustomFlags.EXPLOITED_RESOURCES] > 0) {
				result += info2.productionIncome;
			}
		}
		if (result != 0) {
			result += bonus;
		}
		return result;
	}
	
	/// <summary>
	/// Gold from a tile: slot 2 of the TILE_FOOD_INCOME abilities plus the tile's goldIncome, with
	/// the bonus applied on a nonzero result.
	/// </summary>
	public int GetGoldIncomeFromTile (WorldTileData t) //done
	{
		int result = 0;
		

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_INCOME_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_INCOME_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 3) {
				result += ability.intValues [2];
			}
		}


		int bonus = 0;
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_INCOME_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_INCOME_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 3) {
				bonus += ability.intValues [2];
			}
		}
		
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_INCOME_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_INCOME_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 1) {
				result += ability.intValues [0];
			}
		}


		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_INCOME_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_INCOME_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 1) {
				bonus += ability.intValues [0];
			}
		}

        WorldTileCustomInfo info;
        if (Constants.GetTileCustomInfo(t.Type, race, t.plane.type, out info))
        {
            result += info.goldIncome;
            if (result != 0)
            {
                result += bonus;
            }
        }
        else
        {
            WorldTileDefaultInfo info2 = Constants.GetTileDefaultInfo(t.Type);

            result += info2.goldIncome;
            if (result != 0)
            {
                result += bonus;
            }
        }
		return result;
	}
	
	/// <summary>
	/// Gold from a tile's resource: slot 2 of the TILE_RESOURCE abilities, a doubled base when
	/// exploited, and the bonus on a nonzero result.
	/// </summary>
	public int GetGoldIncomeFromResource (WorldTileData t) //done
	{
		int result = 0;
		
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_INCOME_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_INCOME_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 3) {
				result += ability.intValues [2];
			}
		}

		int bonus = 0;
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_INCOME_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_INCOME_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 3) {
				bonus += ability.intValues [2];
			}
		}

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_RESOURCE_FOOD_INCOME_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_RESOURCE_FOOD_INCOME_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 1) {
				result += ability.intValues [0];
			}
		}
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_RESOURCE_FOOD_INCOME_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_RESOURCE_FOOD_INCOME_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 1) {
				bonus += ability.intValues [0];
			}
		}

		WorldResourceCustomInfo info;
		
		
		if (Constants.GetResourceCustomInfo (t.resource, race, t.plane.type, out info)) {
			result += info.goldIncome;
			if (localFlags [(int)WFCityCustomFlags.EXPLOITED_RESOURCES] > 0) {
				result += info.goldIncome;
			}
		} else {
			WorldResourceDefaultInfo info2 = Constants.GetResourceDefaultInfo (t.resource);

			result += info2.goldIncome;
			if (localFlags [(int)WFCityCustomFlags.EXPLOITED_RESOURCES] > 0) {
				result += info2.goldIncome;
			}
		}
		if (result != 0) {
			result += bonus;
		}
		return result;
	}
	
	/// <summary>
	/// Power from a tile: slot 3 of the TILE_FOOD_INCOME abilities plus the tile's powerIncome.
	/// </summary>
	public int GetPowerIncomeFromTile (WorldTileData t) //done
	{
		int result = 0;
		

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_INCOME_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_INCOME_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 4) {
				result += ability.intValues [3];
			}
		}


		int bonus = 0;
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_INCOME_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_INCOME_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 4) {
				bonus += ability.intValues [3];
			}
		}
		
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_INCOME_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_INCOME_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 1) {
				result += ability.intValues [0];
			}
		}

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_INCOME_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_INCOME_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 1) {
				bonus += ability.intValues [0];
			}
		}

        WorldTileCustomInfo info;
        if (Constants.GetTileCustomInfo(t.Type, race, t.plane.type, out info))
        {
            result += info.powerIncome;
            if (result != 0)
            {
                result += bonus;
            }
        }
        else
        {
            WorldTileDefaultInfo info2 = Constants.GetTileDefaultInfo(t.Type);

            result += info2.powerIncome;
            if (result != 0)
            {
                result += bonus;
            }
        }
		return result;
	}
	
	/// <summary>
	/// Power from a tile's resource: slot 3 of the TILE_RESOURCE abilities, doubled base when
	/// exploited.
	/// </summary>
	public int GetPowerIncomeFromResource (WorldTileData t) //done
	{
		int result = 0;
		
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_INCOME_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_INCOME_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 4) {
				result += ability.intValues [3];
			}
		}

		int bonus = 0;
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_INCOME_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_INCOME_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 4) {
				bonus += ability.intValues [3];
			}
		}

		
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_RESOURCE_FOOD_INCOME_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_RESOURCE_FOOD_INCOME_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 1) {
				result += ability.intValues [0];
			}
		}

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_RESOURCE_FOOD_INCOME_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_RESOURCE_FOOD_INCOME_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 1) {
				bonus += ability.intValues [0];
			}
		}

		WorldResourceCustomInfo info;
		if (Constants.GetResourceCustomInfo (t.resource, race, t.plane.type, out info)) {
			result += info.powerIncome;
			if (localFlags [(int)WFCityCustomFlags.EXPLOITED_RESOURCES] > 0) {
				result += info.powerIncome;
			}
		} else {
			WorldResourceDefaultInfo info2 = Constants.GetResourceDefaultInfo (t.resource);

			result += info2.powerIncome;
			if (localFlags [(int)WFCityCustomFlags.EXPLOITED_RESOURCES] > 0) {
				result += info2.powerIncome;
			}
		}
		if (result != 0) {
			result += bonus;
		}
		return result;
	}
	
	/// <summary>
	/// Negative energy from a tile: slot 4 of the TILE_FOOD_INCOME abilities plus the tile's
	/// neIncome.
	/// </summary>
	public int GetNEIncomeFromTile (WorldTileData t) //done
	{
		int result = 0;
		

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_INCOME_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_INCOME_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 5) {
				result += ability.intValues [4];
			}
		}


		int bonus = 0;
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_INCOME_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_INCOME_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 5) {
				bonus += ability.intValues [4];
			}
		}

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_INCOME_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_INCOME_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 1) {
				result += ability.intValues [0];
			}
		}
		
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_INCOME_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_INCOME_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 1) {
				bonus += ability.intValues [0];
			}
		}

        WorldTileCustomInfo info;
        if (Constants.GetTileCustomInfo(t.Type, race, t.plane.type, out info))
        {
            result += info.neIncome;
            if (result != 0)
            {
                result += bonus;
            }
        }
        else
        {
            WorldTileDefaultInfo info2 = Constants.GetTileDefaultInfo(t.Type);

            result += info2.neIncome;
            if (result != 0)
            {
                result += bonus;
            }
        }
		return result;
	}
	
	/// <summary>
	/// Negative energy from a tile's resource: slot 4 of the TILE_RESOURCE abilities, doubled base
	/// when exploited.
	/// </summary>
	public int GetNEIncomeFromResource (WorldTileData t) //done
	{
		int result = 0;
		

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_INCOME_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_INCOME_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 5) {
				result += ability.intValues [4];
			}
		}

		int bonus = 0;
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_INCOME_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_INCOME_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 5) {
				bonus += ability.intValues [4];
			}
		}

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_RESOURCE_FOOD_INCOME_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_RESOURCE_FOOD_INCOME_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 1) {
				result += ability.intValues [0];
			}
		}
		
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_RESOURCE_FOOD_INCOME_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_RESOURCE_FOOD_INCOME_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.intValues.Length >= 1) {
				bonus += ability.intValues [0];
			}
		}

		WorldResourceCustomInfo info;
		if (Constants.GetResourceCustomInfo (t.resource, race, t.plane.type, out info)) {
			result += info.neIncome;
			if (localFlags [(int)WFCityCustomFlags.EXPLOITED_RESOURCES] > 0) {
				result += info.neIncome;
			}
		} else {
			WorldResourceDefaultInfo info2 = Constants.GetResourceDefaultInfo (t.resource);

			result += info2.neIncome;
			if (localFlags [(int)WFCityCustomFlags.EXPLOITED_RESOURCES] > 0) {
				result += info2.neIncome;
			}
		}
		if (result != 0) {
			result += bonus;
		}
		return result;
	}

	/// <summary>
	/// Food multiplier fraction a tile adds. floatValues[0] of TILE_FOOD_MULTIPLY_BONUS and
	/// TILE_FOOD_BONUS go to the result, the two MULTIPLY-named types go to bonus, and the tile's
	/// foodBonus is added. bonus applies only when the result is nonzero. The river and
	/// additionalTileBonuses values come after that check, so they never trigger bonus. The result
	/// is summed into foodBonus, which starts at 1.0.
	/// </summary>
	public float GetFoodBonusFromTile (WorldTileData t) //done
	{
		float result = 0;
		

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 1) {
				result += ability.floatValues [0];
			}
		}


		float bonus = 0;
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 1) {
				bonus += ability.floatValues [0];
			}
		}
		
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 1) {
				result += ability.floatValues [0];
			}
		}

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 1) {
				bonus += ability.floatValues [0];
			}
		}

        WorldTileCustomInfo info;
        if (Constants.GetTileCustomInfo(t.Type, race, t.plane.type, out info))
        {
            result += info.foodBonus;
            if (result != 0)
            {
                result += bonus;
            }
        }
        else
        {
            WorldTileDefaultInfo info2 = Constants.GetTileDefaultInfo(t.Type);

            result += info2.foodBonus;
            if (result != 0)
            {
                result += bonus;
            }
        }
		if (t.isRiver) {
			RiverCustomInfo rci;
			Constants.GetRiverCustomInfo (race, out rci);
			if (rci != null) {
				result += rci.foodBonus;
			}
		}
		result += additionalTileBonuses [(int)t.Type].foodBonus;
		return result;
	}
	
	/// <summary>
	/// Resource food multiplier fraction. Unlike the flat resource income, the exploited flag does
	/// not double it.
	/// </summary>
	public float GetFoodBonusFromResource (WorldTileData t) //done
	{
		float result = 0;
		
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_MULTIPLY_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_MULTIPLY_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 1) {
				result += ability.floatValues [0];
			}
		}

		float bonus = 0;
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_MULTIPLY_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_MULTIPLY_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 1) {
				bonus += ability.floatValues [0];
			}
		}

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_MULTIPLY_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_MULTIPLY_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 1) {
				result += ability.floatValues [0];
			}
		}
		
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_MULTIPLY_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_MULTIPLY_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 1) {
				bonus += ability.floatValues [0];
			}
		}

		WorldResourceCustomInfo info;
		if (Constants.GetResourceCustomInfo (t.resource, race, t.plane.type, out info)) {
			result += info.foodBonus;
			if (result != 0) {
				result += bonus;
			}
		} else {
			WorldResourceDefaultInfo info2 = Constants.GetResourceDefaultInfo (t.resource);

			result += info2.foodBonus;
			if (result != 0) {
				result += bonus;
			}
		}
		return result;
	}
	
	/// <summary>
	/// Production multiplier fraction from a tile: floatValues[1] of the first two ability types
	/// and slot 0 of the others, plus the river and additionalTileBonuses values after the nonzero
	/// check.
	/// </summary>
	public float GetProductionBonusFromTile (WorldTileData t) //done
	{
		float result = 0;
		

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 2) {
				result += ability.floatValues [1];
			}
		}


		float bonus = 0;
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 2) {
				bonus += ability.floatValues [1];
			}
		}

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 1) {
				result += ability.floatValues [0];
			}
		}
		
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 1) {
				bonus += ability.floatValues [0];
			}
		}

        WorldTileCustomInfo info;
        if (Constants.GetTileCustomInfo(t.Type, race, t.plane.type, out info))
        {
            result += info.productionBonus;
            if (result != 0)
            {
                result += bonus;
            }
        }
        else
        {
            WorldTileDefaultInfo info2 = Constants.GetTileDefaultInfo(t.Type);

            result += info2.productionBonus;
            if (result != 0)
            {
                result += bonus;
            }
        }
		if (t.isRiver) {
			RiverCustomInfo rci;
			Constants.GetRiverCustomInfo (race, out rci);
			if (rci != null) {
				result += rci.productionBonus;
			}
		}
		result += additionalTileBonuses [(int)t.Type].productionBonus;
		return result;
	}
	
	/// <summary>
	/// Production multiplier fraction from a resource. A Geologist lord adds
	/// disciplineGeologistBonus for COAL and IRON before the nonzero check, so such tiles also
	/// receive bonus even when their base is zero.
	/// </summary>
	public float GetProductionBonusFromResource (WorldTileData t) //done
	{
		float result = 0;

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_MULTIPLY_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_MULTIPLY_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 2) {
				result += ability.floatValues [1];
			}
		}


		float bonus = 0;
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_MULTIPLY_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_MULTIPLY_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 2) {
				bonus += ability.floatValues [1];
			}
		}
		
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_MULTIPLY_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_MULTIPLY_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 1) {
				result += ability.floatValues [0];
			}
		}

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_MULTIPLY_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_MULTIPLY_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 1) {
				bonus += ability.floatValues [0];
			}
		}

		WorldResourceCustomInfo info;
		if (Constants.GetResourceCustomInfo (t.resource, race, t.plane.type, out info)) {
			result += info.productionBonus;
		} else {
			WorldResourceDefaultInfo info2 = Constants.GetResourceDefaultInfo (t.resource);

			result += info2.productionBonus;
		}
		if (CapturedBy.IsSorcerer && (CapturedBy as WorldSorcererLord).HasGeologist) {
			if (t.resource == WorldTileResources.COAL || t.resource == WorldTileResources.IRON) {
				result += Constants.DisciplineConsts.disciplineGeologistBonus;
			}
		}
		if (result != 0) {
			result += bonus;
		}
		return result;
	}
	
	/// <summary>
	/// Gold multiplier fraction from a tile, read from slot 2, with additionalTileBonuses added
	/// last.
	/// </summary>
	public float GetGoldBonusFromTile (WorldTileData t) //done
	{
		float result = 0;
		
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 3) {
				result += ability.floatValues [2];
			}
		}


		float bonus = 0;
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 3) {
				bonus += ability.floatValues [2];
			}
		}
		
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 1) {
				result += ability.floatValues [0];
			}
		}

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 1) {
				bonus += ability.floatValues [0];
			}
		}

        WorldTileCustomInfo info;
        if (Constants.GetTileCustomInfo(t.Type, race, t.plane.type, out info))
        {
            result += info.goldBonus;
            if (result != 0)
            {
                result += bonus;
            }
        }
        else
        {
            WorldTileDefaultInfo info2 = Constants.GetTileDefaultInfo(t.Type);

            result += info2.goldBonus;
            if (result != 0)
            {
                result += bonus;
            }
        }
		result += additionalTileBonuses [(int)t.Type].goldBonus;
		return result;
	}
	
	/// <summary>
	/// Gold multiplier fraction from a resource. Under Geologist the result for GEMS, GOLD and
	/// SILVER is multiplied, not added, by the discipline value, so a zero base stays zero.
	/// </summary>
	public float GetGoldBonusFromResource (WorldTileData t) //done
	{
		float result = 0;

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_MULTIPLY_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_MULTIPLY_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 3) {
				result += ability.floatValues [2];
			}
		}


		float bonus = 0;
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_MULTIPLY_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_MULTIPLY_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 3) {
				bonus += ability.floatValues [2];
			}
		}
		
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_MULTIPLY_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_MULTIPLY_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 1) {
				result += ability.floatValues [0];
			}
		}

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_MULTIPLY_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_MULTIPLY_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 1) {
				bonus += ability.floatValues [0];
			}
		}

		WorldResourceCustomInfo info;
		if (Constants.GetResourceCustomInfo (t.resource, race, t.plane.type, out info)) {
			result += info.goldBonus;
		} else {
			WorldResourceDefaultInfo info2 = Constants.GetResourceDefaultInfo (t.resource);

			result += info2.goldBonus;
		}
		if (CapturedBy.IsSorcerer && (CapturedBy as WorldSorcererLord).HasGeologist) {
			if (t.resource == WorldTileResources.GEMS || t.resource == WorldTileResources.GOLD || t.resource == WorldTileResources.SILVER) {
				result *= Constants.DisciplineConsts.disciplineGeologistBonus;
			}
		}
		if (result != 0) {
			result += bonus;
		}
		return result;
	}
	
	/// <summary>
	/// Power multiplier fraction from a tile, read from slot 3; no river or extra-tile terms.
	/// </summary>
	public float GetPowerBonusFromTile (WorldTileData t) //done
	{
		float result = 0;

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 4) {
				result += ability.floatValues [3];
			}
		}


		float bonus = 0;
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 4) {
				bonus += ability.floatValues [3];
			}
		}
		
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 1) {
				result += ability.floatValues [0];
			}
		}
		
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 1) {
				bonus += ability.floatValues [0];
			}
		}

        WorldTileCustomInfo info;
        if (Constants.GetTileCustomInfo(t.Type, race, t.plane.type, out info))
        {
            result += info.powerBonus;
            if (result != 0)
            {
                result += bonus;
            }
        }
        else
        {
            WorldTileDefaultInfo info2 = Constants.GetTileDefaultInfo(t.Type);

            result += info2.powerBonus;
            if (result != 0)
            {
                result += bonus;
            }
        }
		return result;
	}
	
	/// <summary>
	/// Power multiplier fraction from a resource; Geologist multiplies the YRMCRYSTALS result.
	/// </summary>
	public float GetPowerBonusFromResource (WorldTileData t) //done
	{
		float result = 0;

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_MULTIPLY_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_MULTIPLY_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 4) {
				result += ability.floatValues [3];
			}
		}


		float bonus = 0;
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_MULTIPLY_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_MULTIPLY_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 4) {
				bonus += ability.floatValues [3];
			}
		}
		
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_MULTIPLY_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_MULTIPLY_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 1) {
				result += ability.floatValues [0];
			}
		}

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_MULTIPLY_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_MULTIPLY_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 1) {
				bonus += ability.floatValues [0];
			}
		}

		WorldResourceCustomInfo info;
		if (Constants.GetResourceCustomInfo (t.resource, race, t.plane.type, out info)) {
			result += info.powerBonus;
		} else {
			WorldResourceDefaultInfo info2 = Constants.GetResourceDefaultInfo (t.resource);

			result += info2.powerBonus;
		}
		if (CapturedBy.IsSorcerer && (CapturedBy as WorldSorcererLord).HasGeologist) {
			if (t.resource == WorldTileResources.YRMCRYSTALS) {
				result *= Constants.DisciplineConsts.disciplineGeologistBonus;
			}
		}
		if (result != 0) {
			result += bonus;
		}
		return result;
	}

	/// <summary>
	/// NE multiplier fraction from a tile, read from slot 4.
	/// </summary>
	public float GetNEBonusFromTile (WorldTileData t) //done
	{
		float result = 0;
		

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 5) {
				result += ability.floatValues [4];
			}
		}


		float bonus = 0;
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 5) {
				bonus += ability.floatValues [4];
			}
		}
		
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 1) {
				result += ability.floatValues [0];
			}
		}

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_FOOD_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 1) {
				bonus += ability.floatValues [0];
			}
		}

        WorldTileCustomInfo info;
        if (Constants.GetTileCustomInfo(t.Type, race, t.plane.type, out info))
        {
            result += info.neBonus;
            if (result != 0)
            {
                result += bonus;
            }
        }
        else
        {
            WorldTileDefaultInfo info2 = Constants.GetTileDefaultInfo(t.Type);

            result += info2.neBonus;
            if (result != 0)
            {
                result += bonus;
            }
        }
		return result;
	}
	
	/// <summary>
	/// NE multiplier fraction from a resource, with no discipline adjustment.
	/// </summary>
	public float GetNEBonusFromResource (WorldTileData t) //done
	{
		float result = 0;

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_MULTIPLY_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_MULTIPLY_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 5) {
				result += ability.floatValues [4];
			}
		}


		float bonus = 0;
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_MULTIPLY_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.TILE_RESOURCE_FOOD_MULTIPLY_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 5) {
				bonus += ability.floatValues [4];
			}
		}
		
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_MULTIPLY_BONUS].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_MULTIPLY_BONUS] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 1) {
				result += ability.floatValues [0];
			}
		}

		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_MULTIPLY_MULTIPLY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RESOURCE_FOOD_MULTIPLY_MULTIPLY] [i];
			if (ability.adjacentTile != t.Type) {
				continue;
			}
			
			if (ability.floatValues.Length >= 1) {
				bonus += ability.floatValues [0];
			}
		}

		WorldResourceCustomInfo info;
		if (Constants.GetResourceCustomInfo (t.resource, race, t.plane.type, out info)) {
			result += info.neBonus;
		} else {
			WorldResourceDefaultInfo info2 = Constants.GetResourceDefaultInfo (t.resource);

			result += info2.neBonus;
		}
		if (result != 0) {
			result += bonus;
		}
		return result;
	}
	
	/// <summary>
	/// Flat population growth from a tile's resource, counted twice under EXPLOITED_RESOURCES.
	/// </summary>
	public float GetPopulationGrowthBonusFromResource (WorldTileData t)
	{
		float result = 0;
		WorldResourceCustomInfo info;
		
		
		if (Constants.GetResourceCustomInfo (t.resource, race, t.plane.type, out info)) {
			result += info.populationGrowthBonus;
			if (localFlags [(int)WFCityCustomFlags.EXPLOITED_RESOURCES] > 0) {
				result += info.populationGrowthBonus;
			}
		} else {
			WorldResourceDefaultInfo info2 = Constants.GetResourceDefaultInfo (t.resource);
			
			result += info2.populationGrowthBonus;
			if (localFlags [(int)WFCityCustomFlags.EXPLOITED_RESOURCES] > 0) {
				result += info2.populationGrowthBonus;
			}
		}
		return result;
	}
	
	/// <summary>
	/// Recomputes every income, multiplier and breakdown field for the turn, then adds the results
	/// to the owner's projected *ATS totals and refreshes the HUD. Each call adds to those totals
	/// again, so calling it more than once per turn counts the city more than once.
	/// </summary>
	public void CheckResources ()
	{
		// Refreshes the usable-tile cache first, so terrain, corruption or race changes since the
		// last turn are seen by everything below.
		_adjacentTileListUsable = AdjacentTileListUsable;
		if (buildingAbilities == null) {
			RefreshBuildingAbilities ();
		}

		powerFromDisciplines = 0;
		foodIncomeFromSpells = 0;
		goldIncomeFromSpells = 0;

		// Multipliers start at 1.0 so the base income keeps its full value before bonuses.
		productionBonus = 1.0f;
		powerBonus = 1.0f;
		foodBonus = 1.0f;
		researchBonus = 1.0f;
		goldBonus = 1.0f;
		neBonus = 1.0f;
		// Must run before the base incomes below, which read the job counts it adjusts.
		RefreshMinimalFarmerCount ();

		productionBaseIncome = workerCount * raceParams.productionIncomePerWorker + farmerCount * raceParams.productionIncomePerFarmer;
		foodBaseIncome = farmerCount * raceParams.foodNEIncomePerFarmer;
		researchBaseIncome = researcherCount * raceParams.researchIncomePerResearcher;

		// Tax on non-rebel citizens at half the owner's TaxRate, plus half the production base
		// with tradeGoods on. For example, 8 men, 2 rebels and a rate of 2 give 6; with trade
		// goods and a production base of 10 the total is 11.
		goldBaseIncome = (MenCount - RebelsCount) * (CapturedBy.TaxRate / 2) + (tradeGoods ? productionBaseIncome / 2 : 0);


		powerBaseIncome = MenCount * raceParams.powerPerCitizen;
		neBaseIncome = farmerCount * raceParams.foodNEIncomePerFarmer;//for UH
		
		//Calculate bonuses from affectingFeatures
		powerFeaturesIncome = 0;
		foodFeaturesIncome = 0;
		researchFeaturesIncome = 0;
		goldFeaturesIncome = 0;
		neFeaturesIncome = 0;
		foreach (CityAffectingWorldFeature cawf in affectingFeatures) {
			goldFeaturesIncome += cawf.cityIncomeBonuses.gold;
			foodFeaturesIncome += cawf.cityIncomeBonuses.food;
			powerFeaturesIncome += cawf.cityIncomeBonuses.power;
			researchFeaturesIncome += cawf.cityIncomeBonuses.research;
			neFeaturesIncome += cawf.cityIncomeBonuses.ne;
		}

		powerTileIncome = 0;
		powerResourceIncome = 0;

		foodTileIncome = 0;
		foodResourceIncome = 0;

		goldTileIncome = 0;
		goldResourceIncome = 0;

		neTileIncome = 0;
		neResourceIncome = 0;
		//spell powerIncome
		powerFromSpells = 0;
		
		//production
		productionTileIncome = 0;
		productionResourceIncome = 0;

		goldMultiplierFromBuildings = 0;
		foodMultiplierFromBuildings = 0;
		productionMultiplierBuildings = 0;
		goldMultiplierTiles = 0;
		goldMultiplierResources = 0;
		foodMultiplierTiles = 0;
		foodMultiplierResources = 0;
		productionMultiplierResources = 0;
		productionMultiplierTiles = 0;
		neTilesMultiplier = 0;
		// A tile holding a volcano adds the NEAR_VOLCANO flag value to feature power and
		// contributes nothing else.
		foreach (WorldTileData tile in _AdjacentTileListUsable) {
			if (tile.worldFeature != null && tile.worldFeature.GetType () == typeof(WFVolcano)) {
				powerFeaturesIncome += localFlags [(int)WFCityCustomFlags.NEAR_VOLCANO];
				continue;
			}
			powerTileIncome += GetPowerIncomeFromTile (tile);
			foodTileIncome += GetFoodIncomeFromTile (tile);
			goldTileIncome += GetGoldIncomeFromTile (tile);
			neTileIncome += GetNEIncomeFromTile (tile);
			productionTileIncome += GetProductionIncomeFromTile (tile);	
			// A blocked resource stops flat resource income only; its multiplier fractions below
			// still count.
			if (!tile.blockedResource) {
				powerResourceIncome += GetPowerIncomeFromResource (tile);
				foodResourceIncome += GetFoodIncomeFromResource (tile);
				goldResourceIncome += GetGoldIncomeFromResource (tile);
				productionResourceIncome += GetProductionIncomeFromResource (tile);	
				neResourceIncome += GetNEIncomeFromResource (tile);
			}
			
			float pTile = GetProductionBonusFromTile (tile);
			float pResource = GetProductionBonusFromResource (tile);
			productionBonus += pTile + pResource;
			productionMultiplierTiles += pTile;
			productionMultiplierResources += pResource;
			
			float fTile = GetFoodBonusFromTile (tile);
			float fResource = GetFoodBonusFromResource (tile);
			foodBonus += fTile + fResource;
			foodMultiplierTiles += fTile;
			foodMultiplierResources += fResource;
			
			float gTile = GetGoldBonusFromTile (tile);
			float gResource = GetGoldBonusFromResource (tile);
			goldBonus += gTile + gResource;
			goldMultiplierTiles += gTile;
			goldMultiplierResources += gResource;
			
			powerBonus += GetPowerBonusFromTile (tile) + GetPowerBonusFromResource (tile);
			
			neBonus += GetNEBonusFromTile (tile) + GetNEBonusFromResource (tile);
			
			neTilesMultiplier += GetNEBonusFromTile (tile);
		}
		
		powerBuildingIncome = 0;
		foodBuildingIncome = 0;
		researchBuildingIncome = 0;
		goldBuildingIncome = 0;
		neBuildingIncome = 0;

		researchBuildingsMultiplier = 0;
		neBuildingsMultiplier = 0;
		foreach (WFCityBuilding building in buildings) {

			


			if (!building.underConstruction) {
				// A global HERETIC flag makes religious buildings contribute nothing at all, not
				// only power.
				if (building.HasAbility(WFCityBuildingAbilityType.RELIGIOUS)) {

					if (WorldGlobal.flags[(int)FactionCustomFlags.HERETIC] > 0) {
						continue;
					}

					float discPiousBonus = 0;
					if (CapturedBy.IsSorcerer && (CapturedBy as WorldSorcererLord).HasPious) {
						discPiousBonus += Constants.DisciplineConsts.disciplinePiousBonus;
					}

					if (CapturedBy.IsSorcerer && (CapturedBy as WorldSorcererLord).HasHeretic) {
						discPiousBonus -= Constants.DisciplineConsts.disciplineHereticPenalty;
					}

					if (WorldGlobal.flags [(int)FactionCustomFlags.FULLY_HERETIC] > 0) {
						discPiousBonus += 1;
					}

					if (CapturedBy.IsSorcerer && (CapturedBy as WorldSorcererLord).HasPious) {
						powerFromDisciplines += building.powerIncome * (religiousBuildingMultiplier + discPiousBonus + Constants.DisciplineConsts.disciplinePiousBonus) - building.powerIncome * (religiousBuildingMultiplier + discPiousBonus);
					}

					// Religious power is scaled by religiousBuildingMultiplier plus the discipline
					// adjustments: power 4 at multiplier 1.0 with a Pious bonus of 0.5 gives 6.
					powerBuildingIncome += building.powerIncome * (religiousBuildingMultiplier + discPiousBonus);

					
					



				} else {
					powerBuildingIncome += building.powerIncome;
				}

				
				foodBuildingIncome += building.foodIncome;
				// Research building income is truncated to an integer per building before summing.
				researchBuildingIncome += (int)building.researchIncome;
				goldBuildingIncome += building.goldIncome;
				neBuildingIncome += building.neIncome;
				
				
				powerBonus += building.powerBonus;
				foodBonus += building.foodBonus;
				foodMultiplierFromBuildings += building.foodBonus;
				researchBonus += building.researchBonus;
				researchBuildingsMultiplier += building.researchBonus;
				goldBonus += building.goldBonus;
				goldMultiplierFromBuildings += building.goldBonus;
				neBonus += building.neBonus;
				neBuildingsMultiplier += building.neBonus;
				productionBonus += building.productionBonus;
				productionMultiplierBuildings += building.productionBonus;
			}
		}
		

		goldBonus += GoldIncomeMultiplier;
		foodBonus += WorldGlobal.flags [(int)FactionCustomFlags.LORDS_OF_HEARTWOOD] > 0 ? FoodIncomeMultiplier + 0.1f : FoodIncomeMultiplier;
		researchBonus += ResearchIncomeMultiplier;
		powerBonus += powerIncomeMultiplier;
		productionBonus += ProductionIncomeMultiplier;
		// Runs after the city-level multipliers were summed in. The flat spell fields zeroed
		// earlier in this method are added into the totals below, after this call.
		GetFlatBonusesFromSpells ();
		
		// Opulent lowers the gold, production and food multipliers, and the income lost is
		// recorded as a negative discipline figure: a gold base of 10 with a 0.2 penalty records
		// -2.
		if (CapturedBy.IsSorcerer && (CapturedBy as WorldSorcererLord).HasOpulent) {
			goldBonus -= Constants.DisciplineConsts.disciplineOpulentPenalty;
			goldBonus = (float)Math.Round (goldBonus, 2);
			goldFromDisciplines = -(goldBaseIncome * (goldBonus + Constants.DisciplineConsts.disciplineOpulentPenalty) - goldBaseIncome * goldBonus);

			productionBonus -= Constants.DisciplineConsts.disciplineOpulentPenalty;
			productionBonus = (float)Math.Round (productionBonus, 2);
			productionFromDisciplines = -(productionBaseIncome * (productionBonus + Constants.DisciplineConsts.disciplineOpulentPenalty) - productionBaseIncome * productionBonus);

			foodBonus -= Constants.DisciplineConsts.disciplineOpulentPenalty;
			foodBonus = (float)Math.Round (foodBonus, 2);
			foodFromDisciplines = -(foodBaseIncome * (foodBonus + Constants.DisciplineConsts.disciplineOpulentPenalty) - foodBaseIncome * foodBonus);
		} else {
			goldBonus = (float)Math.Round (goldBonus, 2);
			foodBonus = (float)Math.Round (foodBonus, 2);
			productionBonus = (float)Math.Round (productionBonus, 2);
		}
		powerBonus = (float)Math.Round (powerBonus, 2);
		neBonus = (float)Math.Round (neBonus, 2);
		
		

		
		// UNHALLOWED cities earn no gold, so every gold term is zeroed before the totals are
		// built.
		if (race == FactionRace.UNHALLOWED) {
			goldBaseIncome = 0;
			
			goldBonus = 0;
			goldFeaturesIncome = 0;
			goldTileIncome = 0;
			goldBuildingIncome = 0;
			goldResourceIncome = 0;
			goldIncomeFromSpells = 0;
		}
		// Multipliers apply only to base income; tile, resource, building and feature income is
		// flat. Food and NE subtract MenCount as upkeep, one per citizen.
		productionFromCity = productionBaseIncome * productionBonus + productionTileIncome + productionResourceIncome + productionBuildingIncome;
		goldFromCity = goldBaseIncome * goldBonus + goldFeaturesIncome + goldTileIncome + goldBuildingIncome + goldResourceIncome + goldIncomeFromSpells;
		foodFromCity = foodBaseIncome * foodBonus + foodFeaturesIncome + foodTileIncome + foodBuildingIncome +foodResourceIncome + foodIncomeFromSpells - MenCount;
		neFromCity = neBaseIncome * neBonus + neFeaturesIncome + neTileIncome + neBuildingIncome + neResourceIncome - MenCount;
		powerFromCity = powerBaseIncome * powerBonus + powerFeaturesIncome + powerTileIncome + powerBuildingIncome + powerResourceIncome + powerFromSpells;
		// Research also scales building income by researchBonus and rounds halves away from zero:
		// 12.5 gives 13.
		researchFromCity = (int)Math.Round (researchBaseIncome * researchBonus + researchFeaturesIncome + researchTileIncome + researchBuildingIncome * researchBonus + researchResourceIncome, MidpointRounding.AwayFromZero);

		// Computer-run sorcerers get production scaled up while players' average city cost times a
		// factor exceeds the current cost, then a flat 1.2 on gold, food, NE and power, then the
		// per-resource multipliers from AIConstants.CheatConsts.
		if (CapturedBy.IsSorcerer && !CapturedBy.isControledByPlayer) {
			if (WorldTurnManager.PlayersAvgCitiesCost * AIConstants.CheatConsts.productionBoostMult > WorldTurnManager.CurrentCitiesCost) {
				productionFromCity *= AIConstants.CheatConsts.productionBoost;
			}
			
			goldFromCity *= 1.2f;
			foodFromCity *= 1.2f;
			neFromCity *= 1.2f;
			powerFromCity *= 1.2f;
		

			goldFromCity *= AIConstants.CheatConsts.goldIncomeMult;
			foodFromCity *= AIConstants.CheatConsts.foodIncomeMult;
			neFromCity *= AIConstants.CheatConsts.neIncomeMult;
			powerFromCity *= AIConstants.CheatConsts.powerIncomeMult;
			productionFromCity *= AIConstants.CheatConsts.productionIncomeMult;
		}
		if (CapturedBy.isNeutralCityFaction) {
			productionFromCity *= AIConstants.CheatConsts.neutralsProductionMult;
		}
		if (WorldGlobal.flags [(int)FactionCustomFlags.NO_POP_GROWTH] > 0) {
			populationGrowth = 0;
		} else if (MenCount >= MaxPopulation) {
			populationGrowth = 0;
		} else {			
			// Growth scales with free room: max 10 with 3 men gives ceil(3.5) × 10 = 40. Housing
			// then adds the worker share of that (2 workers of 4 men add 20), or growth × workers
			// when there are no men.
			populationGrowth = Mathf.Ceil ((MaxPopulation - MenCount) / 2f) * 10f;
			
			if (housing) {
				if (MenCount == 0) {
					populationGrowth += Mathf.Ceil (populationGrowth * (workerCount / 1f));
				} else {
					populationGrowth += Mathf.Ceil (populationGrowth * (workerCount / (float)MenCount));
				}
			}
			
			// A food deficit, or an NE deficit for UNHALLOWED, cuts growth by 50 per missing unit:
			// -2 gives -100.
			if (race == FactionRace.UNHALLOWED) {
				if (neFromCity < 0) {
					populationGrowth += neFromCity * 50;
				}
			} else if (foodFromCity < 0) {
				populationGrowth += foodFromCity * 50;
			}
			for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.POPULATION_GROWTH_BONUS].Count; i++) {
				populationGrowth += buildingAbilities [(int)WFCityBuildingAbilityType.POPULATION_GROWTH_BONUS] [i].intValues [0];
			}
			
			foreach (WorldTileData tile in _AdjacentTileListUsable) {
				populationGrowth += GetPopulationGrowthBonusFromResource (tile);
			}
			populationGrowth += populationFlatIncome + raceParams.populationGrowthBonus;
			
			
			float discPrudeBonus = 0;
			if (CapturedBy.IsSorcerer && (CapturedBy as WorldSorcererLord).HasPrude) {
				discPrudeBonus -= Constants.DisciplineConsts.disciplinePrudePenalty;
			}
			
			// Everything added so far is multiplied by populationGrowthMultiplier with the Prude
			// penalty, plus 0.1 under LORDS_OF_HEARTWOOD.
			if (WorldGlobal.flags [(int)FactionCustomFlags.LORDS_OF_HEARTWOOD] > 0) {
				populationGrowth *= populationGrowthMultiplier + discPrudeBonus + 0.1f;
			} else {
				populationGrowth *= populationGrowthMultiplier + discPrudeBonus;
			}
			
			
			if (CapturedBy.IsSorcerer && !CapturedBy.isControledByPlayer) {
				populationGrowth *= AIConstants.CheatConsts.populationIncomeMult;
			}
		}
			

		// Each enemy army with raiding enabled on a tile in the city's area takes one gold while
		// more than 1 remains, and then has raiding switched off.
		foreach (WorldTileData t in adjacentTileList) {
			if (t.army != null && t.army.faction != CapturedBy && t.army.RaidingEnabled) {
				if (goldFromCity > 1) {
					goldFromCity -= 1;
					t.army.RaidingEnabled = false;
				}
			}
		}
		if (CapturedBy.IsSorcerer) {
			(CapturedBy as WorldSorcererLord).FoodATS += foodFromCity;
			(CapturedBy as WorldSorcererLord).GoldATS += goldFromCity;
			(CapturedBy as WorldSorcererLord).NegativeEnergyATS += neFromCity;
		}
		RefreshCityHUD();
	}
	
	/// <summary>
	/// Turn step: recomputes income, applies growth through the CurrentPopulation setter (which can
	/// respawn the city model), adjusts jobs when whole citizens are gained or lost, and pays gold,
	/// food and NE to a sorcerer owner.
	/// </summary>
	public void CollectResources ()
	{

		CheckResources ();
		float populationBefore = CurrentPopulation;
		CurrentPopulation += populationGrowth;
		// Citizens gained or lost as a floored thousands difference. On a loss the floor rounds
		// down: 5100 falling to 4800 gives -1, which is negated to 1 below.
		int addTo = Mathf.FloorToInt ((CurrentPopulation - populationBefore) / 1000);
		if (Mathf.FloorToInt ((CurrentPopulation / 1000)) > Mathf.FloorToInt ((populationBefore / 1000))) {
			farmerCount += addTo;
			if (CapturedBy.isControledByPlayer) {
				WorldGUI.infoMessagesManager.CreateNewMessage_CityWorker (this);
			}
		} else if (Mathf.FloorToInt ((CurrentPopulation / 1000)) < Mathf.FloorToInt ((populationBefore / 1000))) {
			addTo *= -1;
			
			// A lost citizen is taken from farmers if that keeps the minimum, else from workers,
			// else from researchers. Failing all three, one at a time from workers, then
			// researchers.
			if (farmerCount - addTo >= minimalFarmerCount) {
				farmerCount -= addTo;
			} else if (workerCount - addTo >= 0) {
				workerCount -= addTo;
			} else if (researcherCount - addTo >= 0) {
				researcherCount -= addTo;
			} else {
				for (int i = 0; i < addTo; i++) {
					if (workerCount > 0) {
						workerCount -= 1;
					} else if (researcherCount > 0) {
						researcherCount -= 1;
					}
				}
			}
		}
		if (CapturedBy.IsSorcerer) {
			(CapturedBy as WorldSorcererLord).Gold += goldFromCity;
			(CapturedBy as WorldSorcererLord).Food += foodFromCity;
			(CapturedBy as WorldSorcererLord).NegativeEnergy += neFromCity;
		}
	}

	/// <summary>
	/// Adds the floored upkeep of finished buildings to the owner's projections and returns true
	/// when some cost type that is actually needed would go negative. It expects a
	/// WorldSorcererLord owner. Food is tested as stored food, clamped to capacity, plus FoodDiff,
	/// not FoodATS.
	/// </summary>
	public bool CheckMaintainBuildings ()
	{
		buildingsFoodCost = 0;
		buildingsGoldCost = 0;
		buildingsManaCost = 0;
		buildingsNECost = 0;
		WorldSorcererLord sorc = CapturedBy as WorldSorcererLord;
		bool needGold = false;
		bool needMana = false;
		bool needFood = false;
		bool needNE = false;
		foreach (WFCityBuilding building in buildings) {
			if (!building.underConstruction) {
				if (Mathf.FloorToInt (building.goldCost) > 0)
					needGold = true;
				if (Mathf.FloorToInt (building.manaCost) > 0)
					needMana = true;
				if (Mathf.FloorToInt (building.foodCost) > 0)
					needFood = true;
				if (Mathf.FloorToInt (building.neCost) > 0)
					needNE = true;
				sorc.GoldATS -= Mathf.FloorToInt (building.goldCost);
				buildingsGoldCost -= Mathf.FloorToInt (building.goldCost);
				sorc.FoodATS -= Mathf.FloorToInt (building.foodCost);
				buildingsFoodCost -= Mathf.FloorToInt (building.foodCost);

				sorc.NegativeEnergyATS -= Mathf.FloorToInt (building.neCost);
				buildingsNECost -= Mathf.FloorToInt (building.neCost);

				sorc.manaCrystalsATS -= Mathf.FloorToInt (building.manaCost);
				buildingsManaCost -= Mathf.FloorToInt (building.manaCost);
			}
		}
		if ((sorc.GoldATS < 0 && needGold || (sorc.manaCrystalsATS + sorc.TotalMagicUpkeep < 0 && needMana) || (((Mathf.Clamp(sorc.Food, 0, sorc.MaxFoodStorage) + sorc.FoodDiff) < 0 && needFood) || (sorc.NegativeEnergyATS < 0 && needNE)))) {
			return true;
		}
		return false;
		
	}

	/// <summary>
	/// Also charges the upkeep of queued buildings to the owner's projections. It neither resets
	/// them nor tests the result.
	/// </summary>
	public void CheckMaintainQueuedBuildings ()
	{
		foreach (WFCityBuildQueueEntry entry in buildQueue) {
			if (entry.building != null) {
				(CapturedBy as WorldSorcererLord).GoldATS -= Mathf.FloorToInt (entry.building.goldCost);
				(CapturedBy as WorldSorcererLord).FoodATS -= Mathf.FloorToInt (entry.building.foodCost);
				(CapturedBy as WorldSorcererLord).NegativeEnergyATS -= Mathf.FloorToInt (entry.building.neCost);
				(CapturedBy as WorldSorcererLord).manaCrystalsATS -= Mathf.FloorToInt (entry.building.manaCost);
			}
		}
	}

	/// <summary>
	/// Pays each finished building's floored upkeep from the owner's stock. A building that can't
	/// be paid is abandoned and removed after the loop. Gold and food checks are skipped for
	/// UNHALLOWED owners and the NE check applies only to them, but every payment still subtracts
	/// all four costs.
	/// </summary>
	public void MaintainBuildings ()
	{


		WorldSorcererLord sl = CapturedBy as WorldSorcererLord;

		List<WFCityBuilding> buildingsToRemove = new List<WFCityBuilding> ();
		// Buildings that unlock others are paid first, then higher scrap value, so when funds run
		// short the later ones in this order are abandoned.
		foreach (WFCityBuilding building in buildings.OrderByDescending (bb=>bb.template.unlockOtherBuildings).ThenByDescending(bb=>bb.template.scrapValue)) {
			if (!building.underConstruction) {





				if (
					(sl.Gold < Mathf.FloorToInt (building.goldCost) && Mathf.FloorToInt (building.goldCost) > 0 && sl.race != FactionRace.UNHALLOWED)
					|| (sl.manaCrystals < Mathf.FloorToInt (building.manaCost) && Mathf.FloorToInt (building.manaCost) > 0)
					|| ((sl.Food < Mathf.FloorToInt (building.foodCost) && Mathf.FloorToInt (building.foodCost) > 0 && sl.race != FactionRace.UNHALLOWED) || (sl.NegativeEnergy < Mathf.FloorToInt (building.neCost) && Mathf.FloorToInt (building.neCost) > 0 && sl.race == FactionRace.UNHALLOWED))
                    )
                {
					buildingsToRemove.Add (building);
					if (sl.isControledByPlayer) {
						WorldGUI.infoMessagesManager.CreateNewMessage_BuildingAbandoned (this, building);
					}
				} else {
					sl.Gold -= Mathf.FloorToInt (building.goldCost);
					sl.Food -= Mathf.FloorToInt (building.foodCost);
					sl.NegativeEnergy -= Mathf.FloorToInt (building.neCost);
					sl.manaCrystals -= Mathf.FloorToInt (building.manaCost);
				}
			}
		}
		foreach (WFCityBuilding building in buildingsToRemove) {
			RemoveBuilding (building, false);
		}
        // The removals skip their own visibility refreshes, so the map is refreshed once here for
        // the current player.
        if ((object)CapturedBy == (object)WorldGlobal.currentPlayerFaction)
        {
            WorldGlobal.mapControl.RefreshVisibilityPlanes();
        }
	}
	
	/// <summary>
	/// Rebuilds the unit list for the city's race from finished building types, plus queued
	/// building types unless withoutQueue is set. A unit listing NONE among its requirements is
	/// always available; otherwise every required type must be present. It returns without clearing
	/// when the world global is missing.
	/// </summary>
	public void RefreshAvaliableUnits (bool withoutQueue = false)
	{
		if (WorldGlobal.me == null) {
			return;
		}
		avaliableUnits.Clear ();
		List<WFCityBuildingType> currentBuildings = new List<WFCityBuildingType> ();
		foreach (WFCityBuilding building in buildings) {
			if (!building.underConstruction) {
				currentBuildings.Add (building.type);
			}
		}
		if (!withoutQueue) {
			foreach (WFCityBuildQueueEntry entry in buildQueue.Where(en=>en.building != null)) {
				currentBuildings.Add (entry.building.type);
			}
		}
		currentBuildings = currentBuildings.Distinct ().ToList ();
		foreach (KeyValuePair<int,WorldUnitTemplate> keyValue in Singleton<WorldArmyManager>.Me.unitsTemplate.Where(kvp=>kvp.Value.race == race)) {
			bool deny = false;
			if (keyValue.Value.requiredBuildings.Contains (WFCityBuildingType.NONE)) {
				avaliableUnits.Add (keyValue.Value);
				continue;
			}
			foreach (WFCityBuildingType building in keyValue.Value.requiredBuildings) {
				
				if (!currentBuildings.Contains (building)) {

					deny = true;
					break;
				}
			}
			if (!deny) {
				avaliableUnits.Add (keyValue.Value);
			}


		}
	}

	public void CheckBuildQueue ()
	{
	}

	/// <summary>
	/// Sets up production for the head of the queue. It first removes any building still under
	/// construction, and RemoveBuilding can prune the queue in turn. Then it chooses trade goods,
	/// housing, a new under-construction building or a fresh unit with its cost for this city. An
	/// empty queue falls back to housing.
	/// </summary>
	public void HandleFirstBuildQueueEntry ()
	{
		WFCityBuildQueueEntry entry = CurrentBuildEntry;

		RemoveCurrentlyBuildedBuildings ();
		constructedBuilding = null;
		constructedUnit = null;

		tradeGoods = false;
		housing = false;
		if (entry != null) {
			if (entry.tradeGoods) {
				tradeGoods = true;
			} else if (entry.housing) {
				housing = true;
			} else if (entry.building != null) {

				constructedBuilding = AddBuilding (entry.building, entry.building.parcelNumber, true);
			} else if (entry.unit != null) {
				constructedUnit = new WorldUnitData (entry.unit);
				constructedUnit.productionCost = constructedUnit.template.ProductionCost (this);
			}
		} else {
			housing = true;
		}
	}

	/// <summary>
	/// Spends this turn's production on the head entry unless fromOutside is set; force completes
	/// it at once. A finished building becomes active, walls and view range are updated, the entry
	/// is popped and the next one set up. Any production beyond the remaining cost is discarded
	/// with the finished item.
	/// </summary>
	public void HandleBuildQueue (bool fromOutside = false,  bool force = false)
	{
		WFCityBuildQueueEntry entry = CurrentBuildEntry;
		if (entry != null) {
			if (entry.building != null) {
				if (constructedBuilding != null) {
					if (!fromOutside) {
						constructedBuilding.productionCost -= productionFromCity;
						// Computer owners finish a building at once when fewer than
						// quickEndBuildTurn turns remain.
						if (!CapturedBy.isControledByPlayer && Mathf.CeilToInt(CurrentConstructionCost / productionFromCity) < AIConstants.CheatConsts.quickEndBuildTurn) {
							constructedBuilding.productionCost = 0;
						}
					}
					if (force) {
						constructedBuilding.productionCost = 0;
					}
					if (constructedBuilding.productionCost <= 0) {
						
						if (CapturedBy == WorldGlobal.currentPlayerFaction) {

							WorldGUI.infoMessagesManager.CreateNewMessage_CityBuilding(this, constructedBuilding);
						}
						bool updateViewDistance = constructedBuilding.HasAbility (WFCityBuildingAbilityType.VIEW_RANGE_BONUS);
						if (updateViewDistance) {
							bool refreshVisiblity = CityGlobal.showedCity == null;	
							UpdateVisibleTiles (tile, tile, true, false, refreshVisiblity);
						}
						constructedBuilding.underConstruction = false;

						UpdateCityWalls();
						if (updateViewDistance) {
							UpdateVisibleTiles (tile, tile, false, true, CityGlobal.showedCity == null);
						}

						buildQueue.RemoveAt (0);
						RefreshBuildingAbilities ();
						HandleFirstBuildQueueEntry ();
						if (CapturedBy.isControledByPlayer) {
							if (BuildingsToBuild.Count == 0) {
								if (buildQueue.Count(bq=>bq.building!=null) == 0) {
									StatsAndAchievements.UnlockAchievement ("MAX_CITY");
								}
							}
						}
					}
				}
			} else if (entry.unit != null) {
				if (constructedUnit != null) {
					if (!fromOutside) {
						constructedUnit.productionCost -= productionFromCity;
					}
					if (force) {
						constructedUnit.productionCost = 0;
					}
					if (constructedUnit.productionCost <= 0) {
						WorldUnitData newUnit = null;
						if (CapturedBy.isControledByPlayer) {
							newUnit = Singleton<WorldArmyManager>.Me.CreateUnit (constructedUnit.id, tile, CapturedBy, false);
						} else {
							newUnit = Singleton<WorldArmyManager>.Me.CreateUnit (constructedUnit.id, tile, CapturedBy, false, entry.AIID, entry.AIArmyType);
						}
						if (newUnit != null) {



							if (!newUnit.army.faction.isControledByPlayer) {
								newUnit.AIArmyDest = entry.AIArmyDest;

								// An AI unit is the last of its group when no later queue entry
								// shares its AIID. With a queue [A, A, B] the first A is not last
								// and the second is, because the loop starts at index 1 while the
								// current entry is still at 0.
								bool lastGU = true;
								for (int i = 1; i < buildQueue.Count; i++) {
									if (buildQueue[i].AIID == entry.AIID) {
										lastGU = false;
										break;
									}
								}
								if (lastGU) {
									newUnit.lastGroupUnit = true;
								}
							} else {
								WorldGUI.infoMessagesManager.CreateNewMessage_CityUnit (this, constructedUnit);
								StatsAndAchievements.UnlockAchievement("RECRUIT_UNIT");
								StatsAndAchievements.UpdateStat("UNITS", 1, newUnit.template.id, false, StatsAndAchievements.GetAchievement("RECRUIT_ALL", StatsAndAchievements.allUnitsMask));
							}
						}
						constructedUnit = null;
						buildQueue.RemoveAt (0);
						HandleFirstBuildQueueEntry ();
					}
				}
			}
		} else {
			housing = true;
		}
	}

	/// <summary>
	/// Gathers every city of the given sorcerers, sorts by tile distance from this city and returns
	/// the closest, or null when there are none. The city itself is returned if its own lord is in
	/// the list, since its distance is zero.
	/// </summary>
	public WFCity FindNearestCity (List<WorldSorcererLord> sorcerers)
	{
		List<WFCity> cities = new List<WFCity> ();
		foreach (WorldSorcererLord s in sorcerers) {
			cities.AddRange (s.cities);
		}
		cities = cities.OrderBy (c => WorldTileData.Distance (tile, c.tile)).ToList ();
		if (cities.Count > 0) {
			return cities [0];
		}
		return null;
	}
	
	public override void Interact ()
	{
		if (lordsWithScrying.Contains (WorldTurnManager.currentFaction as WorldSorcererLord)) {
			
			Singleton<WorldFeaturesManager>.Me.ShowCityScreen (this);
		} else if (((WorldTurnManager.currentFaction as WorldSorcererLord) == CapturedBy)) {
					
			Singleton<WorldFeaturesManager>.Me.ShowCityScreen (this);
		}
		
	}

	public override void OnTurnStart ()
	{

	}
	
	public string debugInfo = string.Empty;
	
	public void GetCityInfo ()
	{
		debugInfo = string.Empty;
	}


	/// <summary>
	/// Merges into the first stored entry of the same tile type by adding food, gold, production,
	/// max population and power. Otherwise it stores the passed object itself, so later merges
	/// change the caller's instance.
	/// </summary>
	public void AddCustomTileInfo (WorldTileCustomInfo wtci)
	{
		List<WorldTileCustomInfo> customInfo = extraTileBonuses.Where (a => a.type == wtci.type).ToList ();
		if (customInfo.Any ()) {
			customInfo [0].foodBonus += wtci.foodBonus;
			customInfo [0].goldBonus += wtci.goldBonus;
			customInfo [0].productionBonus += wtci.productionBonus;
			customInfo [0].maxPopulation += wtci.maxPopulation;
			customInfo [0].powerBonus += wtci.powerBonus;
		} else {
			extraTileBonuses.Add (wtci);
		}
	}

	/// <summary>
	/// Subtracts the same five values from the first matching entry; the entry stays in the list
	/// even at zero, and nothing happens when no entry matches.
	/// </summary>
	public void RemoveCustomTileInfo (WorldTileCustomInfo wtci)
	{
		List<WorldTileCustomInfo> customInfo = extraTileBonuses.Where (a => a.type == wtci.type).ToList ();
		if (customInfo.Any ()) {
			customInfo [0].foodBonus -= wtci.foodBonus;
			customInfo [0].goldBonus -= wtci.goldBonus;
			customInfo [0].productionBonus -= wtci.productionBonus;
			customInfo [0].maxPopulation -= wtci.maxPopulation;
			customInfo [0].powerBonus -= wtci.powerBonus;
		}
	}

	public void ChangeName (string newName)
	{
		name = newName;
		cityHUD.Init ();
	}

	/// <summary>
	/// Hides the unrest bar for UNHALLOWED cities and the population block for non-player owners.
	/// The label shows raw population and signed growth.
	/// </summary>
	public void RefreshCityHUD ()
	{
		if (cityHUD == null) {
			return;
		}
		cityHUD.unrestBar.enabled = !(race == FactionRace.UNHALLOWED);
		cityHUD.unrestBG.enabled = !(race == FactionRace.UNHALLOWED);
		cityHUD.unrestFrame.enabled = !(race == FactionRace.UNHALLOWED);
		cityHUD.popObject.SetActive (CapturedBy.isControledByPlayer);
		cityHUD.populationGrowthLabel.text = currentPopulation + "(" + Utils.SignAndRoundedValue (populationGrowth)+ ")";
		cityHUD.FillUnrest (Unrest);
	}

	/// <summary>
	/// Lets each effect of each active spell apply its bonus to this city through
	/// CityResourceBonus.
	/// </summary>
	public void GetFlatBonusesFromSpells() {
		for (int i = 0; i < activeSpells.Count; i++) {
			for (int j = 0; j < activeSpells[i].effects.Count; j++) {
				activeSpells[i].effects[j].CityResourceBonus(this);
			}
		}
	}

	public StrategicSpell goldSpell;
	public StrategicSpell productionSpell;
	public StrategicSpell neSpell;
	public StrategicSpell researchSpell;
	public StrategicSpell religiousSpell;
	public StrategicSpell resourceSpell;
	public StrategicSpell populationSpell;
	public float waterHeightModifier;
	
	
	public float goldEffectiveness;
	public float productionEffectiveness;
	public float neEffectiveness;
	public float populationEffectiveness;
	public float researchEffectiveness;
	public float religiousEffectiveness;
	public float resourceEffectiveness;
	
	public float maxSpellGold;
	public float maxSpellProduction;
	public float maxSpellNE;
	public float maxSpellPopulation;
	public float maxSpellResearch;
	public float maxSpellReligious;
	public float maxSpellResource;

	/// <summary>
	/// Fills the per-area usefulness values: gold without flat spell gold, production and NE
	/// without their spell-multiplier share, the sum of RELIGIOUS_USABILITY values, and the default
	/// usability of unblocked resources on usable tiles. It reads the *FromCity totals, so
	/// CheckResources must have run.
	/// </summary>
	public void RefreshCityEffectiveness ()
	{
		goldEffectiveness = goldFromCity - goldIncomeFromSpells;
		productionEffectiveness = productionFromCity - productionMultiplierSpells * productionBaseIncome;
		neEffectiveness = neFromCity - neMultiplierSpells * neBaseIncome;
		populationEffectiveness = populationGrowth;
		researchEffectiveness = researchFromCity;

		religiousEffectiveness = 0;
		for (int i = 0; i < buildingAbilities [(int)WFCityBuildingAbilityType.RELIGIOUS_USABILITY].Count; i++) {
			ability = buildingAbilities [(int)WFCityBuildingAbilityType.RELIGIOUS_USABILITY] [i];
			religiousEffectiveness += ability.intValues [0];
		}

		resourceEffectiveness = 0;
		foreach (WorldTileData t in _AdjacentTileListUsable) {
			if (!t.blockedResource && t.resource != WorldTileResources.NONE) {
				WorldResourceDefaultInfo info = Constants.GetResourceDefaultInfo (t.resource);
				resourceEffectiveness += info.usability;
			}
		}
	}

	/// <summary>
	/// Rebuilds the city's visible objects. It uses the race's model set, falling back to HIGH_MEN,
	/// adds a tower for capitals, a model for the growth level, a palisade or wall for WallLevel 0
	/// or above, and a range ring. Each object is then fitted to the terrain and hidden from other
	/// players by fog state.
	/// </summary>
	public void SpawnCityGOS (bool refreshEverything = true)
	{
		clc = Singleton<WorldFeaturesManager>.Me.cityObjects.Find (a => a.race == race);
		if (clc == null) {
			clc = Singleton<WorldFeaturesManager>.Me.cityObjects.Find (a => a.race == FactionRace.HIGH_MEN);
		}
		if (refreshEverything) {
			RefreshTexture ();
			DisableTrees ();
			Utils.DestroyChildrenImmidiate (displayParent);
		}
		List<GameObject> objects = new List<GameObject> ();
		if (mainCityGO != null) {
			Destroy (mainCityGO);
		}
		if (wallGO != null) {
			Destroy (wallGO);
		}
		if (IsCapital) {
			GameObject go = (GameObject)Instantiate (clc.tower);
			towerGO = go;
			objects.Add (go);
		}
		// Recording the level here keeps UpdateCityLevel from respawning the same model.
		lastGrowthLevel = GrowthLevel;
		switch (lastGrowthLevel) {
		case 1:
			mainCityGO = (GameObject)Instantiate (clc.level1); 
			break;
		case 2:
			mainCityGO = (GameObject)Instantiate (clc.level2); 
			break;
		case 3:
			mainCityGO = (GameObject)Instantiate (clc.level3); 
			break;
		}
		tile.IsRoad = true;
		if (refreshEverything) {
			WorldGlobal.mapCreator.RefreshTileRoad (tile);
		}
		objects.Add (mainCityGO);
		lastWallsLevel = WallLevel;
		if (WallLevel == 0) {
			wallGO = (GameObject)Instantiate (clc.palisade);
			objects.Add (wallGO);
		} else if (WallLevel >= 1) {
				wallGO = (GameObject)Instantiate (clc.wall);
			objects.Add (wallGO);
		}
		if (cityRange != null) {
			Destroy (cityRange);
		}
		// Range 2 uses the regular ring and anything larger the extended one; a smaller range
		// shows none.
		if (influenceRange == 2) {
			cityRange = (GameObject)Instantiate (Singleton<WorldFeaturesManager>.Me.rangeRegular.gameObject);
		} else if (influenceRange > 2) {
			cityRange = (GameObject)Instantiate (Singleton<WorldFeaturesManager>.Me.rangeExtended.gameObject);
		}
		if (cityRange != null) {
			if (CapturedBy != null) {
				cityRange.GetComponent<CityRangeAnimation> ().SetColor (CapturedBy.factionColor);
			}
			cityRange.transform.parent = displayParent;
			cityRange.transform.localPosition = Vector3.zero;
			cityRange.transform.gameObject.SetActive (true);
			float rangeY = GetCityOnTileHeight (cityRange.transform.localPosition, true);
			cityRange.transform.localPosition = new Vector3 (cityRange.transform.localPosition.x, rangeY, cityRange.transform.localPosition.z);
			// A height of -5 or lower means no usable ground was found, so the object is hidden.
			if (cityRange.transform.localPosition.y <= -5) {
				cityRange.transform.gameObject.SetActive (false);
			}
		}
		foreach (GameObject obj in objects) {
			AdjustCityGOsHeights (obj);
		}
		SetRenderers ();
		// For other factions, an unexplored tile hides the city fully and an explored but unseen
		// tile shows it grayed out.
		if (CapturedBy != WorldGlobal.currentPlayerFaction) {
			if (!tile.IsExploredByCurrentPlayer) {
				SetExplored (false);
			} else if (!tile.IsVisibleByCurrentPlayer) {
				SetVisible (false);
			}
		}

	}

	public bool isFort;
	public RaceParams raceParams;

	public bool checkedRace;
	public FactionRace lastCheckedRace;


	/// <summary>
	/// Paints the city tile and its eight neighbours with the race's city texture, except coast
	/// tiles, and refreshes their info textures. The patches are rebuilt only when recreate is set.
	/// </summary>
	[ContextMenu("refresh teture")]
	public void RefreshTexture (bool recreate = false)
	{
		foreach (WorldTileData t in tile.Neighbours8) {
			if (!t.IsCoast) {
				t.textureNumber = tile.plane.generatorInfo.cityTextures [(int)race];
			}
			WorldGlobal.mapCreator.RefreshInfoTexturesForTile(t, true);
		}
		if (!tile.IsCoast) {
			tile.textureNumber = tile.plane.generatorInfo.cityTextures [(int)race];
		}
		WorldGlobal.mapCreator.RefreshInfoTexturesForTile(tile);
		if (recreate) {
			WorldGlobal.mapControl.RefreshPatchesGO(true);
		}

	}

	/// <summary>
	/// Adds populationAdder thousands through the setter: the default 50 adds 50000, or 50
	/// citizens, and may change the model level.
	/// </summary>
	[ContextMenu("add population...")]
	public void CustomAddPopulation ()
	{
		CurrentPopulation += populationAdder * 1000;
	}

	/// <summary>
	/// Starts a respawn on the features manager only when the growth level has changed.
	/// </summary>
	public void UpdateCityLevel ()
	{
		if (lastGrowthLevel != GrowthLevel) {
			lastGrowthLevel = GrowthLevel;
			Singleton<WorldFeaturesManager>.Me.StartCoroutine (MainCitySpawner (lastGrowthLevel));
		}

		
	}

	/// <summary>
	/// Spawns new wall objects only when WallLevel differs from the last level spawned.
	/// </summary>
	public void UpdateCityWalls ()
	{
		if (WallLevel == lastWallsLevel) {
			return;
		}
		lastWallsLevel = WallLevel;

		Singleton<WorldFeaturesManager>.Me.StartCoroutine (WallSpawner (WallLevel));
	}
	
	[ContextMenu("respawn city")]
	public void RespawnCity ()
	{
		Singleton<WorldFeaturesManager>.Me.StartCoroutine (MainCitySpawner (3));
	}

	/// <summary>
	/// Replaces the main city model with the one for lastGrowthLevel, then fits it to the terrain
	/// and applies fog for other factions. It finishes within the first step.
	/// </summary>
	public IEnumerator MainCitySpawner (int level)
	{
		clc = Singleton<WorldFeaturesManager>.Me.cityObjects.Find (a => a.race == race);
		if (clc == null) {
			clc = Singleton<WorldFeaturesManager>.Me.cityObjects.Find (a => a.race == FactionRace.HIGH_MEN);
		}
		if (mainCityGO != null) {
			Destroy (mainCityGO);
		}

		switch (lastGrowthLevel) {
		case 1:
			mainCityGO = (GameObject)Instantiate (clc.level1); 
			break;
		case 2:
			mainCityGO = (GameObject)Instantiate (clc.level2); 
			break;
		case 3:
			mainCityGO = (GameObject)Instantiate (clc.level3); 
			break;
		}
		AdjustCityGOsHeights (mainCityGO);
		SetRenderers ();
		if (CapturedBy != WorldGlobal.currentPlayerFaction) {
			if (!tile.IsExploredByCurrentPlayer) {
				SetExplored (false);
			} else if (!tile.IsVisibleByCurrentPlayer) {
				SetVisible (false);
			}
		}
		yield break;
	}
	
	/// <summary>
	/// Replaces the wall object: -1 leaves none, 0 spawns a palisade, higher spawns a wall. It
	/// reads clc, so SpawnCityGOS or MainCitySpawner must have set it first.
	/// </summary>
	public IEnumerator WallSpawner (int level)
	{

		if (wallGO != null) {
			Destroy (wallGO);
		}
		if (level == -1) {
			yield break;
		}
		if (level == 0) {
			wallGO = (GameObject)Instantiate (clc.palisade);
		} else if (level >= 1) {
				wallGO = (GameObject)Instantiate (clc.wall);
		}
		AdjustCityGOsHeights (wallGO);
		SetRenderers ();
		if (CapturedBy != WorldGlobal.currentPlayerFaction) {
			if (!tile.IsExploredByCurrentPlayer) {
				SetExplored (false);
			} else if (!tile.IsVisibleByCurrentPlayer) {
				SetVisible (false);
			}
		}
		yield break;

	}

	/// <summary>
	/// Grays the HUD, unrest bar and range ring when hidden and uses the owner's color when shown.
	/// cityHUD must exist.
	/// </summary>
	public override void SetVisible (bool value)
	{
		base.SetVisible (value);
		cityHUD.unrestBar.spriteName = value?("unrest_fill"):("unrest_fill_gray");
		cityHUD.background.color = value?(CapturedBy.factionColor):(Color.gray);
		if (CapturedBy != null) {
			if (cityRange != null) {
				cityRange.GetComponent<CityRangeAnimation> ().SetColor (value?(CapturedBy.factionColor):(Color.gray));
			}
		}
	}

	/// <summary>
	/// Resets the height of displayParent's parent, attaches the object at the city's origin, and
	/// lifts each direct child to the terrain height under its local x and z. Children at -5 or
	/// lower are deactivated.
	/// </summary>
	public void AdjustCityGOsHeights (GameObject ob)
	{
		displayParent.transform.parent.localPosition = new Vector3 (displayParent.transform.parent.localPosition.x, 0, displayParent.transform.parent.localPosition.z);
		ob.transform.parent = displayParent;
		ob.transform.localPosition = Vector3.zero;
		float objectHeight = 0;
		foreach (Transform t in ob.transform) {
			t.gameObject.SetActive (true);
			objectHeight = GetCityOnTileHeight (t.localPosition, true);
			t.localPosition = new Vector3 (t.localPosition.x, objectHeight, t.localPosition.z);
			if (t.localPosition.y <= -5) {
				t.gameObject.SetActive (false);
			}

		}
	}

	public void DisableTrees ()
	{
		foreach (WorldTileData t in tile.Neighbours8) {
			t.treesDisabled = true;
			WorldPatchData patch = t.GetTilePatch();
			if (patch != null) {
				if (patch.patchGO != null) {
					patch.patchGO.MoveTrees (patch);
				}
			}
			foreach (WorldDetail detail in t.details) {
				detail.SetExplored (false);
				detail.canBeExplored = false;
			}
		}
		tile.treesDisabled = true;
		WorldPatchData patch2 = tile.GetTilePatch ();
		if (patch2 != null) {
			if (patch2.patchGO != null) {
				patch2.patchGO.MoveTrees (patch2);
			}
		}
		foreach (WorldDetail detail in tile.details) {
			detail.SetExplored (false);
			detail.canBeExplored = false;
		}

	}

	/// <summary>
	/// Terrain height for an offset in tile units from the city tile's center. Within ±0.5 on x and
	/// z it uses the city tile. Otherwise it picks the neighbour in that direction and shifts the
	/// offset one unit into that tile's frame, so x 0.7, z 0.2 becomes x -0.3 on the right tile.
	/// offset.y is ignored.
	/// </summary>
	public float GetCityOnTileHeight (Vector3 offset, bool forceSetColliders = true)
	{
		if (offset.x <= 0.5f && offset.x >= -0.5f
		    && offset.z <= 0.5f && offset.z >= -0.5f) {
			return tile.GetHeightIgnoreWater (offset, forceSetColliders);
		} else if (offset.x > 0.5f) {
			if (offset.z > 0.5f) {
				Vector3 newOffset = Vector3.forward + Vector3.right;
				
				newOffset.x = -(1 - offset.x);
				newOffset.z = -(1 - offset.z);
				return tile.upRight.GetHeightIgnoreWater (newOffset, forceSetColliders);
			} else if (offset.z < -0.5f) {
				Vector3 newOffset = Vector3.back + Vector3.right;
				
				newOffset.x = -(1 - offset.x);
				newOffset.z = 1 + offset.z;
				return tile.downRight.GetHeightIgnoreWater (newOffset, forceSetColliders);
			} else {
				Vector3 newOffset = Vector3.right;
				
				newOffset.x = -1 + offset.x;
				newOffset.z = offset.z;
				return tile.right.GetHeightIgnoreWater (newOffset, forceSetColliders);
			}
		} else if (offset.x < -0.5f) {
			if (offset.z > 0.5f) {
				Vector3 newOffset = Vector3.forward + Vector3.left;
				
				newOffset.x = offset.x + 1;
				newOffset.z = -(1 - offset.z);
				return tile.upLeft.GetHeightIgnoreWater (newOffset, forceSetColliders);
			} else if (offset.z < -0.5f) {
				Vector3 newOffset = Vector3.back + Vector3.left;
				
				newOffset.x = offset.x + 1;
				newOffset.z = 1 + offset.z;
				return tile.downLeft.GetHeightIgnoreWater (newOffset, forceSetColliders);
			} else {
				Vector3 newOffset = Vector3.left;
				
				newOffset.x = offset.x + 1;
				newOffset.z = offset.z;
				return tile.left.GetHeightIgnoreWater (newOffset, forceSetColliders);
			}
		} else {
			if (offset.z > 0.5f) {
				Vector3 newOffset = Vector3.forward;
				newOffset.z = -(1 - offset.z);
				newOffset.x = offset.x;
				return tile.up.GetHeightIgnoreWater (newOffset, forceSetColliders);
			} else {
				Vector3 newOffset = Vector3.back;
				newOffset.z = 1 + offset.z;
				newOffset.x = offset.x;
				return tile.down.GetHeightIgnoreWater (newOffset, forceSetColliders);
			}
		}
	}

	public float minimalDistanceToEnemyCity;

	#region WFCityBuildingAbility

	/// <summary>
	/// Rebuilds the index from scratch: one list per ability type, holding the abilities of
	/// finished buildings only. Each ability's building back-reference is set on the way. The array
	/// is sized by the enum's value count and indexed by (int)type, so the enum's values must run
	/// from 0 with no gaps.
	/// </summary>
	public void RefreshBuildingAbilities ()
	{
		buildingAbilities = new List<WFCityBuildingAbility>[Enum.GetValues (typeof(WFCityBuildingAbilityType)).Length];
		List<WFCityBuildingAbility> tAbility = new List<WFCityBuildingAbility> ();
		foreach (WFCityBuildingAbilityType abType in System.Enum.GetValues (typeof(WFCityBuildingAbilityType))) {
			tAbility = new List<WFCityBuildingAbility>();
			foreach (WFCityBuilding building in buildings) {
				if (!building.underConstruction) {
					for (int j = 0; j < building.abilities.Count; j++) {
						building.abilities[j].building = building;
					}
					tAbility.AddRange(building.abilities.Where(a=>a.type == abType));
				}
			}
			
			buildingAbilities[(int)abType] = new List<WFCityBuildingAbility>();
			buildingAbilities[(int)abType].AddRange (tAbility);
		}
	}
	
	/// <summary>
	/// Scratch slot shared by the income helpers and RefreshCityEffectiveness; each loop overwrites
	/// it.
	/// </summary>
	private WFCityBuildingAbility ability;
	
	#endregion
	public bool GetBuildingAbility (WFCityBuildingAbilityType type)
	{
		List<WFCityBuildingAbility> list;
		return GetBuildingAbility (type, out list);
	}

	/// <summary>
	/// Scans the live buildings list rather than the index, so it also works before
	/// RefreshBuildingAbilities. includeDontBuilded adds buildings still under construction. It
	/// returns whether any ability of the type was found.
	/// </summary>
	public bool GetBuildingAbility (WFCityBuildingAbilityType type, out List<WFCityBuildingAbility> abilities, bool includeDontBuilded = false)
	{
		abilities = new List<WFCityBuildingAbility> ();
		foreach (WFCityBuilding building in buildings) {
			if (!building.underConstruction || includeDontBuilded) {
				abilities.AddRange (building.abilities.Where (a => a.type == type));
			}
		}
		return abilities.Count > 0 ? true : false;
	}

	/// <summary>
	/// Template-based variant that skips templates with null ability lists.
	/// </summary>
	public static bool GetBuildingAbility (List<WFCityBuildingTemplate> buildingTemplates, WFCityBuildingAbilityType type, out List<WFCityBuildingAbility> abilities)
	{
		abilities = new List<WFCityBuildingAbility> ();
		foreach (WFCityBuildingTemplate building in buildingTemplates) {
			if (building.abilities != null) {
				abilities.AddRange (building.abilities.Where (a => a.type == type));
			}
		}
		return abilities.Count > 0 ? true : false;
	}

	public int texNumber=0;
}
