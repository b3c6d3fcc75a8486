/*
 * Fills up to eight cast slots with the selected battle unit's active abilities followed by its
 * loaded spells, one page at a time. OnEnable opens the first page. The page-turn methods step
 * currentCastingPage and call PrepareSpellcasting with that page's starting index. Each refresh
 * clears spell info and the current spell, sets the page buttons, fills slots and turns the rest
 * off. Closing removes the window from the active window list, clears selection and re-enables
 * mouse input.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbilitiesSpellbook : GenericGUIWindow {

	/// <summary>
	/// Filled by index 0 to 7 on each refresh; every slot past the last filled one is deactivated.
	/// </summary>
	public CastItemBattle[] castItems;
	public int currentCastingPage = 0, maxCastingPages = 0;
	public WorldSorcererLord lord;
	public int availablePages;
	public Color defaultTextColor;
	/// <summary>
	/// Cost text color for a charged entry with no charges left, or a mana cost above the unit's
	/// remaining mana.
	/// </summary>
	public Color redTextColor;

	public GameObject previousSpellbookPage, nextSpellbookPage;
	public SpellbookSide left, right;

	void Awake() {
		// Truncates, so an ATACount of 9 gives 1 here; PrepareSpellcasting recomputes it rounding
		// up, giving 2.
		availablePages = (int) (BattleUnitsMenager.selectedUnit.Stats.ATACount / 8f);
	}

	void OnEnable() {
        lord = BattleTurnControl.currentFaction as WorldSorcererLord;
		availablePages = (int) (BattleUnitsMenager.selectedUnit.Stats.ATACount / 8f);
		currentCastingPage = 0;
		PrepareSpellcasting(0);
	}


	/// <summary>
	/// start indexes abilities followed by spells. Only 0 resets the page counter, so other callers
	/// set currentCastingPage first, since the page buttons are chosen from it.
	/// </summary>
	public virtual void PrepareSpellcasting(int start = 0){
		BattleGUI.me.combatSpellbook.CloseSpellInfo(left);
		BattleGUI.me.combatSpellbook.CloseSpellInfo(right);

		BattleGlobal.currentSpell = null;
		if (start == 0) {
			currentCastingPage = 0;
		}
		List<TacticalAbility> abilities = BattleUnitsMenager.selectedUnit.Stats.activeTacticalAbilities;
		List<TacticalSpell> spells = BattleUnitsMenager.selectedUnit.Stats.loadedTacticalSpells;
		// Rounds up: an ATACount of 8 gives 1 page and 9 gives 2.
		availablePages = Mathf.CeilToInt(BattleUnitsMenager.selectedUnit.Stats.ATACount / 8f);
		// Added only when missing, so page turns do not list the window more than once.
		GenericGUIWindow spellbookWindow = BattleGlobal.battleGUI.abilitiesSpellbook.gameObject.GetComponent<GenericGUIWindow>();
		if (!BattleGlobal.battleGUI.activeGUIWindow.Contains(spellbookWindow))
			BattleGlobal.battleGUI.activeGUIWindow.Add(spellbookWindow);
		lord = (WorldSorcererLord) WorldGlobal.currentPlayerFaction;
		int iter = 0, j = 0;

		// With one page or none both buttons are hidden. NextCastingPage has no upper bound, so
		// the hidden next button on the last page is what stops paging past the end.
		if (availablePages <= 1) {
			previousSpellbookPage.SetActive (false);
			nextSpellbookPage.SetActive (false);
		} else if(currentCastingPage == availablePages - 1) {
			previousSpellbookPage.SetActive (true);
			nextSpellbookPage.SetActive (false);
		} else if(currentCastingPage == 0) {
			previousSpellbookPage.SetActive (false);
			nextSpellbookPage.SetActive (true);
		} else {
			previousSpellbookPage.SetActive (true);
			nextSpellbookPage.SetActive (true);
		}

		// ABILITIES
		foreach(TacticalAbility abil in abilities){
			// iter counts every entry seen across both loops and j the slots filled. Entries
			// before start are skipped, and the loop stops once eight slots are filled.
			if (iter < start) {
				iter++;
				continue;
			} else if (j > 7)
				break;
			NGUITools.SetActive(castItems[j].gameObject, true);
			// A depleted entry is skipped after its slot was activated, without advancing j, so
			// the next entry takes that slot; it still advances iter, which shifts later page
			// offsets.
			if (abil.useCharges && abil.currentCharges < 1) {
				iter++;
				continue;
			}
			castItems[j].Activate();
			castItems[j].isStored = false;
			castItems[j].isAbility = true;
			castItems[j].ability = abil;
			castItems[j].isUnitSpell = false;
			castItems[j].secondCircle.enabled = false;
			castItems[j].firstCircle.enabled = false;
			castItems[j].progressBar.SetActive(false);
			castItems[j].tier.enabled = false;
			castItems[j].description.gameObject.SetActive(true);
			castItems[j].infoButton.SetActive(false);
			// Uses the name of the spell the ability maps to when the dictionary has it, else the
			// ability's own name.
			if(SpellManager.tacticalSpellDictionary.ContainsKey(abil.spellID))
				castItems[j].description.text = Localization.Localize("spell" + SpellManager.tacticalSpellDictionary[abil.spellID].spellName + "desc");
			else
				castItems[j].description.text = Localization.Localize("spell" + abil.name + "desc");

			if(abil.useCharges){
				castItems[j].cost.text = abil.currentCharges.ToString() + "/" + abil.charges.ToString();
				if(castItems[j].ability.currentCharges < 1)
					castItems[j].cost.color = redTextColor;
				else
					castItems[j].cost.color = defaultTextColor;
			}
			else{
				castItems[j].cost.text = abil.castCost.ToString();
				if(castItems[j].ability.castCost > BattleUnitsMenager.selectedUnit.Stats.remainingMana)
					castItems[j].cost.color = redTextColor;
				else
					castItems[j].cost.color = defaultTextColor;
			}
			IconsManager.SetIcon(abil, castItems[j].icon);
			castItems[j].name.key = abil.name;
			castItems[j].name.Localize();
			castItems[j].tier.text = "-";
			j++;
			iter++;
		}

		// SPELLS
		foreach(TacticalSpell spel in spells){
			if (iter < start) {
				iter++;
				continue;
			} else if (j > 7)
				break;
			NGUITools.SetActive(castItems[j].gameObject, true);
			if (spel.useCharges && spel.currentCharges < 1) {
				iter++;
				continue;
			}
			castItems[j].Activate();
			castItems[j].isStored = false;
			castItems[j].isAbility = false;
			castItems[j].isUnitSpell = true;
			castItems[j].tacticalSpell = spel;
			// This assumes at least one circle. The second circle shows only when there are two.
			castItems[j].firstCircle.spriteName = "small_" + spel.spellCircles[0].ToString().ToLower();
			if(spel.spellCircles.Length == 2) {
				castItems[j].secondCircle.enabled = true;
				castItems[j].secondCircle.spriteName = "small_" + spel.spellCircles[1].ToString().ToLower();
			}
			else
				castItems[j].secondCircle.enabled = false;
			castItems[j].progressBar.SetActive(false);
			castItems[j].description.gameObject.SetActive(true);
			castItems[j].infoButton.SetActive(true);
			castItems[j].tier.enabled = true;
			castItems[j].tier.text = GetRomanTier(spel.tier);
			castItems[j].spell = spel;
			if(SpellManager.tacticalSpellDictionary.ContainsKey(spel.id))
				castItems[j].description.text = Localization.Localize("spell" + SpellManager.tacticalSpellDictionary[spel.id].spellName + "desc");
			else
				castItems[j].description.text = Localization.Localize("spell" + spel.spellName + "desc");
			if(spel.useCharges){
				castItems[j].cost.text = spel.currentCharges.ToString() + "/" + spel.charges.ToString();
				if(castItems[j].tacticalSpell.currentCharges < 1)
					castItems[j].cost.color = redTextColor;
				else
					castItems[j].cost.color = defaultTextColor;
			}
			else{
				castItems[j].cost.text = spel.GetHeroCastingCost.ToString();
				if(castItems[j].tacticalSpell.GetHeroCastingCost > BattleUnitsMenager.selectedUnit.Stats.remainingMana)
					castItems[j].cost.color = redTextColor;
				else
					castItems[j].cost.color = defaultTextColor;
			}
			IconsManager.SetIcon(spel, castItems[j].icon);
			castItems[j].name.key = spel.spellName;
			castItems[j].name.Localize();
			j++;
			iter++;
		}
		// TURN OFF UNUSED SPELL SLOTS
		for(int i = j; i < castItems.Length; i++){
			castItems[i].Deactivate();
		}
	}
	/// <summary>
	/// Same effects as CloseWindow, in another order, deactivating through NGUITools.
	/// </summary>
	public void CloseCastingPanel(){
		NGUITools.SetActive(gameObject, false);
		DeselectSpell();
		BattleGlobal.mouseInput.enabled = true;
		BattleGlobal.battleGUI.activeGUIWindow.Remove(this);
	}
	/// <summary>
	/// Resets only selected slots, then clears the flag on all; costs ends active. On page turns
	/// PrepareSpellcasting runs afterwards and re-applies each slot's info button and progress bar.
	/// </summary>
	public void DeselectSpell(){
		foreach (CastItem item in castItems) {
			if(item.selected){
				item.description.enabled = true;
				item.costs.SetActive(false);
				item.castingMiniPanel.normal.SetActive(false);
				item.castingMiniPanel.infuse.SetActive(false);
				item.infoButton.SetActive(true);
				item.costs.SetActive(true);
				item.progressBar.SetActive(false);
			}
			item.selected = false;
		}
	}




	/// <summary>
	/// Page n starts at entry n times eight, so page 1 starts at entry 8.
	/// </summary>
	public virtual void NextCastingPage(){
		currentCastingPage++;
		DeselectSpell();
		PrepareSpellcasting(currentCastingPage * 8);
	}
	public virtual void PreviousCastingPage(){
		// At page 0 nothing happens, not even deselection.
		if (currentCastingPage <= 0)
			return;
		else{
			currentCastingPage--;
		}
		DeselectSpell();
		PrepareSpellcasting(currentCastingPage * 8);
	}

	public override void CloseWindow ()
	{
		BattleGlobal.battleGUI.activeGUIWindow.Remove(this);
		DeselectSpell();
		BattleGlobal.mouseInput.enabled = true;
		gameObject.SetActive (false);
	}
	/// <summary>
	/// Tier 3 returns III; any value outside 1 to 9, such as 0 or 10, returns a dash.
	/// </summary>
	public string GetRomanTier(int number) {
		switch (number) {
		case 1: return "I";
		case 2: return "II";
		case 3: return "III";
		case 4: return "IV";
		case 5: return "V";
		case 6: return "VI";
		case 7: return "VII";
		case 8: return "VIII";
		case 9: return "IX";
		}
		return "-";
	}
}
