/*
 * Drives one discipline entry in the lord creator, toggling it in the creator's shared
 * pickedDisciplines collection and colouring its label. Clicks are gated by the creator's
 * RemainingPoints and by Constants.CheckDisciplinePrerequisite, and each accepted toggle ends in
 * lordCreator.Refresh. Refresh recolours the entry and drops a selected discipline whose
 * prerequisites no longer hold without it. Hover and tooltip handlers read the same shared state.
 */
using UnityEngine;

public class LordCreatorDisciplineButton : MonoBehaviour
{
    public DisciplineEnum discipline;

    /// <summary>
    /// True while this discipline is in pickedDisciplines; OnClick and Refresh keep the two in
    /// step.
    /// </summary>
    public bool selected = false;

    public bool positive = false;
    
    /// <summary>
    /// When false, OnClick does nothing, but Refresh can still change the selection.
    /// </summary>
    public bool clickEnabled = true;

    private UILabel name;

    private void Awake()
    {
        this.name = base.GetComponent<UILabel>();
    }

    /// <summary>
    /// Cost is shown unsigned when non-negative and as "+" with its absolute value when negative.
    /// For example, cost 3 gives "(3) ", and cost -2 gives "(+2) ".
    /// </summary>
    private void Start()
    {
        this.name.text = "(" + ((Constants.GetDisciplineCost(this.discipline) >= 0) ? string.Empty : "+") + Mathf.Abs(Constants.GetDisciplineCost(this.discipline)) + ") " + Localization.Localize("discipline" + this.discipline.ToString());
    }

    public void OnClick()
    {
        if (!this.clickEnabled) return;
        // Selecting needs enough points for the cost and satisfied prerequisites. Otherwise the
        // click is ignored.
        if (!this.selected && (MainGUI.me.lordCreator.RemainingPoints < Constants.GetDisciplineCost(this.discipline) || !Constants.CheckDisciplinePrerequisite(this.discipline, MainGUI.me.lordCreator.pickedDisciplines, MainGUI.me.lordCreator.tiers, MainGUI.me.lordCreator.RemainingPoints)))
        {
            return;
        }
        // Deselecting is refused if RemainingPoints plus the cost would be below zero. For
        // example, with 1 point left and cost -2, the sum is -1, so the click is ignored.
        if (this.selected && MainGUI.me.lordCreator.RemainingPoints + Constants.GetDisciplineCost(this.discipline) < 0)
        {
            return;
        }
        this.selected = !this.selected;
        if (this.selected)
        {
            MainGUI.me.lordCreator.pickedDisciplines.Add(this.discipline);
        }
        else
        {
            MainGUI.me.lordCreator.pickedDisciplines.Remove(this.discipline);
        }
        this.name.color = ((!this.selected) ? MainGUI.me.lordCreator.unselectedDisciplineColor : MainGUI.me.lordCreator.selectedDisciplineColor);
        // The label colour is set here before the creator-wide refresh runs.
        MainGUI.me.lordCreator.Refresh();
    }

    /// <summary>
    /// presetRefresh only syncs the colour to the current selected flag. It skips every
    /// prerequisite check.
    /// </summary>
    public void Refresh(bool presetRefresh = false)
    {
        if (presetRefresh)
        {
            this.name.color = ((!this.selected) ? MainGUI.me.lordCreator.unselectedDisciplineColor : MainGUI.me.lordCreator.selectedDisciplineColor);
            return;
        }
        // An unselected entry whose prerequisites fail shows as disabled. Other entries show as
        // selected or unselected.
        if (!this.selected && !Constants.CheckDisciplinePrerequisite(this.discipline, MainGUI.me.lordCreator.pickedDisciplines, MainGUI.me.lordCreator.tiers, MainGUI.me.lordCreator.RemainingPoints))
        {
            this.name.color = MainGUI.me.lordCreator.disabledDisciplineColor;
        }
        else
        {
            this.name.color = ((!this.selected) ? MainGUI.me.lordCreator.unselectedDisciplineColor : MainGUI.me.lordCreator.selectedDisciplineColor);
        }
        if (this.selected)
        {
            // The discipline is taken out before the check so that it cannot count toward its own
            // prerequisites.
            MainGUI.me.lordCreator.pickedDisciplines.Remove(this.discipline);
            if (!Constants.CheckDisciplinePrerequisite(this.discipline, MainGUI.me.lordCreator.pickedDisciplines, MainGUI.me.lordCreator.tiers, MainGUI.me.lordCreator.RemainingPoints))
            {
                this.selected = false;
                this.name.color = MainGUI.me.lordCreator.disabledDisciplineColor;
                // It was already removed above, so this second Remove finds nothing left to
                // remove.
                MainGUI.me.lordCreator.pickedDisciplines.Remove(this.discipline);
            }
            else
            {
                // The check passed, so the discipline is put back.
                MainGUI.me.lordCreator.pickedDisciplines.Add(this.discipline);
            }
        }
    }

