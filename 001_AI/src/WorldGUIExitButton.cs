/*
 * Clicking this widget quits the application.
 */
using UnityEngine;

public class WorldGUIExitButton : MonoBehaviour {
	private void OnClick()
	{
		Application.Quit();
	}
}
