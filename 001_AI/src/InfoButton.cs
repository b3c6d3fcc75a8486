/*
 * Shows a fixed "Unit Panel" tooltip while hovered and clears it afterwards.
 */
using UnityEngine;

public class InfoButton : MonoBehaviour {

	void OnTooltip (bool show) {
		if (show) {
			UITooltip.ShowText ("Unit Panel");
		} else {
			UITooltip.ShowText (null);
		}
	}
}
