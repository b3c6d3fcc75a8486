using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

/// <summary>
/// Dynamic data of a unit in the world mode. Use <see cref="WorldUnitTemplate"/> as a starting point.
/// </summary>
public class WorldUnitData : ICloneable
{
    /// <summary>
    /// View range is the base distance times every multiplier, truncated, then plus every flat
    /// bonus, clamped at zero and scaled by fastMovement. Example: base 3, multiplier 1.5 gives
    /// 4.5, truncated to 4, plus bonus 2 gives 6.
    /// </summary>
    public int ViewDistance
    {
        get
        {
            float result = viewDistance;
            foreach (var multi in viewDistanceMultipliers)
            {
                result *= multi;
            }

            // The cast truncates toward zero, so fractional multiplier gains are lost before the
            // flat bonuses are added.
            int bonusResult = (int)result;
            foreach (var bonus in viewDistanceBonuses)
            {
                bonusResult += bonus;
            }

            // The clamp keeps negative bonuses from producing a negative range. fastMovement is
            // applied after the clamp, so it scales the final value.
            return Mathf.Max(0, bonusResult) * fastMovement;
        }
        set
        {
            viewDistance = value;
        }
    }
    /// <summary>
    /// How much mana/gem of this species this unit will need to upkeep.
    /// </summary>
    public int ManaUpkeepCost 
    { 
        get
        {
            // Upkeep rounds up, so any positive base cost stays at least 1 while the modifier is
            // above zero. Example: cost 3 with modifier 0.5 gives 1.5, which becomes 2.
            return Mathf.CeilToInt(manaUpkeepCost * upkeepModifier);
        }
    }
    /// <summary>
    /// How much food of this species this unit will need to upkeep.
    /// </summary>
    public int FoodUpkeepCost
    {
        get
        {
            return Mathf.CeilToInt(foodUpkeepCost * upkeepModifier);
        }
    }
    /// <summary>
    /// How much gold this species this unit will need to upkeep.
    /// </summary>
    public int GoldUpkeepCost
    {
        get
        {
            return Mathf.CeilToInt(goldUpkeepCost * upkeepModifier);
        }
    }
    /// <summary>
    /// How much ore this species this unit will need to upkeep.
    /// </summary>
    public int NEUpkeepCost
    {
        get
        {
            return Mathf.CeilToInt(neUpkeepCost * upkeepModifier);
        }
    }
    /// <summary>
    /// Does this unit have ranged ability.
    /// </summary>
    public bool HasRanged
    {
        get
        {
            return stats.HasRanged;
        }
    }
    /// <summary>
    /// Does this unit have melee ability.
    /// </summary>
    public bool HasMelee
    {
        get
        {
            return stats.HasMelee;
        }
    }
    /// <summary>
    /// Is this unit invisible.
    /// </summary>
    public bool CanBeInvisible
    {
        get
        {
            return stats.HasAbility(SpecialAbility.Invisibility);
        }
    }
    /// <summary>
    /// The amount of movement points left in this turn. Result comes from <see cref="movement"/> and <see cref="stats"/>.
    /// </summary>
    public int ModifiedMovementPoints
    {
        get
        {
            // The order matters: world-map penalties and bonuses first, then the fast-movement
            // tier, the multiplier and the flat modifier. A flat override or local flag 4 replaces
            // everything computed before it.
            int result = 0;
            
            // This starts from movement.points, which the constructor has already scaled by
            // fastMovement, not from currentMovementPoints.
            result = movement.points;
            // Plane, faction and tradewinds effects apply only outside battle, because army.Tile
            // is read here.
            if (!BattleGlobal.isBattleNow)
            {
                // Flying units lose 2 points and others lose 1 when both the plane's and the
                // faction's first flag exceed 1.
                if (army.Tile.plane.planeFlags[0] > 1 && army.faction.factionFlags[0] > 1)
                {
                    if (HasFlying)
                    {
                        result -= 2;
                    }
                    else
                    {
                        result--;
                    }
                }

                // The cast assumes every sorcerer faction is a WorldSorcererLord.
                if(army.faction.IsSorcerer && stats.type == UnitType.SHIP && (army.faction as WorldSorcererLord).flags[6] > 0)
                {
                    result *= 2;
                }

                if(WorldGlobal.flags[11] > 0 && army.Tile.IsSea)
                {
                    result += Constants.Other.eventTradewindsExtraSteps;
                }
            }

            result += stats.AbTier(SpecialAbility.FastMovement);
            // The cast truncates toward zero. Example: 5 points with a 1.5 multiplier gives 7.
            result = (int)(result * stats.movementPointsMultiplier);
            result += stats.movementPointModifier;
            // If flat values exist, the last one added wins and discards every earlier adjustment.
            if (stats.movementPointsFlatValue.Count > 0)
            {
                result = stats.movementPointsFlatValue[stats.movementPointsFlatValue.Count - 1];
            }

            // Local flag 4 forces zero movement, even over a flat override.
            if (stats.localFlags[4] > 0)
            {
                result = 0;
            }
            return result;
        }
    }

