/*
 * Shows a fixed "Next page" tooltip while hovered and clears it afterwards.
 */
using UnityEngine;

public class NextPage : MonoBehaviour {

	void OnClick(){
	}
	
	void OnTooltip (bool show) {
		if (show) {
			UITooltip.ShowText ("Next page");
		} else {
			UITooltip.ShowText (null);
		}
	}
}
