/*
 * Fills a slot's template popup and reacts to it. SetSelections lists every template from
 * Constants.SLTemplates that no enabled slot holds, plus a custom-lord entry, and can select the
 * first one. OnSelectionChange maps the chosen text back to a template and updates the slot icon.
 * It also asks the panel to refresh all popups when the template changed and opens the editor for
 * a custom lord. Preset entries are localization keys built as lord_ plus the id plus _name.
 */
using System.Linq;

public class LordsChooserTemplateSelection : UnityEngine.MonoBehaviour
{
    public LordsChooserSlot slot;
    /// <summary>
    /// Set while this popup's selection is being changed. A nested refresh triggered by that change
    /// then returns at once instead of rebuilding this list in the middle of the loop.
    /// </summary>
    private bool resetBlock;
    /// <summary>
    /// Makes OnSelectionChange refresh all popups even when the template did not change; OnEnable
    /// uses it while restoring a selection.
    /// </summary>
    private bool forceReset;
    public void SetSelections(bool selectFirst)
    {
        if (this.resetBlock)
        {
            return;
        }
        // Templates held by enabled slots are removed, this slot's own included, so the list
        // offers only unused ones.
        System.Collections.Generic.List<SorcererLordTemplate> sLTemplates = new System.Collections.Generic.List<SorcererLordTemplate>(Constants.SLTemplates);
        foreach (NewSorcererLordParams slPar in (
            from s in MainGUI.me.lordsChooserPanel.slots
            where s.SlotEnabled
            select s.lordParams).ToList<NewSorcererLordParams>())
        {
            sLTemplates.Remove(slPar.template);
        }
        UIPopupList popUp = base.GetComponent<UIPopupList>();
        popUp.items.Clear();
        foreach (SorcererLordTemplate sLTemplate in sLTemplates)
        {
            // Example: with five templates, two taken and selectFirst true, the first of the
            // remaining three is selected, and the other two plus the custom entry are listed.
            if (selectFirst)
            {
                selectFirst = false;
                this.resetBlock = true;
                // Clearing first turns the next assignment into a change even when the same name
                // was already selected; OnSelectionChange ignores the empty value.
                popUp.selection = string.Empty;
                popUp.selection = "lord_" + sLTemplate.id + "_name";
                this.resetBlock = false;
            } else
            {
                popUp.items.Add("lord_" + sLTemplate.id + "_name");
            }
        }
        // The custom-lord entry comes last.
        popUp.items.Add("mmHs_CustomLord");
    }
    private void OnEnable()
    {
        if (this.slot.lordParams.template != null)
        {
            this.forceReset = true;
            if (this.slot.lordParams.template.preset)
            {
                base.GetComponent<UIPopupList>().selection = "lord_" + this.slot.lordParams.template.id + "_name";
            } else
            {
                // A custom template is shown by its own name and stored in customTemplate, so the
                // selection change this causes can map the name back to it.
                this.slot.customTemplate = this.slot.lordParams.template;
                base.GetComponent<UIPopupList>().selection = this.slot.lordParams.template.name;
            }
            this.forceReset = false;
        }
        IconsManager.SetIcon(this.slot.lordParams.race, this.slot.raceIcon);
    }

    public void OnSelectionChange(string selection)
    {
        if (string.IsNullOrEmpty(selection))
        {
            return;
        }
        bool reset = true;
        // Preset keys are matched by rebuilding each template's key. Any other text is either the
        // custom entry or a custom template's name.
        SorcererLordTemplate foundTemplate = Constants.SLTemplates.Find((SorcererLordTemplate t) => "lord_" + t.id + "_name" == selection);
        if (foundTemplate != null)
        {
            // For a preset, popups are refreshed only if the template actually changed; the other
            // two branches leave reset true.
            reset = (foundTemplate != this.slot.lordParams.template);
            this.slot.lordParams.template = foundTemplate;
        } else if (selection == "mmHs_CustomLord")
        {
            this.slot.lordParams.template = null;
            this.slot.customTemplate = null;
        }
        else
        {
            // Any other text is taken as the stored custom template's name.
            this.slot.lordParams.template = this.slot.customTemplate;
        }
        if (reset || this.forceReset)
        {
            MainGUI.me.lordsChooserPanel.ResetSelectionsItems(null);
        }
        if (this.slot.lordParams.template != null)
        {
            if (this.slot.lordParams.template.preset)
            {
                IconsManager.SetIcon(this.slot.lordParams.template, this.slot.lordIcon);
            } else
            {
                IconsManager.SetIcon(this.slot.lordParams.template.iconId, this.slot.lordIcon);
            }
        } else
        {
            IconsManager.SetIcon("unknown", this.slot.lordIcon);
        }
        // Choosing the custom entry opens the lord editor for this slot with no template.
        if (selection == "mmHs_CustomLord")
        {
            LordsChooserEditPreviewButton.EditSlot(this.slot);
        }
    }
    public void Clear()
    {
        UIPopupList popUp = base.GetComponent<UIPopupList>();
        // Empties this popup and rebuilds the others, so templates this slot held become free.
        popUp.items.Clear();
        MainGUI.me.lordsChooserPanel.ResetSelectionsItems(null);
    }
}
