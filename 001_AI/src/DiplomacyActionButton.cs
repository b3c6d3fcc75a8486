/*
 * Base behaviour for a button in the diplomacy offers panel. Init binds it to its action grid and
 * to that side's subject grid. A click either toggles an expandable button or runs ExecuteAction,
 * then asks the offers panel to rebuild its request. Expanding spawns children through the
 * overridable CreateExpandedActions and collapsing destroys them, while CheckAction applies the
 * overridable CheckSpecific to drop failed children or grey out parents.
 */
using UnityEngine;
using System.Collections.Generic;

public class DiplomacyActionButton : MonoBehaviour 
{
    public bool expandable;
    public bool useExpandIcon;
    UISprite hover;
    UISprite expand;

    bool expanded;
    public bool Expanded
    {
        get { return expandable && expanded; }
    }
    List<DiplomacyActionButton> expandedActions;

    public UIGrid parentGrid;
    public UIGrid subjectGrid;
    public DiplomacyActionButton parent;

    public bool ASidedAction
    {
        get
        {
            // Only the offers panel's A-side action grid counts as A-side; any other grid is
            // treated as B-side.
            return parentGrid == WorldGUI.diplomacy.offers.aSideActions;
        }
    }

    public void Init()
    {
        expanded = false;
        hover = base.transform.FindChild("hover").GetComponent<UISprite>();
        hover.enabled = false;
        if (expandable && useExpandIcon)
        {
            expand = base.transform.FindChild("expand").GetComponent<UISprite>();
            expand.spriteName = "drop_down";
        }

        // Init needs the button already parented, because the side and the subject grid both come
        // from the parent transform.
        parentGrid = base.transform.parent.GetComponent<UIGrid>();
        if (parentGrid == WorldGUI.diplomacy.offers.aSideActions)
        {
            subjectGrid = WorldGUI.diplomacy.offers.aSideSubjects;
        }
        else
        {
            subjectGrid = WorldGUI.diplomacy.offers.bSideSubjects;
        }
    }

    void OnHover(bool isOver)
    {
        if (!expanded)
        {
            hover.enabled = isOver;
        }
    }
    
    void OnClick()
    {
        if (WorldGUI.diplomacy.RequestMode) return;

        if (expandable)
        {
            OnExpand(!expanded);
            // Opening one expandable button collapses any other expanded sibling in the same grid.
            foreach (Transform k in base.transform.parent)
            {
                if (k != base.transform)
                {
                    DiplomacyActionButton action = k.GetComponent<DiplomacyActionButton>();
                    if (action.expanded && action.expandable)
                    {
                        action.OnExpand(false);
                    }
                }
            }
        }
        else
        {
            ExecuteAction();
        }
        WorldGUI.diplomacy.offers.GetRequest();
    }

    public void OnExpand(bool isExpanded) 
    {
        expanded = isExpanded;
        hover.spriteName = expanded ? "active" : "hover";
        if (useExpandIcon)
        {
            expand.spriteName = expanded ? "drop_up" : "drop_down";
        }

        if (isExpanded)
        {
            // Children are named this prefixed name plus "0", so a grid sorted by name can keep
            // them next to their parent; collapsing strips the leading zeros again.
            gameObject.name = ("0" + gameObject.name);
            expandedActions = CreateExpandedActions(gameObject.name);

            // Children get Init only after CreateExpandedActions has checked and parented them,
            // and parent lets their ExecuteAction rebuild this list.
            expandedActions.ForEach(a => a.Init());
            expandedActions.ForEach(a => a.parent = this);
            parentGrid.Reposition();

            // With no children the button collapses again, since SetEnableAction finds Expanded
            // still true, and is then greyed out with its collider off.
            if (expandedActions.Count == 0)
                SetEnableAction(false);
        }
        else
        {
            foreach (DiplomacyActionButton it in expandedActions)
            {
                DestroyImmediate(it.gameObject);
            }
            gameObject.name = gameObject.name.TrimStart('0');
            parentGrid.Reposition();
        }
    }

    public void SetEnableAction(bool enabled)
    {
        if (Expanded)
            OnExpand(false);

        GetComponent<Collider>().enabled = enabled;
        base.transform.FindChild("label").GetComponent<UILabel>().color = enabled ? Color.white : Color.gray;
    }

    //overridable logic for creating new assets for the current action
    public virtual List<DiplomacyActionButton> CreateExpandedActions(string name)
    {
        return new List<DiplomacyActionButton>();
    }

    public bool CheckAction(UIGrid subjectGrid)
    {
        bool result = false;
        // A leaf checked against an empty subject grid passes without calling CheckSpecific, so
        // the eternal-war rule is skipped too.
        if (!expandable && subjectGrid.transform.childCount == 0)
        {
            return true;
        }

        result = CheckSpecific(subjectGrid);

        // A failed leaf destroys itself at once, which is how the CreateExpandedActions overrides
        // drop it; a failed expandable button is only disabled.
        if (!result && !expandable)
            DestroyImmediate(gameObject);

        if (expandable)
            SetEnableAction(result);

        return result;
    }

    //overridable logic to check whether the current action is allowed
    public virtual bool CheckSpecific(UIGrid subjectGrid)
    {
        return WorldGUI.diplomacy.offers.ASidedStats.CurrentState != AIRelationsState.ETERNAL_WAR;
    }

    //overridable logic to execute the action
    public virtual void ExecuteAction()
    {
        return;
    }
}
