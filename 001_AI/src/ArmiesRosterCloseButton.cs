/*
 * Closes the world armies roster window when this button is clicked.
 */
using UnityEngine;

public class ArmiesRosterCloseButton: MonoBehaviour
{
	void OnClick() {
		WorldGUI.armiesRoster.CloseWindow();
	}
}
