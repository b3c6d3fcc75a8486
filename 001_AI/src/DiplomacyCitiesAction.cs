/*
 * Diplomacy offer for giving a non-capital city. The expandable button creates one sub-action per
 * non-capital city of the lord on its side. Picking one runs `ExecuteAction`, which puts a city
 * subject button into the offer grid. `CheckSpecific` keeps the same city from being offered
 * twice.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class DiplomacyCitiesAction : DiplomacyActionButton
{
    public WFCity city;



    public override List<DiplomacyActionButton> CreateExpandedActions(string name)
    {
        List<DiplomacyActionButton> ret = new List<DiplomacyActionButton>();

        // `ASidedAction` picks which lord's cities are listed.
        WorldSorcererLord aSidedLord = ASidedAction ? WorldGUI.diplomacy.offers.ASidedLord : WorldGUI.diplomacy.offers.BSidedLord;


        List<WFCity> cities = aSidedLord.cities.Where(i => i.IsCapital == false).ToList();

        foreach (WFCity item in cities)
        {
            GameObject subj = Instantiate(WorldGUI.diplomacy.offers.actionTemplate);
            subj.name = name + 0;

            DiplomacyCitiesAction action = subj.AddComponent<DiplomacyCitiesAction>();
            action.city = item;

            // A sub-action is parented and labelled only if `CheckAction` passes for the current
            // offer grid.
            if (action.CheckAction(subjectGrid))
            {
                ret.Add(action);
                subj.transform.parent = parentGrid.transform;
                subj.transform.localPosition = Vector3.zero;
                subj.transform.localScale = Vector3.one;

                subj.transform.FindChild("label").GetComponent<UILabel>().text = Localization.Localize("dipSubCity") + " " + item.name;
            }
        }
        return ret;
    }

    public override void ExecuteAction()
    {
        DiplomacySubjectButton button = (DiplomacySubjectButton)Instantiate(WorldGUI.diplomacy.offers.simpleTemplate);
        button.transform.parent = subjectGrid.transform;
        button.transform.localPosition = Vector3.zero;
        button.transform.localScale = Vector3.one;
        subjectGrid.Reposition();

        button.action = this;
        button.type = AIDiplomacySubjectType.CITY;

        // Collapsing and re-expanding the parent rebuilds its sub-actions, so `CheckSpecific` can
        // drop the city just added.
        if (parent != null)
        {
            parent.OnExpand(false);
            parent.OnExpand(true);
        }
        button.transform.FindChild("label").GetComponent<UILabel>().text = Localization.Localize("dipSubCity") + " " + city.name;
    }

    public override bool CheckSpecific(UIGrid subjectGrid)
    {
        bool check = false;

        List<DiplomacyCitiesAction> actions = subjectGrid.GetComponentsInChildren<DiplomacySubjectButton>()
                .Select(s => s.action).Where(a => a.GetType() == typeof(DiplomacyCitiesAction)).Cast<DiplomacyCitiesAction>().ToList();

        // The expandable button is valid while the lord has any non-capital city. A single-city
        // action is valid only if no subject in the grid already holds that city.
        if (expandable)
        {
            WorldSorcererLord aSidedLord = ASidedAction ? WorldGUI.diplomacy.offers.ASidedLord : WorldGUI.diplomacy.offers.BSidedLord;
            check = aSidedLord.cities.Where(i => i.IsCapital == false).Count() > 0;
        }
        else
        {
            check = actions.Where(r => r.city == city).Count() == 0;
        }

        // Both the base checks and the city check must pass.
        return base.CheckSpecific(subjectGrid) && check;
    }
}
