/*
 * Swaps the main panel for the credits panel, whose OnEnable restarts the roll.
 */
using UnityEngine;

public class MainGUICreditsButton : MonoBehaviour {
    void OnClick()
    {
        MainGUI.me.mainPanel.Hide(true);
        MainGUI.me.creditsPanel.gameObject.SetActive(true);
    }
}
