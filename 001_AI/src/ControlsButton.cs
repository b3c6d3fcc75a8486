/*
 * Opens the controls info panel in place of the battle escape menu, which stays hidden meanwhile.
 */
using UnityEngine;

public class ControlsButton : MonoBehaviour {
    public GameObject controlsInfoPanel;

    void OnClick()
    {
        controlsInfoPanel.SetActive(true);
        BattleGlobal.battleGUI.escMenuPanel.gameObject.SetActive(false);
    }
}
