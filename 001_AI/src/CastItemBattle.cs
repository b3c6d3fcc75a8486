/*
 * Handles mouse input on one spell or ability slot of the battle spellbook. The isStored,
 * isAbility and isUnitSpell flags pick the kind of slot; when all three are false it is a combat
 * spell paid from the lord's battle mana. For unit spells and abilities, both handlers check
 * charges or the selected unit's remaining mana. They then store a clone in BattleGlobal with the
 * selected unit as caster and close the casting panel, and either start the cast at once or only
 * leave it stored. A single click on a combat spell prepares infusion, while a double click calls
 * SetCast.
 */
using System.Linq;
using UnityEngine;
using System.Xml.Serialization;
using JsonFx.Json;
using SimpleJSON;


public class CastItemBattle : CastItem
{
    void OnClick()
    {
        if (!isStored && !isAbility && !isUnitSpell)
        {
            if(!icon.gameObject.activeSelf)
                return;
            // Plain combat spells are paid from the current faction's battle-map mana, read after
            // casting the faction to WorldSorcererLord; with 10 mana and a modified cost of 12 the
            // click is ignored.
            if((BattleTurnControl.currentFaction as WorldSorcererLord).battlemapMana < spell.modifiedCastingCost)
                return;
                
            BattleGlobal.battleGUI.combatSpellbook.DeselectSpell();
            BattleGlobal.battleGUI.combatSpellbook.PrepareInfusion(this);
            selected = true;
        }

        // This branch has no isStored check, so a stored unit spell still reaches it on a single
        // click, unlike in OnDoubleClick.
        if (isUnitSpell)
        {
            // Spells that use charges need at least one charge left; the rest need
            // GetHeroCastingCost no higher than the selected unit's remaining mana, so a cost of 6
            // against 5 mana returns here.
            if(tacticalSpell.useCharges && tacticalSpell.currentCharges < 1)
                return;
            if (!tacticalSpell.useCharges && tacticalSpell.GetHeroCastingCost > BattleUnitsMenager.selectedUnit.Stats.remainingMana)
                return;

            BattleGlobal.currentSpell = tacticalSpell.Clone();
            BattleGlobal.spellReadyToCast = true;
            BattleGlobal.abilityCaster = BattleUnitsMenager.selectedUnit;
            BattleGlobal.battleGUI.abilitiesSpellbook.CloseCastingPanel();
           
            // Spells flagged isCE start casting immediately on WorldCombatManager against tile
            // [7,7]; other spells stay stored in BattleGlobal with spellReadyToCast set.
            if (tacticalSpell.isCE)
            {
                Singleton<WorldCombatManager>.Me.StartCoroutine(BattleGlobal.currentSpell.Cast(BattleGlobal.tiles[7,7], null, false));
            }
        }
        else if (isAbility)
        {
            if(ability.useCharges && ability.currentCharges < 1)
                return;
            if(!ability.useCharges && ability.castCost > BattleUnitsMenager.selectedUnit.Stats.remainingMana)
                return;

            // Self-cast abilities start their cast coroutine right away on the caster's own tile;
            // other abilities are only stored as BattleGlobal.currentAbility.
            if (ability.castOnSelf)
            {
                BattleGlobal.currentAbility = ability.Clone();
                BattleGlobal.abilityCaster = BattleUnitsMenager.selectedUnit;
                BattleGlobal.battleGUI.abilitiesSpellbook.CloseCastingPanel();

                BattleGlobal.unitsMenager.StartCoroutine(BattleGlobal.currentAbility.Cast(BattleGlobal.AbilityCaster.position.Tile));
            }
            else
            {
                BattleGlobal.currentAbility = ability.Clone();
                BattleGlobal.abilityCaster = BattleUnitsMenager.selectedUnit;
                BattleGlobal.battleGUI.abilitiesSpellbook.CloseCastingPanel();
            }
        }
    }

    void OnDoubleClick()
    {
        // A combat spell with a visible icon goes straight to SetCast; one with a hidden icon
        // falls into the next branch and returns at the icon check there.
        if(!isAbility && !isUnitSpell && !isStored && icon.gameObject.activeSelf) {
            BattleGlobal.battleGUI.combatSpellbook.SetCast();
            selected = true;
        }
        else if(!isStored) {
            if(!icon.gameObject.activeSelf)
                return;

            if(isUnitSpell) {
                if(tacticalSpell.useCharges && tacticalSpell.currentCharges < 1)
                    return;
                if(!tacticalSpell.useCharges && tacticalSpell.GetHeroCastingCost > BattleUnitsMenager.selectedUnit.Stats.remainingMana)
                    return;

                BattleGlobal.currentSpell = tacticalSpell.Clone();
                BattleGlobal.spellReadyToCast = true;
                BattleGlobal.abilityCaster = BattleUnitsMenager.selectedUnit;
                BattleGlobal.battleGUI.abilitiesSpellbook.CloseCastingPanel();

                if(tacticalSpell.isCE) {
                    Singleton<WorldCombatManager>.Me.StartCoroutine(BattleGlobal.currentSpell.Cast(BattleGlobal.tiles[7,7], null, false));
                }
            }
            else if(isAbility) {
                if(ability.useCharges && ability.currentCharges < 1)
                    return;
                if(!ability.useCharges && ability.castCost > BattleUnitsMenager.selectedUnit.Stats.remainingMana)
                    return;

                if(ability.castOnSelf) {
                    BattleGlobal.currentAbility = ability.Clone();
                    BattleGlobal.abilityCaster = BattleUnitsMenager.selectedUnit;
                    BattleGlobal.battleGUI.abilitiesSpellbook.CloseCastingPanel();
                    BattleGlobal.unitsMenager.StartCoroutine(BattleGlobal.currentAbility.Cast(BattleGlobal.AbilityCaster.position.Tile));
                }
                else {
                    BattleGlobal.currentAbility = ability.Clone();
                    BattleGlobal.abilityCaster = BattleUnitsMenager.selectedUnit;
                    BattleGlobal.battleGUI.abilitiesSpellbook.CloseCastingPanel();
                }
            }

            // Reached only after a unit spell or ability has passed its checks and been stored.
            selected = true;
        }
    }
}
