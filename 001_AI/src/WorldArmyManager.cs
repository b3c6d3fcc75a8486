/*
 * Keeps each world-map army consistent across its data, its tile and its game object. It builds
 * units from the templates loaded in Start and places them into new or existing armies. MergeArmy,
 * SplitArmy and the Transfer family move units between armies; Transfer tries the target tile
 * first and then its Neighbours24 tiles. Removal runs through RemoveUnit and RemoveArmy, which
 * free the tile, destroy the army's object through RemoveArmyGO and refresh visibility and
 * invisibility. Army objects are built by SpawnArmyGO and tracked in the static armiesGO list;
 * WorldGlobal.selectedArmy is set by SelectArmy and cleared by DeselectArmy. Per-turn processing,
 * upkeep projection and payment, and the army queries read the factions' army lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Manager for all world armies.
/// </summary>
public class WorldArmyManager : Singleton<WorldArmyManager>, IManager {

    #region SINGLETON MANAGER

    /// <summary>
    /// Called from SingletonManager.CleanAllSingletons().
    /// </summary>
    public void SingletonClean() {

        // armiesGO is static, so it outlives this instance; clearing it here keeps entries from an
        // earlier session out of the next one, and the dev faction and the leave-spawn switch
        // return to their defaults.
        armiesGO.Clear();
        currentFakeFaction = null;
        leaveSpawnEnabled = false;
    }

    #endregion

    /// <summary>
    /// Units templates dictionary. Key - template id.
    /// </summary>
    public Dictionary<int, WorldUnitTemplate> unitsTemplate;

    /// <summary>
    /// Walls templates.
    /// </summary>
    public List<WorldUnitTemplate> wallsTemplates;

    /// <summary>
    /// Prefabs for unit game objects that must be instantiated.
    /// </summary>
    public GameObject[] spawns;

    /// <summary>
    /// Template for instantiating all units game objects. Spawn must be added to it as a child.
    /// </summary>
    public GameObject unitSpawnTemplate;

    /// <summary>
    /// Hud text prefab.
    /// </summary>
    public GameObject hudText;

    /// <summary>
    /// Dev only.
    /// </summary>
    public bool addFakeUnit;

    /// <summary>
    /// Dev only.
    /// </summary>
    public bool showGUI;

    /// <summary>
    /// Dev only.
    /// </summary>
    public WorldFaction currentFakeFaction;

    /// <summary>
    /// Dev only.
    /// </summary>
    public WorldUnitTemplate currentFakeTemplate;

    /// <summary>
    /// Dev only.
    /// </summary>
    public int currentFakeRace;

    /// <summary>
    /// Dev only.
    /// </summary>
    public AIArmyType currentAIArmyType = AIArmyType.BUILDERS;

    /// <summary>
    /// Dev only.
    /// </summary>
    public WorldDetail[] destFlags;

    /// <summary>
    /// Flag materials to choosed by faction race.
    /// </summary>
    public Material[] flagsMaterials;

    /// <summary>
    /// Prefab of flag instances.
    /// </summary>
    public GameObject flagPrefab;

    /// <summary>
    /// Prefab of Selection Marker.
    /// </summary>
    public GameObject selectionMarkerPrefab;

    /// <summary>
    /// Index of the currently chosen army of the player when cycling armies.
    /// </summary>
    public int currentArmyIndex;

    /// <summary>
    /// List of spawned armies.
    /// </summary>
    public static List<WorldArmy> armiesGO = new List<WorldArmy>();

    /// <summary>
    /// ID counter. Each caled new army id increases by 1.
    /// </summary>
    public static int armyIdCounter = 0;

    /// <summary>
    /// Defines if foreign armies leaves spawns on map.
    /// </summary>
    public static bool leaveSpawnEnabled = false;

    /// <summary>
    /// Defines if foreign armies shows even if invisible status.
    /// </summary>
    public static bool showArmiesEvenIfNotVisible = false;

    /// <summary>
    /// Used in CheckUnitsUpkeep to mark unit types.
    /// </summary>
    private bool[] types = new bool[Enum.GetValues(typeof(UnitType)).Length];

    #region UNITY EVENTS

    void Start() {

        // Templates must be loaded before any CreateUnit or CreateFakeUnit call, because both look
        // up unitsTemplate by id.
        unitsTemplate = Singleton<XMLParser>.Me.GetUnitsTemplates();
        StatsAndAchievements.SetAllUnits();
        wallsTemplates = Singleton<XMLParser>.Me.GetOtherUnitTemplates();
        // First() throws InvalidOperationException when the parser returns no templates, so an
        // empty template set stops Start here and leaves no default for fake-unit placement.
        currentFakeTemplate = unitsTemplate.Values.First();
    }

    void Update() {

        // Developer controls, each gated on WorldGlobal.devMode. F9 shows the speed sliders drawn
        // in OnGUI, Q toggles fake-unit placement and A cycles its faction. Z and X cycle the
        // template or, with LeftControl and LeftShift held, the AI army type. U toggles
        // showArmiesEvenIfNotVisible.
        if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.F9)) {

            showGUI = !showGUI;
        }

        if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.Q) && !WorldGlobal.isHidden) {

            addFakeUnit = !addFakeUnit;

            // The first time placement mode is switched on, it picks the player's faction, so
            // OnGUI has a faction to print.
            if (addFakeUnit && currentFakeFaction == null) {

                currentFakeFaction = WorldGlobal.currentPlayerFaction;
            }
        }

        if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.A) && !WorldGlobal.isHidden) {

            // IndexOf returns -1 when currentFakeFaction is not among the active factions, so (i +
            // 1) % Count gives 0 and cycling starts at the first faction. From the last index it
            // also wraps: i = 3 with 4 factions gives 0.
            int i = WorldTurnManager.ActiveFactions.IndexOf(currentFakeFaction);
            currentFakeFaction = WorldTurnManager.ActiveFactions[(i + 1) % WorldTurnManager.ActiveFactions.Count];
        }

        // Z and X step through unit templates unless both LeftControl and LeftShift are held; in
        // that case they step through AI army types instead.
        if (!Input.GetKey(KeyCode.LeftControl) || !Input.GetKey(KeyCode.LeftShift)) {

            if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.Z) && !WorldGlobal.isHidden) {

                currentFakeRace--;

                // decrease
                int currentFakeIndex = unitsTemplate.Values.ToList().IndexOf(currentFakeTemplate);

                // Templates are stepped in the dictionary's enumeration order, and each ToList()
                // builds a fresh list to index. Going back from index 0 wraps to the last
                // template: with 5 templates, index 0 goes to index 4.
                if (currentFakeIndex > 0) {

                    currentFakeTemplate = unitsTemplate.Values.ToList()[currentFakeIndex - 1];

                } else {

                    currentFakeTemplate = unitsTemplate.Values.ToList()[unitsTemplate.Count - 1];
                }
            }

            if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.X) && !WorldGlobal.isHidden) {

                currentFakeRace++;

                // increase
                int currentFakeIndex = unitsTemplate.Values.ToList().IndexOf(currentFakeTemplate);

                // Going forward from the last template wraps back to index 0.
                if (currentFakeIndex < (unitsTemplate.Count - 1)) {

                    currentFakeTemplate = unitsTemplate.Values.ToList()[currentFakeIndex + 1];

                } else {

                    currentFakeTemplate = unitsTemplate.Values.ToList()[0];
                }
            }
        } else {

            if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.Z) && !WorldGlobal.isHidden) {

                currentAIArmyType = (AIArmyType)(Mathf.Abs((int)currentAIArmyType - 1) % Enum.GetValues(typeof(AIArmyType)).Length);
            }

            if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.X) && !WorldGlobal.isHidden) {

                // Taking the result modulo the number of enum values wraps the AI army type back
                // to the first value. With 6 values, 5 + 1 gives 0. The cast relies on the enum
                // values running from 0 without gaps.
                currentAIArmyType = (AIArmyType)((int)(currentAIArmyType + 1) % Enum.GetValues(typeof(AIArmyType)).Length);
            }
        }

        if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.U)) {

            showArmiesEvenIfNotVisible = !showArmiesEvenIfNotVisible;
        }
    }

    void OnGUI() {

        // Both currentFakeFaction and currentFakeTemplate are read here without null checks;
        // pressing Q and running Start are what give them values.
        if (addFakeUnit && !WorldGlobal.isHidden) {

            GUILayout.Label(currentFakeFaction.ToString());
            // The localization key is "unit_" followed by the template id; template 42 looks up
            // "unit_42".
            GUILayout.Label(currentFakeTemplate.id.ToString() + " " + Localization.instance.Get("unit_" + currentFakeTemplate.id));
            GUILayout.Label(currentAIArmyType.ToString());
        }

        if (showGUI) {

            GUILayout.Space(10);

            int width = 200;

            GUILayout.BeginHorizontal();

            GUILayout.BeginVertical();

            // Draws one slider per UnitAnimationType, indexed by the enum's integer value into
            // UnitSpeedInfo.animSpeedsMod, so that array must be at least as long as the enum.
            // Each slider writes straight back into the static value, so speeds can be tuned live
            // between 0 and 5.
            foreach (UnitAnimationType type in Enum.GetValues(typeof(UnitAnimationType))) {

                GUILayout.Label(type + " Mod: " + UnitSpeedInfo.animSpeedsMod[(int)type]);
                UnitSpeedInfo.animSpeedsMod[(int)type] = GUILayout.HorizontalSlider(UnitSpeedInfo.animSpeedsMod[(int)type], 0, 5, GUILayout.Width(width));
            }

            GUILayout.EndVertical();

            GUILayout.BeginVertical();

            GUILayout.Label("Fly translate speed: " + UnitSpeedInfo.flyTranslateSpeedMod);
            UnitSpeedInfo.flyTranslateSpeedMod = GUILayout.HorizontalSlider(UnitSpeedInfo.flyTranslateSpeedMod, 0, 5, GUILayout.Width(width));

            GUILayout.Label("Move translate speed: " + UnitSpeedInfo.moveTranslateSpeedMod);
            UnitSpeedInfo.moveTranslateSpeedMod = GUILayout.HorizontalSlider(UnitSpeedInfo.moveTranslateSpeedMod, 0, 5, GUILayout.Width(width));

            GUILayout.Label("Projectile translate speed: " + UnitSpeedInfo.projectileTranslateSpeedMod);
            UnitSpeedInfo.projectileTranslateSpeedMod = GUILayout.HorizontalSlider(UnitSpeedInfo.projectileTranslateSpeedMod, 0, 5, GUILayout.Width(width));

            GUILayout.EndVertical();

            GUILayout.EndHorizontal();
        }
    }

    #endregion

    #region ARMY INTERACTIONS

    /// <summary>
    /// Used by World User Controll / AI.
    /// </summary>
    public bool MergeArmy(WorldArmyData motherArmy, WorldArmyData armyToMerge, bool dontChangePoints = false) {

        // The initial list is replaced on both branches. The copy of armyToMerge.units matters:
        // the merge loop removes units from armyToMerge.units while reading unitsToMerge, and
        // passing the same list would shrink it under that loop.
        List<WorldUnitData> unitsToMerge = new List<WorldUnitData>();

        // For the current player's selected army in the info panel's select mode, only the units
        // picked in that panel move; otherwise the whole army merges.
        if (armyToMerge.IsSelected && armyToMerge.IsCurrentPlayer && WorldGUI.armyInfo.SelectMode) {

            unitsToMerge = WorldGUI.armyInfo.GetSelectedUnitsList();

        } else {

            unitsToMerge = new List<WorldUnitData>(armyToMerge.units);
        }

        // The flag is called dontChangePoints here and passed on as dontCheckPoints. When it is
        // true, the movement-point check is skipped, but points are still deducted.
        return MergeArmy(motherArmy, armyToMerge, unitsToMerge, dontChangePoints);
    }

    /// <summary>
    /// Used by AI.
    /// </summary>
    public bool MergeArmy(WorldArmyData motherArmy, WorldArmyData armyToMerge, List<WorldUnitData> unitsToMerge, bool dontCheckPoints = false) {

        // we can only merge to army if they are adjacent
        if (!motherArmy.Tile.IsNeighbour(armyToMerge.Tile) || motherArmy.faction != armyToMerge.faction) {

            // Merging needs the two armies on neighbouring tiles and owned by the same faction.
            // Every refusal returns false before anything is changed.
            return false;
        }

        // we cant merge armies and reach capacity limit
        if (motherArmy.units.Count + unitsToMerge.Count > motherArmy.capacity) {

            // Capacity counts units. A mother army of 6 with capacity 8 can take at most 2 more,
            // so merging 3 is refused.
            return false;
        }

        // check movement points
        int tilePoints = ((D20Utils.GetModifiedTileCostsForArmy(unitsToMerge)[(int)motherArmy.Tile.Type] * 1000));

        // tilePoints is the cost of the mother army's tile type for the merging units as a group,
        // times 1000, because currentMovementPoints is kept in thousandths; a cost of 2 means
        // 2000. Unless the check is skipped, each merging unit must hold at least that much, and a
        // single unit short of it refuses the whole merge.
        if (!dontCheckPoints) {

            foreach (WorldUnitData unit in unitsToMerge) {

                if (unit.currentMovementPoints < tilePoints) {

                    if (motherArmy.IsCurrentPlayer) {

                        WorldGUI.main.worldMainHUDText.Add(Localization.Localize("fi_NotEnoughMPMerge"), Color.white, 2, WorldGlobal.currentPlayerFaction.factionColor);
                    }

                    return false;
                }
            }
        }

        // The two visibility calls bracket the AddRange: the first sees the mother army before its
        // units grow, the second after. Neither may be moved past the other or past the AddRange.
        motherArmy.UpdateVisibleTilesBeforeChange(-1);

        // now we add units to mother army and remove from this
        motherArmy.units.AddRange(unitsToMerge);
        motherArmy.UpdateVisibleTilesAfterChange(-1);
        motherArmy.AIStats.AIID = motherArmy.AIStats.AIID;

        // If the mother army now holds any ship, each merged unit that is not a ship loses all its
        // movement points. Ships, and units merging into an army without a ship, pay only
        // tilePoints.
        bool isTherShip =
            motherArmy.units.Where(u => u.stats.type == UnitType.SHIP).Count() > 0;

        foreach (WorldUnitData unit in unitsToMerge) {

            if (unit.stats.type != UnitType.SHIP && isTherShip) {

                unit.currentMovementPoints = 0;
            } else {

                unit.currentMovementPoints -= tilePoints;
            }

            // The clamp keeps points between 0 and the unit's full allowance in thousandths. A
            // deduction larger than what remains gives 0 rather than a negative value: 1500 minus
            // 2000 becomes 0, which can happen when the check was skipped.
            unit.currentMovementPoints = Mathf.Clamp(unit.currentMovementPoints, 0, unit.movement.points * 1000);
        }

        if (motherArmy.faction.isControledByPlayer && isTherShip) {

            // The achievement needs a player-controlled mother army that holds a ship and at least
            // one non-ship unit among those merged.
            if (unitsToMerge.Where(uu => uu.stats.type != UnitType.SHIP).Count() > 0) {

                StatsAndAchievements.UnlockAchievement("EMBARK_UNIT");
            }
        }

        // View distance is read before the units leave. RemoveArmy below needs the distance the
        // army had, and it cannot be read from an army that is already empty.
        int armyViewDist = armyToMerge.ViewDistance;

        int count = unitsToMerge.Count;

        for (int i = 0; i < count; i++) {

            // Each unit's index is looked up in the source army's current list. The unit is
            // pointed at the mother army, removed by that index, and any busy marking it had in
            // the source army is dropped.
            int index = armyToMerge.units.IndexOf(unitsToMerge[i]);

            unitsToMerge[i].army = motherArmy;
            armyToMerge.units.RemoveAt(index);

            if (armyToMerge.busyUnits.Contains(unitsToMerge[i])) {

                armyToMerge.busyUnits.Remove(unitsToMerge[i]);
            }
        }

        // An AI mother army that is not yet complete but already holds its group's last unit gets
        // a TRY_MERGE order toward its leader's destination. The leader is read before FindLeader
        // runs below.
        if (!motherArmy.faction.isControledByPlayer && !motherArmy.AIStats.CompleteArmy &&
            motherArmy.AIStats.HasLastGroupUnit) {

            motherArmy.AIStats.AddOrder(
                AIArmyOrderType.TRY_MERGE,
                motherArmy.leader.AIArmyDest, null, false, true, true, null);
        }

        // The source army loses all its orders, and the mother army loses any WAIT_FOR_MERGE
        // order, since the merge it waited for has now happened.
        armyToMerge.AIStats.RemoveOrders();

        motherArmy.AIStats.RemoveOrders(AIArmyOrderType.WAIT_FOR_MERGE);

        // no units? remove army
        if (armyToMerge.units.Count <= 0) {

            // An emptied source army is removed using the view distance saved above, without
            // leaving its spawn. A source army that keeps units recomputes its leader from those
            // left.
            RemoveArmy(armyToMerge, armyViewDist, false);

        } else {

            armyToMerge.FindLeader();
        }

        motherArmy.FindLeader();

        // Any selection is cleared after a successful merge, whichever army was selected.
        DeselectArmy();

        return true;
    }

    /// <summary>
    /// Used by AI. If there is no AIID for unit passed, will use current.
    /// </summary>
    public WorldArmyData SplitArmy(WorldArmyData armyToSplit, WorldTileData newArmyTile, int AIID, bool useBackupAIID, bool dontCheckPoints = false) {

        // Picks the units whose AIID (or AIIDBackup when useBackupAIID is set) equals AIID. If
        // none match, the list is empty and the split overload returns null.
        List<WorldUnitData> unitsToSplit =
            armyToSplit.units.Where(
                u => useBackupAIID ? u.AIIDBackup == AIID : u.AIID == AIID).ToList();

        return SplitArmy(armyToSplit, newArmyTile, unitsToSplit, dontCheckPoints);
    }

    /// <summary>
    /// Used by AI.
    /// </summary>
    public WorldArmyData SplitArmy(WorldArmyData armyToSplit, WorldTileData newArmyTile, List<WorldUnitData> unitsToSplit, bool dontCheckPoints = false) {

        // we can only split armies if they are adjacent
        if (!armyToSplit.Tile.IsNeighbour(newArmyTile) || unitsToSplit.Count == 0) {

            // A split needs a neighbouring destination tile and at least one unit. The source army
            // is untouched whenever null is returned.
            return null;
        }

        // Check if can stand here
        WorldArmyData splitArmy = new WorldArmyData();
        // splitArmy starts as a probe: it holds the moving units only so CanStandHere can be asked
        // about the new tile. It becomes a real army only after every check has passed.
        splitArmy.units.AddRange(unitsToSplit);

        if (!splitArmy.CanStandHere(newArmyTile)) {

            if (armyToSplit.IsCurrentPlayer) {

                WorldGUI.main.worldMainHUDText.Add(Localization.Localize("fi_CantStandSplit"), Color.white, 2, WorldGlobal.currentPlayerFaction.factionColor);
            }

            return null;
        }

        // Check if untis rest can stand here
        WorldArmyData unitsRest = new WorldArmyData();
        // The units staying behind are tested on the old tile too, so a split is refused when the
        // remaining units could not stand where the army is.
        unitsRest.units.AddRange(armyToSplit.units.Except(unitsToSplit));

        if (!unitsRest.CanStandHere(armyToSplit.Tile)) {

            if (armyToSplit.IsCurrentPlayer) {

                WorldGUI.main.worldMainHUDText.Add(Localization.Localize("fi_CantStandOldArmySplit"), Color.white, 2, WorldGlobal.currentPlayerFaction.factionColor);
            }

            return null;
        }

        // check movement points
        int tilePoints = (D20Utils.GetModifiedTileCostsForArmy(unitsToSplit)[(int)newArmyTile.Type] * 1000);

        // Same thousandths rule as merging: tilePoints is the group cost of the new tile's type
        // times 1000, and a single unit short of it refuses the split.
        if (!dontCheckPoints) {

            foreach (WorldUnitData unit in unitsToSplit) {

                if (unit.currentMovementPoints < tilePoints) {

                    if (armyToSplit.IsCurrentPlayer) {

                        WorldGUI.main.worldMainHUDText.Add(Localization.Localize("fi_NotEnoughMPSplit"), Color.white, 2, WorldGlobal.currentPlayerFaction.factionColor);
                    }

                    return null;
                }
            }
        }

        // From here on the split is committed. The post-increment leaves the counter holding the
        // next free id: a counter of 17 gives id 17 and becomes 18.
        armyToSplit.faction.armies.Add(splitArmy);
        splitArmy.id = armyIdCounter++;

        // Read before the units leave, for the RemoveArmy call made when the source army ends up
        // empty.
        int armyViewDist = armyToSplit.ViewDistance;

        int count = unitsToSplit.Count;

        for (int i = 0; i < count; i++) {

            // Each unit is pointed at the new army before being removed from the source by index,
            // and it loses any busy marking it had in the source.
            unitsToSplit[i].army = splitArmy;

            int index = armyToSplit.units.IndexOf(unitsToSplit[i]);

            armyToSplit.units.RemoveAt(index);

            if (armyToSplit.busyUnits.Contains(unitsToSplit[i])) {

                armyToSplit.busyUnits.Remove(unitsToSplit[i]);
            }
        }

        // inherit  army display rotation
        splitArmy.displayRotation = armyToSplit.displayRotation;
        // set faction
        splitArmy.faction = armyToSplit.faction;
        // set tile army
        newArmyTile.army = splitArmy;
        //set plane
        splitArmy.Plane = newArmyTile.plane;
        // find leader (placing the army spawns its object, which shows the leader)
        splitArmy.FindLeader();
        // position
        splitArmy.Position = newArmyTile.Position;
        // set stats
        splitArmy.AIStats = new AIArmyStats(splitArmy);

        // For AI factions, the new army takes its AIID from the leader's AIIDBackup when that is
        // not -1, otherwise from the leader's AIID, and its type from the leader's AIArmyType. The
        // same TRY_MERGE rule as in merging then applies.
        if (!splitArmy.faction.isControledByPlayer) {

            splitArmy.AIStats.AIID = splitArmy.leader.AIIDBackup == -1 ? splitArmy.leader.AIID : splitArmy.leader.AIIDBackup;
            splitArmy.AIStats.Type = splitArmy.leader.AIArmyType;

            if (!splitArmy.AIStats.CompleteArmy && splitArmy.AIStats.HasLastGroupUnit) {

                splitArmy.AIStats.AddOrder(
                    AIArmyOrderType.TRY_MERGE,
                    splitArmy.leader.AIArmyDest, null, false, true, true, null);
            }
        }

        // This test reads armyToSplit after the moving units were removed, so it asks whether a
        // ship stays behind. If one does, every non-ship unit that split off drops to 0 points;
        // otherwise each pays tilePoints, clamped to its allowance.
        bool isTherShip =
            armyToSplit.units.Where(u => u.stats.type == UnitType.SHIP).Count() > 0;

        foreach (WorldUnitData unit in splitArmy.units) {

            if (unit.stats.type != UnitType.SHIP && isTherShip) {

                unit.currentMovementPoints = 0;
            } else {

                unit.currentMovementPoints -= tilePoints;
            }

            unit.currentMovementPoints = Mathf.Clamp(unit.currentMovementPoints, 0, unit.movement.points * 1000);
        }

        // no units? remove mother army
        if (armyToSplit.units.Count <= 0) {

            // An emptied source army is removed using its saved view distance. A source army that
            // keeps units has its object removed without deselecting, is marked not visible, and
            // picks a new leader.
            RemoveArmy(armyToSplit, armyViewDist, false);

        } else {

            RemoveArmyGO(armyToSplit, false, true);
            armyToSplit.isVisible = false;
            armyToSplit.FindLeader();
        }

        return splitArmy;
    }

    #endregion

    #region UNIT INTERACTIONS

    /// <summary>
    /// Create unit from template id as part of formed army on given tile.
    /// </summary>
    public WorldUnitData CreateUnit(int id, WorldTileData tile, WorldFaction faction, bool customBattleMode = false, int AIID = -1, AIArmyType armyType = AIArmyType.EMPTY, bool dlcCheck = true) {

        // Wrapper for callers that do not need to know which army the unit ended up in.
        WorldArmyData army;
        return CreateUnit(id, tile, faction, out army, customBattleMode, AIID, armyType, dlcCheck);
    }

    /// <summary>
    /// Create unit from template id as part of formed army on given tile.
    /// </summary>
    public WorldUnitData CreateUnit(int id, WorldTileData tile, WorldFaction faction, out WorldArmyData army, bool customBattleMode = false, int AIID = -1, AIArmyType armyType = AIArmyType.EMPTY, bool dlcCheck = true) {

        int index;

        // With dlcCheck, DLCManager decides: an available id is kept, an unavailable one is
        // replaced by the returned index, and an index of -1 means no unit is made. Without
        // dlcCheck, the id only has to exist in unitsTemplate.
        if (dlcCheck) {

            if (!DLCManager.IsAvailable(id, out index)) {

                if (index == -1) {

                    army = null;
                    return null;

                } else {

                    id = index;
                }
            }

        } else {

            if (!unitsTemplate.ContainsKey(id)) {

                army = null;
                return null;
            }
        }

        // Walkability is tested only when no game is loading. While loading, units are put on the
        // given tile without CanStandHere checks or relocation.
        bool checkWalkable = !WorldGlobal.isLoadGame ? true : false;

        AIArmyType type = AIArmyType.EMPTY;

        // Guardian units get PATROL, other AI units get the requested armyType, and player units
        // get EMPTY. The constructor below also gives player units an AIID of -1.
        if (faction == WorldGlobal.guardiansFaction) {

            type = AIArmyType.PATROL;

        } else if (!faction.isControledByPlayer) {

            type = armyType;
        }

        WorldUnitData unit = new WorldUnitData(unitsTemplate[id], faction.isControledByPlayer ? -1 : AIID, type);

        // transfer if needed
        if (tile.army != null) {

            // An existing army accepts the unit when it has room. On a fake tile it accepts the
            // unit regardless of capacity.
            if ((tile.army.units.Count < tile.army.capacity) || tile.IsFake) {

                // The unit is added only so CanStandHere can be asked with it included. If the
                // enlarged army cannot stand, the unit is taken out again and Transfer looks for a
                // place; when none is found, the whole call fails.
                tile.army.units.Add(unit);

                if (checkWalkable && !tile.army.CanStandHere(tile)) {

                    tile.army.units.Remove(unit);

                    if (!Transfer(unit, faction, tile, false)) {

                        army = null;
                        return null;
                    }

                } else {

                    // The unit is taken out and added again so the visibility pair runs first on
                    // the army without it and then with it. Visibility is skipped in custom battle
                    // mode and on fake tiles. FindLeader then reconsiders the leader with the new
                    // unit included.
                    tile.army.units.Remove(unit);
                    unit.army = tile.army;

                    if (!customBattleMode && !tile.IsFake) {

                        tile.army.UpdateVisibleTilesBeforeChange();
                    }

                    tile.army.units.Add(unit);
                    tile.army.FindLeader();

                    if (!customBattleMode && !tile.IsFake) {

                        tile.army.UpdateVisibleTilesAfterChange();
                    }
                }

            } else {

                // When the tile's army is full on a real tile, the unit goes to Transfer, which
                // looks for room on this tile and then on the neighbouring tiles.
                if (!Transfer(unit, faction, tile, false)) {

                    army = null;
                    return null;
                }
            }
        } else {

            // With no army on the tile, the WorldArmyData constructor builds one around this
            // single unit. If that army cannot stand here, Transfer moves it elsewhere; if no
            // place is found, the new army is removed and null is returned.
            WorldArmyData a = new WorldArmyData(faction, tile, null, unit, customBattleMode);

            if (checkWalkable && !a.CanStandHere(tile)) {

                if (!Transfer(a, a.faction, tile, false)) {

                    RemoveArmy(a);
                    army = null;
                    return null;
                }
            }
        }

        // Units made in custom battle mode skip tile bonuses, hero item registration and global
        // recasts.
        if (!customBattleMode) {

            SetUnitBonusesFromTile(unit, tile);

            // A new hero's items are added to its faction's item list, with the faction cast to
            // WorldSorcererLord. This is skipped in custom battles and while loading a game.
            if (unit.stats.IsHero && !BattleGlobal.isCustomBattle && !WorldGlobal.isLoadGame) {

                foreach (Item item in unit.stats.itemsContainer.Items) {

                    (faction as WorldSorcererLord).items.Add(item);
                }
            }

            ManageRecasts(unit);
        }

        // Transfer can place the unit in an army other than the tile's, so the out value is read
        // from the unit itself.
        army = unit.army;
        return unit;
    }

    public WorldUnitData CreateFakeUnit(int id, WorldTileData tile, WorldFaction faction = null) {

        // Builds a unit that belongs to no army or tile, with AIID -1 and type FIELD. An unknown
        // id returns null.
        if (unitsTemplate.ContainsKey(id)) {

            WorldUnitData unit = new WorldUnitData(unitsTemplate[id], -1, AIArmyType.FIELD);

            // Tile bonuses apply only for a sorcerer faction. fakeUnit is passed as true, so no
            // city population is spent and lord, rather than the unit's army, supplies the shared
            // resources.
            if (faction != null && faction.IsSorcerer) {

                SetUnitBonusesFromTile(unit, tile, true, (WorldSorcererLord)faction);
            }

            return unit;
        }

        return null;
    }

    public WorldUnitData CreateFakeUnit(WorldUnitTemplate template, WorldTileData tile, WorldFaction faction = null) {

        return CreateFakeUnit(template.id, tile, faction);
    }

    public void SetUnitBonusesFromTile(WorldUnitData unit, WorldTileData tile, bool fakeUnit = false, WorldSorcererLord lord = null) {

        // Heroes and monsters get no tile bonuses, and nothing at all is applied while a game
        // loads.
        if (unit.stats.IsHero || unit.stats.type == UnitType.MONSTER) {

            return;
        }

        if (!WorldGlobal.isLoadGame) {

            // The plane type the unit was created on is recorded even when the tile has no city.
            unit.originPType = tile.plane.type;

            if (tile.worldFeature != null && tile.worldFeature.IsCity) {

                WFCity city = tile.worldFeature as WFCity;

                // Units whose strategic abilities include 0 take 1000 population from the city,
                // but only real units and only once the world is initialised.
                if (unit.stats.strategicAbilities.Contains(0) && !fakeUnit && WorldGlobal.isInitialized) {

                    city.CurrentPopulation -= 1000;
                }

                // The unit stores the city's building ids and, when its army belongs to a
                // sorcerer, that lord's shared usable resources.
                unit.buildingIDsBonuses = city.buildings.Select(b => b.template.buildingID).ToList();

                if (unit.army != null && unit.army.faction.IsSorcerer) {

                    unit.resourcesBonuses = unit.army.Sorcerer.SharedUsableResources;
                }

                // race bonuses from building to all new units

                // ac
                int acBonus = 0;

                // Each entry in buildingAbilities[1] adds its first integer value to armor bonus.
                // Entries in [4] sum into experience granted once. Entries in [2] sum into a bonus
                // added to both damage and attack bonus of every attack and backup attack: two [2]
                // entries of 1 and 2 give +3 to each.
                for (int i = 0; i < city.buildingAbilities[1].Count; i++) {

                    unit.stats.armorClassInfo.armorBonus += city.buildingAbilities[1][i].intValues[0];
                }

                // buildings bonus exp abilities

                int expBonus = 0;

                for (int i = 0; i < city.buildingAbilities[4].Count; i++) {

                    expBonus += city.buildingAbilities[4][i].intValues[0];
                }

                if (expBonus != 0) {

                    // Experience is credited to the unit's army faction, or to lord when the unit
                    // has no army.
                    unit.stats.ReceiveExperience(expBonus, unit.army == null ? (WorldFaction)lord : unit.army.faction);
                }

                // hit bonus
                int hitBonus = 0;

                for (int i = 0; i < city.buildingAbilities[2].Count; i++) {

                    hitBonus += city.buildingAbilities[2][i].intValues[0];
                }

                if (hitBonus != 0) {

                    foreach (Attack attack in unit.stats.attacks) {

                        attack.damageBonus += hitBonus;
                        attack.additionalAttackBonus += hitBonus;
                    }

                    foreach (Attack attack in unit.stats.attacksBackup) {

                        attack.damageBonus += hitBonus;
                        attack.additionalAttackBonus += hitBonus;
                    }
                }

                // resources registered?
                if (city.buildingAbilities[0].Count > 0) {

                    // Resource bonuses apply only when the city has at least one
                    // buildingAbilities[0] entry and there are adjacent resources.
                    List<WorldTileResources> resources = city.AdjacentResources;

                    if (resources.Count > 0) {

                        // Armor and hit bonuses come from a single resource, the one with the
                        // highest acBonus + hitDamageBonus. best starts at -100, so the first
                        // resource is taken even with a negative sum, and ties keep the earlier
                        // resource. Resources worth (1 ac, 2 hit) and (2 ac, 0 hit) score 3 and 2,
                        // giving +1 ac and +2 hit. Every resource's extra abilities are still
                        // added.
                        int best = -100;
                        int hit = 0;
                        acBonus = 0;

                        for (int i = 0; i < resources.Count; i++) {

                            WorldResourceCustomInfo info;

                            // check custom info
                            if (Constants.GetResourceCustomInfo(resources[i], city.race, city.tile.plane.type, out info)) {

                                // Custom info matching the resource, the city's race and its plane
                                // type replaces the default info for that resource when it exists.
                                if ((info.acBonus + info.hitDamageBonus) > best) {

                                    best = info.acBonus + info.hitDamageBonus;

                                    acBonus = info.acBonus;
                                    hit = info.hitDamageBonus;
                                }

                                unit.stats.AddAbilityRange(info.extraAbility);

                            } else {

                                // check default info
                                WorldResourceDefaultInfo defaultInfo = Constants.GetResourceDefaultInfo(resources[i]);

                                if ((defaultInfo.acBonus + defaultInfo.hitDamageBonus) > best) {

                                    best = defaultInfo.acBonus + defaultInfo.hitDamageBonus;

                                    acBonus = defaultInfo.acBonus;
                                    hit = defaultInfo.hitDamageBonus;
                                }

                                unit.stats.AddAbilityRange(defaultInfo.extraAbility);
                            }
                        }

                        // The chosen hit bonus goes to damage and attack bonus of all attacks, and
                        // of the backup attacks when there are any.
                        unit.stats.armorClassInfo.armorBonus += acBonus;

                        foreach (Attack attack in unit.stats.attacks) {

                            attack.damageBonus += hit;
                            attack.additionalAttackBonus += hit;
                        }

                        if (unit.stats.attacksBackup != null) {

                            foreach (Attack attack in unit.stats.attacksBackup) {

                                attack.damageBonus += hit;
                                attack.additionalAttackBonus += hit;
                            }
                        }
                    }
                }
            }

            // special resource abilities
            // adamantine
            if ((fakeUnit && lord != null && lord.sharedResources.Contains(WorldTileResources.ADAMANTINE)) ||
                (!fakeUnit && unit.army.faction.IsSorcerer && unit.army.Sorcerer.SharedUsableResources.Contains(WorldTileResources.ADAMANTINE))) {

                // Each special resource below applies when the lord has it: for a fake unit
                // through lord.sharedResources, for a real unit through its army's sorcerer's
                // SharedUsableResources. The unit must also have the matching SpecialAbility. For
                // real units unit.army is dereferenced here, so it must already be set. Adamantine
                // adds a fixed damage bonus to all attacks and backup attacks.
                if (unit.stats.HasAbility(SpecialAbility.AdamantineBonus)) {

                    foreach (Attack attack in unit.stats.attacks) {

                        attack.damageBonus += Constants.ResourcesConsts.adamantineDamageBonus;
                    }

                    foreach (Attack attack in unit.stats.attacksBackup) {

                        attack.damageBonus += Constants.ResourcesConsts.adamantineDamageBonus;
                    }
                }
            }

            // boneyard
            if ((fakeUnit && lord != null && lord.sharedResources.Contains(WorldTileResources.BONEYARD)) ||
                (!fakeUnit && unit.army.faction.IsSorcerer && unit.army.Sorcerer.SharedUsableResources.Contains(WorldTileResources.BONEYARD))) {

                if (unit.stats.HasAbility(SpecialAbility.BoneyardBonus)) {

                    // Boneyard raises damage only on attacks of type RangedMagical.
                    foreach (Attack attack in unit.stats.attacks.Where(at => at.attackType == AttackType.RangedMagical)) {

                        attack.damageBonus += Constants.ResourcesConsts.boneyardMagicRangedDamageBonus;
                    }

                    foreach (Attack attack in unit.stats.attacksBackup.Where(at => at.attackType == AttackType.RangedMagical)) {

                        attack.damageBonus += Constants.ResourcesConsts.boneyardMagicRangedDamageBonus;
                    }
                }
            }

            // etherium cloth
            if ((fakeUnit && lord != null && lord.sharedResources.Contains(WorldTileResources.ETHERIUM)) ||
                (!fakeUnit && unit.army.faction.IsSorcerer && unit.army.Sorcerer.SharedUsableResources.Contains(WorldTileResources.ETHERIUM))) {

                if (unit.stats.HasAbility(SpecialAbility.EtheriumBonus)) {

                    // Etherium adds a fixed bonus to movementSpeed.
                    unit.stats.movementSpeed += Constants.ResourcesConsts.etheriumMovementPointsBonus;
                }
            }

            // heartstone
            if ((fakeUnit && lord != null && lord.sharedResources.Contains(WorldTileResources.HEARTSTONE)) ||
                (!fakeUnit && unit.army.faction.IsSorcerer && unit.army.Sorcerer.SharedUsableResources.Contains(WorldTileResources.HEARTSTONE))) {

                if (unit.stats.HasAbility(SpecialAbility.HeartstoneBonus)) {

                    // Heartstone sets the unit's resistance against Mundane weapons to a fixed
                    // value.
                    unit.stats.SetWeaponResistance(WeaponType.Mundane, Constants.ResourcesConsts.heartstoneMundaneResistanceBonus, false);
                }
            }

            // obsidian
            if ((fakeUnit && lord != null && lord.sharedResources.Contains(WorldTileResources.OBSIDIAN)) ||
                (!fakeUnit && unit.army.faction.IsSorcerer && unit.army.Sorcerer.SharedUsableResources.Contains(WorldTileResources.OBSIDIAN))) {

                if (unit.stats.HasAbility(SpecialAbility.ObsidianBonus)) {

                    foreach (Attack attack in unit.stats.attacks) {

                        // Obsidian doubles the width of the critical range counted down from 21:
                        // criticalRange 20 becomes 19, 19 becomes 17, and 18 becomes 15.
                        attack.criticalRange = 21 - ((21 - attack.criticalRange) * 2);
                    }

                    foreach (Attack attack in unit.stats.attacksBackup) {

                        attack.criticalRange = 21 - ((21 - attack.criticalRange) * 2);
                    }
                }
            }

            // quicksilver
            if ((fakeUnit && lord != null && lord.sharedResources.Contains(WorldTileResources.QUICKSILVER)) ||
                (!fakeUnit && unit.army.faction.IsSorcerer && unit.army.Sorcerer.SharedUsableResources.Contains(WorldTileResources.QUICKSILVER))) {

                if (unit.stats.HasAbility(SpecialAbility.QuicksilverBonus)) {

                    // Quicksilver adds a new ignored-resistance entry, pairing the configured
                    // attack type and weapon type, each time this runs.
                    IgnoreWeaponResistance r = new IgnoreWeaponResistance();
                    r.attackType = Constants.ResourcesConsts.quicksilverIgnoredAttackType;
                    r.type = Constants.ResourcesConsts.quicksilverIgnoredWeaponType;

                    unit.stats.ignoredWeaponResistances.Add(r);
                }
            }

            //If city has heroes requesting on create buff such as Gerin's Flying Citadel
            WFCity city2 = tile.worldFeature as WFCity;

            // These city effects run whenever the tile's feature is a city. Each OnCreateBuff
            // registered on the city is applied to the new unit.
            if (city2 != null) {

                foreach (OnCreateBuff onCreateBuff in city2.onCreateBuffs) {

                    onCreateBuff.Buff(unit);
                }

                // localFlags[0] counts rounds of level * 1000 experience, each followed by a full
                // heal. The level is read again every round, so with a count of 2 a level 3 unit
                // gets 3000 first and then level * 1000 at whatever level it has reached.
                for (int i = 0; i < city2.localFlags[0]; i++) {

                    unit.stats.ReceiveExperience(unit.stats.level * 1000, unit.army == null ? (WorldFaction)lord : unit.army.faction);
                    unit.stats.hitPoints = unit.stats.MaxHitPoints;
                }
            }
        }
    }

    /// <summary>
    /// Remove unit, set hp to 0, kill unit.
    /// </summary>
    public void RemoveUnit(WorldUnitData unit, UnitRemoveCause why, bool necromastery = true) {

        // Hit points drop to 0 and spells are removed before anything else, whatever the cause.
        unit.stats.hitPoints = 0;
        SpellManager.RemoveAllSpellsFromUnit(unit);

        // The army is kept in a local variable because later steps still need its tile, faction
        // and view distance after the unit has left it.
        WorldArmyData army = unit.army;

        // Outside custom battles, a hero's items are unequipped. A hero lost for any cause other
        // than DISSMISS has its template id added to deadHeroesTemplatesIds; a dismissed hero is
        // handed back to the heroes manager.
        if (!BattleGlobal.isCustomBattle && unit.stats.IsHero) {

            foreach (ItemSlot slot in unit.stats.itemsContainer.slots) {

                if (slot.item != null) {

                    slot.item.IsEquiped = false;
                }
            }

            if (why != UnitRemoveCause.DISSMISS) {

                (unit.army.faction as WorldSorcererLord).deadHeroesTemplatesIds.Add(unit.template.id);

                // The achievement needs the player's turn to be current, the dying hero to belong
                // to another faction, the battle to be hidden, and AIAutoBattle not to be flushing
                // changes.
                if (WorldTurnManager.currentFaction.isControledByPlayer && army.faction != WorldTurnManager.currentFaction && WorldCombatManager.battleHidden && !AIAutoBattle.flushChanges) {

                    StatsAndAchievements.UnlockAchievement("KILL_HERO_WORLD");
                }

            } else {

                WorldGlobal.heroesManager.RestoreHero(unit);
            }
        }

        if (!BattleGlobal.isCustomBattle && why == UnitRemoveCause.WALKABILITY_LOOSE) {

            if (WorldTurnManager.currentFaction.isControledByPlayer && army.faction != WorldTurnManager.currentFaction && WorldCombatManager.battleHidden && !AIAutoBattle.flushChanges) {

                // Under the same conditions, walkability losses on AIR tiles count as falls, and
                // on SEA or SHORE tiles as drownings.
                if (army.Tile.Type == WorldTileType.AIR) {

                    StatsAndAchievements.UnlockAchievement("FALL_UNIT");

                } else if (army.Tile.Type == WorldTileType.SEA || army.Tile.Type == WorldTileType.SHORE) {

                    StatsAndAchievements.UnlockAchievement("DROWN_UNIT");
                }
            }
        }

        if (army.busyUnits.Contains(unit)) {

            army.busyUnits.Remove(unit);
        }

        // View distance is read while the unit is still in the army, for the RemoveArmy call if
        // this removal empties it.
        int armyViewDist = army.ViewDistance;
        army.units.Remove(unit);

        // A new leader is chosen only when the removed unit was leading and other units remain.
        if (army.leader == unit && army.units.Count > 0) {

            army.FindLeader();
        }

        if (!BattleGlobal.isCustomBattle) {

            // no units? remove army
            if (army.units.Count <= 0) {

                // An emptied army is removed with leaveSpawnIfVisible true, so its object survives
                // only if leaveSpawnEnabled is also on. An army that keeps units just refreshes
                // what it can see.
                RemoveArmy(army, armyViewDist, true);

            } else {

                army.UpdateVisibleTiles();
            }

            // check walkability consequences
            if (army.units.Count > 0 && why != UnitRemoveCause.WALKABILITY_LOOSE) {

                // Losing a unit can change whether the rest can stand on the tile, so walkability
                // is checked again and failing units are removed. This is skipped for
                // WALKABILITY_LOOSE, because those removals come from CheckArmyWalkable itself and
                // would otherwise call back into it for each unit.
                CheckArmyWalkable(army, true);
            }
        }

        if (why != UnitRemoveCause.DISSMISS) {

            // Every loss except a dismissal, of a unit that is neither Construct nor Undead, gives
            // each sorcerer mana crystals equal to that sorcerer's flags[0].
            if (!BattleGlobal.isCustomBattle && !unit.stats.HasAbility(SpecialAbility.Construct) && !unit.stats.HasAbility(SpecialAbility.Undead)) {

                foreach (WorldSorcererLord sorc in WorldTurnManager.Sorcerers) {

                    sorc.manaCrystals += sorc.flags[0];
                }
            }

            WorldTileData tile;

            // Outside battles, unless the caller disables it or the cause is walkability loss, a
            // roll of Random.Range(0, 100) below WorldGlobal.flags[13] creates unit 111 for the
            // roaming faction on an empty tile found from the army's tile. flags[13] = 25 gives a
            // 25 percent chance.
            if (!BattleGlobal.isBattleNow && !BattleGlobal.isCustomBattle && necromastery && why != UnitRemoveCause.WALKABILITY_LOOSE && WorldGlobal.flags[13] > 0 &&
                UnityEngine.Random.Range(0, 100) < WorldGlobal.flags[13] && SpellManager.FindEmptyTileForArmy(army.Tile, out tile)) {

                CreateUnit(111, tile, WorldGlobal.roamingsFaction, false, -1, AIArmyType.EMPTY, true);
            }
        }
    }

    /// <summary>
    /// Only used in battle to remove units from battle world map after get hit with Fake Death.
    /// </summary>
    public void RemoveUnitFakeDeath(WorldUnitData unit, bool customBattleMode = false) {

        // Unlike RemoveUnit, this leaves hit points, hero records, visibility and walkability
        // alone; only spells, the busy marking, membership and the leader change.
        SpellManager.RemoveAllSpellsFromUnit(unit);

        WorldArmyData army = unit.army;

        if (army.busyUnits.Contains(unit)) {

            army.busyUnits.Remove(unit);
        }

        if (army.leader == unit) {

            army.units.Remove(unit);

            if (army.units.Count > 0) {

                army.FindLeader();
            }

        } else {

            army.units.Remove(unit);
        }

        // no units? remove army
        if (army.units.Count <= 0 && !customBattleMode) {

            // In custom battle mode an emptied army stays registered with its faction.
            RemoveArmy(army);
        }
    }

    /// <summary>
    /// Start a new army with all units that can stand on target.
    /// Returns false if there is no space for new armies, or some units can not stand on target..
    /// </summary>
    public bool Transfer(List<WorldArmyData> armies, WorldFaction newOwner, WorldTileData target, bool targetOnly) {

        // The units of all the given armies are pooled and placed as one group.
        List<WorldUnitData> units = new List<WorldUnitData>();

        foreach (WorldArmyData item in armies) {

            units.AddRange(item.units);
        }

        return Transfer(units, newOwner, target, targetOnly);
    }

    /// <summary>
    /// Start a new army with all units that can stand on target.
    /// Returns false if there is no space for new armies, or some units can not stand on target..
    /// </summary>
    public bool Transfer(WorldArmyData army, WorldFaction newOwner, WorldTileData target, bool targetOnly = false) {

        // army.units itself is passed, not a copy. GetTransfers copies it before narrowing it, and
        // the apply loop removes each unit from its old army while iterating the separate list of
        // planned units.
        return Transfer(army.units, newOwner, target, targetOnly);
    }

    /// <summary>
    /// Transfer units with all units that can stand on target to new army.
    /// Returns false if there is no space for new armies, or some units can not stand on target..
    /// </summary>
    public bool Transfer(List<WorldUnitData> units, WorldFaction newOwner, WorldTileData target, bool targetOnly) {

        // A fake target or an empty unit list refuses the transfer at once.
        if (target.IsFake || units.Count == 0) {

            return false;
        }

        // transfers holds one entry for each tile that takes units: the target first, then
        // neighbours in the order they were tried.
        List<UnitsTransferData> transfers = GetTransfers(units, newOwner, target);

        // only one target allowed
        if (transfers.Count > 1 || transfers.Count == 1 && transfers[0].target != target) {

            // With targetOnly, every unit must fit on the target itself, so a plan that uses any
            // other tile, or more than one tile, is refused. Without it, any non-empty plan is
            // carried out, even one that places only some of the units.
            if (targetOnly) {

                return false;
            }
        }

        // we cant transfer sth
        if (transfers.Count == 0) {

            return false;
        }

        foreach (UnitsTransferData transferData in transfers) {

            // its going to happen
            if (transferData.target.army != null) {

                // Joining an existing army: the visibility pair brackets the additions, so the
                // army is seen before and after it grows.
                transferData.target.army.UpdateVisibleTilesBeforeChange();

                foreach (WorldUnitData unit in transferData.units) {

                    // new owner
                    if (unit.army != null) {

                        // Each unit leaves its old army first. An old army left empty is removed
                        // using the view distance it had before this unit left.
                        int armyViewDist = unit.army.ViewDistance;
                        unit.army.units.Remove(unit);

                        // no units? remove army
                        if (unit.army.units.Count == 0) {

                            RemoveArmy(unit.army, armyViewDist);
                        }
                    }

                    // When a hero passes between two different sorcerer lords, its items are
                    // removed from the old lord's list and added to the new one's. A hero that had
                    // no army just adds its items to the new owner's list. Distinct drops items
                    // already listed. newOwner is cast to WorldSorcererLord on both paths.
                    if (unit.stats.IsHero) {

                        if (unit.army != null) {

                            if (unit.army.faction.IsSorcerer && newOwner.IsSorcerer && unit.army.faction != newOwner) {

                                (unit.army.faction as WorldSorcererLord).items.RemoveAll(it => unit.stats.itemsContainer.Items.Contains(it));
                                (newOwner as WorldSorcererLord).items.AddRange(unit.stats.itemsContainer.Items);
                                (newOwner as WorldSorcererLord).items = (newOwner as WorldSorcererLord).items.Distinct().ToList();
                            }

                        } else {

                            (newOwner as WorldSorcererLord).items.AddRange(unit.stats.itemsContainer.Items);
                            (newOwner as WorldSorcererLord).items = (newOwner as WorldSorcererLord).items.Distinct().ToList();
                        }
                    }

                    // The unit joins the target army and takes its AI group id and army type from
                    // that army's AIStats.
                    unit.army = transferData.target.army;
                    transferData.target.army.units.Add(unit);
                    unit.AIID = transferData.target.army.AIStats.AIID;
                    unit.AIArmyType = transferData.target.army.AIStats.Type;
                }

                transferData.target.army.UpdateVisibleTilesAfterChange();

            } else {

                // start a new army
                foreach (WorldUnitData unit in transferData.units) {

                    // On a free tile, units leave their old armies the same way. Then one new
                    // WorldArmyData is built for the new owner on that tile, holding all of them.
                    if (unit.army != null) {

                        int armyViewDist = unit.army.ViewDistance;
                        unit.army.units.Remove(unit);

                        // no units? remove army
                        if (unit.army.units.Count == 0) {

                            RemoveArmy(unit.army, armyViewDist);
                        }
                    }

                    if (unit.stats.IsHero) {

                        if (unit.army != null) {

                            if (unit.army.faction.IsSorcerer && newOwner.IsSorcerer && unit.army.faction != newOwner) {

                                (unit.army.faction as WorldSorcererLord).items.RemoveAll(it => unit.stats.itemsContainer.Items.Contains(it));
                                (newOwner as WorldSorcererLord).items.AddRange(unit.stats.itemsContainer.Items);
                                (newOwner as WorldSorcererLord).items = (newOwner as WorldSorcererLord).items.Distinct().ToList();
                            }

                        } else {

                            (newOwner as WorldSorcererLord).items.AddRange(unit.stats.itemsContainer.Items);
                            (newOwner as WorldSorcererLord).items = (newOwner as WorldSorcererLord).items.Distinct().ToList();
                        }
                    }
                }

                WorldArmyData arm = new WorldArmyData(newOwner, transferData.target, transferData.units, null, false);
            }
        }

        // True means at least one tile took units, not that every unit was placed.
        return true;
    }

    public bool Transfer(WorldUnitData unit, WorldFaction newOwner, WorldTileData target, bool targetOnly = false) {

        return Transfer(new List<WorldUnitData> { unit }, newOwner, target, targetOnly);
    }

    /// <summary>
    /// Defines which units can stay on tile anyhow. If tile is walkable at all.
    /// </summary>
    private List<UnitsTransferData> GetTransfers(List<WorldUnitData> units, WorldFaction newOwner, WorldTileData target) {

        // The caller's list is copied because GetTransfersFromTargetOnly removes placed units from
        // whatever list it is given, and the caller may be passing an army's own unit list.
        List<UnitsTransferData> result = new List<UnitsTransferData>();
        List<WorldUnitData> allUnitsToTransfer = new List<WorldUnitData>(units);

        // For AI owners, SetAIType(false) is called on every unit before any tile is tested.
        if (!newOwner.isControledByPlayer) {

            foreach (WorldUnitData unit in allUnitsToTransfer) {

                unit.SetAIType(false);
            }
        }

        // first check for the target
        result.AddRange(GetTransfersFromTargetOnly(allUnitsToTransfer, newOwner, target));

        // Neighbours24 tiles are tried in stored order after the target, stopping once every unit
        // has a place. Units still without a place after the last neighbour are simply missing
        // from the result.
        foreach (WorldTileData tile in target.Neighbours24) {

            if (allUnitsToTransfer.Count != 0) {

                result.AddRange(GetTransfersFromTargetOnly(allUnitsToTransfer, newOwner, tile));

            } else {

                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Only checks one tile.
    /// </summary>
    private List<UnitsTransferData> GetTransfersFromTargetOnly(List<WorldUnitData> units, WorldFaction newOwner, WorldTileData target) {

        // army is a scratch army used only to ask CanStandHere about growing sets of units; this
        // method never adds it to a faction or a tile.
        WorldArmyData army = new WorldArmyData();
        WorldArmyData targetArmy = null;

        List<UnitsTransferData> results = new List<UnitsTransferData>();

        WorldUnitData tempArmyStarterUnit = null;

        // There are three cases. A friendly army with room is extended. A full friendly army, or
        // another faction's army, gives no result. An empty tile gets a probe army seeded with the
        // first unit.
        if (target.army != null && target.army.faction == newOwner) {

            if (target.army.units.Count < target.army.capacity) {

                targetArmy = target.army;

            } else {

                return results;
            }

        } else if (target.army == null) {

            // The seed unit leaves units now and is added back, at the end of the list, if the
            // tile turns out unusable. A failed tile therefore leaves the caller's list holding
            // the same units.
            targetArmy = new WorldArmyData();

            targetArmy.faction = newOwner;
            targetArmy.units.Add(units[0]);
            targetArmy.AIStats = new AIArmyStats(targetArmy);
            targetArmy.AIStats.Type = units[0].AIArmyType;

            tempArmyStarterUnit = units[0];
            units.Remove(tempArmyStarterUnit);

        } else {

            return results;
        }

        // start up
        army.units.AddRange(targetArmy.units);

        // first check target tile
        if (!army.CanStandHere(target)) {

            if (tempArmyStarterUnit != null) {

                units.Add(tempArmyStarterUnit);
            }

            // tile is not walkable - we cannot transfer, return empty
            return results;
        }

        // The loop runs over a copy because units is changed after it. For AI owners, only units
        // whose AIArmyTypeToChange equals the target army's type are tried; for a new army that
        // type is the seed unit's AIArmyType.
        List<WorldUnitData> localUnits = new List<WorldUnitData>(units);

        if (!newOwner.isControledByPlayer) {

            localUnits = localUnits.Where(u => u.AIArmyTypeToChange == targetArmy.AIStats.Type).ToList();
        }

        // now go units one by one
        foreach (WorldUnitData unit in localUnits) {

            // Units are tried one at a time. A unit that leaves the group unable to stand is
            // dropped and the next is tried. The first unit that pushes the count past capacity is
            // dropped and ends the scan: with capacity 8 and 6 units already there, two more are
            // admitted and the ninth stops the loop.
            army.units.Add(unit);

            if (!army.CanStandHere(target)) {

                // this unit can not stand in the tile - remove it from army
                army.units.Remove(unit);

            } else if (army.units.Count > targetArmy.capacity) {

                // army is full
                army.units.Remove(unit);
                break;
            }
        }

        // a good target found
        List<WorldUnitData> toTransfer = army.units.Except(targetArmy.units).ToList();

        // toTransfer holds the units added beyond those the target already had. The seed unit was
        // part of that starting set, so it is added back explicitly.
        if (tempArmyStarterUnit != null) {

            toTransfer.Add(tempArmyStarterUnit);
        }

        // Placed units leave the caller's list, so later tiles only see the units still unplaced.
        if (toTransfer.Count > 0) {

            UnitsTransferData t = new UnitsTransferData();
            t.target = target;
            t.units = toTransfer;
            results.Add(t);

            // remove the part
            units.RemoveAll(u => toTransfer.Contains(u));
        }

        return results;
    }

    /// <summary>
    /// units must be non-empty, and units[0] must belong to an army, whose tile is the starting
    /// point. A neighbouring army of the same AI group is preferred. Otherwise the first of the
    /// eight neighbours that the whole group can walk on and that is empty or holds that group is
    /// taken. Null when no tile qualifies.
    /// </summary>
    public WorldTileData FindTileToSplit(List<WorldUnitData> units) {

        WorldArmyData army = new WorldArmyData();
        army.units.AddRange(units);

        WorldTileData tileOfMotherArmy = units[0].army.Tile;
        int groupID = units[0].AIID;

        if (tileOfMotherArmy.Neighbours8.Where(nt => nt.army != null && nt.army.AIStats.AIID == groupID).Count() > 0) {

            return tileOfMotherArmy.Neighbours8.Where(nt => nt.army != null && nt.army.AIStats.AIID == groupID).First();
        }

        WorldTileData bestFreeTile = null;

        foreach (WorldTileData tile in tileOfMotherArmy.Neighbours8) {

            if (WorldTileData.IsWalkableByArmy(tile, army)) {

                if (tile.army == null || (tile.army != null && tile.army.AIStats.AIID == groupID)) {

                    bestFreeTile = tile;
                    break;
                }
            }
        }

        return bestFreeTile;
    }

    /// <summary>
    /// Remove army from world.
    /// </summary>
    public void RemoveArmy(WorldArmyData army, int lastViewDistance = -1, bool leaveSpawnIfVisible = false) {

        // An army missing from its faction's list counts as already removed, so a repeated call
        // does nothing.
        if (!army.faction.armies.Contains(army)) {

            return;
        }

        // clear tile army and destroy its flag
        if (!army.Tile.IsFake) {

            // On a real tile, the tile is freed and any army flag on its feature is destroyed. On
            // a fake tile, the connected tile's feature loses its guardians instead.
            army.Tile.army = null;

            if (army.Tile.worldFeature != null && army.Tile.worldFeature.armyFlag != null) {

                UnityEngine.Object.Destroy(army.Tile.worldFeature.armyFlag.gameObject);
            }

        } else {

            //clear guardians list
            if (army.Tile.connectedTile.worldFeature != null) {

                if (army.Tile.connectedTile.worldFeature != null) {

                    army.Tile.connectedTile.worldFeature.guardians = null;
                }
            }
        }

        // clear assigned game object
        RemoveArmyGO(army, leaveSpawnIfVisible);

        // remove from faction
        WorldFaction f = army.faction;
        // After leaving the faction, visibility is refreshed with lastViewDistance. Callers that
        // emptied the army saved that distance beforehand; -1 is the default when the caller
        // passes none.
        f.armies.Remove(army);

        // refresh visible paths
        army.UpdateVisibleTilesBeforeChange(lastViewDistance);

        // destroy work follow if needed
        if (army.Tile != null && army.Tile.workFollowTarget != null) {

            // A work-follow marker on the army's tile is cleared and its object destroyed.
            army.Tile.workFollowTarget.Clear();
            UnityEngine.Object.Destroy(army.Tile.workFollowTarget.gameObject);
        }

        army.Target = null;

        army = null;

        // Removing an army can leave others with no foreign army beside them, so invisibility is
        // evaluated again for all factions.
        Singleton<WorldArmyManager>.Me.RefreshArmiesInvisibility();
    }

    /// <summary>
    /// Realize RemoveArmyGO and SpawnArmyGO after tile change position.
    /// </summary>
    public void RespawnArmy(WorldArmyData army) {

        // Only armies that currently have an object are rebuilt; an army without one stays
        // without.
        if (army.armyGO != null) {

            RemoveArmyGO(army, false);

            SpawnArmyGO(army);
        }
    }

    /// <summary>
    /// Create army GO, assign tags and layers, create UAC controler. Used when new army spawns.
    /// </summary>
    public WorldArmy SpawnArmyGO(WorldArmyData army) {

        // The army object is built from unitSpawnTemplate with the leader's spawn as its display
        // child, so army.leader must be set beforehand. The object is added to armiesGO, raised to
        // its height and placed at DisplayPosition, with a faction flag attached.
        GameObject go = GameObject.Instantiate(unitSpawnTemplate) as GameObject;
        WorldArmy worldArmy = go.GetComponent<WorldArmy>();
        worldArmy.Data = army;

        go.transform.rotation = army.displayRotation;
        worldArmy.DisplayChild = UnitSpawnInfo.SpawnWorld(go.transform, army.leader.spawn);
        armiesGO.Add(worldArmy);
        army.UpdateArmyHeight(true);
        worldArmy.transform.position = army.DisplayPosition;

        SpawnFlag(army, go.transform);

        // Add a Selection Marker to Spawn
        worldArmy.selectionMarker = GameObject.Instantiate(selectionMarkerPrefab) as GameObject;
        // The selection marker is parented at the army's origin, keeps the prefab's local rotation
        // and starts hidden.
        worldArmy.selectionMarker.transform.parent = worldArmy.transform;
        worldArmy.selectionMarker.transform.localPosition = Vector3.zero;
        worldArmy.selectionMarker.transform.localScale = Vector3.one;
        worldArmy.selectionMarker.transform.localRotation = selectionMarkerPrefab.transform.localRotation;
        worldArmy.selectionMarker.SetActive(false);

        // Show Outline if needed
        if (army.armyGO.IsHover) {

            // Outline priority is hover first, then selection, then the constant outline.
            worldArmy.ShowArmyHoverOutline();

        } else if (army.IsSelected) {

            worldArmy.ShowArmySelectionOutline();

        } else {

            worldArmy.ShowArmyConstOutline();
        }

        // Adding a Civilian Unit to represent HeroSlayer/Boar
        if (army.busyUnits.Count > 0) {

            // When some, but not all, units are busy, the first busy unit is shown beside the army
            // as a civilian figure playing the world ability animation.
            if (army.units.Count > army.busyUnits.Count) {

                worldArmy.ShowCivilianUnit(army.busyUnits[0]);
                worldArmy.civilianUAC.DefaultIdleSmall = UnitAnimationType.ABILITY_WORLD;
            }
        }

        if (worldArmy) {

            // Create Proj material
            worldArmy.selectionProjector.mat = worldArmy.selectionProjector.projector.material;

            if (worldArmy.selectionProjector != null) {

                // The projector ignores the path-marker layer for land or water, depending on the
                // army's tile. It is active only for the current player's selected army.
                worldArmy.selectionProjector.projector.ignoreLayers =
                    (int)(army.Tile.IsLand ? WorldGlobal.mapControl.pathMarkerLand : WorldGlobal.mapControl.pathMarkerWater);
            }

            if (army.faction == WorldGlobal.currentPlayerFaction && worldArmy) {

                if (army.IsSelected) {

                    worldArmy.selectionProjector.ActivateProjector();

                } else {

                    if (worldArmy.selectionProjector != null) {

                        worldArmy.selectionProjector.DeactivateProjector();
                    }
                }
            } else {

                if (worldArmy.selectionProjector != null) {

                    worldArmy.selectionProjector.DeactivateProjector();
                }
            }
        }

        return worldArmy;
    }

    public GameObject SpawnFlag(WorldArmyData army, Transform parent) {

        GameObject go = GameObject.Instantiate(flagPrefab) as GameObject;
        go.transform.parent = parent;
        // The flag floats two units above its parent.
        go.transform.position = parent.position + new Vector3(0, 2, 0);

        int race = (int)army.faction.race;

        // Neutral city factions and the roaming faction use material 13, and any index past the
        // end of flagsMaterials falls back to 0.
        if (army.faction.isNeutralCityFaction || army.faction == WorldGlobal.roamingsFaction) {

            race = 13;
        }

        if (race >= flagsMaterials.Length) {

            race = 0;
        }

        // Reading Renderer.material gives this flag its own material instance, so tinting it with
        // the faction colour leaves other flags unchanged.
        go.GetComponent<Renderer>().material = flagsMaterials[race];
        go.GetComponent<Renderer>().material.color = army.faction.factionColor;

        return go;
    }

    public void RefreshArmiesInvisibility() {

        foreach (WorldFaction faction in WorldTurnManager.ActiveFactions) {

            // Only armies that CanBeInvisible are considered. findEnemy stays true only when none
            // of the eight neighbouring tiles holds another faction's army, and then the army is
            // made invisible. Armies next to a foreign army are left as they are; nothing here
            // makes them visible.
            foreach (WorldArmyData army in faction.armies.Where(a => a.CanBeInvisible)) {

                bool findEnemy = true;

                foreach (WorldTileData tile in army.Tile.Neighbours8) {

                    if (tile.army != null && tile.army.faction != army.faction) {

                        findEnemy = false;
                        break;
                    }
                }

                if (findEnemy) {

                    army.MakeInvisible();
                }
            }
        }
    }

    public void SetEmblemColor(GameObject go, Color c) {

        // Only direct children are visited. Each child with a renderer gets the colour in its
        // material's _EColor property.
        foreach (Transform child in go.transform) {

            if (child.GetComponent<Renderer>() != null) {

                child.GetComponent<Renderer>().material.SetColor("_EColor", c);
            }
        }
    }

    /// <summary>
    /// Do not forget to realize GetArmyGOSpawn(army) after RemoveArmyGO(army);
    /// </summary>
    public void RemoveArmyGO(WorldArmyData army, bool leaveSpawnIfVisible = false, bool tryToDeselect = true) {

        // An army without an object is left alone.
        if (army.armyGO != null) {

            // The selected army is deselected first unless the caller asks otherwise, as SplitArmy
            // does for the army it is splitting.
            if (army == WorldGlobal.selectedArmy && tryToDeselect) {

                DeselectArmy();
            }

            army.armyGO.HideCivilianUnit();

            // The object is destroyed unless the caller asked to leave the spawn and
            // leaveSpawnEnabled is also on. DestroyImmediate removes it at once, and its armiesGO
            // entry is removed by the index found before destruction.
            if (!leaveSpawnIfVisible || !leaveSpawnEnabled) {

                int i = armiesGO.IndexOf(army.armyGO);
                UnityEngine.Object.DestroyImmediate(army.armyGO.gameObject);
                armiesGO.RemoveAt(i);
            }
        }
    }

    #endregion

    #region ARMY SELECTION

    public void SelectArmy(WorldArmyData army) {

        // A null army changes nothing, and the previous selection stays as it was.
        if (army == null) {

            return;
        }

        // The new selection is set without deselecting the previous army; SelectNextArmy and
        // SelectPreviousArmy call DeselectArmy first.
        WorldGlobal.selectedArmy = army;

        if (army.armyGO != null) {

            if (army.armyGO.IsHover) {

                army.armyGO.ShowArmyHoverOutline();

            } else {

                army.armyGO.ShowArmySelectionOutline();
            }
        }

        army.UpdateGraphForMe(false);

        WorldGUI.armyInfo.ShowArmyInfo(army);

        if (army.destFlag != null) {

            army.destFlag.gameObject.SetActive(true);
        }

        if (army.faction == WorldGlobal.currentPlayerFaction) {

            Singleton<TutorialManager>.Me.FireTutorial(GUIType.WorldGUI, TutorialType.Unit_Selected, UIAnchor.Side.TopRight);
            Singleton<TutorialManager>.Me.FireTutorial(GUIType.WorldGUI, TutorialType.Splitting_Units, UIAnchor.Side.TopRight);
        }

        // Activate Selection Proj
        if (army.faction == WorldGlobal.currentPlayerFaction && army.armyGO != null) {

            army.armyGO.selectionProjector.ActivateProjector();
            army.armyGO.selectionProjector.projector.ignoreLayers = 1;
            army.armyGO.selectionProjector.projector.ignoreLayers =
                (int)(army.Tile.IsLand ? WorldGlobal.mapControl.pathMarkerLand : WorldGlobal.mapControl.pathMarkerWater);
        }

        if (army.faction == WorldGlobal.currentPlayerFaction) {

            WorldGUI.unitSwitcher.RefreshUnitSwitcher();
        }
    }

    public void DeselectArmy() {

        // With no army selected, only the last path tile animation is stopped and the unit
        // switcher refreshed.
        if (WorldGlobal.mouseInput != null) {

            WorldGlobal.mouseInput.lastPathTileAnimation.enabled = false;
        }

        if (WorldGlobal.selectedArmy != null) {

            // try to hide outline
            if (WorldGlobal.selectedArmy.armyGO != null) {

                WorldGlobal.selectedArmy.armyGO.selectionMarker.SetActive(false);

                if (WorldGlobal.selectedArmy.armyGO.IsHover) {

                    WorldGlobal.selectedArmy.armyGO.ShowArmyHoverOutline();

                } else {

                    WorldGlobal.selectedArmy.armyGO.ShowArmyConstOutline();
                }

            } else {

                // A selected army without an object is simply cleared. This early return skips the
                // flag, projector and path cleanup below, as well as the unit switcher refresh.
                WorldGlobal.selectedArmy = null;

                WorldGUI.armyInfo.HideArmyInfo();
                return;
            }

            // When the tile's feature hides armies, a flag is spawned on the feature and stored as
            // its armyFlag, which RemoveArmy destroys later.
            if (WorldGlobal.selectedArmy.Tile.worldFeature != null && WorldGlobal.selectedArmy.Tile.worldFeature.hideArmy) {

                WorldGlobal.selectedArmy.Tile.worldFeature.armyFlag = Singleton<WorldArmyManager>.Me.SpawnFlag(WorldGlobal.selectedArmy,
                    WorldGlobal.selectedArmy.Tile.worldFeature.transform);
            }

            // Hide flag
            if (WorldGlobal.selectedArmy.destFlag != null) {

                WorldGlobal.selectedArmy.destFlag.gameObject.SetActive(false);
            }

            // Deactivate Selection Proj
            if (WorldGlobal.selectedArmy.faction == WorldGlobal.currentPlayerFaction && WorldGlobal.selectedArmy.armyGO.selectionProjector != null) {

                WorldGlobal.selectedArmy.armyGO.selectionProjector.DeactivateProjector();
            }

            // The selection is cleared only after the outline, flag and projector have been
            // updated, because those steps read it.
            WorldGlobal.selectedArmy = null;

            WorldGUI.armyInfo.HideArmyInfo();
            WorldGlobal.mouseInput.ClearLastTilePath();
        }

        WorldGUI.unitSwitcher.RefreshUnitSwitcher();
    }

    public void SelectNextArmy() {

        bool isChoosen = false;

        // Steps currentArmyIndex forward with wrap-around, at most Count times, and selects the
        // first army that is not already selected. With three armies, index 2 and armies[0]
        // selected, the index moves to 0 (skipped) and then 1 is selected.
        for (int i = 0; i < WorldGlobal.currentPlayerFaction.armies.Count; i++) {

            currentArmyIndex++;

            if (currentArmyIndex >= WorldGlobal.currentPlayerFaction.armies.Count) {

                currentArmyIndex = 0;
            }

            if (WorldGlobal.currentPlayerFaction.armies[currentArmyIndex] != WorldGlobal.selectedArmy) {

                isChoosen = true;
                DeselectArmy();
                WorldGlobal.mapControl.CenterAt(WorldGlobal.currentPlayerFaction.armies[currentArmyIndex].Tile);
                SelectArmy(WorldGlobal.currentPlayerFaction.armies[currentArmyIndex]);
                break;
            }
        }

        // Afterwards, whatever army is selected is centred and selected again. When the player's
        // only army was already selected, this is what recentres the view on it.
        if (WorldGlobal.selectedArmy != null) {

            WorldGlobal.mapControl.CenterAt(WorldGlobal.selectedArmy.Tile);
            SelectArmy(WorldGlobal.selectedArmy);
        }
    }

    public void SelectPreviousArmy() {

        bool isChoosen = false;

        // The same scan run backwards: stepping below 0 wraps to the last army.
        for (int i = 0; i < WorldGlobal.currentPlayerFaction.armies.Count; i++) {

            currentArmyIndex--;

            if (currentArmyIndex < 0) {

                currentArmyIndex = WorldGlobal.currentPlayerFaction.armies.Count - 1;
            }

            if (WorldGlobal.currentPlayerFaction.armies[currentArmyIndex] != WorldGlobal.selectedArmy) {

                isChoosen = true;
                DeselectArmy();
                WorldGlobal.mapControl.CenterAt(WorldGlobal.currentPlayerFaction.armies[currentArmyIndex].Tile);
                SelectArmy(WorldGlobal.currentPlayerFaction.armies[currentArmyIndex]);
                break;
            }
        }

        if (WorldGlobal.selectedArmy != null) {

            WorldGlobal.mapControl.CenterAt(WorldGlobal.selectedArmy.Tile);
            SelectArmy(WorldGlobal.selectedArmy);
        }
    }

    #endregion

    #region HELPER METHODS

    public void RefreshArmiesGOPositions() {

        // Destroyed Unity objects compare equal to null, so entries whose objects were destroyed
        // elsewhere are dropped before positions are refreshed.
        armiesGO.RemoveAll(a => a == null);

        for (int i = 0; i < armiesGO.Count; i++) {

            armiesGO[i].transform.position = armiesGO[i].Data.DisplayPosition;
        }
    }

    /// <summary>
    /// Called by world manager in new turn.
    /// </summary>
    public void OnTurnStart() {

        float consumeModifier = 1.0f;
        bool dontUsePrevTurnPoints = false;

        // flags[7] doubles the healing modifier and flags[6] halves it. flags[6] is checked last,
        // so with both set the modifier is 0.5.
        if (WorldGlobal.flags[7] > 0) {

            consumeModifier = 2.0f;
        }

        if (WorldGlobal.flags[6] > 0) {

            consumeModifier = 0.5f;
        }

        float additionalHealing = 0.0f;

        // The Healer discipline adds a fixed amount to each army's healing this turn.
        if (WorldTurnManager.currentFaction.IsSorcerer && (WorldTurnManager.currentFaction as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Healer)) {

            additionalHealing += Constants.DisciplineConsts.disciplineHealerBonus;
        }

        foreach (WorldArmyData army in WorldTurnManager.currentFaction.armies) {

            // For each army, in order: movement points restored, Armsmaster, healing, spell
            // effects, WAIT or SKIP reset to DEFAULT, Regeneration, then the moved flags cleared.
            army.RestoreCurrentMovementPoints();

            army.Armsmaster();

            army.skipMovedThisTurn = false;

            // city
            if (army.Tile.worldFeature != null && army.Tile.worldFeature.GetType() == typeof(WFCity) &&
                (army.Tile.worldFeature as WFCity).CapturedBy == army.faction) {

                // In a city captured by the army's own faction, localFlags[3] above 0 heals with
                // the third argument set to true. Otherwise localFlags[4] adds a percentage to the
                // modifier: 25 gives 1.0 + 0.25 = 1.25.
                if ((army.Tile.worldFeature as WFCity).localFlags[3] > 0) {

                    army.NaturalHealing(consumeModifier, additionalHealing, true);

                } else {

                    // boost if city building healing
                    float healBuildingBonus = (army.Tile.worldFeature as WFCity).localFlags[4] / 100.0f;
                    army.NaturalHealing(consumeModifier + healBuildingBonus, additionalHealing, dontUsePrevTurnPoints);
                }

            } else {

                army.NaturalHealing(consumeModifier, additionalHealing, dontUsePrevTurnPoints);
            }

            army.ApplySpellEffects();

            if (army.armyAction == WorldArmyAction.WAIT || army.armyAction == WorldArmyAction.SKIP) {

                army.armyAction = WorldArmyAction.DEFAULT;
            }

            army.Regeneration();

            army.movedThisTurn = false;
        }

        // recover
        foreach (WorldUnitData unit in WorldTurnManager.currentFaction.GetHeroes()) {

            // Heroes with any mana recover 20 percent of their maximum, rounded and capped at the
            // maximum. Mana 23 restores RoundToInt(4.6) = 5.
            if (unit.stats.mana > 0) {

                unit.stats.remainingMana += Mathf.RoundToInt(0.2f * unit.stats.mana);

                if (unit.stats.remainingMana >= unit.stats.mana) {

                    unit.stats.remainingMana = unit.stats.mana;
                }
            }

        }

    }

    /// <summary>
    /// Runs as a coroutine but finishes without yielding a frame. Guardians do no work here.
    /// </summary>
    public IEnumerator OnTurnEnd() {

        if (WorldTurnManager.currentFaction == WorldGlobal.guardiansFaction) {

            yield break;
        }

        //check road build
        foreach (WorldArmyData army in WorldTurnManager.currentFaction.armies) {

            WorldTileData tile = army.Tile;

            bool roadUnderConstriction = false;
            bool corruptionUnderConstraction = false;
            bool purifyUnderConstraction = false;

            // Busy units work on their army's tile. Units with strategic ability 2 lower
            // roadBuildCost by 2 for dwarves and by 1 otherwise; ability 3 lowers
            // corruptionBuildCost by 4, and ability 4 lowers purifyBuildCost by 4, each only while
            // that cost is still positive. Every busy unit contributes, so a cost of 3 with one
            // dwarf goes 3 to 1, then 1 to -1.
            foreach (WorldUnitData unit in army.busyUnits) {

                if (unit.stats.strategicAbilities.Contains(2) && tile.roadBuildCost > 0) {

                    int buildPoints = 0;

                    if (unit.stats.race == FactionRace.DWARVES) {

                        buildPoints = 2;

                    } else {

                        buildPoints = 1;
                    }

                    if (tile.roadBuildCost > 0) {

                        tile.roadBuildCost -= buildPoints;
                    }

                    roadUnderConstriction = true;
                }

                if (unit.stats.strategicAbilities.Contains(3) && tile.corruptionBuildCost > 0) {

                    int corruptPoints = 4;

                    if (tile.corruptionBuildCost > 0) {

                        tile.corruptionBuildCost -= corruptPoints;
                    }

                    corruptionUnderConstraction = true;
                }

                if (unit.stats.strategicAbilities.Contains(4) && tile.purifyBuildCost > 0) {

                    int purifyPoints = 4;

                    if (tile.purifyBuildCost > 0) {

                        tile.purifyBuildCost -= purifyPoints;
                    }

                    purifyUnderConstraction = true;
                }
            }

            // A cost at or below 0 completes the work only if some unit worked on it this turn.
            // The cost is set to -1, the tile changes, the working units stop being busy, the
            // army's object is rebuilt and the construction detail is removed.
            if (tile.roadBuildCost <= 0 && roadUnderConstriction) {

                tile.roadBuildCost = -1;
                tile.IsRoad = true;

                army.busyUnits.RemoveAll(u => u.stats.strategicAbilities.Contains(2));

                if (army.armyGO) {

                    RespawnArmy(army);
                }

                WorldGlobal.mapCreator.RemoveDetail("buildRoad_1", tile);
                WorldGlobal.mapCreator.RefreshTileRoad(tile, true);
            }

            if (tile.corruptionBuildCost <= 0 && corruptionUnderConstraction) {

                tile.corruptionBuildCost = -1;
                tile.Corrupted = true;

                army.busyUnits.RemoveAll(u => u.stats.strategicAbilities.Contains(3));

                if (army.armyGO) {

                    RespawnArmy(army);
                }

                WorldGlobal.mapCreator.RemoveDetail("buildRoad_1", tile);

                WorldGlobal.mapCreator.RefreshInfoTexturesForTile(tile, false);
                WorldGlobal.mapControl.RefreshPatchesGO(false);
            }

            if (tile.purifyBuildCost <= 0 && purifyUnderConstraction) {

                tile.purifyBuildCost = -1;
                tile.Corrupted = false;

                army.busyUnits.RemoveAll(u => u.stats.strategicAbilities.Contains(4));

                if (army.armyGO) {

                    RespawnArmy(army);
                }

                WorldGlobal.mapCreator.RemoveDetail("buildRoad_1", tile);

                WorldGlobal.mapCreator.RefreshInfoTexturesForTile(tile, false);
                WorldGlobal.mapControl.RefreshPatchesGO(false);
            }

            // Called for every army, whether or not any work finished.
            tile.UpdateWorkFollow();
        }

        yield break;
    }

    /// <summary>
    /// Projects whether upkeep for one group of the faction's units would leave a resource short,
    /// returning true if so. Only sorcerer factions that pay upkeep are checked.
    /// </summary>
    public bool CheckUnitsUpkeep(WorldFaction f, bool all, bool heroes = false, bool ships = false) {

        if (f.IsSorcerer && (f as WorldSorcererLord).payUpkeep) {

            WorldSorcererLord lord = f as WorldSorcererLord;

            bool gold = false;
            bool magic = false;
            bool food = false;
            bool negative = false;

            // types is a shared array that is reused across calls and cleared first. It is indexed
            // by (int)UnitType, which relies on the enum values running from 0 without gaps. Ships
            // take priority over heroes (HERO and CHAMPION), and heroes over ordinary units and
            // monsters.
            for (int i = 0; i < types.Length; i++) {

                types[i] = false;
            }

            if (ships) {

                types[(int)UnitType.SHIP] = true;

            } else if (heroes) {

                types[(int)UnitType.HERO] = true;
                types[(int)UnitType.CHAMPION] = true;

            } else if (!heroes) {

                types[(int)UnitType.UNIT] = true;
                types[(int)UnitType.MONSTER] = true;
            }

            foreach (WorldArmyData army in lord.armies) {

                for (int i = 0; i < army.units.Count; i++) {

                    if (types[(int)army.units[i].stats.type]) {

                        // Noble units add 5 gold to the projection instead of costing anything.
                        // Other units subtract all four upkeep costs from the lord's ATS
                        // projections in place, so each call lowers those fields again. Each flag
                        // records that some selected unit costs that resource.
                        if (army.units[i].stats.HasAbility(SpecialAbility.Noble)) {

                            lord.GoldATS += 5.0f;
                            gold = true;

                        } else {

                            if (army.units[i].GoldUpkeepCost > 0) {

                                gold = true;
                            }

                            if (army.units[i].ManaUpkeepCost > 0) {

                                magic = true;
                            }

                            if (army.units[i].FoodUpkeepCost > 0) {

                                food = true;
                            }

                            if (army.units[i].NEUpkeepCost > 0) {

                                negative = true;
                            }

                            lord.GoldATS -= army.units[i].GoldUpkeepCost;
                            lord.manaCrystalsATS -= army.units[i].ManaUpkeepCost;
                            lord.FoodATS -= army.units[i].FoodUpkeepCost;
                            lord.NegativeEnergyATS -= army.units[i].NEUpkeepCost;
                        }
                    }
                }
            }

            // A shortfall counts only for a resource some selected unit actually uses: gold or
            // negative energy below 0, mana crystals plus TotalMagicUpkeep below 0, or stored food
            // clamped to [0, MaxFoodStorage] plus FoodDiff below 0.
            if ((lord.GoldATS < 0.0f && gold) || (lord.manaCrystalsATS + lord.TotalMagicUpkeep < 0.0f && magic) ||
                (Mathf.Clamp(lord.Food, 0, lord.MaxFoodStorage) + lord.FoodDiff < 0.0f && food) ||
                (lord.NegativeEnergyATS < 0.0f && negative)) {

                return true;
            }

            return false;
        }

        return false;
    }

    public void CheckQueuedUnitsUpkeep(WorldFaction f) {

        if (f.IsSorcerer && (f as WorldSorcererLord).payUpkeep) {

            // Every queued unit entry in every city subtracts its template's upkeep from the same
            // four projections.
            foreach (WFCity city in f.cities) {

                foreach (WFCityBuildQueueEntry item in city.buildQueue) {

                    if (item.unit != null) {

                        (f as WorldSorcererLord).GoldATS -= item.unit.goldUpkeepCost;
                        (f as WorldSorcererLord).manaCrystalsATS -= item.unit.manaUpkeepCost;
                        (f as WorldSorcererLord).FoodATS -= item.unit.foodUpkeepCost;
                        (f as WorldSorcererLord).NegativeEnergyATS -= item.unit.neUpkeepCost;
                    }
                }
            }
        }
    }

    public void PayUnitsAutoUpkeep(bool all, bool heroes, bool ships) {

        WorldSorcererLord lord = WorldTurnManager.currentFaction as WorldSorcererLord;

        List<WorldUnitData> toBeRemoved = new List<WorldUnitData>();

        if (lord.payUpkeep) {

            // Same group choice as in CheckUnitsUpkeep, except that all adds units of every type.
            List<UnitType> types = new List<UnitType>();

            if (ships) {

                types.Add(UnitType.SHIP);

            } else if (heroes) {

                types.Add(UnitType.CHAMPION);
                types.Add(UnitType.HERO);

            } else if (!heroes) {

                types.Add(UnitType.UNIT);
                types.Add(UnitType.MONSTER);
            }

            List<WorldUnitData> orderedUnits = new List<WorldUnitData>();

            foreach (WorldArmyData army in lord.armies) {

                // Each army's units are sorted by totalUpkeep, cheapest first, and appended army
                // by army, so the order holds within an army, not across armies.
                orderedUnits.AddRange(army.units.Where(u => types.Contains(u.stats.type) || all).OrderBy(unit => unit.totalUpkeep));
            }

            foreach (WorldUnitData unit in orderedUnits) {

                // Units are paid for in that order. A unit deserts when the lord cannot cover one
                // of its positive costs: UNHALLOWED lords are checked on negative energy but not
                // on gold or food, other lords the reverse, and mana is checked for all. A lord
                // with 3 gold facing a unit that costs 4 gold loses that unit and is charged
                // nothing for it.
                if ((lord.Gold < unit.GoldUpkeepCost && unit.GoldUpkeepCost > 0 && lord.race != FactionRace.UNHALLOWED) ||
                    (lord.manaCrystals < unit.ManaUpkeepCost && unit.ManaUpkeepCost > 0) ||
                    (lord.Food < unit.FoodUpkeepCost && unit.FoodUpkeepCost > 0 && lord.race != FactionRace.UNHALLOWED) ||
                    (lord.NegativeEnergy < unit.NEUpkeepCost && unit.NEUpkeepCost > 0 && lord.race == FactionRace.UNHALLOWED)) {

                    toBeRemoved.Add(unit);

                    if (lord.isControledByPlayer) {

                        WorldGUI.infoMessagesManager.CreateNewMessage_UnitDeserted(unit, null);
                    }

                } else if (unit.stats.HasAbility(SpecialAbility.Noble)) {

                    // Noble units earn 5 gold instead of costing upkeep.
                    lord.Gold += 5.0f;

                } else {

                    lord.Gold -= unit.GoldUpkeepCost;
                    lord.manaCrystals -= unit.ManaUpkeepCost;
                    lord.Food -= unit.FoodUpkeepCost;
                    lord.NegativeEnergy -= unit.NEUpkeepCost;
                }
            }

            // Deserters are removed after the payment pass, with cause DISSMISS, which hands
            // heroes back to the heroes manager and skips the mana crystal and unit creation
            // effects. Every remaining army's object is then rebuilt.
            for (int i = 0; i < toBeRemoved.Count; i++) {

                Singleton<WorldArmyManager>.Me.RemoveUnit(toBeRemoved[i], UnitRemoveCause.DISSMISS);
            }

            foreach (WorldArmyData army in lord.armies) {

                RespawnArmy(army);
            }
        }
    }

    public void CheckArmiesWalkable(WorldFaction f) {

        // Units are collected first and removed afterwards, because RemoveUnit can remove an
        // emptied army from f.armies, and changing a List<T> while a foreach enumerates it throws
        // InvalidOperationException.
        List<WorldUnitData> unitsToBeRemoved = new List<WorldUnitData>();

        // for every army
        foreach (WorldArmyData a in f.armies) {

            List<WorldUnitData> unitsList = CheckArmyWalkable(a, false);

            if (unitsList != null) {

                unitsToBeRemoved.AddRange(unitsList);
            }
        }

        // for every unit to be removed
        foreach (WorldUnitData unit in unitsToBeRemoved) {

            RemoveUnit(unit, UnitRemoveCause.WALKABILITY_LOOSE);
        }
    }

    /// <summary>
    /// Check each unit walkability and remove it if needed - returns list of removed units (or null if army can stand here).
    /// </summary>
    public List<WorldUnitData> CheckArmyWalkable(WorldArmyData army, bool remove) {

        bool tmp;
        List<WorldUnitData> removedUnits = null;

        // Units are picked out only when the army as a whole cannot stand. A unit is picked when
        // its walkability table for the tile's plane is false at the tile type's index. Null,
        // rather than an empty list, means the army can stand.
        if (!army.CanStandHere(army.Tile)) {

            removedUnits = army.units.Where(u => !D20Utils.GetArmyTileWalkability(u, army.Tile.plane.type, out tmp)[(int)army.Tile.Type]).ToList();

            if (remove) {

                foreach (WorldUnitData unit in removedUnits) {

                    RemoveUnit(unit, UnitRemoveCause.WALKABILITY_LOOSE);
                }
            }
        }

        return removedUnits;
    }

    /// <summary>
    /// Check each unit walkability and remove it if needed - returns list of removed units (or null if army can stand here).
    /// This method is used before a regular army is created.
    /// </summary>
    public List<WorldUnitData> CheckArmyWalkable(List<WorldUnitData> units, WorldTileType tileType, PlaneType planeType, bool remove) {

        bool tmp;
        List<WorldUnitData> removedUnits = null;

        // A scratch army holds the units only so CanStandHere can be asked about a tile type and
        // plane. The units' own armies change only when remove is set.
        WorldArmyData army = new WorldArmyData();
        army.units.AddRange(units);

        if (!army.CanStandHere(tileType, planeType)) {

            removedUnits = army.units.Where(u => !D20Utils.GetArmyTileWalkability(u, planeType, out tmp)[(int)tileType]).ToList();

            if (remove) {

                foreach (WorldUnitData unit in removedUnits) {

                    RemoveUnit(unit, UnitRemoveCause.WALKABILITY_LOOSE);
                }
            }
        }

        return removedUnits;
    }

    public List<WorldArmyData> GetAllArmies() {

        // The armies are counted first, so the result list is allocated once with the right
        // capacity.
        int size = 0;

        foreach (WorldFaction faction in WorldTurnManager.ActiveFactions) {

            size += faction.armies.Count;
        }

        List<WorldArmyData> result = new List<WorldArmyData>(size);

        foreach (WorldFaction faction in WorldTurnManager.ActiveFactions) {

            result.AddRange(faction.armies);
        }

        return result;
    }

    /// <summary>
    /// Gets all not human armies within distance from target - by tile distance.
    /// </summary>
    public List<WorldArmyData> GetAIArmiesWithinRangeOfType(WorldTileData target, float range, AIArmyType type, WorldFaction faction) {

        return GetAIArmiesWithinRangeOfType(target, range, type, new List<WorldFaction> { faction });
    }

    /// <summary>
    /// Gets all not human armies within distance from target - by tile distance.
    /// </summary>
    public List<WorldArmyData> GetAIArmiesWithinRangeOfType(WorldTileData target, float range, AIArmyType type, List<WorldFaction> factions) {

        List<WorldArmyData> results = new List<WorldArmyData>();

        foreach (WorldFaction faction in factions) {

            // The distance test is strict, so an army exactly at range is excluded.
            results.AddRange(faction.armies.Where(a => a.AIStats.Type == type && WorldTileData.Distance(a.Tile, target, false) < range));
        }

        return results;
    }

    /// <summary>
    /// Gets all armies within distance from target - by tile distance.
    /// </summary>
    public List<WorldArmyData> GetArmiesWithinRange(WorldTileData target, float range, WorldFaction faction) {

        List<WorldArmyData> results = new List<WorldArmyData>();

        for (int i = 0; i < faction.armies.Count; i++) {

            if (WorldTileData.Distance(faction.armies[i].Tile, target, false) < range) {

                results.Add(faction.armies[i]);
            }
        }

        return results;
    }

    /// <summary>
    /// Gets all armies within distance from target - by tile distance.
    /// </summary>
    public List<WorldArmyData> GetArmiesWithinRange(WorldTileData target, float range, List<WorldFaction> factions) {

        List<WorldArmyData> results = new List<WorldArmyData>();

        for (int i = 0; i < factions.Count; i++) {

            for (int j = 0; j < factions[i].armies.Count; j++) {

                if (WorldTileData.Distance(factions[i].armies[j].Tile, target, false) < range) {

                    results.Add(factions[i].armies[j]);
                }
            }
        }

        return results;
    }

    public List<WorldArmyData> GetAIArmiesOfType(AIArmyType type, WorldFaction faction) {

        return GetAIArmiesOfType(type, new List<WorldFaction> { faction });
    }

    public List<WorldArmyData> GetAIArmiesOfType(List<AIArmyType> types, WorldFaction faction) {

        return GetAIArmiesOfType(types, new List<WorldFaction> { faction });
    }

    public List<WorldArmyData> GetAIArmiesOfType(List<AIArmyType> types, List<WorldFaction> factions) {

        List<WorldArmyData> results = new List<WorldArmyData>();

        foreach (WorldFaction faction in factions) {

            // Player-controlled factions are skipped in the AI-only queries.
            if (faction.isControledByPlayer) {

                continue;
            }

            results.AddRange(faction.armies.Where(a => types.Contains(a.AIStats.Type)));
        }

        return results;
    }

    public List<WorldArmyData> GetAIArmiesOfType(AIArmyType type, List<WorldFaction> factions) {

        List<WorldArmyData> results = new List<WorldArmyData>();

        foreach (WorldFaction faction in factions) {

            if (faction.isControledByPlayer) {

                continue;
            }

            results.AddRange(faction.armies.Where(a => a.AIStats.Type == type));
        }

        return results;
    }

    public List<WorldArmyData> GetAIArmies(List<WorldFaction> factions) {

        List<WorldArmyData> results = new List<WorldArmyData>();

        foreach (WorldFaction faction in factions) {

            if (faction.isControledByPlayer) {

                continue;
            }

            results.AddRange(faction.armies);
        }

        return results;
    }

    /// <summary>
    /// WARNING - it does not use factions.controlledByPlayer at all.
    /// </summary>
    public List<WorldArmyData> GetFactionsArmies(List<WorldFaction> factions) {

        List<WorldArmyData> results = new List<WorldArmyData>();

        foreach (WorldFaction faction in factions) {

            results.AddRange(faction.armies);
        }

        return results;
    }

    /// <summary>
    /// Gets neirest faction army.
    /// </summary>
    public WorldArmyData GetNearestArmy(WorldTileData target, WorldFaction faction) {

        WorldArmyData result = null;
        // Keeps the first army found at the smallest distance. Null when the faction has no
        // armies.
        float distance = float.MaxValue;

        foreach (WorldArmyData a in faction.armies) {

            float dist = WorldTileData.Distance(target, a.Tile, false);

            if (dist < distance) {

                result = a;
                distance = dist;
            }
        }

        return result;
    }

    /// <summary>
    /// Gets neirest faction army.
    /// </summary>
    public WorldArmyData GetNearestArmy(WorldTileData target, List<WorldFaction> factions) {

        WorldArmyData result = null;
        float distance = float.MaxValue;

        foreach (WorldArmyData a in GetFactionsArmies(factions)) {

            float dist = WorldTileData.Distance(target, a.Tile, false);

            if (dist < distance) {

                result = a;
                distance = dist;
            }
        }

        return result;
    }

    public int GetAIUnitsWithDestOfTypeCount(WorldTileData target, WorldFaction faction, AIArmyType type, bool includeQueue = false) {

        int result = 0;

        // Counts units, not armies: units whose AIArmyDest is the target, in armies of the given
        // type. When includeQueue is set, queued unit entries with the same destination and type
        // are added.
        foreach (WorldArmyData item in faction.armies.Where(a => a.AIStats.Type == type)) {

            result += item.units.Count(u => u.AIArmyDest == target);
        }

        if (includeQueue) {

            foreach (WFCity city in faction.cities) {

                result += city.buildQueue.Count(e => e.unit != null && e.AIArmyDest == target && e.AIArmyType == type);
            }
        }

        return result;
    }

    public int GetAIArmiesOfTypeCount(AIArmyType type, WorldFaction faction, bool includeQueue) {

        return GetAIArmiesOfTypeCount(new List<AIArmyType> { type }, faction, includeQueue);
    }

    public int GetAIArmiesOfTypeCount(List<AIArmyType> types, WorldFaction faction, bool includeQueue) {

        int result = faction.armies.Count(a => types.Contains(a.AIStats.Type));

        if (includeQueue) {

            // Queued entries count by AI group, so duplicate AIIDs count once: queued AIIDs 5, 5
            // and 7 add 2 to the army count.
            List<int> ids = new List<int>();

            foreach (WFCity city in faction.cities) {

                ids.AddRange(city.buildQueue.Where(e => e.unit != null && types.Contains(e.AIArmyType)).Select(e => e.AIID));
            }

            result += ids.Distinct().ToList().Count;
        }

        return result;
    }

    public bool GetUnitSpawn(int spawnId, out GameObject spawn) {

        foreach (GameObject item in spawns) {

            // Matches the prefab whose name starts with the id followed by an underscore, so id 12
            // matches "12_..." but not "120_...". The first match in spawns wins.
            if (item.name.StartsWith(spawnId + "_")) {

                spawn = item;
                return true;
            }
        }

        spawn = null;
        return false;
    }

    public WorldUnitData GetWallUnit(FactionRace race, int level) {

        // Looks up the race's template by sprite name, such as "wall_2" for level 2, and falls
        // back to HIGH_MEN's template of the same level.
        WorldUnitTemplate tmp = wallsTemplates.Find(tm => tm.race == race && tm.spriteName == "wall_" + level);

        // choose default
        if (tmp == null) {

            tmp = wallsTemplates.Find(tm => tm.race == FactionRace.HIGH_MEN && tm.spriteName == "wall_" + level);
        }

        return new WorldUnitData(tmp, -1, AIArmyType.EMPTY);
    }

    public WorldUnitData GetGateUnit(FactionRace race, int level) {

        WorldUnitTemplate tmp = wallsTemplates.Find(tm => tm.race == race && tm.spriteName == "gate_" + level);

        // choose default
        if (tmp == null) {

            tmp = wallsTemplates.Find(tm => tm.race == FactionRace.HIGH_MEN && tm.spriteName == "gate_" + level);
        }

        return new WorldUnitData(tmp, -1, AIArmyType.EMPTY);
    }

    public WorldUnitData GetTowerUnit(FactionRace race, int level) {

        // Towers have no fallback race; the unit is built from whatever Find returns.
        WorldUnitTemplate tmp = wallsTemplates.Find(tm => tm.race == race && tm.spriteName == "tower_" + level);

        return new WorldUnitData(tmp, -1, AIArmyType.EMPTY);
    }

    /// <summary>
    /// Checks for global spells which can be recast on unit - eg Spell of Mastery and Heroism.
    /// </summary>
    public void ManageRecasts(WorldUnitData unit) {

        // Skipped during battles and while a game loads. Every global enchantment of every
        // sorcerer that can target the unit is recast on it.
        if (!BattleGlobal.isBattleNow && !WorldGlobal.isLoadGame) {

            foreach (WorldSorcererLord lord in WorldTurnManager.SorcerersAll) {

                foreach (GlobalUnitEnchantmentContainer item in lord.globalUnitEnchantments) {

                    if (item.spell.isGlobal && item.spell.CanTarget(unit, (WorldFaction)item.owner)) {

                        item.Recast(unit);
                    }
                }

                // For the current faction with flags[10] above 0, a clone of strategic spell 199
                // is wrapped in a new enchantment container holding only this unit, and then cast.
                if (lord == WorldTurnManager.currentFaction && lord.flags[10] > 0) {

                    List<WorldUnitData> units = new List<WorldUnitData>();

                    units.Add(unit);

                    GlobalUnitEnchantmentContainer new_spell = new GlobalUnitEnchantmentContainer(units, SpellManager.strategicSpellDictionary[199].Clone());

                    // dont forget to cast it
                    new_spell.FirstCast();
                }
            }
        }
    }

    /// <summary>
    /// ContextMenu adds this to the component's inspector menu. It rebuilds animations on each
    /// spawn prefab's first child, which must carry a UnitAnimationControler.
    /// </summary>
    [ContextMenu("rebuild animations")]
    public void RefreshAnimations() {

        foreach (GameObject spawn in spawns) {

            spawn.transform.GetChild(0).GetComponent<UnitAnimationControler>().BuildAnimations();
        }
    }

    #endregion

    /// <summary>
    /// One planned placement: a tile and the units that will move onto it.
    /// GetTransfersFromTargetOnly produces these and Transfer applies them.
    /// </summary>
    private class UnitsTransferData {

        public WorldTileData target;
        public List<WorldUnitData> units;
    }
}
