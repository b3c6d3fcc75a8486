/*
 * Closes the linked window when this object is clicked.
 */
using UnityEngine;

public class GenericCloseButton : MonoBehaviour {
	public GenericGUIWindow window;
	
	void OnClick()
	{
		window.CloseWindow();
	}
}
