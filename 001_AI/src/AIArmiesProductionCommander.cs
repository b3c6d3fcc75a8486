/*
 * Decides, each AI turn, which armies a faction should raise, where each army should gather, and
 * which units from which cities should fill it. For a sorcerer faction, UnitsProduction first
 * forces a few instant armies. It then hands over to SorcererProductionLoop, which repeatedly asks
 * PickArmyType for a type, HireUnit for permission and PickArmyDest for a gathering city. It then
 * picks units from the candidate list that PrepareProduction builds. Neutral city factions take a
 * shorter path that queues a fixed squad template. Chosen units share an army id taken from the
 * global WorldAI.groupID counter, which is handed back whenever nothing is produced. SetForts
 * marks frontier cities, which PrepareProduction and FIELD destinations rely on.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds no state of its own; every decision reads and writes faction, city, army-manager and
/// global turn data.
/// </summary>
public class AIArmiesProductionCommander {
  /// <summary>
  /// For sorcerers, puis must already be filled (normally by PrepareProduction) because the
  /// production loop filters it directly; neutral city factions ignore it. Only sorcerers and
  /// neutral city factions produce anything here.
  /// </summary>
  public void UnitsProduction(WorldFaction faction, List<AIPickUnitInfo> puis = null) {
    bool hireEnabled = true;
    List<AIArmyType> armyTypesToAvoid = new List<AIArmyType>();
    if (faction.IsSorcerer) {
      var s = faction as WorldSorcererLord;
      // Refreshes the sorcerer's after-turn resource totals, with queued buildings counted, before
      // any production decision reads them.
      WorldGlobal.turnMenager.RefreshATSResources(s, includeBuildingQueue: true);
      var landingArmies = faction.armies.Count(a => a.AIStats.Type == AIArmyType.LANDING);
      var waitForLandingArmies = faction.armies.Count(a => a.AIStats.ContainsOrder(AIArmyOrderType.WAIT_FOR_LANDING));
      // Adds at most one landing unit per turn, and only while there are fewer than 10 landing
      // armies and fewer landing armies than armies waiting to be picked up.
      if (landingArmies < 10 && landingArmies < waitForLandingArmies && waitForLandingArmies > 0) {
        foreach (var city in faction.cities) {
          if (!city.HasSeaAccess) {
            continue;
          }
          // Tries sea-access cities in order and stops at the first one where creation succeeds;
          // each failed attempt returns the group id it reserved so ids stay contiguous.
          var createdUnit = Singleton<WorldArmyManager>.Me.CreateUnit(300, city.tile, faction, false, WorldAI.groupID++, AIArmyType.LANDING, true);
          if (createdUnit != null) {
            break;
          }
          else {
            WorldAI.groupID--;
          }
        }
      }
      if (s.cities.Count > 0) {
        // The forced productions below pass instantProduction true, so their units are created at
        // once rather than queued in cities.
        if (s.cities.Count > 1 && s.armies.Count == 0) {
          SorcererProductionLoop(s, puis, true, s.AIStats.AtWar ? AIArmyType.FIELD : AIArmyType.PATROL);
        }
        // Builders are forced while cities outnumber three times the builder armies, e.g. 7 cities
        // and 2 builder armies gives 7 > 6, so one more is raised.
        if (s.cities.Count >= 2 && s.cities.Count > Singleton<WorldArmyManager>.Me.GetAIArmiesOfTypeCount(AIArmyType.BUILDERS, faction, includeQueue: false) * 3) {
          SorcererProductionLoop(s, puis, true, AIArmyType.BUILDERS);
        }
        if (s.cities.Count <= AIConstants.CheatConsts.freeScoutCitiesCount && Singleton<WorldArmyManager>.Me.GetAIArmiesOfTypeCount(AIArmyType.SCOUT, faction, includeQueue: false) <= AIConstants.CheatConsts.freeScoutScoutCount) {
          SorcererProductionLoop(s, puis, true, AIArmyType.SCOUT);
        }
        // Forced settlers appear on every turn divisible by this period. A negative QQ_CITIES
        // slider adds the rounded product of the slider and the modifier, e.g. a product of -50
        // gives a period of 100 turns.
        int turnNeedToResupply = 150;
        if (s.AIStats.BaseSliders[AIBaseSliderType.QQ_CITIES].ClampedValue < 0) {
          turnNeedToResupply += Mathf.RoundToInt(s.AIStats.BaseSliders[AIBaseSliderType.QQ_CITIES].ClampedValue * AIConstants.CheatConsts.freeSettlerQQMod);
        }
        if (WorldTurnManager.turnCounter % turnNeedToResupply == 0) {
          SorcererProductionLoop(s, puis, true, AIArmyType.SETTLERS);
        }
        if (AIConstants.currentAILevel > 2) {
          // The average city count over all sorcerers is truncated by the int cast, e.g. 3.8
          // becomes 3, so a sorcerer with 2 cities and no settlers (queued ones included) gets
          // one.
          if (s.cities.Count < (int)WorldTurnManager.SorcerersAll.Average(sl => sl.cities.Count) && Singleton<WorldArmyManager>.Me.GetAIArmiesOfTypeCount(AIArmyType.SETTLERS, s, includeQueue: true) == 0) {
            SorcererProductionLoop(s, puis, true, AIArmyType.SETTLERS);
          }
        }
        if (Singleton<WorldArmyManager>.Me.GetAIArmiesOfTypeCount(AIArmyType.SIPHON, s, includeQueue: true) == 0) {
          List<WFNode> nodes = new List<WFNode>();
          foreach (var city in s.cities) {
            // Collects nodes without guardians within scout attack range of each city; a node near
            // two cities is added twice, which only affects the count check below.
            nodes.AddRange(Singleton<WorldFeaturesManager>.Me.GetFeaturesInRangeOfType<WFNode>(city.tile, s.AIStats.GetScoutAttackFeaturesRange()).Where(n => n.guardians == null));
          }
          if (nodes.Count > 0) {
            SorcererProductionLoop(s, puis, true, AIArmyType.SIPHON);
          }
        }
      }
      // The regular, queued production: EMPTY lets PickArmyType choose each army type, and the
      // loop keeps hiring while HireUnit allows it.
      SorcererProductionLoop(s, puis, false, AIArmyType.EMPTY);
      Logger.Log("Hire ends. Hire enabled: " + hireEnabled, WorldGlobal.ai, 1);
    }
    else if (faction.isNeutralCityFaction) {
      // The avoid list is omitted here; only the sorcerer branch of PickArmyType reads it.
      var pickedArmyType = PickArmyType((WorldFaction)faction);
      if (pickedArmyType == AIArmyType.EMPTY) {
        return;
      }
      if (HireUnit(faction, pickedArmyType)) {
        Logger.Log("... and picks army type " + pickedArmyType, WorldGlobal.ai, 1);
        var armyDest = PickArmyDest(faction, pickedArmyType).tile;
        Logger.Log("choose army dest for new army to " + armyDest, WorldGlobal.ai, 1);
        // PickArmyDest returns a city, whose tile is taken and then turned back into the city
        // feature that owns the build queue.
        var cityTileData = armyDest.worldFeature as WFCity;
        int newARmyId = WorldAI.groupID++;
        Logger.Log("New army id is:" + newARmyId, WorldGlobal.ai, 1);
        var squadInfo = AIConstants.GetNeutralCityArmySquadInfo(faction.race, pickedArmyType);
        bool produce = false;
        if (squadInfo != null) {
          // Every template of the race's squad that this city can currently build is queued once,
          // all under the same army id.
          foreach (var t in squadInfo.GetTemplates()) {
            if (cityTileData.avaliableUnits.Contains(t)) {
              var wQE = new WFCityBuildQueueEntry();
              wQE.unit = t;
              wQE.city = cityTileData;
              cityTileData.buildQueue.Add(wQE);
              // When the queue was empty before this entry, the city is told to start on its first
              // entry.
              if (cityTileData.buildQueue.Count == 1) {
                cityTileData.HandleFirstBuildQueueEntry();
              }
              wQE.AIArmyDest = armyDest;
              wQE.waitForFriends = true;
              wQE.AIID = newARmyId;
              wQE.AIArmyType = pickedArmyType;
              produce = true;
            }
          }
        }
        // When no template was available, the reserved group id is released.
        if (!produce) {
          WorldAI.groupID--;
        }
      }
      Logger.Log("Hire ends. Hire enabled: " + hireEnabled, WorldGlobal.ai, 1);
    }
  }
  /// <summary>
  /// Builds one army per pass. With instantProduction true, one army is created immediately at its
  /// destination and the loop ends. With a custom type, one pass runs. With EMPTY, passes repeat
  /// while HireUnit agrees and PickArmyType still finds a type.
  /// </summary>
  public void SorcererProductionLoop(WorldSorcererLord s, List<AIPickUnitInfo> puis, bool instantProduction, AIArmyType customType) {
    bool hireEnabled = true;
    List<AIArmyType> armyTypesToAvoid = new List<AIArmyType>();
    // The type picked here only decides whether to enter the loop; each pass picks again.
    AIArmyType pickedArmyType = customType == AIArmyType.EMPTY ? PickArmyType(s, armyTypesToAvoid) : customType;
    Logger.Log("... and picks army type " + pickedArmyType, WorldGlobal.ai, 1);
    if (pickedArmyType == AIArmyType.EMPTY) {
      Logger.Log("Hire disabled, empty army type", WorldGlobal.ai, 1);
      return;
    }
    // Operator precedence makes this instantProduction || (hireEnabled && HireUnit(...)), so
    // HireUnit is skipped entirely for instant production.
    while (instantProduction || hireEnabled && HireUnit(s, pickedArmyType)) {
      if (instantProduction) {
        Logger.Log("Instant production.", WorldGlobal.ai, 1);
      }
      if (customType != AIArmyType.EMPTY) {//если выбран кастомный тип - не повторять цикл
        hireEnabled = false;
      }
      // armyTypesToAvoid grows across passes, so a type that produced an empty army is skipped on
      // the next pick.
      pickedArmyType = customType == AIArmyType.EMPTY ? PickArmyType(s, armyTypesToAvoid) : customType;
      Logger.Log("... and picks army type " + pickedArmyType, WorldGlobal.ai, 1);
      if (pickedArmyType == AIArmyType.EMPTY) {
        Logger.Log("Hire disabled, empty army type", WorldGlobal.ai, 1);
        break;
      }
      var armyDest = PickArmyDest(s, pickedArmyType).tile;
      Logger.Log("choose army dest for new army to " + armyDest, WorldGlobal.ai, 1);
      Logger.Log("prepare hire loop", WorldGlobal.ai, 1);
      var squadInfo = AIConstants.Other.GetBaseArmySquadInfo(pickedArmyType);
      int minCount = squadInfo.GetProperMinCount();
      // Garrison size is capped by the destination city's garrison population count plus one;
      // other types use the squad's maximum.
      int maxCount = pickedArmyType == AIArmyType.GARRISON ? s.AIStats.GetGarrisonPopulationCount(armyDest.worldFeature as WFCity) + 1 : squadInfo.GetProperMaxCount();
      bool checkStrength = pickedArmyType != AIArmyType.GARRISON;
      float avgArmyStr = 1f;
      // Compares against armies of the same type owned by factions at war with s, or by all
      // opponents when at peace.
      var majorArmiesSameType = Singleton<WorldArmyManager>.Me.GetAIArmiesOfType(pickedArmyType, s.AIStats.AtWar ? s.AIStats.GetFactionsAtWar() : s.AIStats.OpponentsAll.Cast<WorldFaction>().ToList());
      // With too few such armies for a meaningful average, the target is taken from the strongest
      // other sorcerer with armies who outranks s, or else from the last other sorcerer in the
      // sorted order.
      if (majorArmiesSameType.Count < AIConstants.Other.avgArmyStrengthMinArmiesCount) {
        WorldSorcererLord strongerSorcerer;
        float maxStrength = -1f;
        float otherStrength = 0f;
        int strongerIndex = -1;
        WorldSorcererLord lastOtherSorcerer = null;
        // Sorted ascending by one strength measure, while the comparison below uses
        // GetSorcererStrength with default arguments.
        List<WorldSorcererLord> sorcerersSorted = WorldTurnManager.Sorcerers.OrderBy(ss => ss.GetSorcererStrength(WorldAI.majorArmyTypesPlusGarrison, true, false)).ToList();
        float sStrength = s.GetSorcererStrength();
        for (int i = 0; i < sorcerersSorted.Count; i++) {
          if (sorcerersSorted[i] == s) {
            continue;
          }
          lastOtherSorcerer = sorcerersSorted[i];
          if (sorcerersSorted[i].armies.Count == 0) {
            continue;
          }
          otherStrength = sorcerersSorted[i].GetSorcererStrength();
          if (otherStrength > sStrength && otherStrength > maxStrength) {
            maxStrength = otherStrength;
            strongerIndex = i;
          }
        }
        if (strongerIndex > -1) {
          strongerSorcerer = sorcerersSorted[strongerIndex];
        }
        else {
          strongerSorcerer = lastOtherSorcerer;
        }
        // That sorcerer's own army average is used only if it has enough armies; otherwise a
        // constant average from AIConstants applies.
        if (strongerSorcerer != null && strongerSorcerer.armies.Count >= AIConstants.Other.avgArmyStrengthMinArmiesCount) {
          avgArmyStr = strongerSorcerer.armies.Average(a => a.GetArmyStrength());
        }
        else {
          avgArmyStr = AIConstants.Other.GetAvgArmyStrength();
        }
      }
      else {
        avgArmyStr = majorArmiesSameType.Average(a => a.GetArmyStrength());
      }
      // The target strength for the new army is the average scaled by a per-type ratio from the AI
      // stats.
      float newArmyStr = avgArmyStr * s.AIStats.GetNewArmyRatio(pickedArmyType);
      Logger.Log("calculate new army strength: " + newArmyStr, WorldGlobal.ai, 1);
      var army = new WorldArmyData();
      WorldGlobal.turnMenager.RefreshATSResources(s, includeBuildingQueue: true);
      // Only half of each after-turn resource is budgeted for upkeep of new units; each pick
      // subtracts from these budgets.
      float freeGold = s.GoldATS * 0.5f;
      float freeFood = s.FoodATS * 0.5f;
      float freeMana = s.manaCrystalsATS * 0.5f;
      float freeNE = s.NegativeEnergyATS * 0.5f;
      Logger.Log("calculate free resources GFMNe:" + freeGold + " " + freeFood + " " + freeMana + " " + freeNE, WorldGlobal.ai, 1);
      // Candidates must share an AI unit type with the squad's available or required types, and
      // they are sorted from weakest to strongest.
      var avaliablePUIS = new List<AIPickUnitInfo>(puis.Where(p => squadInfo.availableUnitTypes.Intersect(p.template.AITypes).Any() || (squadInfo.requiredUnitTypes != null && squadInfo.requiredUnitTypes.Intersect(p.template.AITypes).Any())).OrderBy(p => p.strength));
      // A non-negative percentage drops the weakest candidates from the front; a negative one
      // drops the strongest from the back. For example, 10 candidates with -0.25 gives floor(-2.5)
      // = -3, so the 3 strongest are removed.
      int cutArmyDrop = Mathf.FloorToInt(s.AIStats.GetNewArmyDropStrengthPercentage(pickedArmyType) * avaliablePUIS.Count);
      bool isCutArmyDropFromStart = cutArmyDrop >= 0;
      cutArmyDrop = Mathf.Abs(cutArmyDrop);
      Logger.Log("select " + avaliablePUIS.Count + " units to produce", WorldGlobal.ai, 1);
      // Nothing is dropped when the cut would remove every candidate.
      if (cutArmyDrop < avaliablePUIS.Count) {
        Logger.Log("and drop " + cutArmyDrop, WorldGlobal.ai, 1);
        avaliablePUIS.RemoveRange(isCutArmyDropFromStart ? 0 : avaliablePUIS.Count - cutArmyDrop, cutArmyDrop);
      }
      var avaliablePUISOrdered = avaliablePUIS.OrderBy(p => p.GetOrderFactor(pickedArmyType, armyDest)).ToList();
      int reqCounter = 0;
      int reqCount = 0;
      int chooseRanged, chooseCaster, chooseMelee;
      // Sets how many melee, caster and ranged units the free-pick phase may take for this army
      // type.
      s.AIStats.GetNewArmyMeleeRangedRatio(pickedArmyType, out chooseMelee, out chooseCaster, out chooseRanged);
      // Reserves a new army id shared by every queue entry of this army; it is given back below if
      // the army stays empty.
      int newArmyId = WorldAI.groupID++;
      Logger.Log("New army id is:" + newArmyId, WorldGlobal.ai, 1);
      Logger.Log("Hire loop", WorldGlobal.ai, 1);
      int refreshN = 0;
      int noPick = 0;
      bool pickOne = false;
      // The outer do/while(false) runs once; breaks leave the inner loop and end the hire loop for
      // this army.
      do {
        do {
          List<AIPickUnitInfo> list;
          // Required unit types are filled first, in order, before free picks begin.
          if (squadInfo.requiredUnitTypes != null && squadInfo.requiredUnitTypes.Length > reqCounter) {
            list = new List<AIPickUnitInfo>(avaliablePUISOrdered.Where(p => p.template.AITypes.Contains(squadInfo.requiredUnitTypes[reqCounter])).OrderBy(p => p.GetOrderFactor(pickedArmyType, armyDest)));
            if (list.Count == 0) {
              Logger.Log("Refreshed required list count: 0. Skip this army.", WorldGlobal.ai, 1);
              // A required type with no candidate ends the hire loop; units already picked are
              // kept.
              break;
            }
            // Each required entry gets count[i] picks, but at least one: for count 2 the counter
            // goes 0→1, then 1→2 and advances; for count 0 the equality advances it on the first
            // pass.
            if (reqCount == squadInfo.count[reqCounter]) {//считаем сколько раз отрабатывали одни и теже требуемые юниты
              reqCount = 0;
              reqCounter++;
            }
            else {
              reqCount++;
              if (reqCount == squadInfo.count[reqCounter]) {
                reqCount = 0;
                reqCounter++;
              }
            }
            // In the required phase the first affordable candidate is taken, whatever its role.
            pickOne = true;
          }
          else {
            list = new List<AIPickUnitInfo>(avaliablePUISOrdered.Where(p => squadInfo.availableUnitTypes.Intersect(p.template.AITypes).Any()).OrderBy(p => p.GetOrderFactor(pickedArmyType, armyDest)));
            // Entering the free phase from the required phase restarts the role cycle at melee.
            if (pickOne) {
              refreshN = 0;
            }
            pickOne = false;
          }
          Logger.Log("Refreshed picks list count: " + list.Count, WorldGlobal.ai, 1);
          AIPickUnitInfo pick = null;
          foreach (var pui in list) {
            // An upkeep of zero is always affordable; otherwise it must fit the remaining
            // half-budget.
            if ((pui.template.goldUpkeepCost == 0 || pui.template.goldUpkeepCost <= freeGold) && (pui.template.foodUpkeepCost == 0 || pui.template.foodUpkeepCost <= freeFood) && (pui.template.manaUpkeepCost == 0 || pui.template.manaUpkeepCost <= freeMana) && (pui.template.neUpkeepCost == 0 || pui.template.neUpkeepCost <= freeNE)) {
              if (!pickOne) {
                // Free picks rotate by pass, by refreshN % 4: melee, caster, ranged, then a pass
                // that picks nothing. Each pass takes the best-ordered affordable unit of that
                // role while its quota lasts.
                if (refreshN % 4 == 0 && chooseMelee > 0 && pui.template.AITypes.Contains(AIUnitType.MELEE)) {
                  chooseMelee--;
                  pick = pui;
                  break;
                }
                else if (refreshN % 4 == 1 && chooseCaster > 0 && pui.template.AITypes.Contains(AIUnitType.CASTER)) {
                  chooseCaster--;
                  pick = pui;
                  break;
                }
                else if (refreshN % 4 == 2 && chooseRanged > 0 && pui.template.AITypes.Contains(AIUnitType.RANGED)) {
                  chooseRanged--;
                  pick = pui;
                  break;
                }
              }
              else {
                pick = pui;
                break;
              }
            }
            else {
              Logger.Log("Not enough resources for: " + pui.template.spriteName, WorldGlobal.ai, 1);
            }
          }
          // Counted even on passes with no pick, so the rotation moves on to the next role.
          refreshN++;
          if (pick != null) {
            Logger.Log("Picked: " + pick.template.spriteName + " at " + pick.city.tile, WorldGlobal.ai, 1);
            freeGold -= pick.template.goldUpkeepCost;
            freeFood -= pick.template.foodUpkeepCost;
            freeMana -= pick.template.manaUpkeepCost;
            freeNE -= pick.template.neUpkeepCost;
            var wQE = new WFCityBuildQueueEntry();
            wQE.unit = pick.template;
            // Instant production only collects templates; the entry is not added to any city
            // queue.
            if (!instantProduction) {
              wQE.city = pick.city;
              pick.city.buildQueue.Add(wQE);
              if (pick.city.buildQueue.Count == 1) {
                pick.city.HandleFirstBuildQueueEntry();
              }
            }
            // A fake unit is added so that army strength can be measured against the target before
            // real units exist.
            army.units.Add(Singleton<WorldArmyManager>.Me.CreateFakeUnit(pick.template, pick.city.tile, s));
            wQE.AIArmyDest = armyDest;
            wQE.waitForFriends = true;
            wQE.AIID = newArmyId;
            wQE.AIArmyType = pickedArmyType;
            noPick = 0;
          }
          else if (pickOne) {
            break;
          }
          else {
            noPick++;
            // Three passes in a row without a pick stop the loop; the idle fourth step of the
            // rotation counts toward this.
            if (noPick >= 3) {
              break;
            }
          }
          // Size and strength limits apply only after more than minCount units. For example, with
          // minCount 2 and maxCount 5, checks begin at the third unit and the army stops at 6
          // units at most.
          if (army.units.Count > minCount) {
            if (checkStrength) {
              // Garrisons skip the strength target and stop only on size.
              if (army.units.Count > maxCount || army.GetArmyStrength() >= newArmyStr) {
                break;
              }
            }
            else {
              if (army.units.Count > maxCount) {
                break;
              }
            }
          }
        }
        while (true);
      }
      while (false);
      if (instantProduction) {
        foreach (var unit in army.units) {
          // Real units are created directly at the destination under the reserved id, tagged with
          // customType.
          Singleton<WorldArmyManager>.Me.CreateUnit(unit.template.id, armyDest, s, false, newArmyId, customType, true);
        }
        hireEnabled = false;
        // Clearing both flags makes the while condition false, so instant production runs exactly
        // once.
        instantProduction = false;
      }
      Logger.Log("Hire loop ends. New army count: " + army.units.Count + " and strength: " + army.GetArmyStrength(), WorldGlobal.ai, 1);
      // An empty army releases its id. The first failure of a type adds it to the avoid list; a
      // repeated failure stops hiring altogether.
      if (army.units.Count == 0) {
        WorldAI.groupID--;
        if (!armyTypesToAvoid.Contains(pickedArmyType)) {
          armyTypesToAvoid.Add(pickedArmyType);
          Logger.Log("Hire again, army type to avoid = " + pickedArmyType.ToString(), WorldGlobal.ai, 1);
        }
        else {
          hireEnabled = false;
          Logger.Log("Hire disabled, no more types to avoid", WorldGlobal.ai, 1);
        }
      }
    }
  }
  /// <summary>
  /// Marks as forts the cities that lie closer to their nearest enemy city than the average
  /// own-to-enemy city distance. Enemies are sorcerers at war with s.
  /// </summary>
  public void SetForts(WorldSorcererLord s) {
    s.averageEnemyCityDest = 0f;
    int count = 0;
    foreach (var sAtWar in s.AIStats.GetSorcerersAtWar()) {
      foreach (var c in sAtWar.cities) {
        count++;
        foreach (var sc in s.cities) {
          // Sums the distance over every pair of an own city and an enemy city, e.g. 2 own and 3
          // enemy cities sum 6 distances.
          s.averageEnemyCityDest += WorldTileData.Distance(c.tile, sc.tile);
        }
      }
    }
    if (count != 0 && s.cities.Count != 0) {
      // Dividing by the pair count gives the mean distance; with no enemy cities it stays 0.
      s.averageEnemyCityDest /= s.cities.Count * count;
    }
    foreach (var c in s.cities) {
      var nearC = c.FindNearestCity(s.AIStats.GetSorcerersAtWar());
      if (nearC != null) {
        c.minimalDistanceToEnemyCity = WorldTileData.Distance(c.tile, nearC.tile);
      }
      else {
        // A city with no enemy city in reach gets float.MaxValue, so it can never pass the fort
        // test.
        c.minimalDistanceToEnemyCity = float.MaxValue;
      }
    }
    // Only sets the flag to true; cities not under the average keep whatever flag they already
    // had.
    s.cities.Where(c => c.minimalDistanceToEnemyCity < s.averageEnemyCityDest).ToList().ForEach(c => {
      c.isFort = true;
    });
  }
  /// <summary>
  /// Types without a case, or cases that find no city, fall through to the sorcerer's AI capital.
  /// Non-sorcerers get their first city.
  /// </summary>
  public WFCity PickArmyDest(WorldFaction faction, AIArmyType t) {
    if (faction.IsSorcerer) {
      var s = faction as WorldSorcererLord;
      switch (t) {
        case AIArmyType.FIELD: {
            // Orders forts by the strength-weighted average distance of enemy armies within field
            // range, and takes the highest.
            var forts = s.cities.Where(c => c.isFort).OrderByDescending(c => Utils.WeightedAverage(Singleton<WorldArmyManager>.Me.GetArmiesWithinRange(c.tile, s.AIStats.GetFieldDestRange(), s.AIStats.GetFactionsAtWar()), a => WorldTileData.Distance(c.tile, a.Tile), a => a.GetArmyStrength())).ToList();
            if (forts.Count == 0) {
              return s.AICapital;
            }
            return forts[0];
          }
        case AIArmyType.GARRISON: {
            // Picks the city whose garrison units heading there fall furthest below its garrison
            // population count.
            var destWithLessGarrisons = s.cities.OrderBy(c => Singleton<WorldArmyManager>.Me.GetAIUnitsWithDestOfTypeCount(c.tile, s, AIArmyType.GARRISON) - s.AIStats.GetGarrisonPopulationCount(c)).ToList();
            if (destWithLessGarrisons.Count == 0) {
              return s.AICapital;
            }
            return destWithLessGarrisons[0];
          }
        case AIArmyType.PATROL: {
            // Picks the city where own patrol strength minus roaming strength within patrol range
            // is lowest.
            var destWithFewerPatrol = s.cities.OrderBy(c => Singleton<WorldArmyManager>.Me.GetAIArmiesWithinRangeOfType(c.tile, s.AIStats.GetPatrolAttackRoamingsRange(), AIArmyType.PATROL, s).Sum(a => a.GetArmyStrength()) - Singleton<WorldArmyManager>.Me.GetArmiesWithinRange(c.tile, s.AIStats.GetPatrolAttackRoamingsRange(), WorldGlobal.roamingsFaction).Sum(a => a.GetArmyStrength())).ToList();
            if (destWithFewerPatrol.Count == 0) {
              return s.AICapital;
            }
            return destWithFewerPatrol[0];
          }
        case AIArmyType.SCOUT: {
            // Picks the city with the most unexplored tiles within a radius that the AI stats
            // choose per city.
            var destWithMostFog = s.cities.OrderByDescending(c => c.tile.NeighboursRadiusX(s.AIStats.GetScoutUnexploredTiles(c)).Count(vt => !vt.IsExploredBy(s))).ToList();
            if (destWithMostFog.Count == 0) {
              return s.AICapital;
            }
            return destWithMostFog[0];
          }
        case AIArmyType.SIEGE:
        case AIArmyType.FIELD_PLUS_SIEGE: {
          // Queued armies are counted too (true), so each new siege army goes to the next city in
          // the ordering.
          var siegesCount = Singleton<WorldArmyManager>.Me.GetAIArmiesOfTypeCount(new List<AIArmyType>() { AIArmyType.SIEGE, AIArmyType.FIELD_PLUS_SIEGE }, s, true);
          if (Singleton<WorldFeaturesManager>.Me.GetFactionsCities(s.AIStats.GetFactionsAtWar()).Count > 0) {
            // Cities are ordered from closest to farthest from their nearest enemy city. With 3
            // siege armies and 5 cities, the fourth-closest is chosen; with fewer cities than
            // armies, the closest.
            var destWithFewestArmy = s.cities.OrderBy(c => WorldTileData.Distance(Singleton<WorldFeaturesManager>.Me.GetNearestCity(c.tile, s.AIStats.GetFactionsAtWar()).tile, c.tile)).ToList();
            if (destWithFewestArmy.Count > siegesCount) {
              return destWithFewestArmy[siegesCount];
            }
            else {
              return destWithFewestArmy[0];
            }
          }
          // Without enemy cities there is nothing to besiege, so the capital is returned.
          break;
        }
        case AIArmyType.CORRUPTERS: {
            // Picks the city with the most adjacent tiles that can still be corrupted; purifiers
            // below do the same with purifiable tiles.
            var destCanBeCorrupted = s.cities.OrderByDescending(c => c.AdjacentTileList.Count(tt => tt.CanBeCorrupted)).ToList();
            if (destCanBeCorrupted.Count > 0) {
              return destCanBeCorrupted[0];
            }
            break;
          }
        case AIArmyType.PURIFIERS: {
            var destCanBePurify = s.cities.OrderByDescending(c => c.AdjacentTileList.Count(tt => tt.CanBePurify)).ToList();
            if (destCanBePurify.Count > 0) {
              return destCanBePurify[0];
            }
            break;
          }
        case AIArmyType.SIPHON: {
            // Targets the first owned node without a siphon and gathers at the city nearest to it.
            var node = s.nodes.Find(nn => !nn.SiphonBuilt);
            if (node != null) {
              var destNear = s.cities.OrderBy(c => WorldTileData.Distance(c.tile, node.tile)).ToList();
              if (destNear.Count > 0) {
                return destNear[0];
              }
            }
            break;
          }
      }
    }
    else if (faction.cities.Count > 0) {
      return faction.cities[0];
    }
    return faction.IsSorcerer ? (faction as WorldSorcererLord).AICapital : faction.cities[0];
  }
  /// <summary>
  /// Returns the first type whose need test passes, in a fixed priority order, or EMPTY. For
  /// sorcerers, armyTypesToAvoid must be non-null because it is queried directly.
  /// </summary>
  public AIArmyType PickArmyType(WorldFaction faction, List<AIArmyType> armyTypesToAvoid = null) {
    if (faction.IsSorcerer) {
      var s = faction as WorldSorcererLord;
      // At war the order is FIELD, SETTLERS, CORRUPTERS or PURIFIERS by race, GARRISON,
      // FIELD_PLUS_SIEGE, then SIEGE.
      if (s.AIStats.AtWar) {
        int armies = Singleton<WorldArmyManager>.Me.GetAIArmiesOfTypeCount(AIArmyType.FIELD, faction, true);
        int garrisons = Singleton<WorldArmyManager>.Me.GetAIArmiesOfTypeCount(AIArmyType.GARRISON, faction, true);
        if (!armyTypesToAvoid.Contains(AIArmyType.FIELD) && garrisons == 0 && armies == 0) {
          return AIArmyType.FIELD;
        }
        // Raising zero garrisons to one keeps the field ratio finite; the garrison-to-city check
        // below also sees this raised value.
        if (garrisons == 0) {
          garrisons = 1;
        }
        if (!armyTypesToAvoid.Contains(AIArmyType.FIELD) && (float)armies / (float)garrisons < s.AIStats.GetFieldArmiesRatio()) {
          return AIArmyType.FIELD;
        }
        // Settlers are wanted while average city population exceeds the AI minimum and settler
        // armies (queued included) are fewer than cities.
        if (!armyTypesToAvoid.Contains(AIArmyType.SETTLERS) && s.cities.Count > 0 && s.cities.Average(c => c.CurrentPopulation) > s.AIStats.GetMinimumAverageCitiesPopulation() && Singleton<WorldArmyManager>.Me.GetAIArmiesOfTypeCount(AIArmyType.SETTLERS, faction, true) < s.cities.Count) {
          return AIArmyType.SETTLERS;
        }
        if (s.race == FactionRace.UNHALLOWED) {
          if (!armyTypesToAvoid.Contains(AIArmyType.CORRUPTERS)) {
            int corrupters = Singleton<WorldArmyManager>.Me.GetAIArmiesOfTypeCount(AIArmyType.CORRUPTERS, faction, true);
            if (corrupters < s.cities.Count) {
              int totalCorrup = s.cities.Sum(c => c.AdjacentTileList.Count(t => t.CanBeCorrupted));
              if (corrupters > 0) {
                // More corrupters are raised while corruptible tiles per corrupter exceed the
                // ratio, e.g. 12 tiles and 2 corrupters gives 6; against a ratio of 4, one more is
                // raised.
                if ((float)totalCorrup / (float)corrupters > s.AIStats.GetCorruptersCountRatio()) {
                  return AIArmyType.CORRUPTERS;
                }
              }
              else if (totalCorrup > 0) {
                return AIArmyType.CORRUPTERS;
              }
            }
          }
        }
        else if (!armyTypesToAvoid.Contains(AIArmyType.PURIFIERS)) {
          int purifiers = Singleton<WorldArmyManager>.Me.GetAIArmiesOfTypeCount(AIArmyType.PURIFIERS, faction, true);
          if (purifiers < s.cities.Count) {
            int totalPurify = s.cities.Sum(c => c.AdjacentTileList.Count(t => t.CanBePurify));
            if (purifiers > 0) {
              if ((float)totalPurify / (float)purifiers > s.AIStats.GetPurifiersCountRatio()) {
                return AIArmyType.PURIFIERS;
              }
            }
            else if (totalPurify > 0) {
              return AIArmyType.PURIFIERS;
            }
          }
        }
        int citiesCount = s.cities.Count;
        if (citiesCount > 0 && !armyTypesToAvoid.Contains(AIArmyType.GARRISON) && (float)garrisons / (float)citiesCount < s.AIStats.GetGarrisonsCitiesRatio()) {
          return AIArmyType.GARRISON;
        }
        if (!armyTypesToAvoid.Contains(AIArmyType.FIELD_PLUS_SIEGE) && Singleton<WorldArmyManager>.Me.GetAIArmiesOfTypeCount(AIArmyType.FIELD_PLUS_SIEGE, faction, true) < s.AIStats.GetSiegeArmiesMaxCount()) {
          var sCities = new List<WFCity>();
          foreach (var sAtWar in s.AIStats.GetSorcerersAtWar()) {
            // Only enemy cities whose WallLevel is not -1 count as siege targets.
            sCities.AddRange(sAtWar.cities.Where(c => c.WallLevel != -1));
          }
          if (sCities.Count > 0) {
            return AIArmyType.FIELD_PLUS_SIEGE;
          }
        }
        if (!armyTypesToAvoid.Contains(AIArmyType.SIEGE) && Singleton<WorldArmyManager>.Me.GetAIArmiesOfTypeCount(AIArmyType.SIEGE, faction, true) < s.AIStats.GetSiegeArmiesMaxCount()) {
          var sCities = new List<WFCity>();
          foreach (var sAtWar in s.AIStats.GetSorcerersAtWar()) {
            sCities.AddRange(sAtWar.cities.Where(c => c.WallLevel != -1));
          }
          if (sCities.Count > 0) {
            return AIArmyType.SIEGE;
          }
        }
        return AIArmyType.EMPTY;
      }
      // In peace the order is GARRISON, SETTLERS, CORRUPTERS or PURIFIERS by race, PATROL relative
      // to garrisons, then SCOUT relative to all armies.
      int garrisons1 = Singleton<WorldArmyManager>.Me.GetAIArmiesOfTypeCount(AIArmyType.GARRISON, faction, true);
      int citiesCount1 = s.cities.Count;
      if (!armyTypesToAvoid.Contains(AIArmyType.GARRISON) && (float)garrisons1 / (float)citiesCount1 < s.AIStats.GetGarrisonsCitiesRatio()) {
        return AIArmyType.GARRISON;
      }
      if (!armyTypesToAvoid.Contains(AIArmyType.SETTLERS) && s.cities.Count > 0 && s.cities.Average(c => c.CurrentPopulation) > s.AIStats.GetMinimumAverageCitiesPopulation() && Singleton<WorldArmyManager>.Me.GetAIArmiesOfTypeCount(AIArmyType.SETTLERS, faction, true) < s.cities.Count) {
        return AIArmyType.SETTLERS;
      }
      if (s.race == FactionRace.UNHALLOWED) {
        if (!armyTypesToAvoid.Contains(AIArmyType.CORRUPTERS)) {
          int corrupters1 = Singleton<WorldArmyManager>.Me.GetAIArmiesOfTypeCount(AIArmyType.CORRUPTERS, faction, true);
          if (corrupters1 < s.cities.Count) {
            int totalCorrup = s.cities.Sum(c => c.AdjacentTileList.Count(t => t.CanBeCorrupted));
            if (corrupters1 > 0) {
              if ((float)totalCorrup / (float)corrupters1 > s.AIStats.GetCorruptersCountRatio()) {
                return AIArmyType.CORRUPTERS;
              }
            }
            else if (totalCorrup > 0) {
              return AIArmyType.CORRUPTERS;
            }
          }
        }
      }
      else if (!armyTypesToAvoid.Contains(AIArmyType.PURIFIERS)) {
        int purifiers = Singleton<WorldArmyManager>.Me.GetAIArmiesOfTypeCount(AIArmyType.PURIFIERS, faction, true);
        if (purifiers < s.cities.Count) {
          int totalPurify = s.cities.Sum(c => c.AdjacentTileList.Count(t => t.CanBePurify));
          if (purifiers > 0) {
            if ((float)totalPurify / (float)purifiers > s.AIStats.GetPurifiersCountRatio()) {
              return AIArmyType.PURIFIERS;
            }
          }
          else if (totalPurify > 0) {
            return AIArmyType.PURIFIERS;
          }
        }
      }
      int patrols = Singleton<WorldArmyManager>.Me.GetAIArmiesOfTypeCount(AIArmyType.PATROL, faction, true);
      if (!armyTypesToAvoid.Contains(AIArmyType.PATROL) && (float)patrols / (float)garrisons1 < s.AIStats.GetPatrolGarrisonsRatio()) {
        return AIArmyType.PATROL;
      }
      int scouts = Singleton<WorldArmyManager>.Me.GetAIArmiesOfTypeCount(AIArmyType.SCOUT, faction, true);
      if (!armyTypesToAvoid.Contains(AIArmyType.SCOUT) && (float)scouts / (float)s.armies.Count < s.AIStats.GetScoutArmiesRatio()) {
        return AIArmyType.SCOUT;
      }
      return AIArmyType.EMPTY;
    }
    else {
      // Neutral factions want one garrison per city first, a scout when they have neither
      // garrisons nor field armies, and then siege, scout or field armies in turn.
      int armies = Singleton<WorldArmyManager>.Me.GetAIArmiesOfTypeCount(AIArmyType.FIELD, faction, true);
      int scouts = Singleton<WorldArmyManager>.Me.GetAIArmiesOfTypeCount(AIArmyType.SCOUT, faction, true);
      int garrisons = Singleton<WorldArmyManager>.Me.GetAIArmiesOfTypeCount(AIArmyType.GARRISON, faction, true);
      int sieges = Singleton<WorldArmyManager>.Me.GetAIArmiesOfTypeCount(AIArmyType.FIELD_PLUS_SIEGE, faction, true);
      if (garrisons < faction.cities.Count) {
        return AIArmyType.GARRISON;
      }
      if (garrisons == 0 && armies == 0) {
        return AIArmyType.SCOUT;
      }
      if (garrisons == 0) {
        garrisons = 1;
      }
      // Siege is chosen when any sorcerer owns a walled city on the same plane as this faction's
      // first city and sieges are under a quarter of field armies.
      if (faction.cities.Count > 0 && WorldTurnManager.Sorcerers.Sum(s => s.cities.Count(c => c.WallLevel != -1 && c.tile.plane == faction.cities[0].tile.plane)) > 0 && (float)sieges / (float)armies < 0.25f) {
        return AIArmyType.FIELD_PLUS_SIEGE;
      }
      // A 60% random chance of a scout; otherwise a field army only while field armies are fewer
      // than scouts.
      if (Random.value < 0.6f) {
        return AIArmyType.SCOUT;
      }
      if (armies < scouts) {
        return AIArmyType.FIELD;
      }
      return AIArmyType.EMPTY;
    }
  }
  /// <summary>
  /// Gates each pass of the regular production loop. Sorcerers without cities never hire, and
  /// GARRISON and SETTLERS are always allowed.
  /// </summary>
  public bool HireUnit(WorldFaction faction, AIArmyType pickedArmyType) {
    if (faction.IsSorcerer) {
      WorldSorcererLord s = faction as WorldSorcererLord;
      if (s.cities.Count == 0) {
        return false;
      }
      if (pickedArmyType == AIArmyType.GARRISON || pickedArmyType == AIArmyType.SETTLERS) {
        return true;
      }
      bool result = false;
      Logger.Log("checks if hire at all..", WorldGlobal.ai, 2);
      // Find returns the weakest sorcerer, in this ordering, whose strength exceeds s's strength
      // times the ratio; any match allows hiring.
      List<WorldSorcererLord> sorcerersSorted = WorldTurnManager.Sorcerers.OrderBy(os => os.GetSorcererStrength(WorldAI.majorArmyTypes, true)).ToList();
      float sStrength = s.GetSorcererStrength();
      WorldSorcererLord strongerSorcerer = sorcerersSorted.Find(os => os != s && os.GetSorcererStrength() > sStrength * AIConstants.Other.nextSorcererStrengthRatio);
      if (strongerSorcerer != null) {
        result = true;
        Logger.Log("hires because stronger sorcerer is too strong", WorldGlobal.ai, 2);
      }
      if (!result) {
        List<WorldSorcererLord> sorcerersAtWar = s.AIStats.GetSorcerersAtWar();
        foreach (var sAtWar in sorcerersAtWar) {
          // Hiring is also allowed when s's strength divided by that of any sorcerer at war with
          // it falls below the war ratio.
          if (sStrength / sAtWar.GetSorcererStrength() < AIConstants.Other.warStrengthRatio) {
            result = true;
            Logger.Log("hires because other sorcerer at war is stronger", WorldGlobal.ai, 2);
            break;
          }
        }
      }
      if (s.cities.Count > 0 && !result) {
        // Otherwise hiring depends on units, queued ones included, per city being under the
        // configured ratio.
        result = (float)s.UnitsCountWithQueue / (float)s.cities.Count < AIConstants.Other.unitsCitiesRatio;
        if (result) {
          Logger.Log("hires because has less units than cities", WorldGlobal.ai, 2);
        }
      }
      // The TBUP check can force hiring regardless of the earlier checks, on the first TBUP turn
      // and on turns divisible by the repeat interval.
      if (WorldTurnManager.turnCounter >= AIConstants.Other.tBUPFirstTurn) {
        if (WorldTurnManager.turnCounter == AIConstants.Other.tBUPFirstTurn || WorldTurnManager.turnCounter % AIConstants.Other.tBUPNextTurn == 0) {
          if (s.UnitsCountWithQueue < s.AIStats.GetTBUPUnitsCountBias() && Random.value < s.AIStats.GetTBUPChance()) {
            result = true;
            Logger.Log("hires because TBUP is OK", WorldGlobal.ai, 2);
          }
        }
      }
      if (!result) {
        Logger.Log("... and don't.", WorldGlobal.ai, 2);
      }
      return result;
    }
    else if (faction.cities.Count > 0 && faction.UnitsCountWithQueue < Mathf.RoundToInt(faction.cities[0].currentPopulation / 600f) && Random.value < 0.5f) {
      // With more than 3 armies, hiring needs a 5% roll, and when it passes the weakest army is
      // removed before hiring.
      if (faction.armies.Count > 3) {
        if (Random.value < 0.05f) {
          var worstArmy = faction.armies.OrderBy(a => a.GetArmyStrength()).ToList()[0];
          Singleton<WorldArmyManager>.Me.RemoveArmy(worstArmy, -1, false);
        }
        else {
          return false;
        }
      }
      return true;
    }
    return false;
  }
  /// <summary>
  /// Appends, to the caller's puis list, one candidate per unit a city can build, with the city and
  /// the strength of a fake unit of that template. Fort cities are used first.
  /// </summary>
  public void PrepareProduction(WorldSorcererLord s, List<AIPickUnitInfo> puis) {
    for (int c = 0; c < s.cities.Count; c++) {
      if (s.cities[c].isFort) {
        s.cities[c].RefreshAvaliableUnits(true);
        foreach (var availableUnit in s.cities[c].avaliableUnits) {
          var pui = new AIPickUnitInfo();
          pui.strength = Singleton<WorldArmyManager>.Me.CreateFakeUnit(availableUnit, s.cities[c].tile, s).GetUnitStrength(false);
          pui.template = availableUnit;
          pui.city = s.cities[c];
          puis.Add(pui);
        }
      }
    }
    // All cities are used only when the fort pass produced nothing; a puis list that arrives
    // non-empty therefore skips this fallback.
    if (puis.Count == 0) {
      foreach (var c in s.cities) {
        c.RefreshAvaliableUnits(true);
        foreach (var availableUnit in c.avaliableUnits) {
          var pui = new AIPickUnitInfo();
          pui.strength = Singleton<WorldArmyManager>.Me.CreateFakeUnit(availableUnit, c.tile, s).GetUnitStrength(false);
          pui.template = availableUnit;
          pui.city = c;
          puis.Add(pui);
        }
      }
    }
  }
}
