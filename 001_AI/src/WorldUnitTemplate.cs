using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Static data of a world unit. Used to create <see cref="WorldUnitData"/>.
/// </summary>
public class WorldUnitTemplate
{
    /// <summary>
    /// The unique ID of the template - used to distinguish it from other templates.
    /// </summary>
    public int id;

    /// <summary>
    /// This will be used to distinguish wall replacement for sieges because multiple types can have the same template ID.
    /// </summary>
    public int spawnId;

    /// <summary>
    /// The race of this unit - do all it's stats and attributes share it, or is it a alien or monster unit.
    /// </summary>
    public FactionRace race;

    /// <summary>
    /// The dnd stats of a unit. Used in tactical combat.
    /// </summary>
    public D20Stats battleStats;

    /// <summary>
    /// The base cost of the unit.
    /// </summary>
    public int productionCost;

    /// <summary>
    /// The distance this unit can see up to a certain point, tho fog of war.
    /// </summary>
    public int viewDistance;

    /// <summary>
    /// The buildings that need to be build before this unit can be produced.
    /// </summary>
    public List<WFCityBuildingType> requiredBuildings;

    /// <summary>
    /// Movement type of the unit.
    /// </summary>
    public UnitMovementInfo movement;

    /// <summary>
    /// How much mana costs of this unit will be if produced.
    /// </summary>
    public int manaUpkeepCost;
    /// <summary>
    /// How much food costs of this unit will be if produced.
    /// </summary>
    public int foodUpkeepCost;
    /// <summary>
    /// How much gold costs of this unit will be if produced.
    /// </summary>
    public int goldUpkeepCost;
    /// <summary>
    /// How much ore costs of this unit will be if produced.
    /// </summary>
    public int neUpkeepCost;

    /// <summary>
    /// The name of the sprite to be used for this unit.
    /// </summary>
    public string spriteName;
    /// <summary>
    /// If this number is set, game will look for the sprite inside a custom atlas.
    /// Used if a mod defines a lot of new units and there is no space for them.
    /// </summary>
    public int customAtlasNumber;

    /// <summary>
    /// The amount of experience enemies will get when this unit is killed.
    /// </summary>
    public int experienceYield;

    /// <summary>
    /// The type of AI this unit might play in a non-unique way. Usually used to move between armies.
    /// </summary>
    public List<AIUnitType> AITypes;

    /// <summary>
    /// Should this unit be disabled in arena builder menu.
    /// </summary>
    public bool arenaDisable;
    /// <summary>
    /// Which DLC does this unit belong to.
    /// </summary>
    public DLCType dlc;

    /// <summary>
    /// Not Used.
    /// </summary>
    public int replacement;

    /// <summary>
    /// The visual representation of this unit in a battle.
    /// </summary>
    [XmlIgnore]
    public UnitSpawnInfo spawn;

    public WorldUnitTemplate()
    {
    }

    /// <summary>
    /// Returns the real cost to produce this unit.
    /// </summary>
    public int ProductionCost(WFCity city)
    {
        // The Expansionist discount is taken from the base cost and replaces the result rather
        // than stacking with other adjustments.
        int result = productionCost;
        if(battleStats.strategicAbilities.Contains(0) && city.CapturedBy.IsSorcerer
            && (city.CapturedBy as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Expansionist))
        {
            // Example: a cost of 100 with a 0.25 discount gives 75. The cast truncates the result.
            result = (int)(productionCost * (1f - Constants.DisciplineConsts.disciplineExpansionistDiscount));
        }

        if(city.GetBuildingAbility(WFCityBuildingAbilityType.REDUCE_UNITS_COST, out List<WFCityBuildingAbility> abs, false))
        {
            // All REDUCE_UNITS_COST fractions are summed and then subtracted at once. Example: 75
            // with 0.1 and 0.2 gives 75 - 22.5 = 52.5, which becomes 52. If the fractions add up
            // to more than 1, the cost goes negative.
            result = (int)(result - result * abs.Sum(a => a.floatValues[0]));
        }

        return result;
    }

    /// <summary>
    /// Additional information on how much does the unit cost in upkeep.
    /// </summary>
    public string UpkeepTooltip()
    {
        string result = string.Empty;
        // The header is added only when at least one upkeep cost is positive. Zero and negative
        // costs are left out of the tooltip.
        if (foodUpkeepCost > 0 || goldUpkeepCost > 0 || manaUpkeepCost > 0 || neUpkeepCost > 0)
        {
            result += "\n\n" + Localization.Localize("unit_upkeep");
        }

        if (foodUpkeepCost > 0)
        {
            result += "\n" + string.Format(Localization.Localize("building_maintenance_food"), foodUpkeepCost);
        }
        if (goldUpkeepCost > 0)
        {
            result += "\n" + string.Format(Localization.Localize("building_maintenance_gold"), goldUpkeepCost);
        }
        if (manaUpkeepCost > 0)
        {
            result += "\n" + string.Format(Localization.Localize("building_maintenance_mana"), manaUpkeepCost);
        }
        if (neUpkeepCost > 0)
        {
            result += "\n" + string.Format(Localization.Localize("building_maintenance_ne"), neUpkeepCost);
        }

        return result;
    }

    /// <summary>
    /// Used only by the database class. Do not use.
    /// </summary>
    public void Initialize(GameObject spawn)
    {
        // The template is filled in after XML deserialization, because fields missing from the XML
        // arrive as null.
        if (requiredBuildings == null)
        {
            requiredBuildings = new List<WFCityBuildingType>();
        }
        this.spawn = spawn.GetComponent<UnitSpawnInfo>();
        UnitMovementInfo defaultMovement = Constants.GetMovementInfo(movement.type, race);
        // Only missing movement data is taken from the defaults for this movement type and race,
        // so values set in the XML take priority.
        if (movement.isTileWalkable == null)
        {
            movement.isTileWalkable = defaultMovement.isTileWalkable;
        }
        if (movement.tileBonuses == null)
        {
            movement.tileBonuses = defaultMovement.tileBonuses;
        }
        // A missing sprite name falls back to "empty". All names are then lowercased so lookups
        // ignore case.
        if (string.IsNullOrEmpty(spriteName))
        {
            spriteName = "empty";
        }

        spriteName = spriteName.ToLower();
    }
}

/// <summary>
/// Used to deserialize a XML file for <see cref="Database"/>.
/// </summary>
public class WorldUnitTemplatesContainer
{
    public List<WorldUnitTemplate> unitsTemplates;

    public List<WorldUnitTemplate> wallsTemplates;

    public WorldUnitTemplatesContainer()
    {
    }
}
