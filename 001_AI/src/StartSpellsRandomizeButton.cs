/*
 * Builds a random starting-spell selection for three tiers and pushes it to the shared
 * start-spells panel. Each tier is filled circle by circle, skipping ALL and ARCANE, with up to
 * the panel's per-tier count of shuffled spells. The panel's tier buttons and view are then
 * refreshed. The "hover" child sprite tracks the pointer.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class StartSpellsRandomizeButton : MonoBehaviour {
	void OnClick () {
		var newTieredSelectedList = new List<List<Pair<int,SpellCircle>>>();
		for(int i = 0; i < 3; i++){
			newTieredSelectedList.Add(new List<Pair<int, SpellCircle>>());
		}
		MainGUI.me.startSpellsPanel.selectedSpells = newTieredSelectedList;
		for(int i = 0; i < 3; i++){
			var newList = new List<Pair<int, SpellCircle>>();
			foreach(SpellCircle circle in Enum.GetValues(typeof(SpellCircle))){ 
				if(circle == SpellCircle.ALL || circle == SpellCircle.ARCANE) continue;
				int spellCount = MainGUI.me.startSpellsPanel.GetSpellsPerTier(i+1, circle);
				List<int> spells = MainGUI.me.startSpellsPanel.GetSpells(i+1, circle);
				// Drops ids already picked for this tier from an earlier circle, so an id listed
				// under two circles is taken once per tier; other tiers are not checked.
				spells.RemoveAll(s => newList.Count(p => p.First == s) > 0);
				spells.Shuffle();
				// Takes at most spellCount. For example, a count of 2 with 5 candidates keeps the
				// first 2 after the shuffle, while a count of 2 with 1 candidate keeps that 1.
				if(spells.Count > spellCount){
					for(int j = 0; j < spellCount; j++){
						newList.Add(new Pair<int, SpellCircle>(spells[j],circle));
					}
				}else{
					for(int j = 0; j < spells.Count; j++){
						newList.Add(new Pair<int, SpellCircle>(spells[j],circle));
					}
				}
			}
			newTieredSelectedList[i] = newList;
		}
		MainGUI.me.startSpellsPanel.selectedSpells = newTieredSelectedList;
		MainGUI.me.startSpellsPanel.RefreshTiersButtons();
		MainGUI.me.startSpellsPanel.Refresh();
	}

	void OnEnable(){
		transform.FindChild("hover").GetComponent<UISprite> ().enabled = false;
	}

	void OnHover (bool isOver)
	{
		transform.FindChild ("hover").GetComponent<UISprite>().enabled = isOver;
	}
}