    /// <summary>
    /// The previous value of <see cref="AIID"/>.
    /// </summary>
    public int AIIDBackup
    {
        get => aIIDBackup;
        set => aIIDBackup = value;
    }

    /// <summary>
    /// Used by the AI. Setting it stores the previous value in <see cref="AIIDBackup"/>.
    /// </summary>
    public int AIID
    {
        get => aIID;
        // Each assignment shifts the old value into AIIDBackup, so only one previous value is
        // kept. Assigning the same value twice makes the backup equal to the current value.
        set
        {
            AIIDBackup = aIID;
            aIID = value;
        }
    }

    public UnitMovementInfo movement;
    public UnitSpawnInfo spawn;
    public WorldArmyData army;
    /// <summary>
    /// Unit movement in thousandths. 1000 = 1 movement point.
    /// </summary>
    public int currentMovementPoints;
    int viewDistance;
    public PlaneType originPType;
    public static int fastMovement = 1;
    /// <summary>
    /// Is this unit an abandoned unit.
    /// </summary>
    public bool escaped = false;
    /// <summary>
    /// The multiplier of upkeep cost for this unit.
    /// </summary>
    public float upkeepModifier = 1f;

    /// <summary>
    /// How much mana/gem of this species this unit will need to upkeep.
    /// </summary>
    public int manaUpkeepCost;
    /// <summary>
    /// How much food of this species this unit will need to upkeep.
    /// </summary>
    public int foodUpkeepCost;
    /// <summary>
    /// How much gold this species this unit will need to upkeep.
    /// </summary>
    public int goldUpkeepCost;
    /// <summary>
    /// How much ore this species this unit will need to upkeep.
    /// </summary>
    public int neUpkeepCost;
    public int totalUpkeep;
    /// <summary>
    /// Is this unit visible in the world mode.
    /// </summary>
    public bool hasBody;
    /// <summary>
    /// The amount of experience units will get when this unit is killed.
    /// </summary>
    public int expYield;
    /// <summary>
    /// The base cost of this unit.
    /// </summary>
    public float productionCost;
    /// <summary>
    /// The name of the sprite to be used for this unit.
    /// </summary>
    public string spriteName;
    /// <summary>
    /// The dnd stats of this unit.
    /// </summary>
    public D20Stats stats;
    /// <summary>
    /// The ID of the <see cref="WorldUnitData.template"/> with which this data was created.
    /// </summary>
    public int id;
    /// <summary>
    /// Unique ID of the <see cref="WorldUnitData.template"/> with which this data was created.
    /// </summary>
    public int spawnId;
    /// <summary>
    /// Unique ID for all units.
    /// </summary>
    public int uniqueId;
    public bool isInvisible;
    /// <summary>
    /// The list of buildings assigned to the original city of this unit.
    /// </summary>
    public List<int> buildingIDsBonuses = new List<int>();
    /// <summary>
    /// The list of resources assigned to the original city of this unit.
    /// </summary>
    public List<WorldTileResources> resourcesBonuses = new List<WorldTileResources>();
    /// <summary>
    /// A list of <see cref="Spell"/> that was casted into this unit without being permanent. By default only spells casted from hero abilities are non-permanent.
    /// </summary>
    public List<StrategicSpell> defaultStrategicSpells = new List<StrategicSpell>();
    /// <summary>
    /// Used for <see cref="Attributes.Aid"/> AI bonus.
    /// </summary>
    public List<float> viewDistanceMultipliers = new List<float>();
    /// <summary>
    /// Used for <see cref="Attributes.Scout"/> AI bonus.
    /// </summary>
    public List<int> viewDistanceBonuses = new List<int>();
    /// <summary>
    /// Shared across all instances and never reset here, so uniqueId values keep rising for the
    /// whole process.
    /// </summary>
    static int unitIdCounter;
    int aIID = -1;
    int aIIDBackup = -1;

