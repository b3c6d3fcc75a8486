/*
 * Switches the roster to hero mode and lists each hero unit from the faction's armies once. The
 * current unit is kept only if it is already a hero; otherwise the first hero is picked. The click
 * and the hover glow do nothing when the faction has no heroes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ArmiesRosterHeroesTabButton: MonoBehaviour
{
	WorldGUIArmiesRoster ar;
	
	public UISprite glow;

	
	public void OnClick() {
		if (WorldGlobal.currentPlayerFaction.GetHeroes().Count == 0) {
			return;
		}
		// ForceClick highlights the tab even when its allow flag is false.
		gameObject.GetComponent<ArmiesSelectionTab>().ForceClick();
		
		ar = WorldGUI.armiesRoster;
		ar.currentMode = 1;
		ar.armiesSelection.gameObject.SetActive(false);
		ar.heroesSelection.gameObject.SetActive(true);
		var heroes = new List<WorldUnitData>();
		foreach (var i in WorldGlobal.currentPlayerFaction.armies) {
			heroes.AddRange(i.units.Where(u => u.stats.IsHero));
		}
		ar.heroes = heroes.Distinct().ToList();
		
		bool tmp = true;
		
		if (ar.currentUnit != null && ar.currentUnit.stats.IsHero) {
			tmp = false;
		}
		if (tmp) {
			if (heroes.Count > 0) {
				ar.currentUnit = heroes[0];
			}else {
				ar.currentUnit = null;
			}
		}
		
		ar.FillHeroes();
		ar.ShowSelection();
		ar.RefreshCurrentUnit();
	}
	
	void OnHover(bool isOver) {
		if (!isOver) {
			glow.enabled = false;
		} else if (WorldGlobal.currentPlayerFaction.GetHeroes().Count > 0) {
			glow.enabled = true;
		}
	}
}
