/*
 * Defines one step of an AI army's order and carries it out as a coroutine. AIArmyOrder runs its
 * list of steps in turn, calling ResloveOrder on each and then reading resolved and failed to
 * decide whether to drop the step or stop for now. Each order type has its own case: walking a
 * waypoint list, merging, splitting, or casting a unit's strategic ability on the army's tile.
 * CheckTargetArmy runs before the target army is used, so an army that has left its faction no
 * longer counts and Target falls back to the stored tile. CheckElementalOrder judges whether a
 * step has become pointless, and a MOVE step uses it on its sibling steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Pojedynczy rozkaz armii.
/// </summary>
public class AIArmyElementalOrder
{
    #region // ***** FIELDS & PROPERTIES ***** //
    /// <summary>
    /// Punkty wyznaczające drogę.
    /// </summary>
    public List<WorldTileData> waypoints = new List<WorldTileData>();
    /// <summary>
    /// Typ rozkazu.
    /// </summary>
    public AIArmyElementalOrderType type;
    /// <summary>
    /// Cel rozkazu.
    /// </summary>
    public WorldTileData target;
    /// <summary>
    /// Start rozkazu. (nie używane)
    /// </summary>
    public WorldTileData start;
    /// <summary>
    /// Armia będąca celem rozkazu. (Reinforce/Transport)
    /// </summary>
    public WorldArmyData targetArmy;
    /// <summary>
    /// ID armii będącej celem doładowuania w przypadku wczytywania gry z zapisu.
    /// </summary>
    public int targetArmyIDForLoad;
    /// <summary>
    /// ID armii będącej celem doładowuania w przypadku wczytywania gry z zapisu.
    /// </summary>
    public int targetArmyFactionIDForLoad;
    /// <summary>
    /// Czy rozkaz został już zrealizowany.
    /// </summary>
    public bool resolved = false;
    /// <summary>
    /// Czy rozkaz nie mógł być wykonany.
    /// </summary>
    public bool failed = false;

    /// <summary>
    /// Cel rozkazu.
    /// </summary>
    public WorldTileData Target
    {
        get
        {
            // The target army is re-checked on each read, so Target follows that army's current
            // tile while it stays in its faction; otherwise the stored tile is returned, which may
            // be null.
            CheckTargetArmy();
            if (targetArmy != null) return targetArmy.Tile;
            return target;
        }
    }
    /// <summary>
    /// Keeps the waypoint read at the start of a move, so the same tile can be compared after the
    /// move even though waypoints may shift.
    /// </summary>
    WorldTileData _currentWaypoint;
    /// <summary>
    /// Obecnie realizowany punkt drogi.
    /// </summary>
    public WorldTileData CurrentWaypoint { get { if (waypoints != null && waypoints.Count > 0) return waypoints[0]; return null; } }
    #endregion
    #region // ***** CONSTRUCTORS & METHODS ***** //
    /// <summary>
    /// Nowy rozkaz elementarny.
    /// </summary>
    public AIArmyElementalOrder() { }
    /// <summary>
    /// Nowy rozkaz elementarny o danym typie i celu.
    /// </summary>
    /// <param name="type"></param>
    /// <param name="target"></param>
    public AIArmyElementalOrder(AIArmyElementalOrderType type, WorldTileData target, WorldArmyData targetArmy = null)
    {
        // When only an army is given, its tile at creation becomes the stored target, so Target
        // still has a tile if that army later leaves its faction.
        if (target == null && targetArmy != null)
        { target = targetArmy.Tile; }

        this.type = type;
        this.target = target;
        this.targetArmy = targetArmy;
    }

    /// <summary>
    /// Sprawdza rozkaz armii.
    /// </summary>
    void CheckTargetArmy()
    {
        // An army whose IsStillInFaction is false is dropped, so Target and the merge cases treat
        // it as gone.
        if (targetArmy != null && !targetArmy.IsStillInFaction)
        {
            targetArmy = null;
        }
    }

    /// <summary>
    /// Próbuje realizować jeden rozkaz elementarny.
    /// </summary>
    /// <param name="army"> Dowodzona armia. </param>
    /// <param name="order"> Rozkaz główny. </param>
    /// <returns></returns>
    public IEnumerator ResloveOrder(WorldArmyData army, AIArmyOrder order)
    {
        // Both flags are reset because the same step is run again on a later call after it failed.
        resolved = false;
        failed = false;
        CheckTargetArmy();

        switch (type)
        {
            #region //MOVE RELATED
            case AIArmyElementalOrderType.MOVE:
                // If any other step of the parent order is reported pointless by
                // CheckElementalOrder, RemoveOrders is called and this step counts as resolved
                // without moving.
                foreach (var o in order.elementalOrders)
                {
                    if (o != this)
                    {
                        if (o.CheckElementalOrder(army))
                        {
                            army.AIStats.RemoveOrders();
                            resolved = true; yield break;
                        }
                    }
                }
                _currentWaypoint = CurrentWaypoint;
                if (_currentWaypoint != null)
                {
                    // A waypoint held by an army, or a city not captured by this army's faction,
                    // is not moved onto. Once the army stands on or next to it, that waypoint is
                    // removed instead.
                    if (_currentWaypoint.army != null || (_currentWaypoint.worldFeature != null && _currentWaypoint.worldFeature.IsCity && _currentWaypoint.worldFeature.CapturedBy != army.faction))
                    { if (army.Tile.IsNeighbour(_currentWaypoint) || army.Tile == _currentWaypoint) waypoints.Remove(_currentWaypoint); }


                    _currentWaypoint = CurrentWaypoint;
                    if (_currentWaypoint != null)
                    {
                        // army.Move is awaited as a nested coroutine started on WorldGlobal.me.
                        yield return WorldGlobal.me.StartCoroutine(army.Move(_currentWaypoint));
                        // The waypoint is used up if the army reached it, or if another army holds
                        // it and this army ended next to it. Because && binds tighter than ||, the
                        // second test is the whole right-hand side.
                        if (_currentWaypoint.army == army || _currentWaypoint.army != null && _currentWaypoint.army != army && army.Tile.IsNeighbour(_currentWaypoint))
                            waypoints.Remove(_currentWaypoint);
                    }
                }
                // Any waypoint left means the path is unfinished. failed stops the parent order
                // for now, keeping this step and its remaining waypoints.
                if (CurrentWaypoint != null) { failed = true; yield break; }
                resolved = true; break;


            case AIArmyElementalOrderType.MOVE_BUILD_ROAD:
                // An empty path means the road work is finished.
                if (CurrentWaypoint == null) { resolved = true; yield break; }
                // Building happens only when the army stands on the current waypoint and that tile
                // has no road yet.
                if (!army.Tile.IsRoad && army.Tile == CurrentWaypoint)
                {
                    // A unit tagged for roads that also lists strategic ability 2 is needed.
                    // Without one, RemoveOrders is called and the step resolves.
                    if (army.units.Any(u => u.template.AITypes.Contains(AIUnitType.ROADS) && u.stats.strategicAbilities.Contains(2)))
                    {
                        WorldUnitData unitData = army.units.Find(uu => uu.template.AITypes.Contains(AIUnitType.ROADS) && uu.stats.strategicAbilities.Contains(2));
                        if (unitData != null)
                        {
                            WorldGlobal.abilityCaster = unitData;
                            StrategicAbility bld = unitData.stats.activeStrategicAbilities.Find(ab => ab.ID == 2);
                            // The cast coroutine is started but not awaited, and failed keeps the
                            // step. On a later run, a tile that now has a road goes to the else
                            // branch and is removed from the path.
                            if (bld != null) WorldGlobal.me.StartCoroutine(bld.Cast(unitData.army.Tile));
                        }
                        failed = true;
                    }
                    else { army.AIStats.RemoveOrders(); resolved = true; yield break; }
                }
                else
                {
                    // Only the first waypoint is checked per run, so at most one road tile is
                    // dropped here.
                    if (CurrentWaypoint != null && CurrentWaypoint.IsRoad) waypoints.Remove(CurrentWaypoint);
                    if (CurrentWaypoint == null) { resolved = true; break; }

                    // The army steps only onto an empty tile it can stand on. Either way, failed
                    // ends this run, so the next run can build on the tile it reached.
                    if (CurrentWaypoint.army == null && army.CanStandHere(CurrentWaypoint))
                        yield return WorldGlobal.me.StartCoroutine(army.Move(CurrentWaypoint));

                    failed = true;
                }
                break;
            #endregion


            #region //OTHER
            case AIArmyElementalOrderType.WAIT:
                // WAIT never sets resolved, so each run stops the parent order at this step.
                failed = true;
                break;

            case AIArmyElementalOrderType.WAIT_MERGE:
                failed = true;
                // The step resolves once the target army is gone, or once that army's current
                // order is set and is neither MERGE nor MERGE_HERE. A target army with no current
                // order keeps it waiting.
                if (targetArmy == null || (targetArmy != null && targetArmy.AIStats.CurrentOrder != null && targetArmy.AIStats.CurrentOrder.type != AIArmyOrderType.MERGE && targetArmy.AIStats.CurrentOrder.type != AIArmyOrderType.MERGE_HERE) /*I noticed merge orders sometimes clash with each other*/ ) resolved = true;
                break;
            #endregion



            #region //LEGACY STUFF
            case AIArmyElementalOrderType.ATTACK:
                // If the army already stands on the target tile, or CheckElementalOrder finds the
                // attack pointless, the step is done without fighting.
                if (army.Tile == Target || CheckElementalOrder(army)) resolved = true;
                else
                {
                    yield return WorldGlobal.me.StartCoroutine(Singleton<WorldCombatManager>.Me.Attack(army, Target));
                    // WorldCombatManager.lastAction reports the outcome. Lacking points keeps the
                    // step for a later run; any other outcome ends it, and an army that left its
                    // faction drops its orders.
                    if (WorldCombatManager.lastAction == CombatLastAction.NOT_ENOUGH_POINTS)
                    {
                        failed = true;
                    }
                    else
                    {
                        if (!army.IsStillInFaction)
                            army.AIStats.RemoveOrders();
                        resolved = true;
                    }
                }

                break;

            case AIArmyElementalOrderType.INTERACT_WITH:
                // Interaction needs the army to stand on the target tile and a feature to be
                // there; otherwise the step is treated as done.
                if (army.Tile != Target || Target.worldFeature == null)
                    resolved = true;
                else
                {
                    yield return WorldGlobal.me.StartCoroutine(Target.worldFeature.InteractWith(army));
                    // NotEnoughMP from the feature keeps the step for a later run, like the attack
                    // case.
                    if (Target.worldFeature.lastAction == FeatureLastAction.NotEnoughMP)
                    {
                        failed = true;
                    }
                    else
                    {
                        if (!army.IsStillInFaction)
                            army.AIStats.RemoveOrders();
                        resolved = true;
                    }
                }
                break;

            case AIArmyElementalOrderType.MERGE_TO_ARMY:
                if (targetArmy != null)
                {
                    // MergeArmy's result chooses between resolved and failed. A target army that
                    // is gone resolves the step.
                    if (Singleton<WorldArmyManager>.Me.MergeArmy(targetArmy, army))
                        resolved = true;
                    else
                        failed = true;
                }
                else resolved = true;

                break;

            case AIArmyElementalOrderType.MERGE_TO_ARMY_ONCE:
                if (targetArmy != null)
                {
                    // The ONCE variant tries a single merge and resolves whatever MergeArmy
                    // returns.
                    Singleton<WorldArmyManager>.Me.MergeArmy(targetArmy, army);
                }

                resolved = true;
                break;

            case AIArmyElementalOrderType.MERGE_TO_TILE_TYPE:
                // Merging happens only into an army of the same AIStats.Type standing on the
                // target tile. An empty tile fails, and the army itself being there resolves.
                if (Target.army == army) resolved = true;
                else if (Target.army == null) failed = true;
                else if (Target.army.AIStats.Type == army.AIStats.Type)
                {
                    if (Singleton<WorldArmyManager>.Me.MergeArmy(Target.army, army))
                        resolved = true;
                    else
                        failed = true;
                }
                else failed = true;

                break;

            case AIArmyElementalOrderType.MERGE_TO_TILE_TYPE_ONCE:
                // Unlike MERGE_TO_TILE_TYPE, this case never fails: an empty tile, the army itself
                // or a mismatched type all resolve.
                if (Target.army == null || Target.army == army) resolved = true;
                else
                {
                    if (Target.army.AIStats.Type == army.AIStats.Type)
                    {
                        Singleton<WorldArmyManager>.Me.MergeArmy(Target.army, army);
                    }

                    resolved = true;
                }
                break;

            case AIArmyElementalOrderType.SPLIT:
                // Each of the eight neighbours is tried until SplitArmy returns an army, using
                // aIIDToSplit. The step resolves even if no split happened.
                foreach (var n in army.Tile.Neighbours8)
                {
                    if (Singleton<WorldArmyManager>.Me.SplitArmy(army, n, army.AIStats.aIIDToSplit, true) != null)
                        break;
                }
                resolved = true;
                break;
            #endregion



            #region //SETTLEMENT RELATED
            case AIArmyElementalOrderType.FOUND_CITY:
                // The first unit tagged for cities is the settler. It casts only if it lists
                // ability 0, and the step resolves either way.
                var settler = army.units.Find(u => u.template.AITypes.Contains(AIUnitType.CITIES));
                if (settler != null && settler.stats.strategicAbilities.Contains(0))
                {
                    WorldGlobal.abilityCaster = settler;
                    StrategicAbility sd = settler.stats.activeStrategicAbilities.Find(ab => ab.ID == 0);
                    // The cast is started but not awaited before the step reports itself resolved.
                    if (sd != null) WorldGlobal.me.StartCoroutine(sd.Cast(settler.army.Tile));
                }
                resolved = true;
                break;

            case AIArmyElementalOrderType.CORRUPT_PURIFY:
                // Only the first unit tagged for corrupting or purifying is used. If it lists both
                // abilities, ability 3 is cast rather than 4.
                WorldUnitData corruptOrPurifyUnit = army.units.Find(u => u.template.AITypes.Contains(AIUnitType.CORRUPT) || u.template.AITypes.Contains(AIUnitType.PURIFY));
                if (corruptOrPurifyUnit != null)
                {
                    if (corruptOrPurifyUnit.stats.strategicAbilities.Contains(3))
                    {
                        WorldGlobal.abilityCaster = corruptOrPurifyUnit;
                        StrategicAbility sd = corruptOrPurifyUnit.stats.activeStrategicAbilities.Find(ab => ab.ID == 3);
                        if (sd != null) WorldGlobal.me.StartCoroutine(sd.Cast(corruptOrPurifyUnit.army.Tile));
                    }
                    else if (corruptOrPurifyUnit.stats.strategicAbilities.Contains(4))
                    {
                        WorldGlobal.abilityCaster = corruptOrPurifyUnit;
                        StrategicAbility sd = corruptOrPurifyUnit.stats.activeStrategicAbilities.Find(ab => ab.ID == 4);
                        if (sd != null) WorldGlobal.me.StartCoroutine(sd.Cast(corruptOrPurifyUnit.army.Tile));
                    }
                }
                resolved = true;
                break;
            #endregion



            #region //SIPHON RELATED
            case AIArmyElementalOrderType.BUILD_SIPHON:
                // This is an exact type check, so a feature of a class derived from WFNode does
                // not match.
                if (army.Tile.worldFeature != null && army.Tile.worldFeature.GetType() == typeof(WFNode))
                {
                    if (army.units.Any(u => u.template.AITypes.Contains(AIUnitType.SIPHON) && u.stats.strategicAbilities.Contains(1)))
                    {
                        WorldUnitData unitData = army.units.Find(uu => uu.template.AITypes.Contains(AIUnitType.SIPHON) && uu.stats.strategicAbilities.Contains(1));
                        if (unitData != null)
                        {
                            WorldGlobal.abilityCaster = unitData;
                            StrategicAbility sd = unitData.stats.activeStrategicAbilities.Find(ab => ab.ID == 1);
                            if (sd != null) WorldGlobal.me.StartCoroutine(sd.Cast(unitData.army.Tile));
                        }
                    }
                }
                resolved = true;
                break;

            case AIArmyElementalOrderType.WAIT_SIPHON:
                if (army.Tile.worldFeature != null && army.Tile.worldFeature.GetType() == typeof(WFNode))
                {
                    WFNode node = (WFNode)army.Tile.worldFeature;
                    // The node records its builder. While that unit is in this army, the step
                    // waits until the siphon is built and the node is captured by the army's
                    // faction. Then the army is retyped as SCOUT.
                    if (army.units.Contains(node.builder))
                    {
                        if (node.SiphonBuilt && army.Tile.worldFeature.CapturedBy == army.faction)
                        {
                            resolved = true;
                            army.AIStats.Type = AIArmyType.SCOUT;
                            break;
                        }
                    }
                    else
                    {
                        // If the builder is not in this army there is nothing to wait for, so the
                        // step resolves.
                        resolved = true;
                        break;
                    }
                }
                else
                {
                    resolved = true;
                    break;
                }
                // This is reached only when the builder is present and the siphon is not yet
                // ready.
                failed = true;
                break;
                #endregion
        }
    }
    /// <summary>
    /// Sprawdza, czy rozkaz elementarny jest celowy. Jeżeli nie - rozkaz nie podlega realizacji i można go usunąć/pominąć.
    /// </summary>
    /// <param name="army"> Dowodzona armia. </param>
    /// <returns></returns>
    bool CheckElementalOrder(WorldArmyData army)
    {
        // Returns true when the step is pointless. Order types without a case, such as MOVE,
        // return false.
        bool toRet = false;
        switch (type)
        {
            case AIArmyElementalOrderType.WAIT_MERGE: if (targetArmy == null || (targetArmy != null && targetArmy.AIStats.CurrentOrder != null && targetArmy.AIStats.CurrentOrder.type != AIArmyOrderType.MERGE && targetArmy.AIStats.CurrentOrder.type != AIArmyOrderType.MERGE_HERE) /*I noticed merge orders sometimes clash with each other*/ ) toRet = true; break;
            // An interaction is pointless when the target has no feature or a different army holds
            // the tile.
            case AIArmyElementalOrderType.INTERACT_WITH: if (Target.worldFeature == null || (Target.army != null && Target.army != army)) toRet = true; break;
            case AIArmyElementalOrderType.MERGE_TO_ARMY: if (targetArmy == null) toRet = true; break;
            case AIArmyElementalOrderType.MERGE_TO_ARMY_ONCE: if (targetArmy == null) toRet = true; break;
            case AIArmyElementalOrderType.FOUND_CITY:
                var settler = army.units.Find(u => u.template.AITypes.Contains(AIUnitType.CITIES));
                if (settler == null) toRet = true;
                else if (!settler.stats.strategicAbilities.Contains(0)) toRet = true; break;

            case AIArmyElementalOrderType.CORRUPT_PURIFY:
                WorldUnitData corruptOrPurifyUnit = army.units.Find(u => u.template.AITypes.Contains(AIUnitType.CORRUPT) || u.template.AITypes.Contains(AIUnitType.PURIFY));
                if (corruptOrPurifyUnit == null) toRet = true; break;

            case AIArmyElementalOrderType.BUILD_SIPHON:
                // Building a siphon is pointless unless the target holds a WFNode feature and the
                // army has a siphon-tagged unit with ability 1.
                if (Target.worldFeature == null || (Target.worldFeature != null && Target.worldFeature.GetType() != typeof(WFNode) || !army.units.Any(u => u.template.AITypes.Contains(AIUnitType.SIPHON) && u.stats.strategicAbilities.Contains(1))))
                    toRet = true;
                break;

            case AIArmyElementalOrderType.ATTACK:
                // ATTACK reads the stored target field rather than Target. Attacking a city
                // already captured by the army's own faction is pointless when there is no target
                // army.
                if (targetArmy == null && target.worldFeature != null && target.worldFeature.IsCity && target.worldFeature.CapturedBy == army.faction)
                    toRet = true;
                else if (target.worldFeature == null || (target.worldFeature != null && !target.worldFeature.IsCity))
                {
                    // On a tile without a city, the attack is pointless without a target army or
                    // when that army shares this army's faction.
                    if (targetArmy == null || (targetArmy != null && targetArmy.faction == army.faction))
                        toRet = true;
                }
                break;
        }
        return toRet;
    }


    public override string ToString()
    {
        // A null target gives a fixed message. Otherwise the lines are indented with two tabs so
        // they nest under the one-tab lines of the parent order's ToString.
        if (Target == null) return "Null target.";

        string toRet = "\t\tType: " + type.ToString() + "\n" +
            "\t\tTarget: " + Target.ToString() + "\n" +
            "\t\tResolved: " + resolved.ToString() + "\n" +
            "\t\tFailed: " + failed.ToString() + "\n" +
            "\t\tWaypoints:\n";
        foreach (WorldTileData t in waypoints)
        {
            toRet += "\t\t" + t.ToString() + "\n";
        }
        return toRet;
    }
    #endregion
}
