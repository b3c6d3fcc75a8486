/*
 * An offer button that proposes a new relations state between the two lords. Its expandable form
 * lists the states reachable from the current one. Each resulting leaf, when clicked, adds linked
 * STATE_CHANGE subjects to both sides' subject grids. Only one state change may be offered per
 * subject grid.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class DiplomacyStateAction : DiplomacyActionButton
{
    public AIRelationsState state;

    public override List<DiplomacyActionButton> CreateExpandedActions(string name)
    {
        List<DiplomacyActionButton> actions = new List<DiplomacyActionButton>();
        
        WorldSorcererLord sender = ASidedAction ? WorldGUI.diplomacy.offers.ASidedLord : WorldGUI.diplomacy.offers.BSidedLord;
        WorldSorcererLord receiver = ASidedAction ? WorldGUI.diplomacy.offers.BSidedLord : WorldGUI.diplomacy.offers.ASidedLord;

        List<AIRelationsState> checkStates = new List<AIRelationsState>();

        // Candidates depend on the sender's stats for the receiver: at war it may offer truce or
        // peace, in truce only peace, otherwise a non-aggression pact, a defense alliance or an
        // alliance.
        if (sender.AIStats.diplomacyStats[receiver].AtWar)
        {
            checkStates.Add(AIRelationsState.TRUCE);
            checkStates.Add(AIRelationsState.PEACE);
        }
        else if (sender.AIStats.diplomacyStats[receiver].CurrentState == AIRelationsState.TRUCE)
        {
            checkStates.Add(AIRelationsState.PEACE);
        }
        else
        {
            checkStates.Add(AIRelationsState.NONAGGRESION_PACT);
            checkStates.Add(AIRelationsState.DEFENSE_ALLIANCE);
            checkStates.Add(AIRelationsState.ALLIANCE);
        }

        // The current state is dropped; for example, from DEFENSE_ALLIANCE only NONAGGRESION_PACT
        // and ALLIANCE remain.
        checkStates.Remove(sender.AIStats.diplomacyStats[receiver].CurrentState);
        
        foreach (AIRelationsState iter in checkStates)
        {
            GameObject newAction = (GameObject)Object.Instantiate(WorldGUI.diplomacy.offers.actionTemplate);
            newAction.name = (name + "0");
            
            // AddComponent leaves the new button non-expandable, and it is checked before Init
            // against this parent's subjectGrid.
            DiplomacyStateAction currAction = newAction.AddComponent<DiplomacyStateAction>();
            
            currAction.state = iter;

            if (currAction.CheckAction(subjectGrid))
            {
                actions.Add(currAction);
                newAction.transform.parent = parentGrid.transform;
                newAction.transform.localPosition = Vector3.zero;
                newAction.transform.localScale = Vector3.one;
                newAction.transform.FindChild("label").GetComponent<UILabel>().text = Localization.Localize(currAction.state.ToString());
            }
        }

        return actions;
    }

    public override bool CheckSpecific(UIGrid subjectGrid)
    {
        bool check = false;

        // Only subjects whose action is exactly DiplomacyStateAction count, since the GetType
        // comparison does not match subclasses.
        List<DiplomacyStateAction> subjects = subjectGrid.GetComponentsInChildren<DiplomacySubjectButton>()
            .Select(s => s.action)
            .Where(a => a.GetType() == typeof(DiplomacyStateAction))
            .Cast<DiplomacyStateAction>()
            .ToList();

        if (expandable)
        {
            check = true;
        }
        else
        {
            // A leaf passes only when the grid holds no state change yet.
            check = subjects.Count == 0;
        }

        return base.CheckSpecific(subjectGrid) && check;
    }

    public override void ExecuteAction()
    {
        // The state change belongs to both lords, so one subject goes to each side's grid
        // whichever side this button is on, and the two subjects are linked through connected.
        DiplomacySubjectButton s1 = (DiplomacySubjectButton)Object.Instantiate(WorldGUI.diplomacy.offers.simpleTemplate);
        s1.transform.parent = WorldGUI.diplomacy.offers.aSideSubjects.transform;
        s1.transform.localPosition = Vector3.zero;
        s1.transform.localScale = Vector3.one;
        WorldGUI.diplomacy.offers.aSideSubjects.Reposition();
        s1.action = this;
        s1.type = AIDiplomacySubjectType.STATE_CHANGE;
        // Rebuilding the parent's list rechecks its options against the updated grids.
        if (parent != null)
        {
            parent.OnExpand(false);
            parent.OnExpand(true);
        }
        s1.transform.FindChild("label").GetComponent<UILabel>().text = Localization.Localize("dipSubState") + " " + Localization.Localize(state.ToString());

        DiplomacySubjectButton s2 = (DiplomacySubjectButton)Object.Instantiate(WorldGUI.diplomacy.offers.simpleTemplate);
        s2.transform.parent = WorldGUI.diplomacy.offers.bSideSubjects.transform;
        s2.transform.localPosition = Vector3.zero;
        s2.transform.localScale = Vector3.one;
        WorldGUI.diplomacy.offers.bSideSubjects.Reposition();
        s2.action = this;
        s2.type = AIDiplomacySubjectType.STATE_CHANGE;
        // After this second re-expansion both grids hold a state subject, so every candidate fails
        // against the parent's subjectGrid and the parent ends up collapsed and disabled.
        if (parent != null)
        {
            parent.OnExpand(false);
            parent.OnExpand(true);
        }
        s2.transform.FindChild("label").GetComponent<UILabel>().text = Localization.Localize("dipSubState") + " " + Localization.Localize(state.ToString());

        s1.connected = s2;
        s2.connected = s1;
    }
}
