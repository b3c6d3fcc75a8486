/*
 * A spellbook slot that lets the current faction pick a spell to cast or open a stored one. A
 * single click toggles selection through the magic panel manager and starts infusion. A double
 * click selects the spell and casts it at once. Activate and Deactivate switch the slot between a
 * filled spell display and an empty frame, including whether its collider takes clicks.
 */
using System;
using UnityEngine;

public class CastItem : SpellbookContent {
	
	public UILabel cost;
	public UILabel infusionCount;
	public bool selected=false;
	public CastingMiniPanel castingMiniPanel;
	public bool isStored=false;
	public UILabel infusedCosts;

	public bool isAbility=false;
	public bool isUnitSpell=false;
	public bool isNew=true;
	[NonSerialized] public TacticalAbility ability;

	private void OnClick() {
		// A hidden icon marks an empty slot, so clicks are ignored. The combat view and banishment
		// (except for spell id 390) also block selection.
		if(!icon.gameObject.activeSelf){
			return;
		}

		if (WorldGUI.magicPanelManager.showCombat) {
			return;
		}

		WorldSorcererLord wsl=WorldTurnManager.currentFaction as WorldSorcererLord;

		if (wsl.banished && spell.id != 390) {
			return; //D20Testing: Nie mozna wybrac jesli jestesmy w tym banished
		}

		if (!isStored) {
			// Clicking the spell already being cast clears the selection. Deactivate then Activate
			// redraw the slot and reset its infusion slider to 0.
			if (wsl.currentlyCastSpell!=null && wsl.currentlyCastSpell==spell) {
				WorldGUI.magicPanelManager.DeselectSpell();
				selected=false;
				wsl.currentlyCastSpell=null;
				Deactivate();
				Activate();
			} else {
				WorldGUI.magicPanelManager.DeselectSpell();
				selected=true;
				WorldGUI.magicPanelManager.PrepareInfusion(this);
			}
		} else {
			// Stored spells are not infused; they open the spell reminder and close the casting
			// panel.
			WorldGUI.spellReminder.Prepare(spell as StrategicSpell);
			WorldGUI.magicPanelManager.CloseCastingPanel();
		}
	}

	private void OnDoubleClick() {
		if(!icon.gameObject.activeSelf){
			return;
		}

		if (WorldGUI.magicPanelManager.showCombat) {
			return;
		}

		WorldSorcererLord wsl = WorldTurnManager.currentFaction as WorldSorcererLord;
		
		if (wsl.banished && spell.id != 390) {
			return; //D20Testing: Nie mozna wybrac jesli jestesmy w tym banished
		}

		if (!isStored) {
			selected = true;
			WorldGUI.magicPanelManager.SetCast();
			WorldGUI.magicPanelManager.CloseCastingPanel();
		} else {
			WorldGUI.spellReminder.Prepare(spell as StrategicSpell);
			WorldGUI.magicPanelManager.CloseCastingPanel();
		}
	}

	public void Activate() {
		// Clears any tactical ability so that the slot shows the spell.
		isAbility=false;
		ability=null;
		frame.spriteName="filled_spell";
		frame.transform.localScale=new Vector3(163f, 163f, 1f);
		empty.gameObject.SetActive(false);
		description.enabled=true;
		costs.SetActive(true);
		castingMiniPanel.infusionSlider.sliderValue=0f;
		icon.gameObject.SetActive(true);
		firstCircle.gameObject.SetActive(true);
		secondCircle.gameObject.SetActive(true);
		tier.gameObject.SetActive(true);
		infoButton.gameObject.SetActive(true);
		name.translate=true;
		GetComponent<SphereCollider>().enabled=true;
		name.Localize();
	}

	public void Deactivate() {
		frame.spriteName="empty_spell";
		frame.transform.localScale=new Vector3(158f, 156f, 1f);
		empty.gameObject.SetActive(true);
		description.enabled=false;
		costs.SetActive(false);
		if (progressBar != null) {
			progressBar.SetActive(false);
		}
		icon.gameObject.SetActive(false);
		firstCircle.gameObject.SetActive(false);
		secondCircle.gameObject.SetActive(false);
		tier.gameObject.SetActive(false);
		infoButton.SetActive(false);
		name.translate=false;
		name.text=string.Empty;
		// Disabling the collider stops an empty slot from getting OnClick and OnDoubleClick.
		GetComponent<SphereCollider>().enabled=false;
		
	}
}