    public WorldUnitTemplate template;

    /// <summary>
    /// Used by the AI. The destination of this unit when the army is told to move.
    /// </summary>
    public WorldTileData AIArmyDest;
    /// <summary>
    /// The type this unit will growth into when played and used to nest AI armies.
    /// </summary>
    public AIArmyType AIArmyType = global::AIArmyType.EMPTY;
    /// <summary>
    /// The type calculated by <see cref="SetAIType(bool)"/>. Used by the AI.
    /// </summary>
    public AIArmyType AIArmyTypeToChange;
    /// <summary>
    /// Is this unit the last unit to be selected and moved by AI.
    /// </summary>
    public bool lastGroupUnit;
    /// <summary>
    /// An offer made by another faction to place this unit inside the selected city deployment.
    /// </summary>
    public BCDeployTile directDeploy;
    public bool deployed = false;
    public bool removeAfterBattle;
    /// <summary>
    /// Builds a fresh unit from a template. Stats are cloned, so changes to this unit do not touch
    /// the template's battleStats.
    /// </summary>
    public WorldUnitData(WorldUnitTemplate template, int AIID = -1, AIArmyType armyType = global::AIArmyType.EMPTY)
    {
        spawn = template.spawn;
        // movement is copied by assignment, so any reference members inside it, such as the
        // walkability and tile-bonus data, may be shared with the template.
        movement = template.movement;
        // Current movement is stored in thousandths. It is taken from the template before
        // fastMovement scales movement.points, and then scaled separately on the next lines.
        currentMovementPoints = template.movement.points * 1000;
        movement.points *= fastMovement;
        currentMovementPoints *= fastMovement;
        ViewDistance = template.viewDistance;
        manaUpkeepCost = template.manaUpkeepCost;
        foodUpkeepCost = template.foodUpkeepCost;
        goldUpkeepCost = template.goldUpkeepCost;
        neUpkeepCost = template.neUpkeepCost;
        productionCost = template.productionCost;
        spriteName = template.spriteName;
        stats = template.battleStats.Clone() as D20Stats;
        stats.race = template.race;
        stats.Initialize(stats.defaultLevel, template.id, this);
        // Noble units get a fixed total upkeep of -5 instead of the summed costs. NE upkeep is
        // never part of the sum.
        if (stats.HasAbility(SpecialAbility.Noble))
        {
            totalUpkeep = -5;
        }
        else
        {
            totalUpkeep = manaUpkeepCost + foodUpkeepCost + goldUpkeepCost;
        }

        stats.name = "unit_" + template.id;
        
        id = template.id;
        
        spawnId = template.spawnId;
        // The post-increment gives each new unit the counter's current value, then advances the
        // counter.
        uniqueId = unitIdCounter++;
        expYield = template.experienceYield;
        
        isInvisible = CanBeInvisible;

        this.template = template;

        // This goes through the AIID setter, so AIIDBackup takes the previous value, which is -1
        // for a new object.
        this.AIID = AIID;
        AIArmyType = armyType;

        // An EMPTY army type is resolved from the template's AI types and stored permanently.
        if (armyType == global::AIArmyType.EMPTY)
        {
            SetAIType(true);
        }
    }

