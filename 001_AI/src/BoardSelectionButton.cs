/*
 * Lets the player pick the battle map: a click stores boardSceneName in
 * WorldCombatManager.battleMapName, marks the button selected, tells the BoardSelectionPanel two
 * levels up to move its frame and deselects the sibling buttons.
 */
using UnityEngine;

/// <summary>
/// Relies on the UIButton tweenTarget, which Start takes for image and list buttons alike; Select
/// tints it.
/// </summary>
[RequireComponent(typeof(UIButton))]
public class BoardSelectionButton : MonoBehaviour
{
    public string boardSceneName;
    GameObject tweenTarget;
    public bool listButton;

    public bool selected = false;
    public UITexture frame;
    // Use this for initialization
    void Start()
    {
        tweenTarget = transform.GetComponent<UIButton>().tweenTarget;
        // Image buttons start gray; list buttons instead show the scene name in their Label child.
        if (!listButton)
        {
            TweenColor.Begin(tweenTarget, 0.2f, Color.gray);
        }
        else
        {
            transform.FindChild("Label").GetComponent<UILabel>().text = boardSceneName;
        }
        // A button marked selected in advance sets the map on start, so a map is chosen even
        // without a click.
        if (selected)
        {
            WorldCombatManager.battleMapName = boardSceneName;
            Select(true);
        }
    }

    void OnClick()
    {
        WorldCombatManager.battleMapName = boardSceneName;
        Select(true);
        transform.parent.parent.GetComponent<BoardSelectionPanel>().Select(this);
        foreach (var button in transform.parent.GetComponentsInChildren<BoardSelectionButton>())
        {
            if (button != this)
            {
                button.Select(false);
            }
        }
    }

    public void Select(bool value)
    {
        selected = value;
        tweenTarget.GetComponent<UIWidget>().color = (selected) ? Color.white : Color.gray;
        // Selected buttons rest at 1.2 times size; on deselect, OnHover(false) brings the current
        // scale back to the new original.
        GetComponent<UIButtonScale>().ChangeOriginalScale(selected ? Vector3.one * 1.2f : Vector3.one * 1.0f);
        if (!selected)
        {
            GetComponent<UIButtonScale>().OnHover(false);
        }
    }

    void OnHover(bool isOver)
    {
        // Only unselected image buttons fade back to gray when the pointer leaves; selected ones
        // stay white.
        if (!listButton && !selected)
        {
            if (!isOver)
            {
                TweenColor.Begin(tweenTarget, 0.2f, Color.gray);
            }
        }
    }
}
