/*
 * Fills the shared tooltip for a city list entry while the pointer hovers over it, and passes
 * scroll wheel input on to the entries panel. A non-empty useText overrides everything else.
 * Otherwise the text comes from the entry's data, or from the city's own housing or trade goods
 * state when there is no entry.
 */
using UnityEngine;

public class CityGUIListEntryTooltip : MonoBehaviour
{
	public CityGUIListEntry entry;

	public string useText = string.Empty;

	void OnTooltip(bool show)
	{
		if(show)
		{
			if(!string.IsNullOrEmpty(useText))
			{
				UITooltip.ShowText(useText);
				return;
			}

			// Without an entry, the city's current mode chooses the text. If the city is in
			// neither housing nor trade goods mode, no tooltip is shown.
			if(entry == null)
			{
				if(CityGlobal.showedCity.housing)
				{
					UITooltip.ShowText(Localization.Localize("building_Housingdesc"));
				}
				else if(CityGlobal.showedCity.tradeGoods)
				{
					UITooltip.ShowText(Localization.Localize("building_TradeGoodsdesc"));
				}

				return;
			}

			bool housing = false;
			bool tradeGoods = false;
			WFCityBuildingTemplate template = null;
			WFCityBuilding building = null;
			WorldUnitTemplate unit = null;

			// GetData fills the out values, and the checks below read them in priority order, so
			// housing and trade goods take precedence over a building, template or unit.
			entry.GetData(out housing, out tradeGoods, out template, out building, out unit);

			if(housing)
			{
				UITooltip.ShowText(Localization.Localize("building_Housingdesc"));
			}
			else if(tradeGoods)
			{
				UITooltip.ShowText(Localization.Localize("building_TradeGoodsdesc"));
			}
			else if(building != null)
			{
				UITooltip.ShowText(building.GetTooltipText());
			}
			else if(template != null)
			{
				// An unbuilt template has no live building. A temporary script instance is given
				// the template and started so it can produce its text, and its object is destroyed
				// right after.
				WFCityBuilding scriptInst = Singleton<WorldFeaturesManager>.Me.GetBuildingScriptInstance(template.type);
				scriptInst.template = template;
				scriptInst.ManualStart();

				UITooltip.ShowText(scriptInst.GetTooltipText());

				GameObject.Destroy(scriptInst.gameObject);
			}
			else if(unit != null)
			{
				// Stats come from a fake unit created on this city's tile for its owner.
				WorldUnitData unitdata = Singleton<WorldArmyManager>.Me.CreateFakeUnit(unit, CityGlobal.showedCity.tile, CityGlobal.showedCity.CapturedBy);

				string text = Localization.Localize("cs_unit_tooltip_hp") + unitdata.stats.MaxHitPoints + "\n";
				text += Localization.Localize("cs_unit_tooltip_mana") + unitdata.stats.mana + "\n";
				text += Localization.Localize("cs_unit_tooltip_ac") + unitdata.stats.armorClassInfo.armorClass + "\n";
				text += Localization.Localize("cs_unit_tooltip_fs") + D20Utils.GetSaveBonus(SavingThrowEnum.Fortitude, unitdata.stats) + "\n";
				text += Localization.Localize("cs_unit_tooltip_rs") + D20Utils.GetSaveBonus(SavingThrowEnum.Reflex, unitdata.stats) + "\n";
				text += Localization.Localize("cs_unit_tooltip_ws") + D20Utils.GetSaveBonus(SavingThrowEnum.Will, unitdata.stats) + "\n";
				if(unitdata.stats.HasMelee)
				{
					// Attack values are multiplied by squadCount and shown to one decimal place.
					// Each line appears only if the unit has attacks of that kind.
					text += Localization.Localize("cs_unit_tooltip_mea") + (unitdata.stats.TheNehanFormulaVariable(new System.Collections.Generic.List<AttackType>{AttackType.MeleeNormal, AttackType.MeleeThrown, AttackType.MeleeGaze}) * unitdata.stats.squadCount).ToString("f1") + "\n";
				}
				if(unitdata.stats.HasAttacks(AttackType.RangedNormal))
				{
					text += Localization.Localize("cs_unit_tooltip_mra") + (unitdata.stats.TheNehanFormulaVariable(new System.Collections.Generic.List<AttackType>{AttackType.RangedNormal}) * unitdata.stats.squadCount).ToString("f1") + "\n";
				}
				if(unitdata.stats.HasAttacks(AttackType.RangedMagical))
				{
					text += Localization.Localize("cs_unit_tooltip_maa") + (unitdata.stats.TheNehanFormulaVariable(new System.Collections.Generic.List<AttackType>{AttackType.RangedMagical}) * unitdata.stats.squadCount).ToString("f1") + "\n";
				}

				UITooltip.ShowText(Localization.Localize("unit_" + unit.id + "desc") + "\n\n" + text);
			}
		}
		else
		{
			UITooltip.ShowText(null);
		}
	}

	void OnScroll(float delta)
	{
		// Queue entries do not pass scrolling on to the entries panel.
		if(entry.GetType() == typeof(CityGUIQueueEntry))return;

		CityGUI.me.entriesPanelControl.HandleScroll(delta, null);
	}
}