    /// <summary>
    /// Copy constructor used by Clone. The copy gets a new uniqueId, has no army, and has the
    /// default AI ids and AI army type.
    /// </summary>
    public WorldUnitData(WorldUnitData u)
    {
        spawn = u.spawn;
        // movement is assigned from the source as is, without re-applying fastMovement, which was
        // already applied when the source was built.
        movement = u.movement;
        currentMovementPoints = u.currentMovementPoints;
        viewDistance = u.viewDistance;
        manaUpkeepCost = u.manaUpkeepCost;
        foodUpkeepCost = u.foodUpkeepCost;
        goldUpkeepCost = u.goldUpkeepCost;
        neUpkeepCost = u.neUpkeepCost;
        totalUpkeep = u.totalUpkeep;
        productionCost = u.productionCost;
        spriteName = u.spriteName;

        id = u.id;
        uniqueId = unitIdCounter++;

        spawnId = u.spawnId;
        expYield = u.expYield;
        
        isInvisible = u.isInvisible;

        template = u.template;

        army = null;

        // The view-distance lists are copied, so modifiers added to the clone do not affect the
        // source.
        viewDistanceMultipliers = new List<float>(u.viewDistanceMultipliers);
        viewDistanceBonuses = new List<int>(u.viewDistanceBonuses);
        hasBody = u.hasBody;

        // Stats are cloned and re-initialized at the source's current level. Experience is
        // restored afterwards.
        stats = u.stats.Clone() as D20Stats;
        // Experience is set after Initialize so that the copied value is what remains in place.
        stats.Initialize(u.stats.level, u.template.id, this);
        stats.experience = u.stats.experience;
    }

