/*
 * Runs a battle's alternating turn order between an attacker and a defender faction. It keeps the
 * factions, the active faction and the round count in static fields that other battle code reads.
 * Awake fills these from the combat manager, and the attacker moves first. NextFaction is a
 * coroutine that passes the turn on and runs per-round effects, start-of-turn work and queued
 * escapes. It then lets the AI play, or gives control to the player, and repeats until a
 * player-controlled faction has the turn or the battle ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleTurnControl : MonoBehaviour
{
    public static WorldFaction attackerFaction;
    public static WorldFaction defenderFaction;
    public static WorldFaction playerFaction;
    public static WorldFaction startFaction;
    
    public static WorldFaction currentFaction;

    /// <summary>
    /// Counts rounds rather than faction switches: it rises by one only when the turn returns to
    /// startFaction.
    /// </summary>
    public static int turnCounter;

    public static bool IsPlayerTurn
    {
        get
        {
            return BattleTurnControl.currentFaction.isControledByPlayer;
        }
    }

	void Start ()
	{}

    void Awake()
    {
        attackerFaction = WorldCombatManager.attacker.faction;
        defenderFaction = WorldCombatManager.defender.faction;
        playerFaction = WorldGlobal.currentPlayerFaction;
        startFaction = attackerFaction;
        currentFaction = attackerFaction;
    }

    public IEnumerator NextFaction()
    {
        if (BattleGlobal.battleEnded)
        {
            yield break;
        }
        // A spell still in progress blocks the hand-over, so the turn stays with the current
        // faction and the end-of-turn click flag is cleared.
        if (SpellManager.canContinue == false)
        {
            Debug.Log("spell blocking eot");
            if (BattleGlobal.currentSpell != null)
            {
                Debug.Log(BattleGlobal.currentSpell.spellName);
            }
            BattleEOT.clickOnce = false;
            yield break;
        }
        // Keeps cycling through AI-controlled turns, so a battle between two AI factions goes on
        // inside this single call until it ends.
        do
        {
            if (BattleUnitsMenager.selectedUnit != null)
            {
                BattleGlobal.unitsMenager.DeselectUnit();
            }
            BattleGlobal.unitsMenager.OnTurnEnd();
            this.OnTurnEnd();
            if (currentFaction == attackerFaction)
            {
                currentFaction = defenderFaction;
            }
            else
            {
                currentFaction = attackerFaction;
            }

            //battle log
            string turnText = string.Format(Localization.Localize("_turn"), currentFaction.ToString());
            BattleGlobal.combatLog.LogBoth(turnText);
            //hudtext
            BattleGlobal.sceneHUDText.Add(turnText, Color.white, 2f, currentFaction.factionColor);
            // Ongoing effects and combat enchantments run once per round, when the turn comes back
            // to the attacker.
            if (currentFaction == startFaction)
            {
                BattleGlobal.ApplyOngoingEffects();
                BattleGlobal.ManageCombatEnchantments();
                turnCounter++;
            }
            BattleGlobal.spellCastThisTurn = false;
            yield return StartCoroutine( BattleGlobal.unitsMenager.OnTurnStart() );
            if (currentFaction == attackerFaction)
            {
                BattleGlobal.battleProjector.RefreshFaction(BattleUnitsMenager.AttackerAliveUnits);
            }
            else
            {
                BattleGlobal.battleProjector.RefreshFaction(BattleUnitsMenager.DefenderAliveUnits);
            }
            // Walking from the end keeps the indices still to visit valid if an escape removes its
            // own entry from the list.
            for (int i = currentFaction.unitsToEscape.Count - 1; i >= 0; i--)
            {
                yield return StartCoroutine( BattleGlobal.unitsMenager.ExecuteUnitEscape(currentFaction.unitsToEscape[i]));
            }

            // While factionFlags[2] is positive, the faction's turn is passed straight on in odd
            // rounds. With turnCounter 1 or 3 it is skipped, and with 2 it plays. The nested call
            // changes currentFaction, so the loop condition then tests the faction that follows.
            if (currentFaction.factionFlags[2] > 0 && turnCounter % 2 != 0)
            {
                BattleEOT.clickOnce = false;
                yield return StartCoroutine(BattleGlobal.turnMenager.NextFaction());
            }
            else if (!IsPlayerTurn)
            {
                yield return StartCoroutine( BattleGlobal.ai.ManageFaction(currentFaction) );
            }
            else
            {
                playerFaction = currentFaction;
                BattleGlobal.unitsMenager.SelectNextUnit(false);
                BattleGUI.UpdateManabar();
                if (currentFaction.IsSorcerer && (currentFaction as WorldSorcererLord).banished)
                {
                    BattleGlobal.battleGUI.spellbookButton.GetComponent<BetterUIButton>().SwitchSpellbookState(true);
                }
                else
                {
                    BattleGlobal.battleGUI.spellbookButton.GetComponent<BetterUIButton>().SwitchSpellbookState(false);
                }
            }
            
            if (BattleGlobal.battleEnded)
            {
                yield break;
            }
        }
        while (!IsPlayerTurn);
        BattleGlobal.spellCastThisTurn = false;
        BattleEOT.clickOnce = false;
    }

    public void OnTurnEnd()
    {
    }

    /// <summary>
    /// Any faction other than the attacker, including one that belongs to neither side, maps to the
    /// attacker.
    /// </summary>
    public static WorldFaction GetOppositeFaction(WorldFaction faction)
    {
        if (faction == attackerFaction)
        {
            return defenderFaction;
        }
        return attackerFaction;
    }
}
