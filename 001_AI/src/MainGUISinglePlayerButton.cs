/*
 * On click, hides the main panel and shows singlePlayerPanel through the MainGUI.me singleton.
 */
using UnityEngine;

public class MainGUISinglePlayerButton : MonoBehaviour {

    void OnClick()
    {
        MainGUI.me.mainPanel.Hide ();
        MainGUI.me.singlePlayerPanel.Show ();
    }
}