    /// <summary>
    /// Applies bonuses from the home city's buildings and special resources to this unit's stats.
    /// The lists are stored by reference, not copied. army must be set before this is called,
    /// because army.faction is read further down. Calling it more than once stacks the bonuses
    /// again.
    /// </summary>
    public void LoadBonuses(List<int> bB, List<WorldTileResources> rB, PlaneType originPType)
    {
        buildingIDsBonuses = bB;
        resourcesBonuses = rB;
        this.originPType = originPType;

        if (bB.Count > 0)
        {
            List<WFCityBuildingTemplate> listOfBuildings = new List<WFCityBuildingTemplate>();
            foreach (int id in bB)
            {
                // Every building id is looked up. This list is passed on to
                // WFCity.GetBuildingAbility.
                listOfBuildings.Add(WorldFeaturesManager.GetBuildingTemplate(id));
            }

            if (listOfBuildings.Count > 0)
            {
                List<WFCityBuildingAbility> abilities;
                if (WFCity.GetBuildingAbility(listOfBuildings, WFCityBuildingAbilityType.AC_BONUS, out abilities))
                {
                    int ac = 0;
                    foreach (var a in abilities)
                    {
                        ac += a.intValues[0];
                    }

                    // AC bonuses from every matching building ability are added together.
                    stats.armorClassInfo.armorBonus += ac;
                }

                if (WFCity.GetBuildingAbility(listOfBuildings, WFCityBuildingAbilityType.XP_BONUS, out abilities))
                {
                    // The summed XP bonus is not applied anywhere in this method.
                    int xp = 0;
                    foreach (var a in abilities)
                    {
                        xp += a.intValues[0];
                    }
                }

                if (WFCity.GetBuildingAbility(listOfBuildings, WFCityBuildingAbilityType.HIT_DAMAGE_BONUS, out abilities))
                {
                    int dmg = 0;
                    foreach (var a in abilities)
                    {
                        dmg += a.intValues[0];
                    }

                    // Damage bonuses raise both damage and attack bonus on the active attacks and
                    // on the backup attacks, so switching attack sets keeps the bonus.
                    foreach (Attack item in stats.attacks)
                    {
                        item.damageBonus += dmg;
                        item.additionalAttackBonus += dmg;
                    }
                    // Unlike the special-materials branch below, this loop has no null check on
                    // attacksBackup.
                    foreach (Attack item in stats.attacksBackup)
                    {
                        item.damageBonus += dmg;
                        item.additionalAttackBonus += dmg;
                    }
                }

                // With special materials allowed, only the resource with the highest AC plus
                // damage sum gives its AC and damage. The extra abilities of every resource are
                // still added.
                if (WFCity.GetBuildingAbility(listOfBuildings, WFCityBuildingAbilityType.ALLOW_SPECIAL_MATERIALS, out abilities))
                {
                    List<WorldTileResources> citySpecialResources = rB;
                    if (citySpecialResources.Count > 0)
                    {
                        // Starting at -100 lets the first resource win even when its sum is
                        // negative, provided the sum is above -100.
                        int bestSum = -100;
                        int bestAC = 0;
                        int bestDmg = 0;
                        for (int i = 0; i < citySpecialResources.Count; i++)
                        {
                            WorldResourceCustomInfo info;
                            // Race- and plane-specific resource info takes priority. Otherwise the
                            // resource's default info is used.
                            if (Constants.GetResourceCustomInfo(citySpecialResources[i], template.race, originPType, out info))
                            {
                                if (info.acBonus + info.hitDamageBonus > bestSum)
                                {
                                    bestSum = info.acBonus + info.hitDamageBonus;
                                    bestAC = info.acBonus;
                                    bestDmg = info.hitDamageBonus;
                                }

                                stats.AddAbilityRange(info.extraAbility);
                            }
                            else
                            {
                                WorldResourceDefaultInfo di = Constants.GetResourceDefaultInfo(citySpecialResources[i]);
                                if (di.acBonus + di.hitDamageBonus > bestSum)
                                {
                                    bestSum = di.acBonus + di.hitDamageBonus;
                                    bestAC = di.acBonus;
                                    bestDmg = di.hitDamageBonus;
                                }

                                stats.AddAbilityRange(di.extraAbility);
                            }
                        }

                        stats.armorClassInfo.armorBonus += bestAC;

                        foreach (Attack item in stats.attacks)
                        {
                            item.damageBonus += bestDmg;
                            item.additionalAttackBonus += bestDmg;
                        }
                        if(stats.attacksBackup != null)
                        {
                            foreach (Attack item in stats.attacksBackup)
                            {
                                item.damageBonus += bestDmg;
                                item.additionalAttackBonus += bestDmg;
                            }
                        }
                    }
                }
            }
        }

        //sorcerer resource bonuses
        if (army.faction.IsSorcerer)
        {
            if (rB.Contains(WorldTileResources.ADAMANTINE) && stats.HasAbility(SpecialAbility.AdamantineBonus))
            {
                foreach (Attack item in stats.attacks)
                {
                    item.damageBonus += Constants.ResourcesConsts.adamantineDamageBonus;
                }
                foreach (Attack item in stats.attacksBackup)
                {
                    item.damageBonus += Constants.ResourcesConsts.adamantineDamageBonus;
                }
            }

            if (rB.Contains(WorldTileResources.BONEYARD) && stats.HasAbility(SpecialAbility.BoneyardBonus))
            {
                foreach (Attack item in stats.attacks.Where(at => at.attackType == AttackType.RangedMagical))
                {
                    item.damageBonus += Constants.ResourcesConsts.boneyardMagicRangedDamageBonus;
                }
                foreach (Attack item in stats.attacksBackup.Where(at => at.attackType == AttackType.RangedMagical))
                {
                    item.damageBonus += Constants.ResourcesConsts.boneyardMagicRangedDamageBonus;
                }
            }

            if (rB.Contains(WorldTileResources.ETHERIUM) && stats.HasAbility(SpecialAbility.EtheriumBonus))
            {
                stats.movementSpeed += Constants.ResourcesConsts.etheriumMovementPointsBonus;
            }

            if(rB.Contains(WorldTileResources.HEARTSTONE) && stats.HasAbility(SpecialAbility.HeartstoneBonus))
            {
                stats.SetWeaponResistance(WeaponType.Mundane, Constants.ResourcesConsts.heartstoneMundaneResistanceBonus, false);
            }

            if (rB.Contains(WorldTileResources.OBSIDIAN) && stats.HasAbility(SpecialAbility.ObsidianBonus))
            {
                foreach (Attack attack in stats.attacks)
                {
                    // This doubles the width of the critical threat range counted from 20.
                    // Example: a range of 19 (19 to 20) becomes 21 - 2*2 = 17 (17 to 20). A range
                    // of 20 gives 19.
                    attack.criticalRange = 21 - ((21 - attack.criticalRange) * 2);
                }

                foreach (Attack attack in stats.attacksBackup)
                {
                    attack.criticalRange = 21 - ((21 - attack.criticalRange) * 2);
                }
            }

            if (rB.Contains(WorldTileResources.QUICKSILVER) && stats.HasAbility(SpecialAbility.QuicksilverBonus))
            {
                IgnoreWeaponResistance iwr = new IgnoreWeaponResistance();
                iwr.attackType = Constants.ResourcesConsts.quicksilverIgnoredAttackType;
                iwr.type = Constants.ResourcesConsts.quicksilverIgnoredWeaponType;
                stats.ignoredWeaponResistances.Add(iwr);
            }
        }
    }

