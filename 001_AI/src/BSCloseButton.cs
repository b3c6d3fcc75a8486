/*
 * Clicking this closes the battle summary window.
 */
using UnityEngine;

public class BSCloseButton : MonoBehaviour
{
	private void OnClick()
	{
		WorldGUI.battleSummary.CloseWindow();
	}
}
