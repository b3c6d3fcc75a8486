/*
 * Follows the research tooltip's pattern for spellcraft: a base line from PowerOnSpellcraft,
 * discipline and spell lines only when nonzero, then TotalSpellcraft, reusing the tooltipSzpiegula
 * text keys.
 */
using UnityEngine;

public class AdvancedSpellcraftTooltip : MonoBehaviour {
	private void OnTooltip(bool show) {
		if (show) {
			WorldSorcererLord flord = WorldGlobal.currentPlayerFaction;

			string text = string.Empty;

			// Only disciplines and spells are listed as extra sources here.
			text += string.Format(Localization.Localize("tooltipSzpiegulaPower"), flord.PowerOnSpellcraft.ToString());

			if (flord.spellcraftFromDisciplines!=0) {
				text += "\n"+string.Format(Localization.Localize("tooltipSzpiegulaDisciplines"), flord.spellcraftFromDisciplines.ToString());
			}

			if (flord.spellcraftFromSpells!=0) {
				text += "\n"+string.Format(Localization.Localize("tooltipSzpiegulaSpells"), flord.spellcraftFromSpells.ToString());
			}

			text += "\n" + string.Format(Localization.Localize("tooltipSzpiegulaTotal"), flord.TotalSpellcraft.ToString());

			UITooltip.ShowText(text);
		} else {
			UITooltip.ShowText(null);
		}
	}
}