    public object Clone()
    {
        return new WorldUnitData(this);
    }

    /// <summary>
    /// Calcultes unit strength in one number.
    /// </summary>
    public float GetUnitStrength(bool old = false)
    {
        if (old)
        {
            // Legacy formula. It divides by upKeepSum, hitPoints and squadCount, so each of these
            // must be non-zero.
            float stSum = stats.abilityScores.charisma.bonus +
                          stats.abilityScores.constitution.bonus +
                          stats.abilityScores.dexterity.bonus +
                          stats.abilityScores.intellegence.bonus +
                          stats.abilityScores.strength.bonus +
                          stats.abilityScores.wisdom.bonus;

            float saveSum = D20Utils.GetSaveBonus(SavingThrowEnum.Fortitude, stats) +
                            D20Utils.GetSaveBonus(SavingThrowEnum.Reflex, stats) +
                            D20Utils.GetSaveBonus(SavingThrowEnum.Will, stats);
            float upKeepSum = template.goldUpkeepCost +
                              template.foodUpkeepCost +
                              template.manaUpkeepCost +
                              template.neUpkeepCost;

            return ((((stats.hitPoints / (float)template.productionCost) + ((stats.TheNehanFormula * stats.squadCount) / (stats.hitPoints * stats.squadCount)) + (stSum / 5f) + (stSum / template.productionCost) + saveSum) / stats.squadCount) * stats.level / upKeepSum) + (saveSum / 10f);
        }

        // The current formula weights ranged normal attacks by 1.25, ranged magical attacks by
        // 1.5, and flying and casting by 1.1 each. The weighted sum is squared and then divided by
        // 100. Example: a sum of 50 gives 2500 / 100 = 25.
        return Mathf.Pow((stats.hitPoints / 4f + (stats.mana / 3f) + stats.armorClassInfo.armorClass * 3f + stats.TheNehanFormulaMelee() * stats.squadCount + stats.TheNehanFormulaVariable(AttackType.RangedNormal) * stats.squadCount * 1.25f + stats.TheNehanFormulaVariable(AttackType.RangedMagical) * stats.squadCount * 1.5f + stats.savingThrows.Sum() / 2f + stats.movementSpeed) * (stats.HasAbility(SpecialAbility.Flying) ? 1.1f : 1f) * (stats.HasAbility(SpecialAbility.Caster) ? 1.1f : 1f), 2f) / 100f;
    }

    /// <summary>
    /// Used by the AI. Assigns an unit type to this unit - settler, corrupter, etc.
    /// </summary>
    /// <param name="change">
    /// If this value is true - changes the type of this unit permanently to the selected one.
    /// Does not change the type if this unit is already not an empty type (not <see cref="AIArmyType"/>).
    /// Does not change anything, if set to false.
    /// </param>
    public void SetAIType(bool change)
    {
        // The current type is carried over by default, so a type that is not EMPTY is never
        // recalculated.
        AIArmyTypeToChange = AIArmyType;
        if (AIArmyType == global::AIArmyType.EMPTY)
        {
            List<AIArmyType> required = AIConstants.Other.GetRequiredArmyTypes(template.AITypes);
            // A single required type is used directly. Otherwise the first match in the fixed
            // priority order wins: settlers, corrupters, landing, purifiers, then siege.
            if (required.Count == 1)
            {
                AIArmyTypeToChange = required[0];
            }
            else
            {
                if (required.Contains(global::AIArmyType.SETTLERS))
                {
                    AIArmyTypeToChange = global::AIArmyType.SETTLERS;
                }
                else if (required.Contains(global::AIArmyType.CORRUPTERS))
                {
                    AIArmyTypeToChange = global::AIArmyType.CORRUPTERS;
                }
                else if (required.Contains(global::AIArmyType.LANDING))
                {
                    AIArmyTypeToChange = global::AIArmyType.LANDING;
                }
                else if (required.Contains(global::AIArmyType.PURIFIERS))
                {
                    AIArmyTypeToChange = global::AIArmyType.PURIFIERS;
                }
                else if (required.Contains(global::AIArmyType.SIEGE))
                {
                    AIArmyTypeToChange = global::AIArmyType.SIEGE;
                }
                else
                {
                    List<AIArmyType> possible = AIConstants.Other.GetPossibleArmyTypes(template.AITypes);

                    // PATROL-capable units are also assigned FIELD.
                    if (possible.Contains(global::AIArmyType.FIELD) || possible.Contains(global::AIArmyType.PATROL))
                    {
                        AIArmyTypeToChange = global::AIArmyType.FIELD;
                    }
                    else
                    {
                        // Random choice among the possible types. If the list is empty, the
                        // indexing throws.
                        AIArmyTypeToChange = possible[UnityEngine.Random.Range(0, possible.Count)];
                    }
                }
            }
        }

        if (change)
        {
            AIArmyType = AIArmyTypeToChange;
        }
    }

