/*
 * Closes the shared city list window when clicked.
 */
using UnityEngine;

public class CLClosePanel : MonoBehaviour {

	void OnClick()
	{
		WorldGUI.citiesList.CloseWindow();
	}
	
}
