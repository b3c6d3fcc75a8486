/*
 * Click handler that closes the shared resource info window.
 */
using UnityEngine;

public class ResInfoCloseButton : MonoBehaviour
{
	void OnClick()
	{
		WorldGUI.resInfo.CloseWindow();
	}
}
