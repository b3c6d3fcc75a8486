/*
 * Switches the roster window to hero mode and gathers the distinct heroes from all of the player's
 * armies. It keeps the current unit if that unit is a hero; otherwise it selects the first hero,
 * or none. Then it redraws.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class InnPanelHeroesTabButton : MonoBehaviour {

	WorldGUIArmiesRoster ar;

	public void OnClick() {
		ar = WorldGUI.armiesRoster;

		ar.currentMode = 1;
		ar.windowName.key = "hr_HeroesRoster";
		ar.windowName.Localize();
		ar.armiesSelection.gameObject.SetActive(false);
		ar.heroesSelection.gameObject.SetActive(true);
		
		List<WorldUnitData> heroes = new List<WorldUnitData>();
		foreach (WorldArmyData army in WorldGlobal.currentPlayerFaction.armies) {
			heroes.AddRange(army.units.Where(u => u.stats.IsHero));
		}

		// Distinct drops a hero that appears in more than one army.
		ar.heroes = heroes.Distinct().ToList();

		bool fillNewUnit = true;
		if (ar.currentUnit != null && ar.currentUnit.stats.IsHero) {
			fillNewUnit = false;
		}

		if (fillNewUnit) {
			if (heroes.Count > 0)
				ar.currentUnit = heroes [0];
			else
				ar.currentUnit = null;
		}
		
		ar.FillHeroes(0);
		ar.ShowSelection();
		ar.RefreshCurrentUnit();
	}
}
