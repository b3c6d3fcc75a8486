/*
 * Tab button of a top menu. A click shows its panel, hides the visited panels of its sibling
 * buttons, and restyles the labels so that its own label gets the active font and scale and the
 * other sibling labels get the inactive ones. OnGoodClick stores this button in
 * topPanel.lastGoodClickButton, so the panel can apply the styling again after a relayout.
 */
using UnityEngine;
using System.Linq;

public class MainGUITopMenuButton : MonoBehaviour {

    public MainGUITopMenuPanel topPanel;
    public MainGUIGenericPanel panel;
	/// <summary>
	/// -1 uses this button's own "hover" child sprite. Any other value is an index into
	/// topPanel.hovers and must be within that array.
	/// </summary>
	public int customHoverIndex = -1;

    void OnHover(bool isOver)
    {
		if (customHoverIndex != -1)
		{
			topPanel.hovers [customHoverIndex].enabled = isOver;
		}
		else
		{
			transform.FindChild ("hover").GetComponent<UISprite> ().enabled = isOver;
		}
    }

    /// <summary>
    /// Turns the highlight off each time the button becomes enabled.
    /// </summary>
    void OnEnable()
    {
		if (customHoverIndex != -1)
		{
			topPanel.hovers [customHoverIndex].enabled = false;
		}
		else
		{
			transform.FindChild ("hover").GetComponent<UISprite> ().enabled = false;
		}
    }

    public void OnGoodClick()
    {
        var myLabel = GetComponent<UILabel>();

        if (myLabel != null)
        {
            myLabel.transform.localScale = topPanel.activeScale;
            myLabel.font = topPanel.activeFont;

            var others = transform.parent.GetComponentsInChildren<UILabel>().Where(l => l != myLabel);

            foreach (var label in others)
            {
                label.transform.localScale = topPanel.inactiveScale;
                label.font = topPanel.inactiveFont;
            }
        }

        topPanel.lastGoodClickButton = this;
    }

    virtual public void OnClick()
    {
        // A click on a button whose panel is already active does nothing.
        if (!panel.gameObject.activeSelf)
        {
            // Only siblings whose panels have been visited are hidden, with Hide(true). ToList is
            // needed because ForEach is defined on List.
            transform.parent.GetComponentsInChildren<MainGUITopMenuButton>().Where(o => o != this && o.panel.visited).ToList().ForEach(o => o.panel.Hide(true));

            panel.Show ();

            OnGoodClick ();
        }
    }
}
