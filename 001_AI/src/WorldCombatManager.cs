/*
 * Runs battles between armies on the world map, as a singleton driven by coroutines. Attack checks
 * whether the target can be reached, then hands off to AttackCity, AttackFeature or AttackArmy.
 * Each of those fills the static attacker and defender fields, runs ShowBeforeBattleWindow to
 * choose automatic or manual mode, and then runs MakeAttack. MakeAttack either simulates the fight
 * with AIAutoBattle or loads a battle scene and waits until HideBattleMap sets battleHidden.
 * Afterwards it handles summaries, loot, sorcerer diplomacy, ship captures, city capture or
 * razing, banishment and end-of-game checks. The static fields carry state through that sequence.
 * Attack clears most of them at its end, and attackingSomeone stops a second Attack from starting
 * while one is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WorldCombatManager : Singleton<WorldCombatManager>, IManager
{
    /// <summary>
    /// The two sides of the current battle. AttackArmy may swap them relative to its parameters, so
    /// these can differ from the armies that Attack was called with.
    /// </summary>
    public static WorldArmyData attacker;
    public static WorldArmyData defender;
    /// <summary>
    /// Set only while a city is being attacked. The automatic battle passes it to AIAutoBattle, and
    /// it must be null, together with attackedFeature, for the defender to be allowed to flee.
    /// </summary>
    public static WFCity attackedCity;
    public static WorldFeature attackedFeature;
    public static WorldTileData battleTile;
    /// <summary>
    /// The attacker and defender lists come from the simulation's dead units. The player and enemy
    /// lists hold units with hit points at or below zero, split by which side the current player is
    /// on. They are null again after each Attack.
    /// </summary>
    public static List<WorldUnitData> attackerDefeatedUnits;
    public static List<WorldUnitData> defenderDefeatedUnits;
    public static List<WorldUnitData> playerDefeatedUnits;
    public static List<WorldUnitData> enemyDefeatedUnits;
    /// <summary>
    /// Scene name that ShowBattleAndWait loads additively. PickBattleMap chooses it.
    /// </summary>
    public static string battleMapName;
    /// <summary>
    /// Candidate maps, filtered in PickBattleMap by plane type and tile type.
    /// </summary>
    public BattleMapInfo[] battleMaps;
    public Transform autoTilesParent;
    /// <summary>
    /// Outcome of the most recent Attack call. It is reset to NONE at the start of each call, so a
    /// rejected re-entry leaves it as NONE.
    /// </summary>
    public static CombatLastAction lastAction;
    /// <summary>
    /// Set by ShowBeforeBattleWindow. When true, the attack methods stop before MakeAttack, and
    /// Attack skips moving afterwards and handling fleeing units.
    /// </summary>
    public bool cancel;
    /// <summary>
    /// True when either army holds at least one SHIP unit. A ship battle then runs its simulation
    /// in ShowBeforeBattleWindow, and MakeAttack fights only when a boarding follows.
    /// </summary>
    public bool ships;
    public bool shipsBoarding;
    /// <summary>
    /// Chooses simulation over a loaded battle scene. It is forced true when no current player is
    /// involved, or when both sides are player-controlled in PBEM.
    /// </summary>
    public bool automatic;
    public GameObject tileTemplate;
    /// <summary>
    /// Guards CreateAutoBattleTiles so that the 16 by 16 grid is instantiated only once until
    /// SingletonClean resets it.
    /// </summary>
    public bool createdAutoTiles;
    /// <summary>
    /// Polled by ShowBattleAndWait and set true by HideBattleMap. It is the handshake that ends the
    /// wait for a manual battle.
    /// </summary>
    public static bool battleHidden = false;
    /// <summary>
    /// Appended to in MakeAttack when both sides are sorcerers that have diplomacy stats toward
    /// each other. It is cleared rather than nulled, because code appends to it without a null
    /// check.
    /// </summary>
    public static List<SorcerersBattleInfo> sorcerersBattles = new List<SorcerersBattleInfo>();

    /// <summary>
    /// Re-entry guard for Attack. Every exit taken after it is set to true puts it back to false.
    /// </summary>
    public static bool attackingSomeone = false;

    private void Start()
    {
        D20Utils.FillStringAbilities();
    }

    /// <summary>
    /// Static fields outlive any instance, so they must be reset here explicitly. The defeated-unit
    /// lists go back to null, not to empty lists, so anything that reads them later must handle
    /// null.
    /// </summary>
    public void SingletonClean()
    {
        createdAutoTiles = false;

        attacker = null;
        defender = null;
        attackedCity = null;
        attackedFeature = null;

        battleTile = null;
        battleHidden = false;

        attackerDefeatedUnits = null;
        defenderDefeatedUnits = null;
        playerDefeatedUnits = null;
        enemyDefeatedUnits = null;

        sorcerersBattles.Clear();

        attackingSomeone = false;
        cancel = false;
        ships = false;
        shipsBoarding = false;
        automatic = false;

        lastAction = CombatLastAction.NONE;
    }

    /// <summary>
    /// The choice falls back in three steps: maps matching both plane and tile type, then maps
    /// matching only the plane, then a fixed default. For example, if three maps list the tile's
    /// plane but none list its tile type, one of those three is picked at random. The integer
    /// Random.Range excludes its maximum, so the index lies between 0 and Count minus 1. A city
    /// tile always uses the fixed city map.
    /// </summary>
    private void PickBattleMap(WorldTileData tile)
    {
        if (tile.worldFeature != null && tile.worldFeature.IsCity)
        {
            battleMapName = "City Battle";
            return;
        }

        List<String> maps = new List<String>();
        maps = battleMaps.Where(b => b.planesTypes.Contains(tile.plane.type) && b.tileTypes.Contains(tile.Type)).Select(b => b.name).ToList();

        if (maps.Count == 0)
            maps = battleMaps.Where(b => b.planesTypes.Contains(tile.plane.type)).Select(b => b.name).ToList();

        if (maps.Count == 0)
            battleMapName = "Prime Plains 1 New";

        else
            battleMapName = maps[UnityEngine.Random.Range(0, maps.Count)];
    }

    /// <summary>
    /// Counts SHIP units on both sides. It assumes attacker and defender are both set, so it is
    /// called only after the before-battle checks for null.
    /// </summary>
    public bool CheckShipsSimulation()
    {
        int attackerShips = attacker.units.Count(u => u.stats.type == UnitType.SHIP);
        int defenderShips = defender.units.Count(u => u.stats.type == UnitType.SHIP);

        return (attackerShips > 0 || defenderShips > 0);
    }

    /// <summary>
    /// Resolves a battle that has already been set up. A summary is shown only when the current
    /// player is on a side and this is not a feature attack, because AttackFeature shows its own
    /// summary with rewards. When customBattle is true, all world-map bookkeeping is skipped.
    /// </summary>
    IEnumerator MakeAttack(bool customBattle, bool featureAttack = false)
    {
        bool showSummary = true;
        bool disableInput = false;

        if (!attacker.IsCurrentPlayer && !defender.IsCurrentPlayer)
        {
            showSummary = false;
        }

        if (featureAttack)
        {
            showSummary = false;
        }

        if (!customBattle)
        {
            // Stays true from here until the post-battle cleanup below sets it back to false.
            WorldArmyManager.leaveSpawnEnabled = true;
            if (attacker.IsInvisible)
            {
                attacker.MakeVisible();
                attacker.UpdateArmySpawn();
            }
            if (defender.IsInvisible)
            {
                defender.MakeVisible();
                defender.UpdateArmySpawn();
            }

            if (!customBattle)
                Singleton<WorldArmyManager>.Me.DeselectArmy();

            // A fake tile stands for its connectedTile. Both the map choice and battleTile use the
            // real tile.
            PickBattleMap(defender.Tile.IsFake ? defender.Tile.connectedTile : defender.Tile);
            BattleGlobal.itemsLoot = new List<Item>();
        }

        // View distances and tile visibility are captured before the fight. RemoveArmy and the
        // death animation then use the values from before the battle, even if the armies change
        // during it. In a custom battle both visibility flags stay true.
        int aLV = attacker.ViewDistance;
        int dLV = defender.ViewDistance;
        bool aIVBP = true;
        bool dIVBP = true;

        if (!customBattle)
        {
            aIVBP = attacker.Tile.IsVisibleByCurrentPlayer;
            dIVBP = defender.Tile.IsVisibleByCurrentPlayer;

            battleTile = defender.Tile.IsFake ? defender.Tile.connectedTile : defender.Tile;
        }

        // This is the same as !ships || shipsBoarding. A ship battle that ended without boarding
        // was already settled by the simulation in ShowBeforeBattleWindow, so no second fight
        // runs.
        if (!ships || (ships && shipsBoarding))
        {
            if (automatic)
            {
                // The escape lists are cleared and the escape tiles recomputed before simulating.
                // The defender may flee only from an open-field fight that has a defender escape
                // tile.
                BattleGlobal.attackersToEscape.Clear();
                BattleGlobal.defendersToEscape.Clear();
                BattleGlobal.FindEscapeTiles();

                AIAutoBattle ab = new AIAutoBattle(attacker, defender, attackedCity, false, attackedCity == null && attackedFeature == null && BattleGlobal.defenderEscapeTile != null, false, false);
                AIAutoBattleResult r;

                ab.TestFight(out r, true);
                // The simulated result is applied to the world units, and dead bodies are
                // collected, before the defeated lists are built from the result.
                r.MakeResultAlive(false);
                ab.CollectDeadBodies();

                attackerDefeatedUnits = AIAutoBattleResult.GetWorldUnits(r.DeadAttackers);
                defenderDefeatedUnits = AIAutoBattleResult.GetWorldUnits(r.DeadDefenders);

                // The player and enemy lists are filled only when the current player fights.
                // Otherwise they keep their previous value, which is null after the previous
                // Attack.
                if (attacker.IsCurrentPlayer)
                {
                    playerDefeatedUnits = AIAutoBattleResult.GetWorldUnits(r.attackers).Where(a => a.stats.hitPoints <= 0).ToList();
                    enemyDefeatedUnits = AIAutoBattleResult.GetWorldUnits(r.defenders).Where(a => a.stats.hitPoints <= 0).ToList();
                }
                else if (defender.IsCurrentPlayer)
                {
                    playerDefeatedUnits = AIAutoBattleResult.GetWorldUnits(r.defenders).Where(a => a.stats.hitPoints <= 0).ToList();
                    enemyDefeatedUnits = AIAutoBattleResult.GetWorldUnits(r.attackers).Where(a => a.stats.hitPoints <= 0).ToList();
                }

                ManageAutoExperience(r);

            }
            else
            {
                // The manual path hides the world map and suspends until HideBattleMap reports
                // that the battle scene is gone.
                WorldGlobal.HideWorldMap();
                yield return StartCoroutine(ShowBattleAndWait());
            }
        }

        if (!customBattle)
        {
            // An army left with no units but still listed in its faction is removed using its view
            // distance from before the battle, and the case is logged as an error.
            if (attacker != null && attacker.units.Count == 0 && attacker.IsStillInFaction)
            {
                Singleton<WorldArmyManager>.Me.RemoveArmy(attacker, aLV);
                Debug.LogError("Attacker units == 0 and still is in faction");
            }
            if (defender != null && defender.units.Count == 0 && defender.IsStillInFaction)
            {
                Singleton<WorldArmyManager>.Me.RemoveArmy(defender, dLV);
                Debug.LogError("Defender units == 0 and still is in faction");
            }

            // Input is turned on so that the player can use the summary panels. disableInput
            // records that it has to be turned off again afterwards.
            if (attacker.IsCurrentPlayer || defender.IsCurrentPlayer)
            {
                if (!WorldGlobal.AllInputEnabled)
                {
                    WorldGlobal.AllInputEnabled = true;
                    disableInput = true;
                }
            }

            WorldArmyManager.leaveSpawnEnabled = false;

            if (showSummary)
            {
                yield return StartCoroutine(WorldGUI.battleSummary.ShowBattleSummary());

                // The death animation plays only for an army that left its faction and whose tile
                // was visible before the fight. It is started without waiting for it to finish.
                if (attacker.armyGO != null && !attacker.IsStillInFaction && aIVBP)
                {
                    StartCoroutine(attacker.armyGO.PlayAnimation(UnitAnimationType.DIE, false, true));
                }

                if (defender.armyGO != null && !defender.IsStillInFaction && dIVBP)
                {
                    StartCoroutine(defender.armyGO.PlayAnimation(UnitAnimationType.DIE, false, true));

                }
            }

            // Input is forced on for the level-up panel and turned back off only if it was off
            // before this method.
            WorldGlobal.AllInputEnabled = true;
            yield return StartCoroutine(WorldGUI.lvlUpPanel.Prepare());

            if (disableInput)
            {
                WorldGlobal.AllInputEnabled = false;
            }

            // Each surviving army loses its game object and is marked invisible.
            // RefreshArmiesInvisibility at the end then recomputes visibility. A surviving side
            // whose faction is a sorcerer receives the battle loot.
            if (attacker.units.Count > 0)
            {
                Singleton<WorldArmyManager>.Me.RemoveArmyGO(attacker, false, true);

                if (attacker.faction.IsSorcerer)
                    (attacker.faction as WorldSorcererLord).items.AddRange(BattleGlobal.itemsLoot);

                attacker.isVisible = false;
            }
            if (defender.units.Count > 0)
            {
                Singleton<WorldArmyManager>.Me.RemoveArmyGO(defender, false, true);

                if (defender.faction.IsSorcerer)
                    (defender.faction as WorldSorcererLord).items.AddRange(BattleGlobal.itemsLoot);

                defender.isVisible = false;
            }

            // Records a battle between two sorcerers. Sum needs both defeated lists to be non-null
            // at this point. The record is stored only when each side has diplomacy stats toward
            // the other.
            if (attacker.faction.IsSorcerer && defender.faction.IsSorcerer)
            {
                SorcerersBattleInfo bI = new SorcerersBattleInfo();

                bI.attackerID = attacker.faction.factionID;
                bI.defenderID = defender.faction.factionID;
                bI.result = BattleGlobal.battleResults;
                bI.attackerStrengthLost = attackerDefeatedUnits.Sum(u => u.GetUnitStrength());
                bI.defenderStrengthLost = defenderDefeatedUnits.Sum(u => u.GetUnitStrength());

                if (attacker.Sorcerer.AIStats.diplomacyStats.ContainsKey(defender.faction) && defender.Sorcerer.AIStats.diplomacyStats.ContainsKey(attacker.faction))
                {
                    bI.attackerWarID = attacker.Sorcerer.AIStats.diplomacyStats[defender.faction].currentStateId;
                    bI.defenderWarID = defender.Sorcerer.AIStats.diplomacyStats[attacker.faction].currentStateId;
                    bI.turn = WorldTurnManager.turnCounter;

                    sorcerersBattles.Add(bI);

                    // The side left with zero units gets hLLostBattlePenalty added to its
                    // HATE_LIKE slider toward the winner. The attacker is checked first, so if
                    // both sides are empty only the attacker's slider changes.
                    if (attacker.units.Count == 0)
                    {
                        attacker.Sorcerer.AIStats.diplomacyStats[defender.faction].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].Value += AIConstants.Diplomacy.hLLostBattlePenalty;
                    }
                    else if (defender.units.Count == 0)
                    {
                        defender.Sorcerer.AIStats.diplomacyStats[attacker.faction].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].Value += AIConstants.Diplomacy.hLLostBattlePenalty;
                    }

                }
                else
                {
                    Debug.LogError("attacker and defender are sorcerers but dont have diplomacy stats");
                }
            }

            // After a boarding, a side that still has non-ship units captures an enemy army that
            // has only ships left. For example, an attacker with two infantry and one ship facing
            // a defender with one ship takes the defender army into its faction. After that
            // capture the defender has no non-ship units, so the second check cannot reverse it.
            if (ships && shipsBoarding)
            {
                if (attacker.units.Count(u => u.stats.type != UnitType.SHIP) > 0)
                {
                    if (defender.units.Count(u => u.stats.type != UnitType.SHIP) == 0 && defender.units.Count > 0)
                    {
                        defender.faction.armies.Remove(defender);
                        defender.faction = attacker.faction;
                        attacker.faction.armies.Add(defender);
                    }
                }

                if (defender.units.Count(u => u.stats.type != UnitType.SHIP) > 0)
                {
                    if (attacker.units.Count(u => u.stats.type != UnitType.SHIP) == 0 && attacker.units.Count > 0)
                    {
                        attacker.faction.armies.Remove(attacker);
                        attacker.faction = defender.faction;
                        defender.faction.armies.Add(attacker);
                    }
                }
            }

            Singleton<WorldArmyManager>.Me.RefreshArmiesInvisibility();

        }
    }

    /// <summary>
    /// Only the side whose faction is not currently taking its turn gets its escapees marked as
    /// escaped. Escapees on both sides are then moved to their escape tiles when such a tile
    /// exists. This method nulls the static armies, so it must run last, after anything that still
    /// reads them.
    /// </summary>
    private void ManageUnitsFlee()
    {
        if (attacker.faction != WorldTurnManager.currentFaction)
        {
            BattleGlobal.attackersToEscape.ForEach(a => a.escaped = true);
        }

        if (defender.faction != WorldTurnManager.currentFaction)
        {
            BattleGlobal.defendersToEscape.ForEach(a => a.escaped = true);
        }

        if (BattleGlobal.defenderEscapeTile != null)
        {
            Singleton<WorldArmyManager>.Me.Transfer(BattleGlobal.defendersToEscape, defender.faction, BattleGlobal.defenderEscapeTile, false);
        }

        if (BattleGlobal.attackerEscapeTile != null)
        {
            Singleton<WorldArmyManager>.Me.Transfer(BattleGlobal.attackersToEscape, attacker.faction, BattleGlobal.attackerEscapeTile, false);
        }

        attacker = null;
        defender = null;

        BattleGlobal.attackersToEscape.Clear();
        BattleGlobal.defendersToEscape.Clear();

    }

    /// <summary>
    /// Entry point for every attack. It moves the attacker next to the target when it is neither
    /// adjacent nor on the target tile, then rejects unreachable targets with CANT_ATTACK, and then
    /// hands off by target kind. In this method, attacker means the parameter, while defender means
    /// the static field.
    /// </summary>
    public IEnumerator Attack(WorldArmyData attacker, WorldTileData defenderTile)
    {
        lastAction = CombatLastAction.NONE;

        if (attackingSomeone)
            yield break;

        if (!attacker.Tile.IsNeighbour(defenderTile) && attacker.Tile != defenderTile)
        {
            yield return StartCoroutine(attacker.Move(defenderTile));
        }

        // A non-city feature with no army on it can be fought only by standing on its tile.
        if (defenderTile.worldFeature != null && !defenderTile.worldFeature.IsCity && attacker.Tile != defenderTile && defenderTile.army == null)
        {
            lastAction = CombatLastAction.CANT_ATTACK;
            yield break;
        }

        // A city must be attacked from an adjacent tile.
        if (defenderTile.worldFeature != null && defenderTile.worldFeature.IsCity && !attacker.Tile.IsNeighbour(defenderTile))
        {
            lastAction = CombatLastAction.CANT_ATTACK;
            yield break;
        }

        // A feature tile that holds a different army must be attacked from an adjacent tile.
        if (defenderTile.worldFeature != null && defenderTile.army != null && defenderTile.army != attacker && !attacker.Tile.IsNeighbour(defenderTile))
        {
            lastAction = CombatLastAction.CANT_ATTACK;
            yield break;
        }

        // A plain tile without a feature must be adjacent.
        if (defenderTile.worldFeature == null && !attacker.Tile.IsNeighbour(defenderTile))
        {
            lastAction = CombatLastAction.CANT_ATTACK;
            yield break;
        }

        if (!attacker.CanStandHere(defenderTile))
        {
            lastAction = CombatLastAction.CANT_ATTACK;
            yield break;
        }

        // From here on, every exit must reset attackingSomeone. The two early exits for movement
        // points below do so, and so does the cleanup at the end.
        attackingSomeone = true;

        BattleGlobal.currentNode = null;

        // The camera is centred and waited on when the player attacks, or when the target is a
        // city or army belonging to the player.
        if (attacker.faction.isControledByPlayer || (defenderTile.worldFeature != null && defenderTile.worldFeature.IsCity && WorldGlobal.currentPlayerFaction.cities.Contains(defenderTile.worldFeature as WFCity))
            || (defenderTile.army != null && defenderTile.army.faction.isControledByPlayer))
        {
            WorldGlobal.mapControl.CenterAt(defenderTile);
            yield return StartCoroutine(WorldGlobal.mapControl.WaitForMoveEnd());
        }

        // A feature attack happens on the attacker's own tile, so it does not advance afterwards.
        // It loses 1000 movement points instead.
        bool moveAfterAttack = true;

        if (defenderTile.worldFeature != null && defenderTile.worldFeature.IsCity)
        {
            // City attacks report NOT_ENOUGH_POINTS when no movement points remain, while army
            // attacks report CANT_ATTACK for the same condition.
            if (attacker.CurrentMovementPoints <= 0)
            {
                if (attacker.IsCurrentPlayer)
                    WorldGUI.main.worldMainHUDText.Add(Localization.Localize("fi_NotEnoughMPAttack"), Color.white, 2, WorldGlobal.currentPlayerFaction.factionColor);

                lastAction = CombatLastAction.NOT_ENOUGH_POINTS;
                attackingSomeone = false;

                yield break;
            }
            yield return StartCoroutine(AttackCity(attacker, defenderTile.worldFeature as WFCity));
        }
        else if (defenderTile.worldFeature != null && attacker.Tile == defenderTile)
        {
            yield return StartCoroutine(AttackFeature(attacker, defenderTile.worldFeature));
            moveAfterAttack = false;
        }
        else
        {
            if (attacker.CurrentMovementPoints <= 0)
            {
                if (attacker.IsCurrentPlayer)
                    WorldGUI.main.worldMainHUDText.Add(Localization.Localize("fi_NotEnoughMPAttack"), Color.white, 2, WorldGlobal.currentPlayerFaction.factionColor);

                lastAction = CombatLastAction.CANT_ATTACK;
                attackingSomeone = false;

                yield break;
            }
            yield return StartCoroutine(AttackArmy(attacker, defenderTile.army));
        }

        if (!cancel)
        {
            if (moveAfterAttack)
            {
                // The attacker advances only when it survived and the defender was wiped out. The
                // tile's army reference is cleared and Inform is called first, so the tile is
                // empty when Move arrives. When AttackArmy swapped the roles, the static defender
                // is this same army, so both conditions cannot hold at once.
                if (attacker != null && attacker.units != null && defender != null && defender.units != null && attacker.units.Count > 0 && defender.units.Count == 0)
                {
                    if (defender.Tile.army != null)
                    {
                        defender.Tile.army = null;
                    }
                    defender.Tile.Inform();
                    yield return StartCoroutine(attacker.Move(defender.Tile, true));
                }
            }
            else
                attacker.SubstractCurrentMovementPoints(1000);

            ManageUnitsFlee();

            lastAction = CombatLastAction.DONE;
        }
        // The class name is needed here because the parameter attacker hides the static field of
        // the same name.
        WorldCombatManager.attacker = null;
        attackedCity = null;
        attackedFeature = null;
        defender = null;
        attackerDefeatedUnits = null;
        defenderDefeatedUnits = null;
        playerDefeatedUnits = null;
        enemyDefeatedUnits = null;
        attackingSomeone = false;
    }

    IEnumerator ShowBeforeBattleWindow()
    {
        // Open GUI windows are closed starting from the end of the list and working backwards.
        int x = WorldGlobal.gui.activeGUIWindow.Count;
        while (x > 0)
        {
            WorldGlobal.gui.activeGUIWindow[x - 1].CloseWindow();
            x--;
        }

        cancel = false;

        // If either side is missing, the battle is cancelled without showing any panel.
        if (attacker == null || defender == null)
        {
            cancel = true;
            yield break;
        }

        // Both armies turn toward each other and play a melee swing followed by their idle
        // animation, but only when both tiles are visible. The wait is on the defender's swing, or
        // on the attacker's swing when the defender has no game object.
        if (attacker.Tile.IsVisibleByCurrentPlayer && defender.Tile.IsVisibleByCurrentPlayer)
        {
            if (attacker.armyGO != null)
            {
                Vector3 look = defender.Tile.DisplayPosition - attacker.armyGO.transform.position;
                // Zeroing y keeps the turn in the horizontal plane.
                look.y = 0;
                StartCoroutine(attacker.armyGO.RotateUnit(look, 0.5f));

                attacker.armyGO.uac.CrossFade(UnitAnimationType.ATTACK_MELEE, 1);
                attacker.armyGO.uac.CrossFadeQueued(attacker.IdleType, 1);

                if (defender.armyGO == null)
                {
                    yield return StartCoroutine(attacker.armyGO.uac.WaitForAnimationEnd(UnitAnimationType.ATTACK_MELEE, 1));
                }
            }

            if (defender.armyGO != null)
            {
                Vector3 look = attacker.Tile.DisplayPosition - defender.armyGO.transform.position;
                look.y = 0;
                StartCoroutine(defender.armyGO.RotateUnit(look, 0.5f));

                defender.armyGO.uac.CrossFade(UnitAnimationType.ATTACK_MELEE, 1);
                defender.armyGO.uac.CrossFadeQueued(defender.IdleType, 1);

                yield return StartCoroutine(defender.armyGO.uac.WaitForAnimationEnd(UnitAnimationType.ATTACK_MELEE, 1));

            }
        }

        bool forceAutomatic = false;

        // Because && binds tighter than ||, the fight is forced automatic either when no current
        // player is involved, or in PBEM when both factions are player-controlled.
        if (attacker.IsCurrentPlayer == false && defender.IsCurrentPlayer == false
            || (WorldGlobal.GameType == GameType.PBEM && attacker.faction.isControledByPlayer && defender.faction.isControledByPlayer))
        {
            forceAutomatic = true;
            automatic = true;
        }

        bool attackMeansWar = false;

        // Attacking a sorcerer you are not at war with counts as declaring war, but only when the
        // current player is the attacker. The indexer requires a diplomacy entry for the defender.
        if (attacker.faction.IsSorcerer && defender.faction.IsSorcerer
            && attacker.IsCurrentPlayer && !attacker.faction.AIStats.diplomacyStats[defender.faction].AtWar)
        {
            attackMeansWar = true;
        }

        // Only an attack by the current player can be cancelled from the panel.
        bool canCancel = attacker.IsCurrentPlayer;

        ships = CheckShipsSimulation();

        bool disableInput = false;

        if (attacker.IsCurrentPlayer || defender.IsCurrentPlayer)
        {
            if (!WorldGlobal.AllInputEnabled)
            {
                WorldGlobal.AllInputEnabled = true;
                disableInput = true;
            }
        }

        // When the mode is forced, no panel is shown and cancel stays false from the reset above.
        if (!forceAutomatic)
        {
            Singleton<TutorialManager>.Me.FireTutorial(GUIType.WorldGUI, TutorialType.Combat_Mode_Choice, UIAnchor.Side.TopRight);
            yield return StartCoroutine(WorldGUI.beforeBattle.ShowPanel(attackMeansWar, ships, false, canCancel));

            automatic = WorldGUI.beforeBattle.isAutoBattle;
            cancel = WorldGUI.beforeBattle.cancel;
        }

        if (!cancel)
        {

            // A ship fight is simulated right away. A false result from TestFight cancels the
            // attack. When a boarding follows, shipsBoarding lets MakeAttack fight the boarding,
            // and a non-forced player sees the naval summary and then a second panel that chooses
            // only the mode for the boarding.
            if (ships)
            {
                AIAutoBattleResult r;
                AIAutoBattle battle;

                if (AIAutoBattle.TestFight(attacker, defender, null, false, false, true, false, out r, out battle))
                {
                    r.MakeResultAlive(false);
                    shipsBoarding = r.boarding;

                    attackerDefeatedUnits = AIAutoBattleResult.GetWorldUnits(r.DeadAttackers);
                    defenderDefeatedUnits = AIAutoBattleResult.GetWorldUnits(r.DeadDefenders);


                    if (attacker.IsCurrentPlayer)
                    {
                        playerDefeatedUnits = AIAutoBattleResult.GetWorldUnits(r.attackers).Where(a => a.stats.hitPoints <= 0).ToList();
                        enemyDefeatedUnits = AIAutoBattleResult.GetWorldUnits(r.defenders).Where(a => a.stats.hitPoints <= 0).ToList();
                    }
                    else if (defender.IsCurrentPlayer)
                    {
                        playerDefeatedUnits = AIAutoBattleResult.GetWorldUnits(r.defenders).Where(a => a.stats.hitPoints <= 0).ToList();
                        enemyDefeatedUnits = AIAutoBattleResult.GetWorldUnits(r.attackers).Where(a => a.stats.hitPoints <= 0).ToList();
                    }

                    ManageAutoExperience(r);

                    if (!forceAutomatic && shipsBoarding)
                    {
                        yield return StartCoroutine(WorldGUI.battleSummary.ShowBattleSummary());
                        yield return StartCoroutine(WorldGUI.beforeBattle.ShowPanel(false, false, true, false));
                        automatic = WorldGUI.beforeBattle.isAutoBattle;
                    }

                    battle.CollectDeadBodies();

                }
                else
                {
                    cancel = true;
                }
            }

            // War is declared only once the battle has not been cancelled.
            if (attackMeansWar)
            {
                AIDiplomacyStats stat = attacker.faction.AIStats.diplomacyStats[defender.faction];

                stat.SendRequest(AIDiplomacyRequestMaker.MakeForce(AIDiplomacyRequestMaker.GetStateChange(AIRelationsState.WAR, -2),
                    AIDiplomacyRequestMaker.GetStateChange(AIRelationsState.WAR, -2), null));
            }

        }

        // Restores input to off if this method turned it on.
        if (disableInput)
        {
            WorldGlobal.AllInputEnabled = false;
        }
    }

    /// <summary>
    /// Non-custom attacks give up silently while any simple window is open. A fortifying or healing
    /// defender becomes the attacker in the static fields. Custom battles skip the before-battle
    /// window, so cancel keeps whatever value it held before.
    /// </summary>
    public IEnumerator AttackArmy(WorldArmyData attacker, WorldArmyData defender, bool customBattle = false)
    {
        BattleGlobal.lastExperienceGained = 0;

        if (!customBattle && WorldGUI.me.transform.FindChild("Camera").FindChild("SimpleWindowsPanel").childCount > 0)
            yield break;

        if (defender.armyAction == WorldArmyAction.FORTIFY || defender.armyAction == WorldArmyAction.HEAL)
        {
            WorldCombatManager.attacker = defender;
            WorldCombatManager.defender = attacker;
        }
        else
        {
            WorldCombatManager.attacker = attacker;
            WorldCombatManager.defender = defender;
        }

        if (!customBattle)
            yield return StartCoroutine(ShowBeforeBattleWindow());

        if (cancel)
        {
            yield break;
        }

        yield return StartCoroutine(MakeAttack(customBattle));
    }

    /// <summary>
    /// The feature's guardians become the defender. MakeAttack runs with featureAttack set, so its
    /// summary is suppressed and this method shows one that includes the reward.
    /// </summary>
    public IEnumerator AttackFeature(WorldArmyData attacker, WorldFeature feature)
    {
        BattleGlobal.lastExperienceGained = 0;

        WorldCombatManager.attacker = attacker;
        attackedFeature = feature;
        defender = feature.guardians;

        yield return StartCoroutine(ShowBeforeBattleWindow());

        if (cancel)
        {
            yield break;
        }

        // The type check is for the exact type, so subclasses of WFNode do not match. The node's
        // plane selects the spell circle: SHADOW maps to DEATH and PARADISE maps to LIFE, while
        // the others map to the circle of the same name.
        if (feature.GetType() == typeof(WFNode))
        {
            BattleGlobal.currentNode = feature as WFNode;

            if (BattleGlobal.currentNode.nodeType == PlaneType.AIR)
                BattleGlobal.currentNodeCircle = SpellCircle.AIR;
            if (BattleGlobal.currentNode.nodeType == PlaneType.FIRE)
                BattleGlobal.currentNodeCircle = SpellCircle.FIRE;
            if (BattleGlobal.currentNode.nodeType == PlaneType.SHADOW)
                BattleGlobal.currentNodeCircle = SpellCircle.DEATH;
            if (BattleGlobal.currentNode.nodeType == PlaneType.EARTH)
                BattleGlobal.currentNodeCircle = SpellCircle.EARTH;
            if (BattleGlobal.currentNode.nodeType == PlaneType.WATER)
                BattleGlobal.currentNodeCircle = SpellCircle.WATER;
            if (BattleGlobal.currentNode.nodeType == PlaneType.PARADISE)
                BattleGlobal.currentNodeCircle = SpellCircle.LIFE;
        }

        // Visibility is read before the fight, so the death animation depends on what was visible
        // at the start.
        bool aIVBP = attacker.Tile.IsVisibleByCurrentPlayer;

        yield return StartCoroutine(MakeAttack(false, true));

        bool showSummary = true;

        if (!attacker.IsCurrentPlayer && !defender.IsCurrentPlayer)
        {
            showSummary = false;
        }

        RandomRewardContents featureReward = null;

        // A reward is generated only when the attacker won, kept units, and left no guardians. For
        // a feature other than a node, the guardians of the connected feature are removed and that
        // feature is marked Looted.
        if (BattleGlobal.battleResults == BattleWinner.ATTACKER && attacker.units.Count > 0 && defender.units.Count == 0)
        {
            if (feature.guardians == null ||
                (feature.guardians != null && feature.guardians.units.Count == 0))
            {
                if (feature.connectedWorldFeature != null && feature.GetType() != typeof(WFNode))
                {
                    if (feature.connectedWorldFeature.guardians != null)
                    {
                        Singleton<WorldArmyManager>.Me.RemoveArmy(feature.connectedWorldFeature.guardians, -1);
                    }

                    feature.connectedWorldFeature.Looted = true;
                }

                featureReward = feature.GenerateReward(attacker);

                if (WorldCombatManager.attacker.faction.isControledByPlayer && feature.Level >= 6)
                    StatsAndAchievements.UnlockAchievement("KILL_FEATURE_L6");


            }
        }

        if (showSummary)
        {
            if (featureReward != null)
                yield return StartCoroutine(WorldGUI.battleSummary.ShowBattleSummary(featureReward));
            else
                yield return StartCoroutine(WorldGUI.battleSummary.ShowBattleSummary());

            if (attacker.armyGO != null && !attacker.IsStillInFaction && aIVBP)
            {
                StartCoroutine(attacker.armyGO.PlayAnimation(UnitAnimationType.DIE, false, true));
            }

        }

        // The reward is applied after the summary has shown its contents.
        if (featureReward != null)
            feature.ApplyReward();

        yield return StartCoroutine(WorldGUI.lvlUpPanel.Prepare());

        yield break;
    }


    public IEnumerator AttackCity(WorldArmyData attacker, WFCity city)
    {
        BattleGlobal.lastExperienceGained = 0;

        WorldCombatManager.attacker = attacker;
        attackedCity = city;

        // Temporary garrison units are added for the fight and always removed with the DAMAGE
        // cause afterwards, whether the attack is cancelled or completed. The defender is read
        // from the tile only after they have been created.
        List<WorldUnitData> additionalGarrison = new List<WorldUnitData>();
        RaceParams rp = Constants.GetRaceParam(city.race);

        int currentArmy = 0;

        if (city.tile.army != null)
            currentArmy = city.tile.army.units.Count;

        if (rp != null)
        {
            // The loop creates one unit per 4000 population, at most 8, while the existing army
            // plus the garrison stays under 16. For example, 18500 population with 10 existing
            // units gives 4 units. 40000 population with 12 existing units gives 4, because the
            // loop stops once i plus 12 reaches 16.
            for (int i = 0; i < (int)(city.CurrentPopulation / 4000) && i < 8 && i + currentArmy < 16; i++)
            {
                WorldUnitData u = Singleton<WorldArmyManager>.Me.CreateUnit(rp.garnisonUnit, city.tile, city.CapturedBy, false);

                if (u != null)
                    additionalGarrison.Add(u);
            }
            // An undefended city gets one more garrison unit on top of those from the loop.
            if (city.tile.army == null)
            {
                WorldUnitData u = Singleton<WorldArmyManager>.Me.CreateUnit(rp.garnisonUnit, city.tile, city.CapturedBy, false);

                if (u != null)
                    additionalGarrison.Add(u);
            }

        }

        if (city.additionalCityGuardians != null)
        {
            additionalGarrison.AddRange(city.additionalCityGuardians());
        }

        defender = city.tile.army;

        yield return StartCoroutine(ShowBeforeBattleWindow());

        if (cancel)
        {
            foreach (WorldUnitData u in additionalGarrison)
                Singleton<WorldArmyManager>.Me.RemoveUnit(u, UnitRemoveCause.DAMAGE);

            yield break;
        }

        yield return StartCoroutine(MakeAttack(false));

        foreach (WorldUnitData u in additionalGarrison)
            Singleton<WorldArmyManager>.Me.RemoveUnit(u, UnitRemoveCause.DAMAGE);

        CityRazeRezults crr = null;

        // After a win, player attackers that are not Unhallowed always raze an Unhallowed city.
        // Otherwise the player chooses between taking and destroying it. Roaming or neutral-city
        // attackers make the city neutral. AI attackers raze Unhallowed cities if they are not
        // Unhallowed themselves, and otherwise take the city.
        if (BattleGlobal.battleResults == BattleWinner.ATTACKER)
        {
            if (attacker.faction.isControledByPlayer)
            {
                if (attacker.faction.race != FactionRace.UNHALLOWED && city.race == FactionRace.UNHALLOWED)
                {
                    crr = new CityRazeRezults(city, attacker, BattleTurnControl.turnCounter, true);
                    Singleton<WorldFeaturesManager>.Me.RemoveCity(city);

                    StatsAndAchievements.UnlockAchievement("RAZE_CITY");
                }
                else
                {
                    yield return StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2, "sw_takeDestroyCity",
                        null, "sw_take", "sw_destroy", null, city.name));


                    if (SimpleWindowsSpawner.lastAction == CityCapturing.CAPTURE)
                    {
                        crr = new CityRazeRezults(city, attacker, BattleTurnControl.turnCounter, false);
                        Singleton<WorldFeaturesManager>.Me.GiveCity(city, attacker.faction);
                    }
                    else
                    {
                        crr = new CityRazeRezults(city, attacker, BattleTurnControl.turnCounter, true);
                        Singleton<WorldFeaturesManager>.Me.RemoveCity(city);

                        StatsAndAchievements.UnlockAchievement("RAZE_CITY");
                    }
                }

            }
            else if (attacker.faction == WorldGlobal.roamingsFaction || attacker.faction.isNeutralCityFaction)
            {
                crr = new CityRazeRezults(city, attacker, BattleTurnControl.turnCounter, false);
                Singleton<WorldFeaturesManager>.Me.MakeCityNeutral(city);
            }
            else if (attacker.faction.race != FactionRace.UNHALLOWED && city.race == FactionRace.UNHALLOWED)
            {
                crr = new CityRazeRezults(city, attacker, BattleTurnControl.turnCounter, true);
                Singleton<WorldFeaturesManager>.Me.RemoveCity(city);
            }
            else
            {
                crr = new CityRazeRezults(city, attacker, BattleTurnControl.turnCounter, false);
                Singleton<WorldFeaturesManager>.Me.GiveCity(city, attacker.faction);
            }

            WorldFaction aF = attacker.faction;
            WorldFaction dF = defender.faction;

            // Both factions are checked in both directions after the change of owner, banishment
            // and deactivation first, then the end-of-game conditions.
            yield return StartCoroutine(CheckBanishmentAndDeactivate(aF, dF));
            yield return StartCoroutine(CheckBanishmentAndDeactivate(dF, aF));

            yield return StartCoroutine(CheckEndConditions(aF));
            yield return StartCoroutine(CheckEndConditions(dF));
        }

        // The city damage report is shown only when the current player took part and the city's
        // fate was decided.
        if (attacker.IsCurrentPlayer || defender.IsCurrentPlayer)
        {
            if (crr != null)
            {
                yield return StartCoroutine(SimpleWindowsSpawner.SpawnCityDamageReport(0,
                    Vector2.one / 2, crr, attacker.IsCurrentPlayer));
            }
        }
    }

    /// <summary>
    /// A faction that is not a sorcerer is deactivated only when it is a neutral city faction left
    /// with no cities. For a sorcerer, CheckLordStatus decides between banishment, defeat and no
    /// change.
    /// </summary>
    public IEnumerator CheckBanishmentAndDeactivate(WorldFaction faction, WorldFaction killer)
    {
        WorldSorcererLord s = null;

        if (faction.IsSorcerer)
            s = (WorldSorcererLord)faction;
        else
        {
            if (faction.isNeutralCityFaction && faction.cities.Count == 0)
                WorldGlobal.turnMenager.DeactivateFaction(faction, killer);

            yield break;
        }

        LordStatusAfterLosingCityEnum lS = CheckLordStatus(s);

        if (lS == LordStatusAfterLosingCityEnum.BANISHMENT)
        {
            s.banished = true;

            MasterAudioPlaylistManager.PlayJingle(s.isControledByPlayer ? "Banishment_player" : "Banishment_AI");

            // Each player-controlled sorcerer receives a message about the banishment.
            foreach (WorldSorcererLord ss in WorldTurnManager.Sorcerers)
            {
                if (ss.isControledByPlayer)
                {
                    WorldGUI.infoMessagesManager.CreateNewMessage_LordBanished(ss, s);

                }
            }

            if (killer.isControledByPlayer)
            {
                StatsAndAchievements.UnlockAchievement("BANISH_LORD");
            }

            // When the banished lord is the faction taking its turn, stored spell 390 is cast on a
            // random city. BANISHMENT guarantees that at least one city is left. The cast
            // coroutine is started without waiting. Without a stored copy, a clone of spellbook
            // entry 390 becomes the spell currently being cast.
            if (WorldTurnManager.currentFaction == s)
            {
                StrategicSpell joinTheCommunion = s.storedSpells.Find(a => a.id == 390);

                if (joinTheCommunion != null)
                {
                    StartCoroutine(joinTheCommunion.Cast(s.cities.GetRandom()));
                }
                else
                {
                    s.currentlyCastSpell = s.strategicSpellbook[390].Clone();
                }
            }
        }
        else if (lS == LordStatusAfterLosingCityEnum.LOSS)
        {
            // A defeat notifies each player-controlled sorcerer and then deactivates the lord's
            // faction.
            foreach (WorldSorcererLord ss in WorldTurnManager.Sorcerers)
            {
                if (ss.isControledByPlayer)
                {
                    WorldGUI.infoMessagesManager.CreateNewMessage_LordDefeated(ss, s, killer);

                }
            }

            WorldGlobal.turnMenager.DeactivateFaction(s, killer);
        }
    }

    /// <summary>
    /// Only sorcerers matter here. A win needs the current player to be the only sorcerer left. A
    /// loss applies to a player-controlled lord that is no longer active, and the outcome depends
    /// on the game type.
    /// </summary>
    public IEnumerator CheckEndConditions(WorldFaction faction)
    {
        WorldSorcererLord lord = null;

        if (faction.IsSorcerer)
            lord = (WorldSorcererLord)faction;
        else
            yield break;

        if (lord.IsCurrentPlayer && WorldTurnManager.Sorcerers.Count == 1 && WorldTurnManager.Sorcerers.Contains(lord))
        {
            StatsAndAchievements.UnlockAchievement("KILL_LORD");
            StatsAndAchievements.UnlockAchievement("WIN_KILL_LORDS");
            // Race-specific and preset-specific win achievements are unlocked through keys built
            // from the race and template id.
            StatsAndAchievements.UnlockAchievement("WIN_" + lord.race.ToString());
            if (!lord.multiRace)
            {
                StatsAndAchievements.UnlockAchievement("WIN_START_RACE");
            }
            if (lord.template.preset)
            {
                StatsAndAchievements.UnlockAchievement("WIN_LORD_PRESET");
                StatsAndAchievements.UnlockAchievement("WIN_ID_" + lord.template.id);
            }
            else
            {
                StatsAndAchievements.UnlockAchievement("WIN_LORD_CUSTOM");
            }

            if (!lord.castAnySpell)
            {
                StatsAndAchievements.UnlockAchievement("WIN_NO_SPELLS");
            }

            if (lord.startZeroDisciplines && lord.startZeroTiers)
            {
                StatsAndAchievements.UnlockAchievement("NAKED_KING");
            }
            MasterAudioPlaylistManager.PlayJingle("Game_won");
            WorldGUI.winLoseManager.Activate(true);
        }
        else if (lord.isControledByPlayer && !lord.active)
        {
            // endGame starts out true, so any game type not listed below closes the world map
            // without showing a message.
            bool endGame = true;

            if (WorldGlobal.GameType == GameType.MULTIPLAYER_SOLO)
            {
                WorldGlobal.mouseInput.SetCursor(WorldMouseInput.CursorType.Normal);
                MasterAudioPlaylistManager.PlayJingle("Game_lost");
                WorldGUI.winLoseManager.Activate(false);
            }
            else if (WorldGlobal.GameType == GameType.HOT_SEAT || WorldGlobal.GameType == GameType.SINGLE)
            {
                // In hot-seat and single games, the map stays open while any player-controlled
                // sorcerer remains.
                if (WorldTurnManager.Sorcerers.Any(s => s.isControledByPlayer))
                {
                    endGame = false;
                    WorldGlobal.mouseInput.SetCursor(WorldMouseInput.CursorType.Normal);
                    yield return StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2, "gameOver_loseLord",
                        "OK", null, null, null, lord.Name));
                }
                else
                {
                    WorldGlobal.mouseInput.SetCursor(WorldMouseInput.CursorType.Normal);
                    MasterAudioPlaylistManager.PlayJingle("Game_lost");
                    yield return StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2, "gameOver_lose",
                        "OK", null, null, null));
                    endGame = true;
                }
            }
            else if (WorldGlobal.GameType == GameType.PBEM)
            {
                if (WorldTurnManager.Sorcerers.Any(s => s.isControledByPlayer))
                {
                    // In PBEM, a losing lord who is taking its turn hands control to the next
                    // faction first. That coroutine runs on WorldGlobal.me, not on this object.
                    if (lord.IsCurrentPlayer)
                    {
                        WorldGlobal.me.StartCoroutine(WorldGlobal.turnMenager.NextFaction(true));
                    }

                    WorldGlobal.mouseInput.SetCursor(WorldMouseInput.CursorType.Normal);
                    yield return StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2, "gameOver_loseLord",
                        "OK", null, null, null, lord.Name));

                    endGame = false;
                }
                else
                {
                    WorldGlobal.mouseInput.SetCursor(WorldMouseInput.CursorType.Normal);
                    MasterAudioPlaylistManager.PlayJingle("Game_lost");
                    yield return StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2, "gameOver_lose",
                        "OK", null, null, null));
                    endGame = true;
                }
            }

            if (endGame)
                WorldGlobal.CloseWorldMap(true);
            yield break;
        }
        yield break;
    }

    /// <summary>
    /// A lord with no cities is LOSS. A lord already banished, or still holding a capital, is
    /// NOCHANGE. A lord that has cities but no capital becomes BANISHMENT.
    /// </summary>
    public LordStatusAfterLosingCityEnum CheckLordStatus(WorldSorcererLord lord)
    {
        if (lord.cities.Count == 0)
            return LordStatusAfterLosingCityEnum.LOSS;

        if (lord.banished || lord.capital != null)
        {
            return LordStatusAfterLosingCityEnum.NOCHANGE;
        }

        return LordStatusAfterLosingCityEnum.BANISHMENT;
    }

    /// <summary>
    /// Builds the 16 by 16 grid of BattleTile objects once, placing each at world position (i, 0,
    /// j) with x equal to i and y equal to j. Later calls only clear the unit on each tile.
    /// </summary>
    public void CreateAutoBattleTiles()
    {
        if (createdAutoTiles)
        {
            for (int i = 0; i < 16; i++)
            {
                for (int j = 0; j < 16; j++)
                {
                    BattleGlobal.autoTiles[i, j].unit = null;
                }
            }

            return;
        }

        createdAutoTiles = true;

        BattleGlobal.autoTiles = new BattleTile[16, 16];

         for (int i = 0; i < 16; i++)
         {
             for (int j = 0; j < 16; j++)
             {
                 GameObject tileGO = Instantiate(tileTemplate, new Vector3(i, 0, j), Quaternion.identity) as GameObject;
                 tileGO.transform.parent = autoTilesParent;
                
                 BattleGlobal.autoTiles[i, j] = tileGO.GetComponent<BattleTile>();
                 BattleTile t = BattleGlobal.autoTiles[i, j];
                 t.x = i;
                 t.y = j;
             }
         }

         // The neighbour links use i for left and right and j for down and up, and each diagonal
         // needs both bounds. For example, tile (0, 15) has no left, up, upLeft, upRight or
         // downLeft neighbour, while right is (1, 15), down is (0, 14) and downRight is (1, 14).
         for (int i = 0; i < 16; i++)
         {
             for (int j = 0; j < 16; j++)
             {
                 if (i > 0)
                     BattleGlobal.autoTiles[i, j].left = BattleGlobal.autoTiles[i - 1, j];
                 else
                     BattleGlobal.autoTiles[i, j].left = null;

                 if (i < 15)
                     BattleGlobal.autoTiles[i, j].right = BattleGlobal.autoTiles[i + 1, j];
                 else
                     BattleGlobal.autoTiles[i, j].right = null;

                 if (j > 0)
                     BattleGlobal.autoTiles[i, j].down = BattleGlobal.autoTiles[i, j - 1];
                 else
                     BattleGlobal.autoTiles[i, j].down = null;

                 if (j < 15)
                     BattleGlobal.autoTiles[i, j].up = BattleGlobal.autoTiles[i, j + 1];
                 else
                     BattleGlobal.autoTiles[i, j].up = null;

                 if (i > 0 && j < 15)
                     BattleGlobal.autoTiles[i, j].upLeft = BattleGlobal.autoTiles[i - 1, j + 1];
                 else
                     BattleGlobal.autoTiles[i, j].upLeft = null;

                 if (i < 15 && j < 15)
                     BattleGlobal.autoTiles[i, j].upRight = BattleGlobal.autoTiles[i + 1, j + 1];
                 else
                     BattleGlobal.autoTiles[i, j].upRight = null;

                 if (i > 0 && j > 0)
                     BattleGlobal.autoTiles[i, j].downLeft = BattleGlobal.autoTiles[i - 1, j - 1];
                 else
                     BattleGlobal.autoTiles[i, j].downLeft = null;

                 if (i < 15 && j > 0)
                     BattleGlobal.autoTiles[i, j].downRight = BattleGlobal.autoTiles[i + 1, j - 1];
                 else
                     BattleGlobal.autoTiles[i, j].downRight = null;
             }
         }       
    }

    /// <summary>
    /// The additive scene load is started but not awaited. The loop polls every 0.2 seconds until
    /// HideBattleMap sets battleHidden, so it waits forever if HideBattleMap is never called.
    /// </summary>
    public IEnumerator ShowBattleAndWait()
    {
        battleHidden = false;

        TutorialManager.CloseAllTutorials(true);
        Application.LoadLevelAdditiveAsync(battleMapName);

        while (!battleHidden)
        {
            yield return new WaitForSeconds(0.2f);
        }
    }

    public void HideBattleMap(bool hideOnly)
    {
        // Destroys every root GameObject found by FindObjectsOfType except objects tagged
        // Singleton and the one named WCamera. This is how the additively loaded battle scene is
        // torn down. Unity carries out Destroy at the end of the frame.
        BattleGlobal.obstacles.Clear();
        GameObject[] objects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
        foreach (GameObject go in objects.Where(o => o.transform.parent == null && o.tag != "Singleton" && o.name != "WCamera"))
        {
            Destroy(go);
        }

        // Unless hideOnly is set, the first pathfinding graph is restored to the graph of the
        // controlled plane.
        if (!hideOnly)
            AstarPath.active.astarData.graphs[0] = WorldMapControl.controledPlane.Graph;

        WorldGlobal.ShowWorldMap(hideOnly);
        // Set last, so that ShowBattleAndWait resumes on its next poll only after the world map is
        // shown again.
        battleHidden = true;
    }

    /// <summary>
    /// Experience goes to the winning side. On an attacker win, each dead defender yields expYield
    /// times level times its starting-to-maximum squad ratio, truncated per unit. For example, 300
    /// times 2 times 4 over 8 gives 300. Fame is the total divided by 1500 in integer arithmetic,
    /// so a total of 3100 gives 2.
    /// </summary>
    public void ManageAutoExperience(AIAutoBattleResult r)
    {
        int experience = 0;
        if (r.attackerWon)
        {
            foreach (AIAutoBattleUnit u in r.DeadDefenders)
            {
                experience += (int)(u.unit.expYield * u.unit.stats.level * ((float)u.unit.stats.startingSquadCount / (float)u.unit.stats.maxSquadCount));
            }

            BattleGlobal.lastFameGained = experience / 1500;

            // The Enlightened bonus is applied after fame has been computed, so it changes
            // experience only.
            if (attacker.faction.IsSorcerer && (attacker.faction as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Enlightened))
                experience = (int)(experience * (1 + Constants.DisciplineConsts.disciplineEnlightenedBonus));

            List<AIAutoBattleUnit> lu = r.AliveAttackers.Where(a => a.CanLevelUp).ToList();

            // The total is split evenly among surviving units that can level up, using integer
            // division. For example, 3100 among 3 units gives 1033 each. With no such units,
            // nothing is handed out.
            if (lu.Count == 0)
                experience = 0;
            else
                experience /= lu.Count;

            BattleGlobal.lastExperienceGained = experience;

            foreach (AIAutoBattleUnit u in lu)
            {
                u.unit.stats.ReceiveExperience(experience, u.army.faction);
            }

            // Only the first army on each side decides the fame transfer. lastFameGained is
            // negated when the winner is not the faction taking its turn, so it is shown from that
            // faction's point of view.
            if (!BattleGlobal.isCustomBattle)
            {
                if (r.attackerArmies[0].faction.IsSorcerer)
                    (r.attackerArmies[0].faction as WorldSorcererLord).Fame += BattleGlobal.lastFameGained;
                if (r.defenderArmies[0].faction.IsSorcerer)
                    (r.defenderArmies[0].faction as WorldSorcererLord).Fame -= BattleGlobal.lastFameGained;
                if (WorldTurnManager.currentFaction != r.attackerArmies[0].faction)
                    BattleGlobal.lastFameGained = -BattleGlobal.lastFameGained;
            }
        }
        else
        {
            // On a defender win, each dead attacker yields expYield times level, with no squad
            // ratio.
            foreach (AIAutoBattleUnit u in r.DeadAttackers)
            {
                experience += u.unit.expYield * u.unit.stats.level;
            }

            BattleGlobal.lastFameGained = experience / 1500;

            if (defender.faction.IsSorcerer && (defender.faction as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Enlightened))
                experience = (int)(experience * (1 + Constants.DisciplineConsts.disciplineEnlightenedBonus));

            List<AIAutoBattleUnit> lu = r.AliveDefenders.Where(a => a.CanLevelUp).ToList();

            if (lu.Count == 0)
                experience = 0;
            else
                experience /= lu.Count;

            BattleGlobal.lastExperienceGained = experience;

            foreach (AIAutoBattleUnit u in lu)
            {
                u.unit.stats.ReceiveExperience(experience, u.army.faction);
            }

            if (!BattleGlobal.isCustomBattle)
            {
                if (r.attackerArmies[0].faction.IsSorcerer)
                    (r.attackerArmies[0].faction as WorldSorcererLord).Fame -= BattleGlobal.lastFameGained;
                if (r.defenderArmies[0].faction.IsSorcerer)
                    (r.defenderArmies[0].faction as WorldSorcererLord).Fame += BattleGlobal.lastFameGained;
                if (WorldTurnManager.currentFaction != r.defenderArmies[0].faction)
                    BattleGlobal.lastFameGained = -BattleGlobal.lastFameGained;
            }
        }
    }
}
