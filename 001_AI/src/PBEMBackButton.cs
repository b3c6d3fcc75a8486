/*
 * Back button for the PBEM screens, with an optional hover sprite.
 */
using UnityEngine;

public class PBEMBackButton : MonoBehaviour
{
	/// <summary>
	/// When true, the button skips toggling its "hover" child sprite.
	/// </summary>
	public bool popupButton;

	public PBEMBackButton()
	{
	}

	private void OnClick()
	{
		// Outside the main menu the button only deactivates its own object; in the main menu it
		// closes the PBEM popups and panel and shows the main panel.
		if (!UnityPBEMClient.mainMenu)
		{
			base.gameObject.SetActive(false);
		}
		else
		{
			MainGUI.me.pbemErrorPopup.Hide();
			MainGUI.me.pbemLoginPopup.Hide();
			MainGUI.me.pbemRegisterPopup.Hide();
			MainGUI.me.pbemPanel.Hide(false);
			MainGUI.me.mainPanel.Show();
		}
	}

	private void OnEnable()
	{
		if (!this.popupButton)
		{
			// Needs a child named "hover" with a UISprite whenever popupButton is false.
			this.transform.FindChild("hover").GetComponent<UISprite>().enabled = false;
		}
	}

	private void OnHover(bool isOver)
	{
		if (!this.popupButton)
		{
			this.transform.FindChild("hover").GetComponent<UISprite>().enabled = isOver;
		}
	}
}