    public override string ToString()
    {
        return spriteName;
    }

    /// <summary>
    /// Refreshes all spells in <see cref="defaultStrategicSpells"/> and remove unneded ones.
    /// </summary>
    public void RefreshActiveSpells()
    {
        // Iterating backwards keeps the indices valid while RemoveAt shifts the later elements
        // down.
        for (int i = defaultStrategicSpells.Count - 1; i >= 0; i--)
        {
            if (!defaultStrategicSpells[i].CanTarget(this, army.faction, true))
            {
                // The spell's effect is removed from the unit before the spell is dropped from the
                // list.
                defaultStrategicSpells[i].RemoveSpell(this);
                defaultStrategicSpells.RemoveAt(i);
            }
        }
    }
    /// <summary>
    /// Refreshes all spells on all wizards and adds them if they can now be targeted, and are not already.
    /// </summary>
    public void RefreshPotentialSpells()
    {
        foreach (var item in WorldTurnManager.ActiveFactions)
        {
            if (!item.IsSorcerer)
            {
                continue;
            }

            foreach (GlobalUnitEnchantmentContainer container in (item as WorldSorcererLord).globalUnitEnchantments)
            {
                if(container.spell.isGlobal)
                {
                    // Recasts only global spells the unit can now be targeted by and that do not
                    // already manage this unit, so no spell is applied twice.
                    if (container.spell.CanTarget(this, army.faction, false) && !container.managedSpells.ContainsKey(this))
                    {
                        container.Recast(this);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Can this unit be upgraded through experience.
    /// </summary>
    public bool CanLevelUp
    {
        get
        {
            // Level 20 is the hard cap for every unit.
            if (stats.level >= 20)
            {
                return false;
            }
            int level = 0;
            if (stats.IsHero)
            {
                // Heroes can gain 10 levels above their default level, other units 5. A Warlord
                // sorcerer adds 2 more, and local flag 25 adds extra levels.
                level = 10;
            }
            else
            {
                level = 5;
            }

            if (army.faction.IsSorcerer && (army.faction as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Warlord))
            {
                level += 2;
            }

            level += stats.localFlags[25];

            return stats.level < (stats.defaultLevel + level);
        }
    }

    public bool HasFlying
    {
        get
        {
            // In battle, combat flag 0 on the side in BattleGlobal.me together with faction flag 1
            // suppresses flying.
            if (BattleGlobal.isBattleNow && BattleGlobal.me != null && BattleGlobal.me.combatFlags[0] > 0 && army.faction.factionFlags[1] > 0)
            {
                return false;
            }

            // On the world map, plane flag 1 suppresses flying. This check is skipped in custom
            // battles and when the unit has no army or tile.
            if(!BattleGlobal.isCustomBattle && army != null && army.Tile != null && army.Tile.plane.planeFlags[1] > 0)
            {
                return false;
            }

            return stats.HasAbility(SpecialAbility.Flying);
        }
    }

    public bool CanHitFlyingUnits
    {
        get
        {
            // Flying, reach weapons, long reach, or any ranged or thrown attack lets the unit hit
            // flying units.
            if (HasFlying || stats.HasAbility(SpecialAbility.ReachWeapons) || stats.HasAbility(SpecialAbility.LongReach)
                || stats.HasAttacks(AttackType.RangedMagical) || stats.HasAttacks(AttackType.RangedNormal) || stats.HasAttacks(AttackType.MeleeThrown))
            {
                return true;
            }

            return false;
        }
    }
}
