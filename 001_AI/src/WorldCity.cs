/*
 * Defines city data: build queue entries, each naming one item to produce (a unit, a building,
 * housing or trade goods) with AI order data, progression tables, the template for a building
 * kind, building abilities, and the scene component for a placed building. WFCityBuilding fills
 * its fields from its template in ManualStart. HasAbility, OnTurnEnd and the tooltips read the
 * values it sets. At turn end a building with the corruption ability corrupts the nearest tiles
 * around its city one at a time.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// The AI fields (AIArmyDest, order, waitForFriends, AIID, AIArmyType) belong with unit entries.
/// Most properties test housing, trade goods, building, then unit, so the first flag or reference
/// set decides the result.
/// </summary>
public class WFCityBuildQueueEntry {
	public WorldUnitTemplate unit = null;
	public WFCityBuildingTemplate building = null;
	public bool housing = false;
	public bool tradeGoods = false;
	public WorldTileData AIArmyDest = null;
	public AIArmyOrderType order;
	public bool waitForFriends = false;
	public WFCity city = null;
	public int AIID = -1;
	public AIArmyType AIArmyType = global::AIArmyType.EMPTY;

	/// <summary>
	/// This property checks unit before building and ignores the housing and trade-goods flags, so
	/// those entries cost 0 only while no unit or building is set. A unit uses the city-dependent
	/// ProductionCost once the entry knows its city. A building's float cost is truncated by the
	/// cast, so 120.9 gives 120.
	/// </summary>
	public int BuildCost {
		get {
			if (unit != null) {
				if (city == null) {
					return unit.productionCost;
				}
				return unit.ProductionCost(city);
			}
			if (building != null) {
				return (int)building.productionCost;
			}
			return 0;
		}
	}

	/// <summary>
	/// A building with buildingID 7 gives "bld_7". Units use spawnId here, while LocalizedName uses
	/// id.
	/// </summary>
	public string SpriteName {
		get {
			if (housing) { return "bld_Housing"; }
			if (tradeGoods) { return "bld_TradeGoods"; }
			if (building != null) { return "bld_" + building.buildingID; }
			if (unit != null) { return "unit_" + unit.spawnId; }
			return string.Empty;
		}
	}

	public string LocalizedName {
		get {
			if (housing) { return Localization.Localize("building_Housing"); }
			if (tradeGoods) { return Localization.Localize("building_TradeGoods"); }
			if (building != null) { return Localization.Localize("building_" + building.buildingID); }
			if (unit != null) { return Localization.Localize("unit_" + unit.id); }
			return string.Empty;
		}
	}

	/// <summary>
	/// Housing and trade goods carry no upkeep. Building costs are floats truncated to int. The
	/// three upkeep properties below follow the same pattern.
	/// </summary>
	public int GoldUpkeep {
		get {
			if (housing) { return 0; }
			if (tradeGoods) { return 0; }
			if (building != null) { return (int)building.goldCost; }
			if (unit != null) { return unit.goldUpkeepCost; }
			return 0;
		}
	}

	public int ManaUpkeep {
		get {
			if (housing) { return 0; }
			if (tradeGoods) { return 0; }
			if (building != null) { return (int)building.manaCost; }
			if (unit != null) { return unit.manaUpkeepCost; }
			return 0;
		}
	}

	public int FoodUpkeep {
		get {
			if (housing) { return 0; }
			if (tradeGoods) { return 0; }
			if (building != null) { return (int)building.foodCost; }
			if (unit != null) { return unit.foodUpkeepCost; }
			return 0;
		}
	}

	public int NEUpkeep {
		get {
			if (housing) { return 0; }
			if (tradeGoods) { return 0; }
			if (building != null) { return (int)building.neCost; }
			if (unit != null) { return unit.neUpkeepCost; }
			return 0;
		}
	}

	public override string ToString() {
		if (housing) { return "Housing"; }
		if (tradeGoods) { return "TradeGoods"; }
		if (building != null) { return building.type + " " + building.buildingID + " " + building.warfareStructure; }
		if (unit != null) { return unit.spriteName + " " + AIArmyType + " " + AIID; }
		return string.Empty;
	}

	/// <summary>
	/// An entry holds only a template, so building is always reported as null.
	/// </summary>
	public void GetData(out bool housing, out bool tradeGoods, out WFCityBuildingTemplate bTemplate, out WFCityBuilding building, out WorldUnitTemplate uTemplate) {
		housing = this.housing;
		tradeGoods = this.tradeGoods;
		bTemplate = this.building;
		building = null;
		uTemplate = unit;
	}
}

public class WFCityProgressionNode {
	public int population = 0;
	public int[] buildings = null;
}

public class WFCityProgression {
	public WFCityProgressionType progressionType;
	public FactionRace race;
	public bool allRaces = false;
	public List<WFCityProgressionNode> nodes = null;
}

//=================== TEMPLATE ===================

public class WFCityBuildingTemplate {
	public int buildingID = 0;
	public int spawnId = 0;
	public int scriptID = 0;
	public int parcelNumber = 0;
	public bool needSeaAccess = false;
	public bool warfareStructure = false;
	public FactionRace race;
	public WFCityBuildingType type;
	public List<WFCityBuildingType> requiredBuildings = null;
	public float productionCost = 0 ;
	public float goldCost = 0;
	public float manaCost = 0;
	public float foodCost = 0;
	public float neCost = 0;
	public float goldIncome = 0;
	public float foodIncome = 0;
	public float powerIncome = 0;
	public float researchIncome = 0;
	public float neIncome = 0;
	public float goldBonus = 0 ;
	public float foodBonus = 0 ;
	public float powerBonus = 0;
	public float researchBonus = 0 ;
	public float productionBonus = 0;
	public float neBonus = 0;
	public float scrapValue = 0 ;
	public List<WFCityBuildingAbility> abilities = null;

	/// <summary>
	/// Excluded from the XML form, so after deserialization these keep their defaults.
	/// </summary>
	[XmlIgnore]
	public int unlockOtherBuildings = 0;
	[XmlIgnore]
	public bool unlockOtherBuildingsTmp = false;

	/// <summary>
	/// Returns the first integer of the first ADD_WALLS ability, or -1 when there is none. The
	/// abilities list must be non-null.
	/// </summary>
	public int WallLevel {
		get {
			if (abilities.Count( a => a.type == WFCityBuildingAbilityType.ADD_WALLS ) > 0) {
				WFCityBuildingAbility ab = abilities.Find( a => a.type == WFCityBuildingAbilityType.ADD_WALLS );
				return ab.intValues[0];
			}
			return -1;
		}
	}
}

public class WFCityBuildingAbility {
	public WFCityBuildingAbilityType type;
    /// <summary>
    /// Not serialized, so a deserialized ability has no building link.
    /// </summary>
    [XmlIgnore]
	public WFCityBuilding building = null;
	public int[] intValues = null;
	public float[] floatValues = null;
	public WorldTileType adjacentTile;
	public WorldTileResources adjacentResource;
}

//=================== WIDOK ===================

public class WFCityBuilding : MonoBehaviour {
	public WFCityBuildingTemplate template = null;
	public int id = 0;
	public int spawnId = 0;
	public FactionRace race;
	public WFCityBuildingType type;
	public List<WFCityBuildingType> requiredBuildings = null;
	public float productionCost = 0;
	public float goldCost = 0;
	public float manaCost = 0;
	public float foodCost = 0;
	public float neCost = 0;
	public float goldIncome = 0;
	public float foodIncome = 0;
	public float powerIncome = 0;
	public float researchIncome = 0;
	public float neIncome = 0;
	public float goldBonus = 0;
	public float foodBonus = 0;
	public float powerBonus = 0;
	public float researchBonus = 0;
	public float neBonus = 0;
	public float productionBonus = 0;
	public GameObject citySpawn = null;
	public WFCity city = null;
	public int parcelNumber = 0;
	public bool underConstruction = true;
	public List<WFCityBuildingAbility> abilities = null;
	/// <summary>
	/// Cache for EffectTooltip. An empty value means it has not been built yet.
	/// </summary>
	string effectTooltip = string.Empty;

	public bool HasAbility(WFCityBuildingAbilityType type) {
		for (int i = 0; i < abilities.Count; i++) {
			if (abilities[i].type == type) return true;
		}
		return false;
	}
		
	/// <summary>
	/// Gives the first matching ability's intValues, which can themselves be null.
	/// </summary>
	public bool HasAbility(WFCityBuildingAbilityType type, out int[] values) {
		for (int i = 0; i < abilities.Count; i++) {
			if (abilities[i].type == type) {
				values = abilities[i].intValues; 
				return true;
			}
		}
		values = null;
		return false;
	}
		
	/// <summary>
	/// Same first-match search as the int overload, returning floatValues.
	/// </summary>
	public bool HasAbility(WFCityBuildingAbilityType type, out float[] values) {
		if (abilities.Where(a => a.type == type).Count() > 0) {
			values = abilities.Where(a => a.type == type).First().floatValues;
			return true;
		}
		values = null; 
		return false;
	}

	/// <summary>
	/// Post-increment hands out the counter's current value: with the counter at 5 this building
	/// gets id 5 and the counter becomes 6. requiredBuildings and abilities are list references, so
	/// they are shared with the template and with every building made from it.
	/// </summary>
	public void ManualStart() {
		race = template.race;
		type = template.type;
		id = Singleton<WorldFeaturesManager>.Me.buildingIDCounter++;
		productionCost = template.productionCost;
		goldCost = template.goldCost;
		manaCost = template.manaCost;
		foodCost = template.foodCost;
		neCost = template.neCost;
		goldIncome = template.goldIncome;
		foodIncome = template.foodIncome;
		powerIncome = template.powerIncome;
		researchIncome = template.researchIncome;
		neIncome = template.neIncome;
		goldBonus = template.goldBonus;
		foodBonus = template.foodBonus;
		powerBonus = template.powerBonus;
		researchBonus = template.researchBonus;
		productionBonus = template.productionBonus;
		neBonus = template.neBonus;
		requiredBuildings = template.requiredBuildings;
		abilities = template.abilities;
	}

	public virtual void OnTurnStart() {
	}

	public virtual void OnTurnEnd() {
		if (HasAbility(WFCityBuildingAbilityType.SPREAD_CORRUPTION)) {
			// Picks the nearest uncorrupted tile within radius 6, so corruption grows outward from
			// the city.
			List<WorldTileData> ctds = city.tile.NeighboursRadiusX(6).Where(tt => !tt.Corrupted).OrderBy(tt => WorldTileData.Distance(city.tile, tt)).ToList();
			if (ctds.Count > 0) {
				WorldTileData ctd = ctds[0];
				// A negative cost marks a countdown that has not started. It is seeded from
				// GetCorruptionCost on first use.
				if (ctd.corruptionBuildCost < 0) {
					ctd.corruptionBuildCost = WorldTileData.GetCorruptionCost(ctd);
				}
				// A seeded cost of 5 becomes 3, then 1, then -1, so the tile turns corrupted on
				// the third turn end and its cost resets to -1.
				ctd.corruptionBuildCost -= 2;
				if (ctd.corruptionBuildCost <= 0) {
					ctd.Corrupted = true;
					ctd.corruptionBuildCost = -1;
	                // Redraws the tile's info textures and the patch objects so the change shows
	                // on the map.
	                WorldGlobal.mapCreator.RefreshInfoTexturesForTile(ctd, false);
	                WorldGlobal.mapControl.RefreshPatchesGO(false);
				}
			}
		}
	}

	//===================== TOOLTIPY =====================

	public virtual string GetTooltipText() {
		return Localization.Localize("building_" + template.buildingID + "desc");
	}

	/// <summary>
	/// Built once and cached. Later template changes are not reflected, and a result that comes out
	/// empty is rebuilt on every call.
	/// </summary>
	public string EffectTooltip() {
		if (!string.IsNullOrEmpty(effectTooltip)) {
			return effectTooltip;
		}
		string cs_buildingsColor = "[ead996]";
		string cs_buildingsColorClose = "[-]";
		string cs_unitsColor = "[ead996]";
		string cs_unitsColorClose = "[-]";
		string cs_abilitiesColor = "[ead996]";
		string cs_abilitiesColorClose = "[-]";
		StringBuilder builder = new StringBuilder();

		// Buildings of this race that list this building's type as a requirement, meaning the
		// buildings it unlocks.
		var buildingsIUnlock = WorldFeaturesManager.buildings[race].Where (kvp => kvp.Value.requiredBuildings.Contains(template.type)).Select (s => s.Value).ToList();
		if (buildingsIUnlock.Count > 0) {
			builder.Append(Localization.Localize("cs_effect_unlock_buildings"));
		}
		foreach (var b in buildingsIUnlock) {
			builder.Append(cs_buildingsColor);
			builder.Append(Localization.Localize("building_" + b.buildingID));
			builder.Append(cs_buildingsColorClose);
			// Puts commas between items and none after the last.
			if (b != buildingsIUnlock[buildingsIUnlock.Count-1]) {
				builder.Append(", ");
			}
		}

		// Only units of the template's race that require this building type are listed.
		var unitsIUnlock = Singleton<WorldArmyManager>.Me.unitsTemplate.Where (kvp => kvp.Value.race == template.race && kvp.Value.requiredBuildings.Contains(template.type)).Select (kvp => kvp.Value).ToList();
		if (unitsIUnlock.Count > 0) {
			builder.Append(Localization.Localize("cs_effect_unlock_units"));
		}
		foreach (var u in unitsIUnlock) {
			builder.Append(cs_unitsColor);
			builder.Append(Localization.Localize("unit_"+u.id));
			builder.Append(cs_unitsColorClose);
			if (u != unitsIUnlock[unitsIUnlock.Count-1]) {
				builder.Append(", ");
			}
		}

		if (template.abilities.Count > 0) {
			builder.Append(Localization.Localize("cs_effect_abilities"));
		}
		foreach (var a in template.abilities) {
			builder.Append(cs_abilitiesColor);
			// Each ability's enum name is its localization key.
			builder.Append(Localization.Localize(a.type.ToString()));
			builder.Append(cs_abilitiesColorClose);
			if (a != template.abilities[template.abilities.Count-1]) {
				builder.Append(", ");
			}
		}

		this.effectTooltip = builder.ToString();
		return effectTooltip;
	}

	/// <summary>
	/// Adds a heading only when some cost is positive, then one line per positive cost in gold,
	/// food, mana, NE order. With every cost at zero it returns an empty string.
	/// </summary>
	public string MaintenanceTooltip() {
		string retVal = string.Empty;
		if (goldCost > 0 || manaCost > 0 || neCost > 0 || foodCost > 0) {
			retVal += "\n\n" + Localization.Localize("building_maintenance");
		}
		if (goldCost > 0) {
			retVal += "\n" +  string.Format(Localization.Localize("building_maintenance_gold"), goldCost);
		}
		if (foodCost > 0) {
			retVal += "\n" +  string.Format(Localization.Localize("building_maintenance_food"), foodCost);
		}
		if (manaCost > 0) {
			retVal += "\n" +  string.Format(Localization.Localize("building_maintenance_mana"), manaCost);
		}
		if (neCost > 0) {
			retVal += "\n" +  string.Format(Localization.Localize("building_maintenance_ne"), neCost);
		}
		return retVal;
	}
}