    private void OnHover(bool isOn)
    {
        // Selected and prerequisite-blocked entries keep their colours, so hover never overwrites
        // the selected or disabled look.
        if (this.selected)
        {
            return;
        }
        if (!Constants.CheckDisciplinePrerequisite(this.discipline, MainGUI.me.lordCreator.pickedDisciplines, MainGUI.me.lordCreator.tiers, MainGUI.me.lordCreator.RemainingPoints))
        {
            return;
        }
        if (isOn)
        {
            this.name.color = MainGUI.me.lordCreator.hoverDisciplineCOlor;
        }
        else
        {
            this.name.color = MainGUI.me.lordCreator.unselectedDisciplineColor;
        }
    }

    /// <summary>
    /// Builds the tooltip from the localized "discipline&lt;Name&gt;Desc" template. Each case fills
    /// the template from its DisciplineConsts value, and the prerequisites text is appended at the
    /// end.
    /// </summary>
    private string GetTooltipText()
    {
        string text = string.Empty;
        switch (this.discipline)
        {
            case DisciplineEnum.Channeler:
                // Fractional constants are multiplied by 100 so the template shows a percentage,
                // for example 0.25 becomes 25.
                text = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineChannelerDiscount * 100f);
                break;
            case DisciplineEnum.Battlecaster:
                text = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineBattlecasterDiscount * 100f);
                break;
            case DisciplineEnum.Enlightened:
                text = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineEnlightenedBonus * 100f);
                break;
            case DisciplineEnum.Geologist:
                text = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineGeologistBonus * 100f);
                break;
            case DisciplineEnum.Healer:
                text = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineHealerBonus * 100f);
                break;
            case DisciplineEnum.Lucky:
                text = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineLuckyBonus * 100f);
                break;
            case DisciplineEnum.Merchant:
                // Merchant, Mystic, Warlord and Ascetic pass their constant unscaled.
                text = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineMerchantBonus);
                break;
            case DisciplineEnum.Mystic:
                text = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineMysticBonus);
                break;
            case DisciplineEnum.Necromancer:
                text = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineNecromancyChance * 100f);
                break;
            case DisciplineEnum.Sage:
                text = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineSageBonus * 100f);
                break;
            case DisciplineEnum.Summoner:
                text = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineSummonerDiscount * 100f);
                break;
            case DisciplineEnum.Warlord:
                text = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineWarlordBonus);
                break;
            case DisciplineEnum.Ascetic:
                text = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineAsceticLimit);
                break;
            case DisciplineEnum.Archmage:
                // Archmage fills two placeholders: an unscaled starting bonus and a bonus scaled
                // to a percentage.
                text = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineArchmageStartingBonus, Constants.DisciplineConsts.disciplineArchmageBonus * 100f);
                break;
            case DisciplineEnum.Artificer:
                text = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineArtificerDiscount * 100f);
                break;
            case DisciplineEnum.Enchanter:
                text = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineEnchanterDiscount * 100f);
                break;
            case DisciplineEnum.Expansionist:
                text = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineExpansionistDiscount * 100f);
                break;
            case DisciplineEnum.Pious:
                text = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplinePiousBonus * 100f);
                break;
            case DisciplineEnum.Prude:
                text = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplinePrudePenalty * 100f);
                break;
            case DisciplineEnum.Heretic:
                text = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineHereticPenalty * 100f);
                break;
            case DisciplineEnum.Tyrant:
                text = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineTyrantPenalty * 100f);
                break;
            case DisciplineEnum.Opulent:
                text = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineOpulentPenalty * 100f);
                break;
            case DisciplineEnum.Butcher:
                text = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplineButcherPenalty * 100f);
                break;
            case DisciplineEnum.Pillager:
                text = string.Format(Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc"), Constants.DisciplineConsts.disciplinePillagerBonus * 100f);
                break;
            default:
                // Disciplines without a case get the template text with no formatting.
                text = Localization.instance.Get("discipline" + this.discipline.ToString() + "Desc");
                break;
        }
        return text + Constants.GetDisciplinesPrerequisitesTooltip(this.discipline, MainGUI.me.lordCreator.RemainingPoints, this.selected);
    }

    private void OnTooltip(bool show)
    {
        if (show)
        {
            UITooltip.ShowText(this.GetTooltipText());
        }
        else
        {
            // Passing null clears the tooltip.
            UITooltip.ShowText(null);
        }
    }
}
