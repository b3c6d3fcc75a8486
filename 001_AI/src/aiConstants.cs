/*
 * AI tuning data. Plain classes hold characteristic, racial, diplomacy, auto-battle and
 * cheat-level constants, and some carry small lookup helpers. AIConstants.LoadConstants takes a
 * filled instance and copies its instance fields into statics. The rest of the code then reads
 * AIConstants.Other, AIConstants.Diplomacy and the static getters, so LoadConstants must run
 * before any of them. Most lookups are linear list searches that fall back to a default when
 * nothing matches: a cost of 100, a modifier of 1, a resource cost of 0, PEACE, an empty list or
 * null.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Xml.Serialization;

public class AICharacteristicInfluence
{
    public AICharacteristic characteristic;
    public List<AICharacteristicBaseInfluence> baseInfluences;

    //  Diplomacy stuff
    //  Moderifers to History modifers
    public float hLWarDefenderMod;
    public float hLWarAttackerMod;
    public float hLWarAllianceAttackerMod;
    public float hLLostBattleMod;
    public float hLBreakeMod;
    public float hLFailureMod;
    public float hLSetTruceMod;
    public float hLSetPeaceMod;
    public float hLSetNonAggresionMod;
    public float hLSetDefAllianceMod;
    public float hLSetAllianceMod;
    public float hLExtortionMod;
    public float hLDiplomacyFailureMod;

    public float randomWarChance;
}

public class AIRacialInfluence
{
    public FactionRace firstRace;
    public FactionRace secondRace;

    public List<AIRacialDiplomacyInfluence> firstDiplomacyInfluences;
}

public class AIRelationsStateInfo
{
    public AIRelationsState state;
    /// <summary>
    /// A relation value belongs to this state when it lies in [min, max). A bound whose const flag
    /// is false is shifted by the caller's move value.
    /// </summary>
    public float min;    
    public float max;
    public bool constMin = false;
    public bool constMax = false;
}

public class AIOtherConstants
{
    /// <summary>
    /// Holds every AIArmyType value once, so the army-type helpers below do not enumerate the enum
    /// on each call.
    /// </summary>
    public List<AIArmyType> cachedArmyTypes = new List<AIArmyType>(Enum.GetValues(typeof(AIArmyType)).Cast<AIArmyType>().ToList());

    //  Slider nonsense
    public int baseSliderMin;
    public int baseSliderMax;

    public float nextSorcererStrengthRatio;
    public float warStrengthRatio;

    //  Time Stuff - TBU extorption stuff
    public int tBUPFirstTurn;
    public float tBUPBaseChance;
    public int tBUPNextTurn;
    public int tBUPUnitsCountBias;

    public float unitsCitiesRatio;
    public float goldCitiesRatio;
    public float baseAverageCitiesPopulation;
    public float garrisonCitiesRatio;

    public int siegeMaxCount;
  
    public int avgArmyStrength0;
    public int avgArmyStrength1000;
    public int avgArmyStrengthMinArmiesCount;
    
    public float patrolGarrisonRatio;
    public float scoutArmiesRatio;
    public float fieldArmiesRatio;
    public float siegeSorcerersRange;

    public float fieldDestRangePercent;
    //  Garrison
    public float garrisonPopulationCityMod;
    public float garrisonPopulationFortMod;

    //  Scout stuff 
    public float scoutUnexploredTilesRangePercent;
    
    //  Settlers
    public float corruptersCountRatio;
    public float purifiersCountRatio;

    //  Patrol
    public float patrolCityRangePercent;
    public float scoutAttackFeaturesRangePercent;
    public float patrolAttackRoamingsRangePercent;
    public float patrolAttackFeaturesRangePercent;

    public List<AIArmySquadInfo> armySquadInfos;

    public AIAutoBattleConstatns autoBattleConstants;
    public float freeItemQQCraftingFreqMin;
    public float freeItemQQCraftingFreqMax;
    public float freeItemQQCraftingEnchMin;
    public float freeItemQQCraftingEnchMax;

    public int GetAvgArmyStrength()
    {
        // Interpolates by turn over 1000 turns. With 100 and 500 at turn 250, t is 0.25, so the
        // result is 200. Mathf.Lerp clamps t, so from turn 1000 on it stays 500. The cast
        // truncates any fraction.
        return (int)Mathf.Lerp(avgArmyStrength0, avgArmyStrength1000, WorldTurnManager.turnCounter / 1000f);
    }

    public AIArmySquadInfo GetBaseArmySquadInfo(AIArmyType armyType)
    {
        // Returns null when no squad info has this army type.
        return armySquadInfos.Find(s => s.armyType == armyType);
    }

    //  Each army type that uses at least one unit type from the list
    public List<AIArmyType> GetRequiredArmyTypes(List<AIUnitType> unitTypes)
    {
        List<AIArmyType> types = new List<AIArmyType>();

        foreach (var type in cachedArmyTypes)
        {
            if (type == AIArmyType.EMPTY)
                continue;

            // Looks up through the static AIConstants.Other, which is this object only after
            // LoadConstants has stored it.
            AIArmySquadInfo ai = AIConstants.Other.GetBaseArmySquadInfo(type);
            
            // An army type counts here if at least one of its required unit types is in the given
            // list. Types with no required list are skipped.
            if (ai.requiredUnitTypes != null && ai.requiredUnitTypes.Intersect(unitTypes).Any())
                types.Add(type);
        }

        return types;
    }

    public List<AIArmyType> GetPossibleArmyTypes(List<AIUnitType> unitTypes)
    {
        List<AIArmyType> types = new List<AIArmyType>();

        foreach (var type in cachedArmyTypes)
        {
            if (type == AIArmyType.EMPTY)
                continue;
            
            // Unlike requiredUnitTypes above, availableUnitTypes is used without a null check, so
            // it must be set for every non-empty army type.
            if(AIConstants.Other.GetBaseArmySquadInfo(type).availableUnitTypes.Intersect(unitTypes).Any())
                types.Add(type);
        }

        return types;
    }
}


public class AIArmySquadInfo
{    
    public AIArmyType armyType;
    public AIUnitType[] availableUnitTypes;
    public AIUnitType[] requiredUnitTypes;

    public int[] count;
    public int meleeRatio;
    public int casterRatio;
    public int rangedRatio;
    public int minCount;
    public int maxCount;

    /// <summary>
    /// Returns the larger of minCount and the sum of count. With count {2, 3}, minCount 4 gives 5
    /// and minCount 6 gives 6.
    /// </summary>
    public int GetProperMinCount()
    {
        int c = 0;
        if (count != null)
        {
            c = count.Sum();
        }

        return minCount > c ? minCount : c;
    }
    /// <summary>
    /// Same rule with maxCount. With count {2, 3} and maxCount 4, the result is 5.
    /// </summary>
    public int GetProperMaxCount()
    {
        int c = 0;
        if (count != null)
        {
            c = count.Sum();
        }

        return maxCount > c ? maxCount : c;
    }
}

public class AINeutralCityArmySquadInfo
{
    public AIArmyType armyType;

    public FactionRace race;
    public int[] id;
    public int[] count;
    public float[] chance;

    public List<WorldUnitTemplate> GetTemplates()
    {
        List<WorldUnitTemplate> tmp = new List<WorldUnitTemplate>();
        // id, count and chance are parallel arrays, so count and chance need at least as many
        // entries as id.
        for (int i = 0; i < id.Length; i++)
        {
            for (int j = 0; j < count[i]; j++)
            {
                // Each of the count[i] copies is rolled on its own. With count 3 and chance 0.5,
                // anywhere from 0 to 3 units are added.
                if (UnityEngine.Random.value < chance[i])
                {
                    // id[i] is used directly as an index into WorldArmyManager.Me.unitsTemplate.
                    tmp.Add(WorldArmyManager.Me.unitsTemplate[id[i]]);
                } 
            }
        }

        return tmp;
    }
}


public class AIResourceCost
{
    public WorldTileResources resource;
    public int cost;
}

public class AIStateChangeCost
{
    public AIRelationsState from;
    public AIRelationsState to;
    public int A; //  cost to change dipl state from
    /// <summary>
    /// GetStateChangeCost picks A or B through its bool argument.
    /// </summary>
    public int B; //  cost to change dipl state from - DataCU.ForceDiplomacyChange == TURN_COUNT param
}

public class AIDiplomacySubjectCost
{
    public AIDiplomacySubjectType type;
    public float modifier;
}

public class AIDiplomacyCosts
{
    public List<AIStateChangeCost> stateChangeCosts;
    public List<AIDiplomacySubjectCost> subjectModifiers;
    public List<AIResourceCost> resourceCosts;

    //  recive all but me modifiers
    public int goldUpkeepTurnCount;
    public int goldAdd;

    //  recive mana modifiers
    public int manaSpellCraftTurnCount;    
    public int manaUpkeepTurnCount;

    //  cost modifiers
    public int tbHistoryDeep;

    //  diplomacy offer cost
    public int worldResSlotsCount;
    public int threatBreakTradeCost;
    public int threatBreakNonAggresionCost;
    public int threatWarCost;

    public float foodToGold;
    public float manaToGold;
    public float neToGold;
    public float spellToGold;
    public float cityToGold;

    public float map0ToGold;
    public float map1ToGold;
    public float map2ToGold;
    public float map3ToGold;

    public float unitToGold;
    public float infoToGold;

    public float cudMin;
    public float cudMax;

    //  war - peace
    public float apMin;
    public float apMax;

    //  trade - non trade
    public float tntMin;
    public float tntMax;

    //  Threat AN - war HL
    public float threatAFNMin;
    public float threatAFNMax;
    public float threatHLMin;
    public float threatHLMax;


    public float proposeGoldPercentage;
    public float proposeManaPercentage;

    public float forceGoldAndManaIncomMult;

    public float forceGoldIncomeMult;
    public float forceGoldAFNMin;
    public float forceGoldAFNMax;
    public float forceManaIncomeMult;
    public float forceManaAFNMin;
    public float forceManaAFNMax;

    public float tbMehModifier;
    public float tbBrokenFailuredPenalty;
    public float goldMehModifier;
    public float manaMehModifier;
    public float spellMehModifier;
    public float unitMehModifier;
    public float itemMehModifier;
    public float itemPercentageDrop;

    public int GetStateChangeCost(AIRelationsState from, AIRelationsState to, bool A)
    {
        // A missing from/to pair costs 100.
        var x = stateChangeCosts.Find(rr => rr.from == from && rr.to == to);
        if (x != null)
            return A ? x.A : x.B;
        else
            return 100;
    }

    public float GetSubjectTypeModifier(AIDiplomacySubjectType type)
    {
        // A subject type with no entry gets a modifier of 1.
        var x = subjectModifiers.Find(cc => cc.type == type);
        if (x != null)
            return x.modifier;
        else
            return 1f;
    }

    public int GetWorldResourceCost(WorldTileResources res)
    {
        var x = resourceCosts.Find(cc => cc.resource == res);
        // A resource with no entry costs 0.
        if (x != null)
            return x.cost;
        else
            return 0;
    }
}


public class AIDiplomacyConstants
{
    public List<AIRelationsStateInfo> relationsBaseInfo;

    //  History modifers
    public int hLWarDefenderPenalty;
    public int hLWarAttackerPenalty;
    public int hLWarAllianceAttackerPenalty;
    public int hLLostBattlePenalty;
    public int hLBreakePenalty;
    public int hLFailurePenalty;

    public int hLSetTruceBonus;
    public int hLSetPeaceBonus;
    public int hLSetNonAggresionBonus;
    public int hLSetDefAllianceBonus;
    public int hLSetAllianceBonus;
    public int hLBreakTruceBonus;
    public int hLBreakNonAggresionBonus;
    public int hLBreakDefAllianceBonus;
    public int hLBreakAllianceBonus;
    public int hLFailureTruceBonus;
    public int hLFailurePeaceBonus;
    public int hLFailureNonAggresionBonus;
    public int hLFailureDefAllianceBonus;
    public int hLFailureAllianceBonus;
    public int hLExtortionPenalty;
    public int hLDiplomacyFailurePenalty;

    //  Cooldown stuff
    public int trucePeaceWarsCount;
    public int trucePeaceTurnCheckCounter;
    public int truceNoAttackTurnCount;    
    public int peaceNoAttackTurnCount;
    public int trucePeaceHLValue;

    public int defAllianceWarsCount;
    public int allianceCEMyHLValue;
    public int allianceCEEnemyHLValue;

    public int tbTurnCountCap;

    //  Ask for
    public int askForFailTurnCount;

    //  Diplomacy Offer costs
    public int threatBreakTradeTurnCount;
    public int threatBreakNonAggresionTurnCount;
    public int threatWarTurnCount;
    
    //  Diplomacy constants
    
    public float aNMultiplier;
    public float diplomacyBaseChance;
    public float diplomacyVSMod;
    public float diplomacyCU_DMod;
    public float diplomacyHLMod;  //  AN bonus for AINeutral contact
    public float diplomacyVariation;

    public float truceAFNBaseValue;
    public float peaceAFNBaseValue;
    public float truceLossesRatio;
    public float peaceLossesRatio;

    public float defAllianceCityDistance;    

    public float hLWarAllianceInfluence;
    public float aNWarAllianceInfluence;

    public float askForBaseGoldCanGive;
    public float hlAskForEndPenalty;

    public float threatBreakTrade;
    public float threatBreakNonAggresion;
    public float threatWar;

    public AIDiplomacyCosts costs;

    public float GetAverageBaseRelationValue(AIRelationsState state, int move)
    {
        var x = relationsBaseInfo.Find(r => r.state == state);

        // A state must have an entry, because x is used without a null check. With min 10, max 30
        // and move 5, neither bound constant, the result is (15 + 35) / 2 = 25. With constMin set
        // it is (10 + 35) / 2 = 22.5.
        return ((x.constMin ? x.min : x.min + move) + (x.constMax ? x.max : x.max + move)) / 2f;
    }

    public float GetMinMaxBaseRelationValue(AIRelationsState state, int move, bool min)
    {
        var x = relationsBaseInfo.Find(r => r.state == state);

        // Returns the shifted or fixed lower bound when min is true, otherwise the upper bound.
        return min ? (x.constMin ? x.min : x.min + move) : (x.constMax ? x.max : x.max + move);
    }

    public AIRelationsState GetBaseRelationsState(float v, int move)
    {
        // Takes the first entry, in list order, whose half-open [min, max) range contains v. A
        // value equal to max falls to the next range, and a value outside every range gives PEACE.
        var x = relationsBaseInfo.Find(r => v >= (r.constMin ? r.min : r.min + move) && v < (r.constMax ? r.max : r.max + move));

        if (x != null)
            return x.state;

        return AIRelationsState.PEACE;
    }
}


public class AIAutoBattleConstatns
{
    public int wallCount;

    public int wall0HP;
    public int wall1HP;
    public int wall2HP;

    public float wallAttackerRangedPenalty;

    public int afterWallBreachedMeleeFreez;

    public float flyerMeleePenalty;
}

public class AICheatConsts
{
    public int level; //  0 - 最強; 5 - 最弱

    //  Production per turn in cities
    public float productionBoost;

    //  Production boost for AI production
    public float productionBoostMult;

    //  winFeatures Armies that are strong in othe end of array.
    public float winFeaturesBattlesCityRangePercent;

    //  turns between armies for armies DataCU.EndOfGamePerformance == yes
    public int winFeaturesBattlesTurnCount;

    //  Scout autobuild
    public int freeScoutCitiesCount;
    public int freeScoutScoutCount;

    //  turn after wgich war options should be turned on
    public int quickEndBuildTurn;

    //  MultiplierRate
    public float freeSettlerQQMod;

    public int toHitRollAdd;
    public int toSaveRollAdd;
    public float positiveEventChanceAdd;
    public float roamingAttackMod;
    public int attackRoamingAddRoll;
    public int freeItemTurnCount;

    //   ================== OTHERS ============

    public float goldIncomeMult;
    public float powerIncomeMult;
    public float foodIncomeMult;
    public float populationIncomeMult;

    public float productionIncomeMult;
    public float neIncomeMult;
    public float neutralsProductionMult;

    public float ordersRangeMult;

    public float heroFromFeatureChanceAdd;

    //   ==================== PLAYER SPECIAL PARAMS ========================
    public int tiersAdd;

    //   OTHER
    public int HLPlayerMod;
}



public class AIConstants
{
    private static List<AISorcererStatsTemplate> AITemplates;
    private static List<AICharacteristicInfluence> CharacteristicInfluences;
    private static List<AIRacialInfluence> RacialInfluences;
    private static List<WFCityProgression> CityProgressionTemplates;
    public static AIOtherConstants Other;
    public static AIDiplomacyConstants Diplomacy;
    private static List<AINeutralCityArmySquadInfo> NeutralCities;
    public static AISorcererStatsStartParams PlayerMod;
    /// <summary>
    /// Keyed by AI level. LoadConstants does not set this dictionary, so it is filled elsewhere.
    /// </summary>
    public static Dictionary<int, AICheatConsts> cheatConsts;

    public static int currentAILevel;
    public List<AISorcererStatsTemplate> aITemplates;
    public List<AICharacteristicInfluence> characteristicInfluences;
    public List<AIRacialInfluence> racialInfluences;
    public List<WFCityProgression> cityProgressionTemplates;
    public AIOtherConstants other;
    public AIDiplomacyConstants diplomacy;
    public List<AINeutralCityArmySquadInfo> neutralCities;
    public AISorcererStatsStartParams playerMod;
    public static AIConstants me = null;

    public static AICheatConsts CheatConsts
    {
        get
        {
            // The Dictionary indexer throws KeyNotFoundException when currentAILevel has no entry.
            return cheatConsts[currentAILevel];
        }
    }

    public static void LoadConstants(AIConstants constants)
    {
        // Keeps the instance as me and points each static at its list or object by reference.
        me = constants;
        AITemplates = me.aITemplates;
        CharacteristicInfluences = me.characteristicInfluences;
        RacialInfluences = me.racialInfluences;
        CityProgressionTemplates = me.cityProgressionTemplates;
        Other = me.other;
        Diplomacy = me.diplomacy;
        NeutralCities = me.neutralCities;
        PlayerMod = me.playerMod;
    }

    public static AINeutralCityArmySquadInfo GetNeutralCityArmySquadInfo(FactionRace race, AIArmyType type)
    {        
        // Falls back in order: exact race and army type, then any entry for the race, then the
        // first entry. NeutralCities must not be empty.
        var x = NeutralCities.Find(f => f.armyType == type && f.race == race);

        if(x != null)
            return x;

        var y = NeutralCities.Find(f => f.race == race);

        if (y != null)
            return y;

        return AIConstants.NeutralCities[0];
    }

    public static WFCityProgression GetCityProgression(WFCityProgressionType type)
    {
        // Only templates flagged allRaces match. Returns null if none has this progression type.
        return CityProgressionTemplates.Find(t => t.progressionType == type && t.allRaces);
    }

    public static WFCityProgression GetCityProgression(WFCityProgressionType type, FactionRace race)
    {
        return CityProgressionTemplates.Find(t => t.progressionType == type && t.race == race);
    }

    public static AIFactionStats GetAIStats(int templateID)
    {
        AIFactionStats fs = new AIFactionStats();
        // Passes whatever Find returns, which is null for an unknown templateID.
        fs.SetDataFromTemplate(AIConstants.AITemplates.Find(t => t.id == templateID));

        return fs;
    }

    public static List<AICharacteristicBaseInfluence> GetCharacteristicBaseInfluence(AICharacteristic chara)
    {
        // Returns the stored list itself, so changes to it change the shared constants. A missing
        // characteristic gets a new empty list.
        if (AIConstants.CharacteristicInfluences.Count(ch => ch.characteristic == chara) > 0)
            return AIConstants.CharacteristicInfluences.Find(ch => ch.characteristic == chara).baseInfluences;

        return new List<AICharacteristicBaseInfluence>();
    }

    public static AICharacteristicInfluence GetCharacteristicInfluence(AICharacteristic chara)
    {
        if (AIConstants.CharacteristicInfluences.Count(ch => ch.characteristic == chara) > 0)
            return AIConstants.CharacteristicInfluences.Find(ch => ch.characteristic == chara);

        // Returns null when the characteristic has no entry, unlike the list getter above.
        return null;
    }

    public static List<AIRacialDiplomacyInfluence> GetRacialDiplomacyInfluence(FactionRace first, FactionRace second)
    {
        // The race pair is ordered, so (first, second) and (second, first) are separate entries.
        if (AIConstants.RacialInfluences.Count(i => i.firstRace == first && i.secondRace == second) > 0)
            return AIConstants.RacialInfluences.Find(i => i.firstRace == first && i.secondRace == second).firstDiplomacyInfluences;

        return new List<AIRacialDiplomacyInfluence>();
    }
}
