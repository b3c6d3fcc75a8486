/*
 * Offers, as INFO subjects of a deal, knowledge of lords that one side has met and the other has
 * not. The expandable menu button computes that set from both lords' diplomacyStats, with
 * ASidedAction choosing which side gives. It creates one child button for each lord that passes
 * CheckAction. A child's ExecuteAction adds a subject naming its lord to the subject grid and
 * redoes the parent's expansion, and CheckSpecific then refuses a second subject for the same
 * lord.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DiplomacyLordsAction : DiplomacyActionButton
{
    public WorldSorcererLord lord;
    public override List<DiplomacyActionButton> CreateExpandedActions(string name)
    {
        List<DiplomacyActionButton> buttons = new List<DiplomacyActionButton>();
        WorldSorcererLord lord = ASidedAction ? WorldGUI.diplomacy.offers.ASidedLord : WorldGUI.diplomacy.offers.BSidedLord;
        WorldSorcererLord reciever = ASidedAction ? WorldGUI.diplomacy.offers.BSidedLord : WorldGUI.diplomacy.offers.ASidedLord;
        // Example: the giver has met B, C and D, and B is the receiver and has met A and C. Then
        // known is {C, D} minus {A, C}, which leaves only D. The receiver itself is never offered.
        IEnumerable<WorldSorcererLord> known = (from kvp in lord.AIStats.diplomacyStats where kvp.Value.everMet && kvp.Key != reciever select kvp.Key).Cast<WorldSorcererLord>();
        IEnumerable<WorldSorcererLord> otherKnown = (from kvp in reciever.AIStats.diplomacyStats where kvp.Value.everMet select kvp.Key).Cast<WorldSorcererLord>();
        known = known.ToList().Except(otherKnown).ToList();
        foreach (WorldSorcererLord known2 in known)
        {
            GameObject newAction = GameObject.Instantiate(WorldGUI.diplomacy.offers.actionTemplate) as GameObject;
            newAction.name = name + 0;
            DiplomacyLordsAction action = newAction.AddComponent<DiplomacyLordsAction>();
            action.lord = known2;
            if (action.CheckAction(subjectGrid))
            {
                buttons.Add(action);
                newAction.transform.parent = parentGrid.transform;
                newAction.transform.localPosition = Vector3.zero;
                newAction.transform.localScale = Vector3.one;
                newAction.transform.FindChild("label").GetComponent<UILabel>().text = Localization.Localize("dipSubLord") + " " + known2.Name;
            }
        }
        return buttons;
    }
    public override void ExecuteAction()
    {
        // Uses the plain simpleTemplate, as items and spells do; only the type and the label mark
        // it as a lord subject.
        DiplomacySubjectButton newSubject = GameObject.Instantiate(WorldGUI.diplomacy.offers.simpleTemplate) as DiplomacySubjectButton;
        newSubject.transform.parent = subjectGrid.transform;
        newSubject.transform.localPosition = Vector3.zero;
        newSubject.transform.localScale = Vector3.one;
        subjectGrid.Reposition();
        newSubject.action = this;
        newSubject.type = AIDiplomacySubjectType.INFO;
        if (parent != null)
        {
            parent.OnExpand(false);
            parent.OnExpand(true);
        }
        newSubject.transform.FindChild("label").GetComponent<UILabel>().text = Localization.Localize("dipSubLord") + " " + lord.Name;
    }
    public override bool CheckSpecific(UIGrid subjectGrid)
    {
        bool canAccept = false;
        List<DiplomacyLordsAction> otherActions = subjectGrid.GetComponentsInChildren<DiplomacySubjectButton>().Select(s => s.action).Where(a => a.GetType() == typeof(DiplomacyLordsAction)).Cast<DiplomacyLordsAction>().ToList();
        // The menu button repeats the set computation from CreateExpandedActions and is accepted
        // only while at least one lord remains; it does not subtract lords already placed in the
        // grid.
        if (expandable)
        {
            WorldSorcererLord lord = ASidedAction ? WorldGUI.diplomacy.offers.ASidedLord : WorldGUI.diplomacy.offers.BSidedLord;
            WorldSorcererLord reciever = ASidedAction ? WorldGUI.diplomacy.offers.BSidedLord : WorldGUI.diplomacy.offers.ASidedLord;
            IEnumerable<WorldSorcererLord> known = (from kvp in lord.AIStats.diplomacyStats where kvp.Value.everMet && kvp.Key != reciever select kvp.Key).Cast<WorldSorcererLord>();
            IEnumerable<WorldSorcererLord> otherKnown = (from kvp in reciever.AIStats.diplomacyStats where kvp.Value.everMet select kvp.Key).Cast<WorldSorcererLord>();
            known = known.ToList().Except(otherKnown);
            canAccept = known.ToList().Count != 0;
        }
        else
        {
            // Children are compared by reference to the lord they carry.
            canAccept = otherActions.Count(r => r.lord == lord) == 0;
        }
        return base.CheckSpecific(subjectGrid) && canAccept;
    }
}
