/*
 * On click, hides the main panel and shows pbemPanel through the MainGUI.me singleton.
 */
using UnityEngine;

public class MainGUIPBEMButton : MonoBehaviour {

    void OnClick()
    {
        MainGUI.me.mainPanel.Hide ();
        MainGUI.me.pbemPanel.Show ();
    }
}
