/*
 * Button handler that calls Application.Quit when it receives its OnClick message.
 */
using UnityEngine;

public class BCMainQuitButton : MonoBehaviour {

	private void OnClick () {
		Application.Quit();
	}
}
