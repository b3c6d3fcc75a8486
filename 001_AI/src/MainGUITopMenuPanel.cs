/*
 * Container for a tabbed menu that holds the buttons, their panels, and the fonts and scales for
 * active and inactive labels. Show(panel) first calls a subclass hook: ShowHideForSec if the last
 * Hide was temporary, ShowFirstTime otherwise. It then activates the object, calls
 * ShowAfterSetActive, lays out the menu, and clicks the requested button. Hide(true) keeps the
 * panels' visited flags, while Hide(false) clears them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MainGUITopMenuPanel : MonoBehaviour {

    public Color activeButtonColor;
    public Color inactiveButtonColor;
    public UIFont activeFont;
    public UIFont inactiveFont;
    public Vector3 activeScale;
    public Vector3 inactiveScale;
    public Transform start;
    public Transform menuParent;
    public List<UILabel> toLocalize;
	public UISprite[] hovers;
	public MainGUITopMenuButton[] buttons;
	public MainGUIGenericPanel[] panels;
    public MainGUITopMenuButton lastGoodClickButton;
    private bool hideForSec;

    /// <summary>
    /// True when every panel with needToVisit set has been visited. An empty panels array also
    /// gives true.
    /// </summary>
    public bool AllPanelsVisited
    {
        get
        {
            return panels.Count (p => p.needToVisit && !p.visited) == 0;
        }
    }

	public void Show(int panel)
    {
        if (hideForSec)
        {
            ShowHideForSec ();
        }
        else
        {
            ShowFirstTime ();
        }

        // The flag is cleared only after it has chosen the hook, so the next Show is treated as a
        // first show unless Hide(true) runs again.
        hideForSec = false;

        gameObject.SetActive (true);

        ShowAfterSetActive ();

        RepositioneMenu ();

		// panel must be a valid index into buttons.
		buttons [panel].OnClick ();
    }

	public void Show()
    {
        Show (0);
    }

    public virtual void ShowHideForSec()
    {
    }

    public virtual void ShowFirstTime()
    {
    }

    public virtual void ShowAfterSetActive()
    {
    }

    public virtual void Hide(bool hideForSec)
    {
        foreach (var panel in panels)
        {
            if (panel.visited)
            {
                // Only visited panels are hidden; the others were never shown.
                panel.Hide(hideForSec);
            }

            if (!hideForSec)
            {
                panel.visited = false;
            }
        }

        this.hideForSec = hideForSec;

        gameObject.SetActive (false);
    }

    public void RepositioneMenu()
    {
        // The anchors are enabled in name order so the layout pass further down can position them.
        // Every toLocalize label is then set to activeScale before it is localized.
        menuParent.GetComponentsInChildren<UIAnchor> (true).OrderBy (a => a.name).ToList ().ForEach (a => a.enabled = true);
        toLocalize.ForEach (l => l.transform.localScale = activeScale);
		toLocalize.ForEach (l => l.Localize ());
	
        // The old collider on each label's parent is destroyed and a new one is added on the
        // label, sized to its relocalized text.
        toLocalize.ForEach (l => Destroy (l.transform.parent.GetComponent<Collider> ()));

		toLocalize.ForEach(l => NGUITools.AddWidgetCollider(l.gameObject));

		// Example: two labels 100 and 150 wide at scale 1 give a totalWidth of 361, and start
		// moves to x = -180.5, which centres the row.
		var totalWidth = toLocalize.Sum (l => l.relativeSize.x * l.transform.localScale.x) + (111f);
		
		start.transform.localPosition = new Vector3 (-(totalWidth / 2f), start.transform.localPosition.y, start.transform.localPosition.z);

        var anchors = menuParent.GetComponentsInChildren<UIAnchor> (true).ToList();

		// Anchors are updated once, in name order, and then disabled so they stop running every
		// frame.
		menuParent.GetComponentsInChildren<UIAnchor> (true).OrderBy (a => a.name).ToList ().ForEach (a => a.Update ());

        foreach (var anchor in anchors)
        {
            anchor.enabled = false;
        }

        if (lastGoodClickButton != null)
        {
            lastGoodClickButton.OnGoodClick ();
        }
    }
}
