/*
 * Binds up to three ability buttons to the first three active tactical abilities of a battle unit
 * and hides buttons with no ability behind them. OnEnable reads the selected unit and also sets
 * each icon on the button's first child sprite. Refresh reads the last selected unit and updates
 * only ability IDs and visibility.
 */
using UnityEngine;

public class AbilityPanel : MonoBehaviour {

	public UseAbilityButton[] aButtons;

	public void OnEnable(){
		for(int i = 0; i < BattleUnitsMenager.selectedUnit.Stats.activeTacticalAbilities.Count && i < 3; i++){
			aButtons[i].abilityID = BattleUnitsMenager.selectedUnit.Stats.activeTacticalAbilities[i].ID;
            IconsManager.SetIcon(BattleUnitsMenager.selectedUnit.Stats.activeTacticalAbilities[i], aButtons[i].gameObject.transform.GetChild(0).GetComponent<UISprite>());
			// Shown if the unit can pay the mana or the ability has any charge capacity. Refresh
			// checks the same.
			if(BattleUnitsMenager.selectedUnit.Stats.activeTacticalAbilities[i].castCost <= BattleUnitsMenager.selectedUnit.Stats.remainingMana || BattleUnitsMenager.selectedUnit.Stats.activeTacticalAbilities[i].charges > 0)
				aButtons[i].gameObject.SetActive(true);
			else
				aButtons[i].gameObject.SetActive(false);
		}

		// Starts at the ability count, so with three or more abilities nothing is hidden here;
		// with one ability, buttons 1 and 2 are hidden.
		for(int i = BattleUnitsMenager.selectedUnit.Stats.activeTacticalAbilities.Count; i < 3; i++){
			aButtons[i].gameObject.SetActive(false);
		}
	}

	public void HidePanel(){
	}
		
	/// <summary>
	/// Odświeżenie panelu
	/// </summary>
	public void Refresh(){
		for(int i = 0; i < BattleUnitsMenager.lastSelectedUnit.Stats.activeTacticalAbilities.Count && i < 3; i++){
			aButtons[i].abilityID = BattleUnitsMenager.lastSelectedUnit.Stats.activeTacticalAbilities[i].ID;
            if (BattleUnitsMenager.lastSelectedUnit.Stats.activeTacticalAbilities[i].castCost <= BattleUnitsMenager.lastSelectedUnit.Stats.remainingMana || BattleUnitsMenager.lastSelectedUnit.Stats.activeTacticalAbilities[i].charges > 0)
				aButtons[i].gameObject.SetActive(true);
			else
				aButtons[i].gameObject.SetActive(false);
		}
		for(int i = BattleUnitsMenager.lastSelectedUnit.Stats.activeTacticalAbilities.Count; i < 3; i++){
			aButtons[i].gameObject.SetActive(false);
		}
	}
}
