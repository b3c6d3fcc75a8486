/*
 * On click, hides the main panel and shows the options panel through the MainGUI.me singleton.
 */
using UnityEngine;

public class MainGUIOptionsButton : MonoBehaviour {

    void OnClick()
    {
        MainGUI.me.mainPanel.Hide ();
        MainGUI.me.optionsGUIPanel.Show ();
    }
}
