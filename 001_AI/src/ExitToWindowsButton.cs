/*
 * Clicking quits the application.
 */
using UnityEngine;

public class ExitToWindowsButton : MonoBehaviour {

	void OnClick () {
		Application.Quit();
	}
}
