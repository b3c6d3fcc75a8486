/*
 * Toggles an equipment panel beside the roster. Opening slides the roster and fades the panel in
 * over 0.2 s. Closing reverses both and hides the panel only once the fade ends.
 */
using UnityEngine;

public class InnPanelEQButton : MonoBehaviour {

	public Transform eqStartPos;
	public Transform eqEndPos;
	public GameObject roster;
	public UIPanel eqPanel;

	void OnClick() {
		if (!WorldGUI.armiesRoster.eqOn)
			OpenEQ();
		else
			CloseEQ();
	}

	public void OpenEQ() {
		WorldGUI.armiesRoster.eqOn = true;
		eqPanel.gameObject.SetActive (true);
		TweenTransform.Begin(roster, 0.2f, eqStartPos, eqEndPos);
		iTween.ValueTo(gameObject, iTween.Hash( "from", 0f, "to", 1f, "time", 0.2f, "onupdate", "OnAlphaUpdate"));
		eqPanel.GetComponent<ArmiesRosterEQPanel>().ShowUnitEQ(WorldGUI.armiesRoster.currentUnit);
	}

	/// <summary>
	/// Holds CloseEQ's argument until OnAlphaComplete runs, because the iTween callback takes no
	/// parameters.
	/// </summary>
	bool tmp;
	public void CloseEQ(bool deactivateButton = false) {
		tmp = deactivateButton;
		TweenTransform.Begin(roster, 0.2f, eqEndPos, eqStartPos);

		iTween.ValueTo(gameObject, iTween.Hash( "from", 1f, "to", 0f, "time", 0.2f, "onupdate", "OnAlphaUpdate", "oncomplete", "OnAlphaComplete", "onupdatetarget", gameObject) );
	}

	void OnAlphaUpdate(float v) {
		eqPanel.alpha = v;
	}

	void OnAlphaComplete() {
		eqPanel.gameObject.SetActive (false);
		if (tmp)
			gameObject.SetActive(false);
		// eqOn stays true until the fade finishes, so a click during the closing fade calls
		// CloseEQ again.
		WorldGUI.armiesRoster.eqOn = false;
	}
}
