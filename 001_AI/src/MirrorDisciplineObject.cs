/// <summary>
/// Supplies hover tooltip text for one discipline. GetTooltipText looks up a localized description
/// keyed by the discipline's name and formats it with that discipline's tuning constant, so the
/// shown numbers follow Constants. MirrorPanel writes the discipline field whenever it fills a
/// label, so the tooltip follows the entry that label shows.
/// </summary>
public class MirrorDisciplineObject : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Chooses both the localization key and the constant; MirrorPanel overwrites it on every list
	/// fill or scroll step.
	/// </summary>
	public DisciplineEnum discipline;

	/// <summary>
	/// Receives true when hovering starts and false when it ends; the false case passes null to
	/// clear the tooltip.
	/// </summary>
	private void OnTooltip(bool show)
	{
		if (show)
		{
			UITooltip.ShowText(this.GetTooltipText());
		}
		else
		{
			UITooltip.ShowText(null);
		}
	}

	/// <summary>
	/// Every key is "discipline" + enum name + "Desc", so Healer reads "disciplineHealerDesc";
	/// cases differ only in the values substituted into the format placeholders.
	/// </summary>
	private string GetTooltipText()
	{
		string result = string.Empty;
		// The switch decides only the argument list; a discipline whose text has a numeric
		// placeholder needs its own case here, or the default leaves that placeholder unfilled.
		switch (this.discipline)
		{
			case DisciplineEnum.Channeler:
				// Fractions are scaled by 100 before formatting, so a constant of 0.25 is shown as
				// 25.
				result = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineChannelerDiscount * 100f);
				break;
			case DisciplineEnum.Battlecaster:
				result = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineBattlecasterDiscount * 100f);
				break;
			case DisciplineEnum.Enlightened:
				result = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineEnlightenedBonus * 100f);
				break;
			case DisciplineEnum.Geologist:
				result = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineGeologistBonus * 100f);
				break;
			case DisciplineEnum.Healer:
				result = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineHealerBonus * 100f);
				break;
			case DisciplineEnum.Lucky:
				result = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineLuckyBonus * 100f);
				break;
			case DisciplineEnum.Merchant:
				// Merchant, Mystic, Warlord and Ascetic pass their constants unscaled, so they
				// appear exactly as stored rather than times 100.
				result = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineMerchantBonus);
				break;
			case DisciplineEnum.Mystic:
				result = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineMysticBonus);
				break;
			case DisciplineEnum.Necromancer:
				// Necromancer's value is a chance, scaled by 100 like the discounts and bonuses.
				result = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineNecromancyChance * 100f);
				break;
			case DisciplineEnum.Sage:
				result = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineSageBonus * 100f);
				break;
			case DisciplineEnum.Summoner:
				result = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineSummonerDiscount * 100f);
				break;
			case DisciplineEnum.Warlord:
				result = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineWarlordBonus);
				break;
			case DisciplineEnum.Ascetic:
				result = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineAsceticLimit);
				break;
			case DisciplineEnum.Archmage:
				// The only case with two arguments: {0} takes the starting bonus as stored, {1}
				// the ongoing bonus times 100.
				result = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineArchmageStartingBonus, Constants.DisciplineConsts.disciplineArchmageBonus * 100f);
				break;
			case DisciplineEnum.Artificer:
				result = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineArtificerDiscount * 100f);
				break;
			case DisciplineEnum.Enchanter:
				result = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineEnchanterDiscount * 100f);
				break;
			case DisciplineEnum.Expansionist:
				result = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineExpansionistDiscount * 100f);
				break;
			case DisciplineEnum.Pious:
				result = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplinePiousBonus * 100f);
				break;
			case DisciplineEnum.Prude:
				// Penalty constants from Prude to Butcher are scaled by 100 too; any sign they
				// carry is shown as is.
				result = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplinePrudePenalty * 100f);
				break;
			case DisciplineEnum.Heretic:
				result = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineHereticPenalty * 100f);
				break;
			case DisciplineEnum.Tyrant:
				result = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineTyrantPenalty * 100f);
				break;
			case DisciplineEnum.Opulent:
				result = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineOpulentPenalty * 100f);
				break;
			case DisciplineEnum.Butcher:
				result = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineButcherPenalty * 100f);
				break;
			case DisciplineEnum.Pillager:
				result = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplinePillagerBonus * 100f);
				break;
			default:
				// Disciplines without a case get the description unformatted, so any braces in
				// that string stay literal.
				result = Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc");
				break;
		}
		return result;
	}
}
