/*
 * Holds the arena screen's shared state and starts a custom battle from it. The two static unit
 * lists are filled by the portrait buttons, emptied by the back and clear buttons, and read here.
 * ShowFirstTime must run before any of those buttons, since it is what creates the lists.
 * StartCustomBattle builds two lords, spawns each list's units for its lord, and hands their first
 * armies to the combat manager.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class ArenaPanel : MainGUITopMenuPanel
{

    public UIPanel boardSelectionPanel;

    public UIPanel unitsSelectionPanel;

    /// <summary>
    /// The lords of the current custom battle. They stay null until StartCustomBattle runs, and the
    /// back button resets them.
    /// </summary>
    public static WorldSorcererLord sL1;
    public static WorldSorcererLord sL2;

    /// <summary>
    /// Each list holds one entry per unit to spawn, so a template appears once for each copy
    /// queued. List 1 is the left, player side.
    /// </summary>
    public static List<WorldUnitTemplate> unitsToCreate1;
    public static List<WorldUnitTemplate> unitsToCreate2;

    public override void ShowFirstTime()
    {
        unitsToCreate1 = new List<WorldUnitTemplate>();
        unitsToCreate2 = new List<WorldUnitTemplate>();
        sL1 = null;
        sL2 = null;
    }

    public static void StartCustomBattle()
    {
        WorldGlobal.isHidden = false;

        // Both lords get the same template, apart from the localized name.
        SorcererLordTemplate playerTemplate = new SorcererLordTemplate();
        playerTemplate.tiers = new int[12];
        playerTemplate.tiers[5] = 5;
        playerTemplate.tiers[4] = 5;
        playerTemplate.tiers[2] = 5;
        playerTemplate.name = Localization.Localize("arenaPlayerName");
        playerTemplate.disciplines = new List<DisciplineEnum>();

        SorcererLordTemplate enemyTemplate = new SorcererLordTemplate();
        enemyTemplate.tiers = new int[12];
        enemyTemplate.tiers[5] = 5;
        enemyTemplate.tiers[4] = 5;
        enemyTemplate.tiers[2] = 5;
        enemyTemplate.name = Localization.Localize("arenaEnemyName");
        enemyTemplate.disciplines = new List<DisciplineEnum>();

        sL1 = new WorldSorcererLord(new Color32(51, 95, 183, 255), FactionRace.HIGH_MEN, playerTemplate, true, true);
        sL1.manaCrystals = 500;
        sL1.LearnAllAvailableSpells();
        sL2 = new WorldSorcererLord(new Color32(0, 102, 153, 255), FactionRace.GRAY_ELVES, enemyTemplate, false, true);
        sL2.manaCrystals = 500;
        sL2.LearnAllAvailableSpells();

        // The player lord is made the current faction for both the world and the turn manager
        // before any units are created.
        WorldGlobal.currentPlayerFaction = sL1;
        WorldArmyManager.Me.currentFakeFaction = null;


        WorldTurnManager.currentFaction = sL1;

        WorldTileData tile1 = new WorldTileData(1, 1, false);
        WorldTileData tile2 = new WorldTileData(2, 2, false);

        // Each entry creates one unit for its lord, on that side's tile. The armies[0] lookups
        // below rely on each lord holding an army afterwards. ArenaDoneButton only calls this once
        // both lists are non-empty.
        foreach (WorldUnitTemplate unit in unitsToCreate1)
        {
            WorldArmyManager.Me.CreateUnit(unit.id, tile1, sL1, true, -1, AIArmyType.EMPTY, true);
        }
        foreach (WorldUnitTemplate unit in unitsToCreate2)
        {
            WorldArmyManager.Me.CreateUnit(unit.id, tile2, sL2, true, -1, AIArmyType.EMPTY, true);
        }
        // tile2, the enemy's tile, becomes the battle tile and is set to PLAIN before combat
        // starts.
        tile2.Type = WorldTileType.PLAIN;
        WorldCombatManager.battleTile = tile2;
        BattleGlobal.isCustomBattle = true;
        MasterAudioPlaylistManager.CloseMainMenu();
        WorldCombatManager.Me.StartCoroutine(WorldCombatManager.Me.AttackArmy(sL1.armies[0], sL2.armies[0], true)); 
    }
}
