/*
 * An offer button for sharing world tile resources. When expanded, it lists the resources the
 * offering lord can share for diplomacy that the other lord does not already share. A leaf adds a
 * WORLD_RESOURCE subject, built from the resource template, to its own side's grid and rebuilds
 * the list. CheckSpecific repeats the same set difference for the expandable button.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class DiplomacyWorldResAction : DiplomacyActionButton
{
    public bool turn;
    public WorldTileResources res;

    public override List<DiplomacyActionButton> CreateExpandedActions(string name)
    {
        List<DiplomacyActionButton> actions = new List<DiplomacyActionButton>();

        List<WorldTileResources> resources = ASidedAction ? WorldGUI.diplomacy.offers.ASidedLord.SharedResourcesForDiplomacy :
            WorldGUI.diplomacy.offers.BSidedLord.SharedResourcesForDiplomacy;

        // Except removes resources the receiving lord already shares and, being a set operation,
        // also drops duplicates; for example, offering {A, B} against shared {B} leaves only A.
        resources = resources.Except(ASidedAction ? WorldGUI.diplomacy.offers.BSidedLord.sharedResources :
            WorldGUI.diplomacy.offers.ASidedLord.sharedResources).ToList();

        
        foreach (WorldTileResources iter in resources)
        {
            GameObject newAction = (GameObject)Object.Instantiate(WorldGUI.diplomacy.offers.actionTemplate);
            newAction.name = (name + "0");

            DiplomacyWorldResAction currAction = newAction.AddComponent<DiplomacyWorldResAction>();

            currAction.res = iter;

            if (currAction.CheckAction(subjectGrid))
            {
                actions.Add(currAction);
                newAction.transform.parent = parentGrid.transform;
                newAction.transform.localPosition = Vector3.zero;
                newAction.transform.localScale = Vector3.one;
                // The label key is "resource" followed by the resource's ToString.
                newAction.transform.FindChild("label").GetComponent<UILabel>().text = (Localization.Localize("resource" + iter.ToString()));
            }
        }

        return actions;
    }

    public override void ExecuteAction()
    {
        DiplomacySubjectButton s1 = (DiplomacySubjectButton)Object.Instantiate(WorldGUI.diplomacy.offers.worldResTemplate);
        s1.transform.parent = subjectGrid.transform;
        s1.transform.localPosition = Vector3.zero;
        s1.transform.localScale = Vector3.one;
        subjectGrid.Reposition();
        s1.action = this;
        s1.type = AIDiplomacySubjectType.WORLD_RESOURCE;
        // Buttons built by CreateExpandedActions leave turn false, so only a button whose turn is
        // set some other way prefills the Input1 label with "1".
        if (turn)
        {
            s1.transform.FindChild("Input1").FindChild("Label").GetComponent<UILabel>().text = "1";
        }
        if (parent != null)
        {
            // Re-expanding the parent rechecks its options, so the resource just offered drops out
            // of the list.
            parent.OnExpand(false);
            parent.OnExpand(true);
        }
        s1.transform.FindChild("label").GetComponent<UILabel>().text = (Localization.Localize("resource" + res.ToString()));
    }

    public override bool CheckSpecific(UIGrid subjectGrid)
    {
        bool check = false;

        List<DiplomacyWorldResAction> subjects = subjectGrid.GetComponentsInChildren<DiplomacySubjectButton>()
            .Select(s => s.action)
            .Where(a => a.GetType() == typeof(DiplomacyWorldResAction))
            .Cast<DiplomacyWorldResAction>()
            .ToList();

        if (expandable)
        {
            List<WorldTileResources> resources = ASidedAction ? WorldGUI.diplomacy.offers.ASidedLord.SharedResourcesForDiplomacy :
                WorldGUI.diplomacy.offers.BSidedLord.SharedResourcesForDiplomacy;

            resources = resources.Except(ASidedAction ? WorldGUI.diplomacy.offers.BSidedLord.sharedResources :
                WorldGUI.diplomacy.offers.ASidedLord.sharedResources).ToList();

            // The expandable button stays enabled while at least one such resource is left.
            check = resources.Count != 0;
        }
        else
        {
            // A leaf passes only if its resource is not already a subject in this grid.
            check = subjects.Count(r => r.res == res) == 0;
        }

        return base.CheckSpecific(subjectGrid) && check;
    }
}
