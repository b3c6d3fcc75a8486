/*
 * Shows a fixed "Previous page" tooltip while hovered and clears it afterwards.
 */
using UnityEngine;

public class PrevPage : MonoBehaviour {

	void OnClick(){
	}
	
	void OnTooltip (bool show) {
		if (show) {
			UITooltip.ShowText ("Previous page");
		} else {
			UITooltip.ShowText (null);
		}
	}
}
