/*
 * Shows the current player's research breakdown as a tooltip. The power-funded base line always
 * appears, then one line per source (disciplines, cities, features, events, heroes, spells) only
 * when that source is nonzero, and finally TotalResearch. Hiding passes null to
 * UITooltip.ShowText.
 */
using UnityEngine;

public class AdvancedResearchTooltip : MonoBehaviour {
	private void OnTooltip(bool show) {
		if (show) {
			// Unlike the power tooltip, this reads the player faction, not the faction whose turn
			// it is.
			WorldSorcererLord flord = WorldGlobal.currentPlayerFaction;

			string text = string.Empty;

			text += string.Format(Localization.Localize("tooltipSzpiegulaPower"), flord.PowerOnResearch.ToString());

			if (flord.researchFromDisciplines!=0) {
				text += "\n"+string.Format(Localization.Localize("tooltipSzpiegulaDisciplines"), flord.researchFromDisciplines.ToString());
			}

			if (flord.researchFromCities!=0) {
				text += "\n"+string.Format(Localization.Localize("tooltipSzpiegulaCities"), flord.researchFromCities.ToString());
			}

			if (flord.researchFromFeatures!=0) {
				text += "\n"+string.Format(Localization.Localize("tooltipSzpiegulaFeatures"), flord.researchFromFeatures.ToString());
			}

			if (flord.researchFromEvents!=0) {
				text += "\n"+string.Format(Localization.Localize("tooltipSzpiegulaEvents"), flord.researchFromEvents.ToString());
			}

			if (flord.researchFromHeroes!=0) {
				text += "\n"+string.Format(Localization.Localize("tooltipSzpiegulaHeroes"), flord.researchFromHeroes.ToString());
			}

			if (flord.researchFromSpells!=0) {
				text += "\n"+string.Format(Localization.Localize("tooltipSzpiegulaSpells"), flord.researchFromSpells.ToString());
			}

			// The total is read from TotalResearch, not summed from the lines above.
			text += "\n" + string.Format(Localization.Localize("tooltipSzpiegulaTotal"), flord.TotalResearch.ToString());

			UITooltip.ShowText(text);
		} else {
			UITooltip.ShowText(null);
		}
	}
}
