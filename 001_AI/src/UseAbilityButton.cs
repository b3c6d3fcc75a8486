/*
 * Starts a unit's tactical ability. The tooltip shows the ability's localized name unless
 * disabled. A click clones the selected unit's matching active ability and checks that it can be
 * paid for. It then records the caster and the ability as ready to cast.
 */
using UnityEngine;

public class UseAbilityButton : MonoBehaviour {

	public bool tooltipDisabled;
	public int abilityID;
	
	private TacticalAbility temp;

	void OnTooltip(bool show){
		if (show){
			if (!tooltipDisabled) UITooltip.ShowText(Localization.Localize(SpellManager.tacticalAbilities[abilityID].name));

		}else{
			UITooltip.ShowText(null);
		}
	}
	
	void OnClick(){
		temp = (BattleUnitsMenager.selectedUnit.Stats).activeTacticalAbilities.Find(a=>a.ID==abilityID).Clone();
		
		// Abilities without charges need castCost no higher than remaining mana. Example: cost 5
		// with 3 mana returns. Charged abilities skip the mana check and need at least one charge.
		if (temp.castCost>BattleUnitsMenager.selectedUnit.Stats.remainingMana && !temp.useCharges)return;
		if (temp.useCharges && temp.currentCharges<=0) return;
		
		BattleGlobal.mouseInput.HideUnitMovementRange();
		
		// lastSelectedUnit is set first because the self-cast below targets its tile.
		BattleUnitsMenager.lastSelectedUnit = BattleUnitsMenager.selectedUnit;
		
		BattleGlobal.AbilityCaster = BattleUnitsMenager.selectedUnit;
		BattleGlobal.currentAbility = temp;
		
		BattleGlobal.spellReadyToCast = true;
		
		// Self-cast abilities fire immediately on the caster's own tile.
		if (temp.castOnSelf) StartCoroutine(BattleGlobal.currentAbility.Cast(BattleUnitsMenager.lastSelectedUnit.position.Tile));
	}
}
