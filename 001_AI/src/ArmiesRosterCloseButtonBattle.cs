/*
 * In battle, hides the unit panel and reactivates the battle GUI's main panel.
 */
using UnityEngine;

public class ArmiesRosterCloseButtonBattle: MonoBehaviour
{
	void OnClick() {
		BattleGlobal.battleGUI.unitPanel.HidePanel();
        NGUITools.SetActive(BattleGlobal.battleGUI.mainPanel.gameObject, true);
	}
}
