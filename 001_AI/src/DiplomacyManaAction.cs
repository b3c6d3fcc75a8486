/*
 * Offers mana from the lord chosen by ASidedAction, either as a single amount or as a per-turn
 * payment, told apart by the turn flag. The expandable menu button creates up to two children, the
 * one-off option first and the per-turn option second, and keeps those that pass CheckAction.
 * Executing a child spawns the matching mana template into the subject grid as a MAIN_RESOURCE
 * subject and presets its input labels. CheckSpecific allows at most one subject of each kind.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class DiplomacyManaAction : DiplomacyActionButton
{
    /// <summary>
    /// False for the one-off option and true for the per-turn option; it picks the template, the
    /// label and the duplicate check.
    /// </summary>
    public bool turn;
    public override List<DiplomacyActionButton> CreateExpandedActions(string name)
    {
        List<DiplomacyActionButton> buttons = new List<DiplomacyActionButton>();
        GameObject newAction = GameObject.Instantiate(WorldGUI.diplomacy.offers.actionTemplate) as GameObject;
        newAction.name = name + 0;
        newAction.AddComponent<DiplomacyManaAction>();
        if (newAction.GetComponent<DiplomacyManaAction>().CheckAction(subjectGrid))
		{
            buttons.Add(newAction.GetComponent<DiplomacyManaAction>());
            newAction.transform.parent = parentGrid.transform;
            newAction.transform.localPosition = Vector3.zero;
            newAction.transform.localScale = Vector3.one;
            newAction.transform.FindChild("label").GetComponent<UILabel>().text = Localization.Localize("dipSubManaQ");
        }
        newAction = GameObject.Instantiate(WorldGUI.diplomacy.offers.actionTemplate) as GameObject;
        newAction.name = name + 1;
        newAction.AddComponent<DiplomacyManaAction>();
        newAction.GetComponent<DiplomacyManaAction>().turn = true;
        if (newAction.GetComponent<DiplomacyManaAction>().CheckAction(subjectGrid))
		{
            buttons.Add(newAction.GetComponent<DiplomacyManaAction>());
            newAction.transform.parent = parentGrid.transform;
            newAction.transform.localPosition = Vector3.zero;
            newAction.transform.localScale = Vector3.one;
            newAction.transform.FindChild("label").GetComponent<UILabel>().text = Localization.Localize("dipSubManaT");
        }
        return buttons;
    }
    public override void ExecuteAction()
    {
        DiplomacySubjectButton newSubject = GameObject.Instantiate(turn ? WorldGUI.diplomacy.offers.manaTurnTemplate : WorldGUI.diplomacy.offers.manaTemplate) as DiplomacySubjectButton;
        newSubject.transform.parent = subjectGrid.transform;
        newSubject.transform.localPosition = Vector3.zero;
        newSubject.transform.localScale = Vector3.one;
        subjectGrid.Reposition();
        newSubject.action = this;
        newSubject.type = AIDiplomacySubjectType.MAIN_RESOURCE;
        newSubject.lord = ASidedAction ? WorldGUI.diplomacy.offers.ASidedLord : WorldGUI.diplomacy.offers.BSidedLord;
        // Input0 starts at 0 on both templates; only the per-turn template gets Input1, preset to
        // 1.
        newSubject.transform.FindChild("Input0").FindChild("Label").GetComponent<UILabel>().text = "0";
        if (turn)
        {
            newSubject.transform.FindChild("Input1").FindChild("Label").GetComponent<UILabel>().text = "1";
        }
        if (parent != null)
        {
            parent.OnExpand(false);
            parent.OnExpand(true);
        }
    }
    public override bool CheckSpecific(UIGrid subjectGrid)
    {
        bool canAccept = false;
        List<DiplomacyManaAction> otherActions = subjectGrid.GetComponentsInChildren<DiplomacySubjectButton>().Select(s => s.action).Where(a => a.GetType() == typeof(DiplomacyManaAction)).Cast<DiplomacyManaAction>().ToList();
        if (expandable)
        {
            // The menu stays available while fewer than two mana subjects exist, since each kind
            // may appear once; with both a one-off and a per-turn subject placed, it is refused.
            canAccept = otherActions.Count < 2;
        }
        else
        {
            // A child is refused when a subject of its own kind exists. For example, a placed
            // one-off subject blocks the turn=false child but not the turn=true one.
            canAccept = otherActions.Count(r => r.turn == turn) == 0;
        }
        return base.CheckSpecific(subjectGrid) && canAccept;
    }
}
