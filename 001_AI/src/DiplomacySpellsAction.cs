/*
 * Offers spells from the giving lord's strategic and tactical spellbooks whose ids also appear in
 * the receiver's potentialSpells, with ASidedAction choosing which lord gives. The expandable menu
 * button builds the list and creates one child for each spell that passes CheckAction. Each child
 * adds a SPELL subject to the subject grid and redoes the parent's expansion. CheckSpecific lets
 * the menu through while any id is shared, and refuses a child whose spell is already a subject.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DiplomacySpellsAction : DiplomacyActionButton
{
    /// <summary>
    /// Kept out of Unity serialization; it is assigned in code right after the component is added.
    /// </summary>
    [System.NonSerialized]
    public GeneralSpell spell;
    public override List<DiplomacyActionButton> CreateExpandedActions(string name)
    {
        List<DiplomacyActionButton> buttons = new List<DiplomacyActionButton>();
        WorldSorcererLord lord = ASidedAction ? WorldGUI.diplomacy.offers.ASidedLord : WorldGUI.diplomacy.offers.BSidedLord;
        WorldSorcererLord reciever = ASidedAction ? WorldGUI.diplomacy.offers.BSidedLord : WorldGUI.diplomacy.offers.ASidedLord;
        //Get all spells the source lord has, and the reciever does not
        List<int> toGive = lord.strategicSpellbook.Keys.ToList();
        toGive.AddRange(lord.tacticalSpellbook.Keys);
        // Ids are merged, deduplicated and kept only where the receiver's potentialSpells has the
        // same key.
        toGive = toGive.Distinct().ToList().Intersect(reciever.potentialSpells.Keys).ToList();
        List<GeneralSpell> toGiveSpells = (from kvp in lord.strategicSpellbook where toGive.Contains(kvp.Key) select kvp.Value as GeneralSpell).ToList();
        // Drops ids already covered by a strategic spell, so an id found in both books yields only
        // the strategic entry. Example: strategic {1,2}, tactical {2,3} and receiver keys {2,3,4}
        // make toGive {2,3}. The strategic book then gives spell 2, id 2 is removed, and the
        // tactical book adds spell 3.
        toGive.RemoveAll(idk => toGiveSpells.Any(spell => spell.id == idk));
        toGiveSpells.AddRange((from kvp in lord.tacticalSpellbook where toGive.Contains(kvp.Key) select kvp.Value).Cast<GeneralSpell>());
        foreach (GeneralSpell spell in toGiveSpells)
        {
            GameObject newAction = GameObject.Instantiate(WorldGUI.diplomacy.offers.actionTemplate) as GameObject;
            newAction.name = name + 0;
            DiplomacySpellsAction action = newAction.AddComponent<DiplomacySpellsAction>();
            action.spell = spell;
            if (action.CheckAction(subjectGrid))
            {
                buttons.Add(action);
                newAction.transform.parent = parentGrid.transform;
                newAction.transform.localPosition = Vector3.zero;
                newAction.transform.localScale = Vector3.one;
                newAction.transform.FindChild("label").GetComponent<UILabel>().text = Localization.Localize("dipSubSpell") + " " + Localization.Localize(spell.spellName);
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
        newSubject.type = AIDiplomacySubjectType.SPELL;
        if (parent != null)
        {
            parent.OnExpand(false);
            parent.OnExpand(true);
        }
        newSubject.transform.FindChild("label").GetComponent<UILabel>().text = Localization.Localize("dipSubSpell") + " " + Localization.Localize(spell.spellName);
    }
    public override bool CheckSpecific(UIGrid subjectGrid)
    {
        bool canAccept = false;
        List<DiplomacySpellsAction> otherActions = subjectGrid.GetComponentsInChildren<DiplomacySubjectButton>().Select(s => s.action).Where(a => a.GetType() == typeof(DiplomacySpellsAction)).Cast<DiplomacySpellsAction>().ToList();
        if (expandable)
        {
            WorldSorcererLord lord = ASidedAction ? WorldGUI.diplomacy.offers.ASidedLord : WorldGUI.diplomacy.offers.BSidedLord;
            WorldSorcererLord reciever = ASidedAction ? WorldGUI.diplomacy.offers.BSidedLord : WorldGUI.diplomacy.offers.ASidedLord;
            //Get all spells the source lord has, and the reciever does not
            List<int> toGive = lord.strategicSpellbook.Keys.ToList();
            toGive.AddRange(lord.tacticalSpellbook.Keys);
            // Only tests that some id is shared; unlike the child list, it does not look at spells
            // already in the grid.
            canAccept = toGive.Intersect(reciever.potentialSpells.Keys).Any();
        }
        else
        {
            // Children compare the spell object by reference.
            canAccept = otherActions.Count(r => r.spell == spell) == 0;
        }
        return base.CheckSpecific(subjectGrid) && canAccept;
    }
}
