/*
 * Diplomacy offer for gold, either a one-off sum or a per-turn payment. `turn` tells the two
 * apart. Expanding creates one sub-action of each kind. `ExecuteAction` adds an input subject to
 * the offer grid. `CheckSpecific` allows at most one subject of each kind.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DiplomacyGoldAction : DiplomacyActionButton
{
    public bool turn;



    public override List<DiplomacyActionButton> CreateExpandedActions(string name)
    {
        List<DiplomacyActionButton> ret = new List<DiplomacyActionButton>();


        // The first sub-action is the one-off sum, with `turn` left false.
        GameObject subj = Instantiate(WorldGUI.diplomacy.offers.actionTemplate);
        subj.name = name + 0;
        subj.AddComponent<DiplomacyGoldAction>();

        if (subj.GetComponent<DiplomacyGoldAction>().CheckAction(subjectGrid))
        {
            ret.Add(subj.GetComponent<DiplomacyGoldAction>());
            subj.transform.parent = parentGrid.transform;
            subj.transform.localPosition = Vector3.zero;
            subj.transform.localScale = Vector3.one;

            subj.transform.FindChild("label").GetComponent<UILabel>().text = Localization.Localize("dipSubGoldQ");
        }

        subj = Instantiate(WorldGUI.diplomacy.offers.actionTemplate);
        subj.name = name + 1;
        subj.AddComponent<DiplomacyGoldAction>();
        // `turn` must be set before `CheckAction`, because `CheckSpecific` compares it against
        // existing subjects.
        subj.GetComponent<DiplomacyGoldAction>().turn = true;
        if (subj.GetComponent<DiplomacyGoldAction>().CheckAction(subjectGrid))
        {
            ret.Add(subj.GetComponent<DiplomacyGoldAction>());
            subj.transform.parent = parentGrid.transform;
            subj.transform.localPosition = Vector3.zero;
            subj.transform.localScale = Vector3.one;

            subj.transform.FindChild("label").GetComponent<UILabel>().text = Localization.Localize("dipSubGoldT");
        }
        return ret;
    }

    public override void ExecuteAction()
    {
        // Per-turn offers use the template with a second input.
        DiplomacySubjectButton button = (DiplomacySubjectButton)Instantiate(turn ? WorldGUI.diplomacy.offers.goldTurnTemplate : WorldGUI.diplomacy.offers.goldTemplate);
        button.transform.parent = subjectGrid.transform;
        button.transform.localPosition = Vector3.zero;
        button.transform.localScale = Vector3.one;
        subjectGrid.Reposition();

        button.action = this;
        button.type = AIDiplomacySubjectType.MAIN_RESOURCE;

        // Records which lord the gold comes from, using the same side rule as the cities action.
        button.lord = ASidedAction ? WorldGUI.diplomacy.offers.ASidedLord : WorldGUI.diplomacy.offers.BSidedLord;

        // The amount starts at "0". For per-turn gold, the second input starts at "1".
        button.transform.FindChild("Input0").FindChild("Label").GetComponent<UILabel>().text = "0";
        if (turn)
        {
            button.transform.FindChild("Input1").FindChild("Label").GetComponent<UILabel>().text = "1";
        }

        if (parent != null)
        {
            parent.OnExpand(false);
            parent.OnExpand(true);
        }
    }

    public override bool CheckSpecific(UIGrid subjectGrid)
    {
        bool check = false;


        List<DiplomacyGoldAction> actions = subjectGrid.GetComponentsInChildren<DiplomacySubjectButton>()
                .Select(s => s.action).Where(a => a.GetType() == typeof(DiplomacyGoldAction)).Cast<DiplomacyGoldAction>().ToList();

        // The expandable button stays valid until both kinds are in the grid. A single kind is
        // valid only if no gold subject with the same `turn` value exists.
        if (expandable)
        {
            check = actions.Count < 2;
        }
        else
        {
            check = actions.Where(a => a.turn == turn).Count() == 0;
        }

        return base.CheckSpecific(subjectGrid) && check;
    }
}
