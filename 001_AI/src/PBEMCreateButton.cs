/*
 * Opens the hot-seat setup in PBEM mode from the PBEM panel.
 */
using UnityEngine;

public class PBEMCreateButton : MonoBehaviour
{
	public PBEMCreateButton()
	{
	}

	private void OnClick()
	{
		MainGUI.me.pbemPanel.Hide(true);
		// The static flags are set before Show, so they are already in place when the hot-seat
		// panel opens.
		HotSeatPanel.pbem = true;
		HotSeatPanel.pbemAddAvatarOnly = false;
		MainGUI.me.hotSeatPanel.Show();
	}
}
