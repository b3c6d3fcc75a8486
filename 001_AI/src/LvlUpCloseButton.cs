/*
 * Sets the level-up panel's pressed flag on click, but only after canBeClicked has been raised
 * again since the last enable.
 */
using UnityEngine;


public class LvlUpCloseButton : MonoBehaviour
{
	public bool canBeClicked;
	private void OnEnable()
	{
		canBeClicked = false;
	}
	private void OnClick()
	{
		if(!canBeClicked)
		{
			return;
		}
		
		WorldGUI.lvlUpPanel.pressed = true;
	}
}
