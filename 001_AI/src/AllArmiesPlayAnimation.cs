/*
 * Dev-mode keypad shortcuts make battle units or world-map armies play attack or idle animations,
 * or cast random single-target spells on every alive battle unit. Update reads keys only while
 * WorldGlobal.devMode is set. Keypad 7, 8 and 9 pass false, so each battle unit takes part with a
 * 70% chance. Keypad 4, 5 and 6 pass true, so every unit takes part. Each coroutine waits a random
 * time before each unit, so the animations do not start in sync.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AllArmiesPlayAnimation : MonoBehaviour
{
    /// <summary>
    /// Chooses the source for the two animation coroutines: WorldArmyManager.armiesGO when true,
    /// alive battle units when false. The world-map branch ignores the all flag and animates every
    /// army.
    /// </summary>
    public bool worldMap = false;
	
    void Update()
    {
        if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.Keypad7))
        {
            StartCoroutine(PlayAllArmiesAttackAnimation(false));            
        }
        if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.Keypad8))
        {
            StartCoroutine(PlayAllArmiesIdleAnimation(false));
        }
        if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.Keypad9))
        {
            StartCoroutine(CastRandomSpells(false));
        }


        if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.Keypad4))
        {
            StartCoroutine(PlayAllArmiesAttackAnimation(true));
        }
        if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.Keypad5))
        {
            StartCoroutine(PlayAllArmiesIdleAnimation(true));
        }
        if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.Keypad6))
        {
           StartCoroutine(CastRandomSpells(true));
        }
    }
	
    IEnumerator PlayAllArmiesAttackAnimation(bool all)
    {        
        if (worldMap)
        {
            List<WorldArmy> armies = WorldArmyManager.armiesGO;
            foreach (var a in armies)
            {
                // The waits add up, because the loop yields before each army, so the last of N
                // armies can start up to N seconds after the key press.
                yield return new WaitForSeconds(Random.Range(0, 1f));                
                a.uac.CrossFade(UnitAnimationType.ATTACK_MELEE, 1);
                // Queued after the attack, so the army settles back into idle once the attack clip
                // ends.
                a.uac.CrossFadeQueued(UnitAnimationType.IDLE, 1);
            }
        }
        else
        {
            // ToList builds a new list, so the loop walks a fixed set of units across its yields.
            List<BattleUnit> units = BattleUnitsMenager.AllAliveUnits.Cast<BattleUnit>().ToList();
            foreach (var u in units)
            {
                if (all || Random.value < 0.7f)
                {
					yield return new WaitForSeconds(Random.Range(0,1f));
                    // Started as its own coroutine, so this loop goes on to the next unit without
                    // waiting for the attack to finish.
                    StartCoroutine(u.PlayMembersAttack(AttackType.MeleeNormal));
                }
            }
        }
    }

	IEnumerator PlayAllArmiesIdleAnimation(bool all)
	{        
        if (worldMap)
        {
            List<WorldArmy> armies = WorldArmyManager.armiesGO;
            foreach (var a in armies)
            {
                yield return new WaitForSeconds(Random.Range(0, 1f));
                a.uac.CrossFade(UnitAnimationType.IDLE, 2);
                a.uac.CrossFadeQueued(UnitAnimationType.IDLE, 1);
            }
        }   
        else
        {
            List<BattleUnit> units = BattleUnitsMenager.AllAliveUnits.Cast<BattleUnit>().ToList();
            foreach (var u in units)
            {
                if (all || Random.value < 0.7f)
                {
					yield return new WaitForSeconds(Random.Range(0,1f));
                    u.PlayMembersIdle(2);
                }
            }
        }
	}

    IEnumerator CastRandomSpells(bool all)
    {
        // The flag is cleared here, before each Cast and again after it starts, so it is false
        // whenever the next spell is cast.
        BattleGlobal.spellCastThisTurn = false;

        // Only single-target spells are picked, because each cast aims at one unit's tile. The
        // list must not be empty for the random index below.
        List<TacticalSpell> spells = SpellManager.tacticalSpellDictionary.Values.Where(a => a.tacticalSpellAOE == SpellAreaOfEffect.SINGLE).ToList();
        (BattleTurnControl.currentFaction as WorldSorcererLord).battlemapMana = 9000;

        List<BattleUnit> targets = BattleUnitsMenager.AllAliveUnits.Cast<BattleUnit>().ToList();

        foreach (var u in targets)
        {
            if (all || Random.value < 0.7f)
            {
                // The integer Random.Range excludes its upper bound, so the index runs from 0 to
                // Count - 1.
                TacticalSpell s = spells[Random.Range(0, spells.Count)];
                BattleGlobal.spellCastThisTurn = false;

                yield return new WaitForSeconds(Random.Range(0f, 1.5f));
                StartCoroutine(s.Cast(u.position.Tile));

                BattleGlobal.spellCastThisTurn = false;
            }
        }
    }
}
