/*
 * Builds the hover text that splits the current faction's power income into base, Mystic
 * discipline, map node and city parts, followed by the total read from TotalPower. OnTooltip
 * receives the show or hide flag and hands the assembled string to UITooltip.ShowText, or null to
 * hide it.
 */
using System;
using System.Linq;
using UnityEngine;

public class AdvancedPowerTooltip : MonoBehaviour {
	private void OnTooltip(bool show) {
		if (show) {
			WorldSorcererLord flord = WorldTurnManager.currentFaction as WorldSorcererLord;

			string text = string.Empty;

			if (flord.TotalPower==0) {
				UITooltip.ShowText(null); //Because power value is refreshed before enhancements are applied, sometimes it seems showing tooltip if seen after the turn change
				return;
			}

			text += string.Format(Localization.Localize("tooltipPowerBase"), flord.basePower.ToString());

			if (flord.disciplines.Contains(DisciplineEnum.Mystic)) {
				text += "\n"+string.Format(Localization.Localize("tooltipPowerDisciplines"), (flord.TotalPopulationInt*Constants.DisciplineConsts.disciplineMysticBonus));
			}

			if (flord.nodes.Count > 0) {
				float nodevalues = 0f;
				foreach (WFNode item in flord.nodes) {
					// An overridden node adds its fixed overriddenValue and skips both the income
					// bonus and the Conjunction multiplier.
					if (item.isOverridden) {
						nodevalues += item.overriddenValue;
						continue;
					}
					// While the Conjunction flag is set, node income is scaled by 1 +
					// eventConjuctionBonus; with a bonus of 0.5, a power-4 node at nodeIncomeBonus
					// 1 adds 6 instead of 4.
					if (WorldGlobal.flags[(int)GlobalFlags.Conjunction] > 0) {
						nodevalues += item.power * flord.nodeIncomeBonus * (1f + Constants.Other.eventConjuctionBonus);
						continue;
					}
					nodevalues += item.power * flord.nodeIncomeBonus;
				}
				text += "\n"+string.Format(Localization.Localize("tooltipPowerFeatures"), nodevalues.ToString());
			}

			float cityValues = 0f;
			foreach (WFCity item in flord.cities) {
				cityValues += item.powerFromCity;
			}
			if (cityValues != 0f) {
				text += "\n" + string.Format(Localization.Localize("tooltipPowerCities"), cityValues.ToString());
			}

			text += "\n" + string.Format(Localization.Localize("tooltipPowerTotal"), flord.TotalPower.ToString());

			UITooltip.ShowText(text);
		} else {
			UITooltip.ShowText(null);
		}
	}
}
