/*
 * Runs the world-map turn cycle: it keeps a static, sorted list of every faction, creates and
 * deactivates factions, and passes control from one active faction to the next. NextFaction is the
 * main coroutine. It finishes the outgoing faction's pending moves and upkeep confirmations, then
 * runs OnTurnEnd for each faction it passes. It handles round-level work when the guardians
 * faction's turn ends, then runs OnTurnStart for the next faction and hands it to the AI, to a
 * local human, or to a play-by-email upload. RefreshATSResources forecasts a lord's resources
 * after income and upkeep and sets the three failure flags that NextFaction checks before a human
 * may end the turn. The faction list, currentFaction, turnCounter and factionId are static and
 * shared with the rest of the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;

public class WorldTurnManager : MonoBehaviour
{
    /// <summary>
    /// Next id to hand out; each Create method takes it and then increments it, so ids rise in
    /// creation order, and nothing in this class resets it.
    /// </summary>
    public static int factionId = 0; //Not turn!

    /// <summary>
    /// Holds inactive factions too: DeactivateFaction only clears their active flag, and
    /// NextFaction depends on the departed faction keeping its slot so it can find the successor.
    /// </summary>
    public static List<WorldFaction> factions = new List<WorldFaction>();
    /// <summary>
    /// Truncated to int, and it returns 0 with no active sorcerers, because LINQ Average throws on
    /// an empty sequence.
    /// </summary>
    public static int PlayersAvgCitiesCost
    {
        get {
            if (Sorcerers.Count == 0)
                return 0;
            return (int)Sorcerers.Average(s => s.citiesCost);
        }
    }
    /// <summary>
    /// The type test is also false for a null currentFaction, so the result is 0 before any faction
    /// has been set.
    /// </summary>
    public static int CurrentCitiesCost {
        get
        {
            if (currentFaction is WorldSorcererLord)
                return ((WorldSorcererLord)currentFaction).citiesCost;
            return 0;
        }
    }

    /// <summary>
    /// Reset to DEFAULT at each turn start and whenever NextFaction stops short of ending a turn.
    /// </summary>
    public EOTFlag eotFlag;

    /// <summary>
    /// With counter++ &gt; counterLimit, the check is true once counter reaches 16, so Update
    /// refreshes resources and the GUI every 17th frame of a player turn.
    /// </summary>
    private int counterLimit = 15;
    private int counter = 0;
    
    public static WorldFaction currentFaction;
    public static int turnCounter = 0;
    
    /// <summary>
    /// Lets only one "turn" banner appear for all neutral city factions in a round; it is reset
    /// when the guardians faction's turn ends.
    /// </summary>
    private bool showNeutralsOnce = true;

    /// <summary>
    /// Set by RefreshATSResources and read by NextFaction, which asks the human to confirm ending
    /// the turn while this is true.
    /// </summary>
    public bool currentFactionUnitsUpkeepFailure = false;
    public bool currentFactionBuildingsUpkeepFailure = false;
    public bool currentFactionEnchantmentsFailure = false;

    /// <summary>
    /// Builds a new list on each access, in the same order as factions, so indices taken from it go
    /// stale if a faction is deactivated between two accesses.
    /// </summary>
    public static List<WorldFaction> ActiveFactions
    {
        get
        {
            return (from f in factions
                    where f.active
                    select f).ToList();
        }
    }

    /// <summary>
    /// Includes deactivated lords, unlike Sorcerers below.
    /// </summary>
    public static List<WorldSorcererLord> SorcerersAll
    {
        get
        {
            return (from f in factions
                    where f.IsSorcerer
                    select f).Cast<WorldSorcererLord>().ToList();
        }
    }

    public static List<WorldSorcererLord> Sorcerers
    {
        get
        {
            return (from f in ActiveFactions
                    where f.IsSorcerer
                    select f).Cast<WorldSorcererLord>().ToList();
        }
    }

    public static List<WorldFaction> NeutralCities
    {
        get
        {
            return (from f in ActiveFactions
                    where f.isNeutralCityFaction
                    select f).ToList();
        }
    }

    /// <summary>
    /// In hot-seat play this follows whichever human is up, because NextFaction reassigns
    /// currentPlayerFaction when a player faction starts.
    /// </summary>
    public static bool IsPlayerTurn
    {
        get { return currentFaction == WorldGlobal.currentPlayerFaction; }
    }

    void Awake()
    {
        // Registers this object as a CSV logger with a turnCounter column; OnTurnEnd writes its
        // diplomacy rows through this registration.
        Logger.RegisterCSVLogger(this, new List<LoggerAutoRow> {
            new LoggerAutoRow(typeof(WorldTurnManager), "turnCounter", null, false)
        });
    }

    void Start()
    {
        // turnCounter is static, so it is set back to 1 here for each new manager.
        turnCounter = 1;
    }

    void Update()
    {
        // Every active faction's armies are updated each frame while the map is initialized and
        // visible, not only the current faction's.
        if (WorldGlobal.isInitialized && !WorldGlobal.isHidden)
        {
            foreach (WorldFaction f in ActiveFactions)
            {
                foreach (WorldArmyData arm in f.armies)
                {
                    arm.UpdateArmy();
                }
            }

            if (WorldGlobal.currentPlayerFaction == currentFaction)
            {
                if (counter++ > counterLimit)
                {
                    RefreshATSResources();
                    WorldGlobal.gui.Refresh();
                    counter = 0;
                }
            }
            else
            {
                // During other factions' turns the cursor shows Busy, except when the pre-battle
                // window is open and waits for input.
                if (WorldGUI.beforeBattle.gameObject.activeInHierarchy)
                {
                    WorldGlobal.mouseInput.SetCursor(WorldMouseInput.CursorType.Normal, false);
                }
                else
                {
                    WorldGlobal.mouseInput.SetCursor(WorldMouseInput.CursorType.Busy, false);
                }
            }
        }
    }

    /// <summary>
    /// Assigns the next id, gives player lords one item per available DLC item, inserts the lord in
    /// sorted order, and records whether the template starts with no disciplines and with all tiers
    /// summing to zero.
    /// </summary>
    public WorldSorcererLord CreateSorcererLord(Color factionColor, FactionRace race, SorcererLordTemplate template, bool isControledByPlayer = false)
    {
        WorldSorcererLord worldFaction = new WorldSorcererLord(factionColor, race, template, isControledByPlayer);
        worldFaction.factionID = factionId++;
        if (isControledByPlayer) {
            foreach(var ft in ItemManager.dlcItems.Where(t => DLCManager.IsAvailable(t)))
                worldFaction.items.Add(ItemManager.CreateItem(ft));
        }
        AddFaction(worldFaction);
        // These flags are set after AddFaction; the sort does not read them, so the order makes no
        // difference.
        worldFaction.startZeroDisciplines = template.disciplines.Count == 0;
        worldFaction.startZeroTiers = template.tiers.Sum() == 0;
        return worldFaction;
    }

    /// <summary>
    /// Neutral city factions sort after the lords and before plain neutral factions.
    /// </summary>
    public WorldFaction CreateNeutralCityFaction(Color factionColor, FactionRace race)
    {
        WorldFaction worldFaction = new WorldFaction(factionColor, race);
        worldFaction.factionID = factionId++;
        worldFaction.isControledByPlayer = false;
        worldFaction.isNeutralCityFaction = true;
        AddFaction(worldFaction);
        return worldFaction;
    }
    /// <summary>
    /// Same as CreateNeutralCityFaction but without the city flag, so these factions sort last, by
    /// id.
    /// </summary>
    public WorldFaction CreateNeutralFaction(Color factionColor, FactionRace race)
    {
        WorldFaction worldFaction = new WorldFaction(factionColor, race);
        worldFaction.factionID = factionId++;
        worldFaction.isControledByPlayer = false;
        AddFaction(worldFaction);
        return worldFaction;
    }

    /// <summary>
    /// Re-sorts after each insert: player-controlled first, then sorcerers, then neutral city
    /// factions, then by id. Example: player lord 0, AI lord 1, neutral city 2, neutral 3; adding
    /// AI lord 4 gives 0, 1, 4, 2, 3. The field receives a new list object, so a list reference
    /// taken earlier does not see the new faction.
    /// </summary>
    public static void AddFaction(WorldFaction f)
    {
        f.active = true;
        factions.Add(f);
        factions = (from ff in factions
                   orderby ff.isControledByPlayer descending,
                   ff.IsSorcerer descending,
                   ff.isNeutralCityFaction descending,
                   ff.factionID
                   select ff).ToList();
    }
    /// <summary>
    /// The roamings faction can never be deactivated. Other factions lose their heroes, hand their
    /// armies to the roamings faction, leave diplomacy and release captured features, but stay in
    /// factions with active set to false.
    /// </summary>
    public void DeactivateFaction(WorldFaction f, WorldFaction killer)
    {
        if (f == WorldGlobal.roamingsFaction)
            return;
        f.active = false;
        List<WorldUnitData> heroes = f.GetHeroes();
        // Heroes are dismissed before the armies change owner, so they are not carried over to the
        // roamings faction.
        for (int i = 0; i < heroes.Count; i++)
            Singleton<WorldArmyManager>.Me.RemoveUnit(heroes[i], UnitRemoveCause.DISSMISS, true);
        foreach (WorldArmyData arm in f.armies)
        {
            // Each army handed over is reset to a plain field army with no orders before it is
            // respawned under the roamings faction.
            arm.faction = WorldGlobal.roamingsFaction;
            WorldGlobal.roamingsFaction.armies.Add(arm);
            arm.AIStats.Type = AIArmyType.FIELD;
            arm.AIStats.RemoveOrders();
            Singleton<WorldArmyManager>.Me.RespawnArmy(arm);
        }
        // Cleared after the loop, because a list cannot be changed while foreach walks it.
        f.armies.Clear();
        if (f.IsSorcerer)
        {
            if (killer.isControledByPlayer)
                StatsAndAchievements.UnlockAchievement("KILL_LORD");
            // Removes the dead lord from the diplomacy map of every other active lord, then clears
            // its own map.
            foreach (WorldSorcererLord l in Sorcerers)
                if(l != f)
                    l.AIStats.diplomacyStats.Remove(f);
            f.AIStats.diplomacyStats.Clear();
        }
        // Features captured by the removed faction become uncaptured.
        foreach (WorldFeature city in WorldFeaturesManager.features)
            if (city.CapturedBy == f)
                city.CapturedBy = null;
    }

    /// <summary>
    /// Each NextFaction call completes before the next one starts. A call that stops early, for
    /// example on a movable army or a NO answer, still counts toward count without advancing the
    /// turn.
    /// </summary>
    public IEnumerator ProceedNextTurns(int count)
    {
        for (int i = 0; i < count; i++)
            yield return StartCoroutine(NextFaction(false));
    }

    /// <summary>
    /// With currentFactionIsNotActive true, the outgoing faction's end-of-turn steps (moves,
    /// confirmations, sounds, selection) are skipped, and its successor is found by scanning the
    /// full factions list.
    /// </summary>
    public IEnumerator NextFaction(bool currentFactionIsNotActive)
    {
        // Reset battle permissions flag
        BattleGlobal.isBattleNow = false;

        if (!currentFactionIsNotActive)
        {
            // Walks a copy of the army list, so the loop is not broken by changes to that list
            // while armies move.
            foreach (WorldArmyData arm in currentFaction.armies.ToList())
            {
                if (arm.armyAction == WorldArmyAction.GOTO)
                {
                    // skipMovedThisTurn is cleared before the move and set again only when the
                    // move leaves the army with no target.
                    arm.skipMovedThisTurn = false;
                    yield return StartCoroutine(arm.Move(arm.Target, false));
                    if (arm.Target == null)
                        arm.skipMovedThisTurn = true;
                }
            }
            // With this setting on, the first army that can still move cancels the end of turn:
            // the camera centres on it and selects it, and the player must end the turn again.
            if (Settings.eotArmiesEnabled)
            {
                foreach (WorldArmyData army in currentFaction.armies)
                {
                    if (army.CanMove)
                    {
                        WorldGlobal.mapControl.CenterAt(army.Tile, false);
                        Singleton<WorldArmyManager>.Me.SelectArmy(army);
                        eotFlag = EOTFlag.DEFAULT;
                        yield break;
                    }
                }
            }
            // Waits until the diplomacy offers window is closed before going on.
            while (WorldGUI.diplomacy.offers.gameObject.activeSelf)
                yield return null;
            // The confirmations come in this order: buildings, units, enchantments. Answering NO
            // to any of them cancels the end of turn, and Unhallowed lords get their own text keys
            // for the first two.
            if (currentFaction.isControledByPlayer && currentFactionBuildingsUpkeepFailure)
            {
                yield return StartCoroutine(
                SimpleWindowsSpawner.SpawnSimpleWindow(
                    SimpleWindowType.YES_NO, Vector2.one / 2,
                    currentFaction.race == FactionRace.UNHALLOWED ? "buildings_abandoned_popup_unhallowed" : "buildings_abandoned_popup"));
                if (SimpleWindowsSpawner.lastAction == SimpleWindowAction.NO)
                {
                    eotFlag = EOTFlag.DEFAULT;
                    yield break;
                }
            }
            if (currentFaction.isControledByPlayer && currentFactionUnitsUpkeepFailure)
            {
                yield return StartCoroutine(
                SimpleWindowsSpawner.SpawnSimpleWindow(
                    SimpleWindowType.YES_NO, Vector2.one / 2,
                    currentFaction.race == FactionRace.UNHALLOWED ? "units_desert_popup_unhallowed" : "units_desert_popup"));
                if (SimpleWindowsSpawner.lastAction == SimpleWindowAction.NO)
                {
                    eotFlag = EOTFlag.DEFAULT;
                    yield break;
                }
            }
            if (currentFaction.isControledByPlayer && currentFactionEnchantmentsFailure) {
                yield return StartCoroutine(
                    SimpleWindowsSpawner.SpawnSimpleWindow(
                        SimpleWindowType.YES_NO, Vector2.one / 2,
                        "enchantments_desert_popup"));
                if (SimpleWindowsSpawner.lastAction == SimpleWindowAction.NO) {
                    eotFlag = EOTFlag.DEFAULT;
                    yield break;
                }
            }
            if (currentFaction.isControledByPlayer)
            {
                MasterAudio.PlaySoundAndForget("ui_game_panel_skip_round");
                StatsAndAchievements.SendStats();
            }
            // Remembered so the selection can be restored when this faction's turn comes back.
            currentFaction.lastSelectedArmy = WorldGlobal.selectedArmy;
            Singleton<WorldArmyManager>.Me.DeselectArmy();
        }
        WorldGlobal.gui.spellReminderPanel.GetComponent<SpellReminder>().state = SpellReminderEnum.DONE;
        WorldGlobal.currentSpell = null;
        // Input stays off until a local human faction takes control below or the enchantment
        // branch below returns early.
        WorldGlobal.AllInputEnabled = false;

        // patch for Planar Seal spell - check upkeep here
        if (currentFaction.IsSorcerer && ((WorldSorcererLord)currentFaction).flags[12] > 0) {
            WorldSorcererLord lord = currentFaction as WorldSorcererLord;
            // If the lord holds the enchantment with spell id 375, the current faction keeps its
            // turn and the coroutine exits without advancing. With 30 crystals and an upkeep of
            // 50, crystals become 0 and the enchantment is removed, but the extra turn is still
            // granted. With an upkeep of 20, 10 crystals remain.
            var gpec = lord.globalPlayerEnchantments.Find(a => a.spell.id == 375);
            if (gpec != null) {
                if (lord.manaCrystals < gpec.spell.manaUpkeepCost) {
                    // remove enchantment
                    lord.manaCrystals = 0f;
                    gpec.Remove();
                    lord.globalPlayerEnchantments.Remove(gpec);
                } else {
                    // pay upkeep
                    lord.manaCrystals -= gpec.spell.manaUpkeepCost;
                }
                Singleton<WorldArmyManager>.Me.OnTurnStart();
                WorldGlobal.AllInputEnabled = true;
                Singleton<WorldArmyManager>.Me.SelectArmy(currentFaction.lastSelectedArmy);
                yield break;
            }
        }

        // Proceed to the next faction
        int currentFactionIndex = ActiveFactions.IndexOf(currentFaction);
        // When the outgoing faction has left ActiveFactions, the scan starts at its slot in
        // factions and wraps by modulo up to twice the count, so every slot is checked. Example:
        // factions A, B, C, D with B leaving and C inactive gives D, which is index 1 in
        // ActiveFactions [A, D]. Otherwise the successor is simply the next index.
        if (currentFactionIsNotActive || currentFactionIndex == -1)
        {
            int ci = factions.IndexOf(currentFaction);
            for (int i = ci + 1; i < factions.Count * 2; i++)
                if (factions[i % factions.Count].active)
                {
                    currentFactionIndex = ActiveFactions.IndexOf(factions[i % factions.Count]);
                    break;
                }
        } else 
            currentFactionIndex++;
        // Each pass ends the outgoing faction's turn and starts ActiveFactions[i % Count]. AI
        // factions play inside the loop, which stops at a local human, at a PBEM handoff, or after
        // twice the count. Example: with [P, AI1, AI2, G], ending P starts the loop at 1; AI1, AI2
        // and G play, and at i = 4 the guardians' end bumps the round before P takes control.
        for (int i = currentFactionIndex; i < ActiveFactions.Count * 2; i++)
        {
            // Runs while currentFaction is still the outgoing faction, so the faction that just
            // played receives its income and pays its upkeep.
            yield return StartCoroutine(OnTurnEnd());
            // The guardians faction's turn end marks the end of a round: AI sliders update, hints
            // and neutral banners reset, world features tick, the turn counter increases and
            // global events run.
            if (currentFaction == WorldGlobal.guardiansFaction)
            {
                WorldGlobal.ai.AfraidNotSlidersUpdate();
                    
                WorldGUI.me.eotReminder.showHint = true;
                showNeutralsOnce = true;
                Singleton<WorldFeaturesManager>.Me.OnTurnStart();
                Singleton<WorldFeaturesManager>.Me.OnTurnEnd();
                turnCounter++;
                yield return StartCoroutine(WorldGlobal.eventManager.ManageGlobalEvents());
            }
            // The outgoing faction's camera position is saved as a fallback focus for its next
            // turn.
            currentFaction.lastSeenTile = WorldGlobal.mapControl.currentCenterTile;
            currentFaction = ActiveFactions[i % ActiveFactions.Count];
            yield return StartCoroutine(OnTurnStart());
            if (!currentFaction.isControledByPlayer)
            {
                // Patch for Planar Seal enchantment
                bool canContinue = true;
                while (canContinue) {
                    // When the flag and enchantment are present, the AI takes another turn after
                    // paying upkeep; otherwise the loop ends and play moves to the next faction.
                    yield return WorldGlobal.me.StartCoroutine(WorldGlobal.ai.ControlFaction(currentFaction));
                    // The AI repeats its turn as long as it can pay. With 100 crystals and an
                    // upkeep of 40: it pays (60), plays again, pays (20), plays again, then 20 <
                    // 40 zeroes the crystals, removes the enchantment and stops, giving three
                    // turns in all.
                    if (currentFaction.IsSorcerer && ((WorldSorcererLord)currentFaction).flags[12] > 0) {
                        WorldSorcererLord lord = currentFaction as WorldSorcererLord;
                        var gpec = lord.globalPlayerEnchantments.Find(a => a.spell.id == 375);
                        if (gpec != null) {
                            if (lord.manaCrystals < gpec.spell.manaUpkeepCost) {
                                // remove enchantment
                                lord.manaCrystals = 0f;
                                gpec.Remove();
                                lord.globalPlayerEnchantments.Remove(gpec);
                                canContinue = false;
                            } else {
                                // pay upkeep
                                lord.manaCrystals -= gpec.spell.manaUpkeepCost;
                            }
                            // Armies get a fresh turn start before each repeated AI turn.
                            Singleton<WorldArmyManager>.Me.OnTurnStart();
                            continue;
                        }
                    } else {
                        canContinue = false;
                    }
                }
            }
            else
            {
                // r is true when a different human takes over in hot-seat play, which triggers the
                // visibility, camera and minimap reset below.
                bool r = WorldGlobal.currentPlayerFaction != currentFaction;
                // The cast throws InvalidCastException for any player-controlled faction that is
                // not a WorldSorcererLord.
                WorldGlobal.currentPlayerFaction = (WorldSorcererLord) currentFaction;
                WorldGUI.me.hotArmiesButton.Apply();
                // When the next human is not the logged-in PBEM player, the game is saved into a
                // fresh memory stream and sent, reconnecting first if the ping fails. The world
                // map then closes and the coroutine ends.
                if (WorldGlobal.GameType == GameType.PBEM && WorldGlobal.currentPlayerFaction.pbemPlayerId != Singleton<UnityPBEMClient>.Me.loggedPlayer.id)
                {
                    Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.WGUI_SHOW_LOADER);
                    Singleton<UnityPBEMClient>.Me.memoryStream = new MemoryStream();
                    Singleton<SaveLoadManager>.Me.SaveGame(Singleton<UnityPBEMClient>.Me.memoryStream);
                    if (!ZenleNo.PBEMClient.Ping())
                    {
                        Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.CALL_CONNECT);
                        yield return StartCoroutine(WorldGUI.me.pbemListener.WaitForFullReconectEnd());
                    }
                    Singleton<UnityPBEMClient>.Me.EnqueueAction(UnityPBEMClient.ActionType.CALL_SEND_SAVE_UPDATE);
                    yield return StartCoroutine(WorldGUI.me.pbemListener.WaitForSendEnd());
                    WorldGlobal.CloseWorldMap(true);
                    yield break;
                }
                else
                {
                    // A local human takes over: the magic panel is bound to this lord and input is
                    // turned back on.
                    WorldGUI.magicPanelManager.GetLord();
                    WorldGlobal.AllInputEnabled = true;
                    if (WorldGlobal.gui.magicPanel.gameObject.activeSelf)
                        WorldGUI.magicPanelManager.Refresh();
                    if (r)
                    {
                        // The camera is focused in priority order: the last selected army if it
                        // still belongs to the faction, then the last seen tile, then the first
                        // city.
                        WorldGlobal.mapControl.RefreshVisibilityPlanes();
                        if (currentFaction.lastSelectedArmy != null && currentFaction.lastSelectedArmy.IsStillInFaction)
                        {
                            WorldGlobal.mapControl.CenterAt(currentFaction.lastSelectedArmy.Tile, false);
                            Singleton<WorldArmyManager>.Me.SelectArmy(currentFaction.lastSelectedArmy);
                        }
                        else if (currentFaction.lastSeenTile != null)
                        {
                            WorldGlobal.mapControl.CenterAt(currentFaction.lastSeenTile);
                        }
                        else if (currentFaction.cities.Count > 0)
                        {
                            WorldGlobal.mapControl.CenterAt(currentFaction.cities[0].tile);
                        }
                        WorldGUI.main.Init();
                        WorldGUI.main.SetMiniMap(WorldMapControl.controledPlane, WorldGlobal.currentPlayerFaction);
                    }
                    else
                    {
                        if (currentFaction.lastSelectedArmy != null && currentFaction.lastSelectedArmy.IsStillInFaction)
                        {
                            WorldGlobal.mapControl.CenterAt(currentFaction.lastSelectedArmy.Tile, false);
                            Singleton<WorldArmyManager>.Me.SelectArmy(currentFaction.lastSelectedArmy);
                        }
                    }
                    // Leaves the loop, so the coroutine ends with the human in control.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// AI lords the current player has never met are shown as unknown. The guardians faction gets
    /// no banner, and neutral city factions share a single banner per round.
    /// </summary>
    private void ShowNextFactionName()
    {
        string factionName = string.Empty;
        if (currentFaction.isControledByPlayer)
        {
            factionName = currentFaction.ToString();
        } 
        else if (currentFaction.IsSorcerer)
        {
            if (WorldGlobal.currentPlayerFaction.AIStats.diplomacyStats[currentFaction].everMet)
                factionName = currentFaction.ToString();
            else
                factionName = Localization.Localize("_unknownLord");
        } 
        else
        {
            factionName = currentFaction.ToString();
        }

        // Equivalent to: not a neutral city faction, or the neutral banner has not yet been shown
        // this round.
        if ((currentFaction.isNeutralCityFaction && showNeutralsOnce) ||
            !currentFaction.isNeutralCityFaction)
        {
            if (WorldGlobal.guardiansFaction != currentFaction)
            {
                WorldGUI.main.worldMainHUDText.Add(string.Format(Localization.Localize("_turn"), factionName), Color.white, 2f, currentFaction.factionColor);
                if (currentFaction.isNeutralCityFaction)
                    showNeutralsOnce = false;
            }
        }
    }

    /// <summary>
    /// Runs after currentFaction has been switched, so RefreshATSResources and the city list apply
    /// to the incoming faction, and only after the faction's own OnTurnStart has updated it.
    /// </summary>
    public IEnumerator OnTurnStart()
    {
        ShowNextFactionName();
        eotFlag = EOTFlag.DEFAULT;
        WorldGlobal.gui.eotReminder.secondPassArmies.Clear();
        if (currentFaction.IsSorcerer)
        {
            yield return StartCoroutine(WorldGlobal.eventManager.OnTurnStart());
        }
        Singleton<WorldArmyManager>.Me.OnTurnStart();
        currentFaction.OnTurnStart();
        if (currentFaction.IsSorcerer)
        {
            RefreshATSResources();
            WorldGUI.citiesList.FillEntries();
        }
        if (currentFaction.isControledByPlayer)
        {
            yield return StartCoroutine(WorldGUI.infoMessagesManager.OnTurnStart());
        }
        yield break;
    }
    /// <summary>
    /// Payments run in this order: player-only unit upkeep, the second unit upkeep set, city
    /// maintenance, remaining unit upkeep, then sorcerer upkeep. RefreshATSResources checks in the
    /// same order, so its forecast matches what is paid here.
    /// </summary>
    public IEnumerator OnTurnEnd()
    {
        if (currentFaction.isControledByPlayer)
            WorldGUI.infoMessagesManager.OnTurnEnd();
        if (currentFaction.IsSorcerer)
        {
            yield return StartCoroutine(Singleton<WorldArmyManager>.Me.OnTurnEnd());
        }
        // Resources are collected before any upkeep is paid, so this turn's income can cover this
        // turn's costs.
        if (currentFaction.IsSorcerer || currentFaction.isNeutralCityFaction)
        {
            Singleton<WorldFeaturesManager>.Me.CollectResources();
            if (currentFaction.IsSorcerer)
            {
                ((WorldSorcererLord)currentFaction).CollectResources();
            }
        }
        if (currentFaction.IsSorcerer)
        {
            WorldGlobal.ai.diplomacyCommander.MakeTurnBasedDiplomacy((WorldSorcererLord)currentFaction);
        }
        if (currentFaction.IsSorcerer)
        {
            if (currentFaction.isControledByPlayer)
            {
                Singleton<WorldArmyManager>.Me.PayUnitsAutoUpkeep(false, false, true);
            }
            Singleton<WorldArmyManager>.Me.PayUnitsAutoUpkeep(false, true, false);
            Singleton<WorldFeaturesManager>.Me.MaintainCities();
            Singleton<WorldArmyManager>.Me.PayUnitsAutoUpkeep(false, false, false);
            Singleton<WorldArmyManager>.Me.CheckArmiesWalkable(currentFaction);
            ((WorldSorcererLord)currentFaction).PaySorcererUpkeep();
        }
        if (currentFaction.IsSorcerer || currentFaction.isNeutralCityFaction)
        {
            Singleton<WorldFeaturesManager>.Me.HandleBuildQueue();
            Singleton<WorldFeaturesManager>.Me.BuildingsOnTurnEnd();
        }
        // The Ascetic gold cap is applied after all income and payments, so any gold above the
        // limit at this point is lost.
        if (currentFaction.IsSorcerer && ((WorldSorcererLord)currentFaction).disciplines.Contains(DisciplineEnum.Ascetic) &&
            ((WorldSorcererLord)currentFaction).Gold > Constants.DisciplineConsts.disciplineAsceticLimit)
        {
            ((WorldSorcererLord)currentFaction).Gold = Constants.DisciplineConsts.disciplineAsceticLimit;
        }
        currentFaction.OnTurnEnd();
        if (currentFaction.IsSorcerer)
        {
            // Writes one log row per diplomacy relation, with its three clamped slider values and
            // its current and proposed states.
            foreach (AIDiplomacyStats stat in currentFaction.AIStats.diplomacyStats.Values)
            {
                Logger.Log(this, stat.owner.factionID, stat.rival.factionID, 
                    stat.DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].ClampedValue,
                    stat.DiplomacySliders[AIDiplomacySliderType.AFRAID_NOT].ClampedValue,
                    stat.DiplomacySliders[AIDiplomacySliderType.WAR_ALLIANCE].ClampedValue,
                    stat.CurrentState,
                    stat.ProposedState);
            }
        }
        yield break;
    }

    /// <summary>
    /// Starts the forecast from current stocks, with mana including PowerOnMana, and adds income
    /// and diplomacy transfers. It then snapshots the totals, runs the upkeep checks that lower the
    /// forecast, and turns the change into per-resource upkeep figures. The unit and building
    /// failure flags are cleared first, and the enchantment flag is overwritten further down.
    /// </summary>
    public void RefreshATSResources(WorldSorcererLord s, bool includeBuildingQueue = false, WFCity refreshMe = null)
    {
        s.GoldATS = s.Gold;
        s.FoodATS = s.Food;
        s.NegativeEnergyATS = s.NegativeEnergy;
        s.manaCrystalsATS = s.manaCrystals + s.PowerOnMana;
        currentFactionUnitsUpkeepFailure = false;
        currentFactionBuildingsUpkeepFailure = false;
        // Raiding is switched back on for every army returned by GetAllArmies, whoever owns it.
        foreach (WorldArmyData armyData in Singleton<WorldArmyManager>.Me.GetAllArmies())
            armyData.RaidingEnabled = true;

        // When refreshMe is given, only that city is rechecked, and every other city of s adds its
        // stored foodFromCity, goldFromCity and neFromCity values.
        if (refreshMe != null)
        {
            refreshMe.CheckResources();
            foreach (WFCity c in s.cities)
                if (c == refreshMe)
                    continue;
                else
                {
                    s.FoodATS += c.foodFromCity;
                    s.GoldATS += c.goldFromCity;
                    s.NegativeEnergyATS += c.neFromCity;
                }
        }
        else
        {
            Singleton<WorldFeaturesManager>.Me.CheckResources(s);
        }

        s.GoldATS += Constants.BaseTemplate.baseGoldIncome;
        if (s.disciplines.Contains(DisciplineEnum.Merchant))
        {
            s.GoldATS += (int)(s.TotalPopulationInt * Constants.DisciplineConsts.disciplineMerchantBonus);
        }
        // GoldATS - Gold is the gold gained so far, so the multiplier scales only income. Example:
        // Gold 100 plus 40 from cities and 10 base makes 150; a multiplier of 1 adds another 50,
        // giving 200.
        s.GoldATS += s.goldMultiplierFromSpells * (s.GoldATS - s.Gold);

        // Pending turn-based deals with resources move gold (intValues[0]) and mana
        // (intValues[2]): what this lord gives (ME side) is subtracted, and what it receives
        // (EXCHANGE_FOR side) is added.
        foreach (var val in s.AIStats.diplomacyStats.Values)
        {
            foreach (var request in val.turnBasedRequests)
            {
                foreach (var side in request.requestBody)
                {
                    foreach (var set in side.Value)
                    {
                        if (set.subject == AIDiplomacySubjectType.MAIN_RESOURCE)
                        {
                            if (side.Key == AIDiplomacySide.ME)
                            {
                                s.GoldATS -= set.intValues[0];
                                s.manaCrystalsATS -= set.intValues[2];
                            }
                            else if (side.Key == AIDiplomacySide.EXCHANGE_FOR)
                            {
                                s.GoldATS += set.intValues[0];
                                s.manaCrystalsATS += set.intValues[2];
                            }
                        }
                    }
                }
            }
        }

        // Snapshot taken before the upkeep checks; the differences computed below become the
        // upkeep totals.
        s.goldUpkeep = s.GoldATS;
        s.manaUpkeep = s.manaCrystalsATS;
        s.foodUpkeep = s.FoodATS;
        s.neUpkeep = s.NegativeEnergyATS;
        // Magic upkeep is taken off after the mana snapshot, so manaUpkeep includes it.
        s.manaCrystalsATS -= s.TotalMagicUpkeep;

        // The checks run in the same order as the payments in OnTurnEnd. Unit results are OR-ed
        // together, so one failing check is enough to set the flag.
        if (s.isControledByPlayer)
        {
            currentFactionUnitsUpkeepFailure = Singleton<WorldArmyManager>.Me.CheckUnitsUpkeep(s, false, false, true);
        }
        currentFactionUnitsUpkeepFailure |= Singleton<WorldArmyManager>.Me.CheckUnitsUpkeep(s, false, true);
        currentFactionBuildingsUpkeepFailure = Singleton<WorldFeaturesManager>.Me.CheckMaintainCities(s);
        currentFactionUnitsUpkeepFailure |= Singleton<WorldArmyManager>.Me.CheckUnitsUpkeep(s, false);
        currentFactionEnchantmentsFailure = s.CheckEnchantmentsUpkeep();
        // Queued units and buildings are checked before the differences are taken, so their upkeep
        // is included in the totals.
        if (includeBuildingQueue)
        {
            Singleton<WorldArmyManager>.Me.CheckQueuedUnitsUpkeep(s);
            Singleton<WorldFeaturesManager>.Me.CheckMaintainQueuedCities(s);
        }
        // Example: a snapshot of 200 gold and a forecast of 140 after the checks gives goldUpkeep
        // 60; Abs keeps the result non-negative.
        s.goldUpkeep = Mathf.Abs(s.goldUpkeep - s.GoldATS);
        s.manaUpkeep = Mathf.Abs(s.manaUpkeep - s.manaCrystalsATS);
        s.foodUpkeep = Mathf.Abs(s.foodUpkeep - s.FoodATS);
        s.neUpkeep = Mathf.Abs(s.neUpkeep - s.NegativeEnergyATS);
        
        // The cap is applied after the upkeep figures are computed, so it does not change them.
        if (s.disciplines.Contains(DisciplineEnum.Ascetic) && s.GoldATS > Constants.DisciplineConsts.disciplineAsceticLimit)
        {
            s.GoldATS = Constants.DisciplineConsts.disciplineAsceticLimit;
        }
    }

    public void RefreshATSResources(bool includeBuildingQueue = false)
    {
        // The as cast yields null for a faction that is not a sorcerer lord; in this class,
        // callers reach this overload only on a sorcerer's turn start or on the current player's
        // turn.
        RefreshATSResources(currentFaction as WorldSorcererLord, includeBuildingQueue);
    }

    public static void MeetTwoLords(WorldFaction A, WorldFaction B)
    {
        // Ignores nulls, a lord meeting itself, non-sorcerers, and pairs where either side is
        // already marked as met.
        if (A == null || B == null) return;
        if (A == B) return;
        if (!A.IsSorcerer || !B.IsSorcerer) return;
        if (A.AIStats.diplomacyStats[B].everMet || B.AIStats.diplomacyStats[A].everMet) return;

        // Both sides are marked as met, so the meeting is recorded once for the pair.
        A.AIStats.diplomacyStats[B].everMet = true;
        B.AIStats.diplomacyStats[A].everMet = true;
        // Humans get a meeting message, with the receiving human passed first: both of them when
        // both are players, only the human when one is. A meeting between two AI lords creates no
        // message.
        if (A.isControledByPlayer && B.isControledByPlayer)
        {
            WorldGUI.infoMessagesManager.CreateNewMessage_DiplomacyMeeting((WorldSorcererLord)B, (WorldSorcererLord)A);
            WorldGUI.infoMessagesManager.CreateNewMessage_DiplomacyMeeting((WorldSorcererLord)A, (WorldSorcererLord)B);
        }
        else if (A.isControledByPlayer || B.isControledByPlayer)
        {
            WorldGUI.infoMessagesManager.CreateNewMessage_DiplomacyMeeting(
                (WorldSorcererLord)(A.isControledByPlayer ? A : B), (WorldSorcererLord)(A.isControledByPlayer ? B : A));
        }
    }
}
