/*
 * Calls planesChooser.RefreshMaxOpps whenever a panel control starts, is clicked, or, for a popup
 * list, changes selection.
 */
using UnityEngine;

public class PCPanelRefresher : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance: after one enable triggers a refresh, later enables skip it until
    /// any instance is disabled and resets the flag.
    /// </summary>
    private static bool one = true;

    void OnEnable()
    {
        if (one)
        {
            MainGUI.me.planesChooser.RefreshMaxOpps();
            one = false;
        }
    }

    void OnDisable()
    {
        one = true;
    }

    void Start()
    {
        MainGUI.me.planesChooser.RefreshMaxOpps();
        if (this.GetComponent<UIPopupList>() != null)
        {
            this.GetComponent<UIPopupList>().onSelectionChange += this.OnSelection;
        }
    }

    /// <summary>
    /// Popup lists refresh through OnSelection instead, so clicks refresh only for other controls.
    /// </summary>
    void OnClick()
    {
        if (this.GetComponent<UIPopupList>() == null)
        {
            MainGUI.me.planesChooser.RefreshMaxOpps();
        }
    }

    void OnSelection(string s)
    {
        if (this.GetComponent<UIPopupList>() != null)
        {
            MainGUI.me.planesChooser.RefreshMaxOpps();
        }
    }
}
