/*
 * Resolves references that a save load can only settle once every faction, city, army and unit
 * exists. These cover the links between cities and the features that boost them, AI diplomacy
 * state, army order targets, node builders, howling mine ownership and pending tile changes.
 * PrepareForLoad empties every queue and sets both counters to -1, and the public lists and fields
 * are filled between that call and LoadDelayedInformation. LoadDelayedInformation is a coroutine
 * that runs the resolving steps in a fixed order and waits a frame between stages. It then
 * restores the army ID counter, the active player faction and the queued terraforming.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using Ionic.Zip;
using JsonFx.Json;
using Newtonsoft.Json;

public class DelayedLoad : SaverLoaderTemplate
{
    private SaveLoadManager slMgr;
    public List<DelayedCityLoad> citiesToLoad = new List<DelayedCityLoad>();
    public List<DelayedAILoad> aiLordsToLoad = new List<DelayedAILoad>();
    public List<DelayedNodeLoad> nodesToLoad = new List<DelayedNodeLoad>();
    public Dictionary<WFHowlingMine, List<WorldTileData>> howlingMinesToLoad = new Dictionary<WFHowlingMine, List<WorldTileData>>();
    public List<AIArmyElementalOrder> elementalOrdersToFix = new List<AIArmyElementalOrder>();
    public List<AIArmyOrder> ordersToFix = new List<AIArmyOrder>();
    public List<DelayedArmyAILoad> armiesAIsToLoad = new List<DelayedArmyAILoad>();
    public List<KeyValuePair<WorldTileData, WorldTileType>> tilesToTerraform = new List<KeyValuePair<WorldTileData, WorldTileType>>();
    /// <summary>
    /// Saved ID of the faction whose turn it is; it takes effect only if that faction is
    /// player-controlled.
    /// </summary>
    public short currentFaction;
    /// <summary>
    /// -1 means no counter was saved, so WorldArmyManager.armyIdCounter is left as it is.
    /// </summary>
    public int armyIDCounter = -1;

    public DelayedLoad(SaveLoadManager mgr)
    {
        this.slMgr = mgr;
    }

    /// <summary>
    /// Must run before each load; otherwise entries queued by an earlier load would be resolved a
    /// second time.
    /// </summary>
    public void PrepareForLoad()
    {
        this.citiesToLoad.Clear();
        this.aiLordsToLoad.Clear();
        this.nodesToLoad.Clear();
        this.howlingMinesToLoad.Clear();
        this.elementalOrdersToFix.Clear();
        this.ordersToFix.Clear();
        this.armiesAIsToLoad.Clear();
        this.tilesToTerraform.Clear();
        this.armyIDCounter = -1;
        this.currentFaction = -1;
    }

    /// <summary>
    /// The order matters: LoadAI gives each lord a new AIStats object, and
    /// EverMetSystemReInitIsDoneHere reads the player faction's AIStats, so it has to come after.
    /// Each yield return null hands control back to Unity for one frame, which spreads the work
    /// over several frames.
    /// </summary>
    public System.Collections.IEnumerator LoadDelayedInformation()
    {
        this.LoadAI();
        this.EverMetSystemReInitIsDoneHere();
        yield return null;
        this.LoadNodes();
        yield return null;
        this.LoadHowlingMines();
        yield return null;
        this.LoadArmiesAis();
        yield return null;
        // Only a saved counter of 0 or more replaces the global one.
        if (this.armyIDCounter > -1)
        {
            WorldArmyManager.armyIdCounter = this.armyIDCounter;
        }
        WorldFaction cFaction = WorldTurnManager.ActiveFactions.Find(f => f.factionID == this.currentFaction);
        // The turn passes only to a player-controlled faction; an AI faction or an ID with no
        // match keeps the current faction.
        if (cFaction != null && cFaction.isControledByPlayer)
        {
            WorldGlobal.currentPlayerFaction = cFaction as WorldSorcererLord;
            WorldTurnManager.currentFaction = cFaction;
        }
        // Queued tile type changes are applied last, in the order they were queued.
        if (this.tilesToTerraform.Count > 0)
        {
            foreach (KeyValuePair<WorldTileData, WorldTileType> tt in this.tilesToTerraform)
            {
                WorldGlobal.mapGenerator.ChangeTileType(tt.Key, tt.Value, true, false);
            }
        }
        yield break;
    }

    private void LoadAI()
    {
        // Player-controlled lords get empty AI stats with no base sliders, while AI lords get the
        // stats for their template's AIID.
        foreach (WorldSorcererLord sLord in WorldTurnManager.SorcerersAll)
        {
            if (sLord.isControledByPlayer)
            {
                sLord.AIStats = new AIFactionStats();
                sLord.AIStats.SetBaseSliders(new List<AIBaseSlider>());
                continue;
            }
            sLord.AIStats = AIConstants.GetAIStats(sLord.template.AIID);
        }
        // This second pass sets diplomacy sliders only after every lord holds its new AIStats.
        foreach (WorldSorcererLord sLord2 in WorldTurnManager.SorcerersAll)
        {
            sLord2.AIStats.SetDiplomacySliders(sLord2);
        }
        // Links each city and the features that affect it in both directions.
        foreach (DelayedCityLoad dCity in this.citiesToLoad)
        {
            if (dCity.city.affectingFeatures == null)
            {
                dCity.city.affectingFeatures = new List<CityAffectingWorldFeature>();
            }
            foreach (WorldTileData nData in dCity.cityAffectingFeatures)
            {
                dCity.city.affectingFeatures.Add(nData.worldFeature as CityAffectingWorldFeature);
                if ((nData.worldFeature as CityAffectingWorldFeature).BoostedCity != null)
                {
                    // Keeps a feature from listing the same city twice.
                    if (!(nData.worldFeature as CityAffectingWorldFeature).BoostedCity.Contains(dCity.city))
                    {
                        (nData.worldFeature as CityAffectingWorldFeature).BoostedCity.Add(dCity.city);
                    }
                }
                else
                {
                    (nData.worldFeature as CityAffectingWorldFeature).BoostedCity = new List<WFCity>();
                    (nData.worldFeature as CityAffectingWorldFeature).BoostedCity.Add(dCity.city);
                }
                // The feature takes the city's owner, so a feature affecting several cities ends
                // with the owner of the last city processed.
                nData.worldFeature.CapturedBy = dCity.city.CapturedBy;
            }
        }
        // Restores saved AI state onto the AIStats created above. The saved lists run in parallel:
        // entry i of everMets, currentStates, currentStateIds, flagRequests, diplomacySliders,
        // diplomacyHistories and turnBasedRequests all belong to the faction ID in factions[i].
        foreach (DelayedAILoad dAI in this.aiLordsToLoad)
        {
            AIFactionStats aiStats = dAI.sLord.AIStats;
            aiStats.lastCheckStrengthPosition = dAI.lastCheckStrength;
            aiStats.baseSliders = dAI.baseSliders;
            for (int i = 0; i < dAI.factions.Count; i++)
            {
                WorldSorcererLord sLord3 = WorldTurnManager.ActiveFactions.Find(f => f.factionID == dAI.factions[i]) as WorldSorcererLord;
                // A saved faction ID with no active lord is skipped, together with its entries at
                // the same index.
                if (sLord3 != null)
                {
                    // The dictionary must already hold an entry for this lord, since the indexer
                    // throws KeyNotFoundException for a missing key.
                    AIDiplomacyStats diploStat = aiStats.diplomacyStats[sLord3];
                    diploStat.everMet = dAI.everMets[i];
                    diploStat.currentState = dAI.currentStates[i];
                    diploStat.currentStateId = dAI.currentStateIds[i];
                    diploStat.newRequestFlag = dAI.flagRequests[i];
                    diploStat.diplomacySlidersDict = dAI.diplomacySliders[i];
                    // Each loaded slider gets the stats object it now belongs to as its parent.
                    foreach (AIDiplomacySlider aisl in diploStat.diplomacySlidersDict.Values)
                    {
                        aisl.SetParent(diploStat);
                    }
                    diploStat.statesHistory = dAI.diplomacyHistories[i];
                    diploStat.turnBasedRequests = dAI.turnBasedRequests[i];
                    foreach (AIDiplomacyRequest req in diploStat.turnBasedRequests)
                    {
                        // Requests store faction IDs, which are turned back into lord references
                        // here.
                        req.sender = WorldTurnManager.Sorcerers.Find(s => s.factionID == req.senderForLoad);
                        req.recipient = WorldTurnManager.Sorcerers.Find(s => s.factionID == req.recipientForLoad);
                        // -1 marks a request with no third faction, and other is then left unset.
                        if (req.otherForLoad != -1)
                        {
                            req.other = WorldTurnManager.Sorcerers.Find(s => s.factionID == req.otherForLoad);
                        }
                    }
                }
            }
            aiStats.characteristics = dAI.characteristics;
            aiStats.requestsHistory = dAI.requestsHistory;
        }
        // Both kinds of order store their target as a faction ID plus an army ID, which are
        // resolved here now that the armies exist.
        foreach (AIArmyElementalOrder eleOrder in this.elementalOrdersToFix)
        {
            eleOrder.targetArmy = WorldTurnManager.ActiveFactions.Find(f => f.factionID == eleOrder.targetArmyFactionIDForLoad).armies.Find(
                a => a.id == eleOrder.targetArmyIDForLoad
            );
        }
        foreach (AIArmyOrder order in this.ordersToFix)
        {
            order.targetArmy = WorldTurnManager.ActiveFactions.Find(f => f.factionID == order.targetArmyFactionIDForLoad).armies.Find(
                a => a.id == order.targetArmyIDForLoad
            );
        }
    }

    /// <summary>
    /// Copies everMet from each of the player's diplomacy entries' RivalOwnerStats into the entry
    /// itself.
    /// </summary>
    private void EverMetSystemReInitIsDoneHere()
    {
        foreach (AIDiplomacyStats dipStat in WorldGlobal.currentPlayerFaction.AIStats.diplomacyStats.Values)
        {
            dipStat.everMet = dipStat.RivalOwnerStats.everMet;
        }
    }

    /// <summary>
    /// A node builder is saved as a faction ID plus a unit uniqueId, with -1 meaning no builder.
    /// Every army of that faction is searched, the first matching unit becomes the builder, and
    /// UpdateWorkFollow is called after it. nodeB is optional and handled the same way.
    /// </summary>
    private void LoadNodes()
    {
        foreach (DelayedNodeLoad delayedNode in this.nodesToLoad)
        {
            WFNode nodeA = delayedNode.nodeA;
            if (delayedNode.builderA > -1)
            {
                WorldFaction faction = WorldTurnManager.ActiveFactions.Find(f => f.factionID == delayedNode.builderFactionA);
                if (faction != null)
                {
                    foreach (WorldArmyData army in faction.armies)
                    {
                        WorldUnitData builder = army.units.Find(u => u.uniqueId == delayedNode.builderA);
                        if (builder != null)
                        {
                            nodeA.builder = builder;
                            nodeA.UpdateWorkFollow();
                            // Stops at the first army that holds the unit.
                            break;
                        }
                    }
                }
            }
            if (delayedNode.nodeB != null)
            {
                WFNode nodeB = delayedNode.nodeB;
                if (delayedNode.builderB > -1)
                {
                    WorldFaction faction2 = WorldTurnManager.ActiveFactions.Find(f => f.factionID == delayedNode.builderFactionB);
                    if (faction2 != null)
                    {
                        foreach (WorldArmyData army2 in faction2.armies)
                        {
                            WorldUnitData builder2 = army2.units.Find(u => u.uniqueId == delayedNode.builderB);
                            if (builder2 != null)
                            {
                                nodeB.builder = builder2;
                                nodeB.UpdateWorkFollow();
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A mine is linked only to cities on its listed tiles whose CapturedBy matches its own. For
    /// example, a mine near two cities, only one of which has the mine's owner, boosts just that
    /// one. A mine left boosting no city has CapturedBy cleared.
    /// </summary>
    private void LoadHowlingMines()
    {
        foreach (KeyValuePair<WFHowlingMine, List<WorldTileData>> pair in this.howlingMinesToLoad)
        {
            foreach (WorldTileData tdata in pair.Value)
            {
                if (tdata.worldFeature != null && tdata.worldFeature.IsCity)
                {
                    WFCity city = tdata.worldFeature as WFCity;
                    if (pair.Key.CapturedBy == city.CapturedBy)
                    {
                        pair.Key.BoostedCity.Add(city);
                        city.affectingFeatures.Add(pair.Key);
                    }
                }
            }
            if (pair.Key.BoostedCity.Count == 0)
            {
                pair.Key.CapturedBy = null;
            }
        }
    }

    private void LoadArmiesAis()
    {
        foreach (DelayedArmyAILoad dArmyAi in this.armiesAIsToLoad)
        {
            // An army AI with no wrong-target list gets an empty one.
            if (dArmyAi.aistats.lastWrongArmyTargets == null)
            {
                dArmyAi.aistats.lastWrongArmyTargets = new List<WorldArmyData>();
            }
            foreach (int x in dArmyAi.wrongArmies)
            {
            }
        }
    }
}
