/*
 * Closes the controls info panel and shows the battle escape menu again, the reverse of
 * ControlsButton.
 */
using UnityEngine;

public class ControlsBackButton : MonoBehaviour {
    public GameObject controlsInfoPanel;

    void OnClick()
    {
        controlsInfoPanel.SetActive(false);
        BattleGlobal.battleGUI.escMenuPanel.gameObject.SetActive(true);
    }
}
