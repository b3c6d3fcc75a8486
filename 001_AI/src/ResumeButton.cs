/*
 * Closes the escape menu, turns the battle mouse and keyboard input and the perspective camera
 * control back on, and shows the main panel and console again.
 */
using UnityEngine;

public class ResumeButton : MonoBehaviour {

	void OnClick(){
		BattleGlobal.battleGUI.escMenuPanel.gameObject.SetActive(false);
		
		BattleGlobal.ai.transform.GetComponent<BattleMouseInput>().enabled = true;
		BattleGlobal.ai.transform.GetComponent<BattleKeyboardInput>().enabled = true;
		CameraControl.perspectiveCamera.GetComponent<PerspectiveCamera>().enabled = true;

		BattleGlobal.battleGUI.mainPanel.gameObject.SetActive(true);
		BattleGlobal.battleGUI.consoleText.gameObject.SetActive(true);
	}
}
