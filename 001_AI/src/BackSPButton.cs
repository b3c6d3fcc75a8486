/*
 * Click handler that hides the save-game panel once the world is initialized.
 */
using UnityEngine;

public class BackSPButton : MonoBehaviour
{
	public UISprite hover;

	void OnClick()
	{
		if (WorldGlobal.isInitialized)
		{
			WorldGUI.me.saveGamePanel.Hide();
		}
	}
}
