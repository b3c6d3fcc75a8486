/*
 * Offers the unequipped items of one diplomacy side as subjects of a deal. The expandable menu
 * button creates one child button per unequipped item of the lord chosen by ASidedAction.
 * Executing a child puts an ITEMS subject into the subject grid and redoes the parent's expansion.
 * CheckSpecific gates both kinds of button: the menu only while an unequipped item exists, and
 * each child only while no subject already names its item.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DiplomacyItemsAction : DiplomacyActionButton
{
    /// <summary>
    /// Item this child button offers; it is left unset on the expandable menu button, whose
    /// CheckSpecific branch does not read it.
    /// </summary>
    public Item item;
    public override List<DiplomacyActionButton> CreateExpandedActions(string name)
    {
        List<DiplomacyActionButton> buttons = new List<DiplomacyActionButton>();
        WorldSorcererLord reciever = ASidedAction ? WorldGUI.diplomacy.offers.ASidedLord : WorldGUI.diplomacy.offers.BSidedLord;
        IEnumerable<Item> items = from i in reciever.items where !i.IsEquiped select i;
        foreach (Item item in items)
        {
            GameObject newAction = GameObject.Instantiate(WorldGUI.diplomacy.offers.actionTemplate) as GameObject;
            newAction.name = name + 0;
            DiplomacyItemsAction action = newAction.AddComponent<DiplomacyItemsAction>();
            action.item = item;
            // Only buttons that pass CheckAction against the current subjects are parented to the
            // option grid, labelled and returned, so items already in the deal are not listed
            // again.
            if (action.CheckAction(subjectGrid))
            {
                buttons.Add(action);
                newAction.transform.parent = parentGrid.transform;
                newAction.transform.localPosition = Vector3.zero;
                newAction.transform.localScale = Vector3.one;
                newAction.transform.FindChild("label").GetComponent<UILabel>().text = Localization.Localize(item.itemName);
            }
        }
        return buttons;
    }
    public override void ExecuteAction()
    {
        DiplomacySubjectButton newSubject = GameObject.Instantiate(WorldGUI.diplomacy.offers.simpleTemplate) as DiplomacySubjectButton;
        newSubject.transform.parent = subjectGrid.transform;
        newSubject.transform.localPosition = Vector3.zero;
        newSubject.transform.localScale = Vector3.one;
        subjectGrid.Reposition();
        newSubject.action = this;
        newSubject.type = AIDiplomacySubjectType.ITEMS;
        if (parent != null)
        {
            parent.OnExpand(false);
            parent.OnExpand(true);
        }
        newSubject.transform.FindChild("label").GetComponent<UILabel>().text = Localization.Localize("dipSubItem") + " " + Localization.Localize(item.itemName);
    }
    public override bool CheckSpecific(UIGrid subjectGrid)
    {
        bool canAccept = false;
        List<DiplomacyItemsAction> otherActions = subjectGrid.GetComponentsInChildren<DiplomacySubjectButton>().Select(s => s.action).Where(a => a.GetType() == typeof(DiplomacyItemsAction)).Cast<DiplomacyItemsAction>().ToList();
        if (expandable)
        {
            WorldSorcererLord lord = ASidedAction ? WorldGUI.diplomacy.offers.ASidedLord : WorldGUI.diplomacy.offers.BSidedLord;
            canAccept = lord.items.Count(i => !i.IsEquiped) != 0;
        }
        else
        {
            // A child is refused once any subject in the grid holds a DiplomacyItemsAction (exact
            // type) for the same item, which blocks offering one item twice.
            canAccept = otherActions.Count(r => r.item == item) == 0;
        }
        return base.CheckSpecific(subjectGrid) && canAccept;
    }
}
