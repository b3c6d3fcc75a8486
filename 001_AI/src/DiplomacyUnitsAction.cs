/*
 * An offer button for handing over units. When expanded, it lists every unit in every army of the
 * offering lord. A leaf adds a UNIT subject to its own side's subject grid and rebuilds the list
 * so that unit is no longer offered.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class DiplomacyUnitsAction : DiplomacyActionButton
{
    public WorldUnitData unit;

    public override List<DiplomacyActionButton> CreateExpandedActions(string name)
    {
        List<DiplomacyActionButton> actions = new List<DiplomacyActionButton>();

        // The offering lord is the A-side lord for buttons in the A-side action grid, and the
        // B-side lord otherwise.
        WorldSorcererLord sender = ASidedAction ? WorldGUI.diplomacy.offers.ASidedLord : WorldGUI.diplomacy.offers.BSidedLord;
        
        List<WorldUnitData> toGive = new List<WorldUnitData>();
        sender.armies.ForEach(a => toGive.AddRange(a.units));
        
        foreach (WorldUnitData iter in toGive)
        {
            GameObject newAction = (GameObject)Object.Instantiate(WorldGUI.diplomacy.offers.actionTemplate);
            newAction.name = (name + "0");

            DiplomacyUnitsAction currAction = newAction.AddComponent<DiplomacyUnitsAction>();

            currAction.unit = iter;

            // A rejected candidate has already destroyed itself inside CheckAction, so nothing
            // more is done with it.
            if (currAction.CheckAction(subjectGrid))
            {
                actions.Add(currAction);
                newAction.transform.parent = parentGrid.transform;
                newAction.transform.localPosition = Vector3.zero;
                newAction.transform.localScale = Vector3.one;
                newAction.transform.FindChild("label").GetComponent<UILabel>().text = (Localization.Localize("dipSubUnit") + " " + Localization.Localize("unit_" + iter.id));
            }
        }

        return actions;
    }

    public override void ExecuteAction()
    {
        DiplomacySubjectButton s1 = (DiplomacySubjectButton)Object.Instantiate(WorldGUI.diplomacy.offers.simpleTemplate);
        s1.transform.parent = subjectGrid.transform;
        s1.transform.localPosition = Vector3.zero;
        s1.transform.localScale = Vector3.one;
        subjectGrid.Reposition();
        s1.action = this;
        s1.type = AIDiplomacySubjectType.UNIT;
        if (parent != null)
        {
            // The rebuilt list rechecks each unit; the one just offered now fails CheckSpecific
            // and is left out.
            parent.OnExpand(false);
            parent.OnExpand(true);
        }
        s1.transform.FindChild("label").GetComponent<UILabel>().text = (Localization.Localize("dipSubUnit") + " " + Localization.Localize("unit_" + unit.id));
    }

    public override bool CheckSpecific(UIGrid subjectGrid)
    {
        bool check = false;

        List<DiplomacyUnitsAction> subjects = subjectGrid.GetComponentsInChildren<DiplomacySubjectButton>()
            .Select(s => s.action)
            .Where(a => a.GetType() == typeof(DiplomacyUnitsAction))
            .Cast<DiplomacyUnitsAction>()
            .ToList();

        if (expandable)
        {
            // The expandable button stays enabled only while the offering lord has at least one
            // unit in its armies; subjects is not consulted in this branch.
            var sender = ASidedAction ? WorldGUI.diplomacy.offers.ASidedLord : WorldGUI.diplomacy.offers.BSidedLord;

            List<WorldUnitData> toGive = new List<WorldUnitData>();
            sender.armies.ForEach(a => toGive.AddRange(a.units));

            check = toGive.Count != 0;
        }
        else
        {
            // A leaf passes only if its unit is not already a subject in this grid, compared with
            // ==.
            check = subjects.Count(r => r.unit == unit) == 0;
        }

        return base.CheckSpecific(subjectGrid) && check;
    }
}
