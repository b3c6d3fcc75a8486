using UnityEngine;

/**
 * Custom button action (like Ok, Accept, Cancel)
 */
public class AnimateDeadActionButton : MonoBehaviour
{
	/**
	 * Action
	 */
	public AnimateDeadWindowEnum action;

	/**
	 ********************** EVENTS **********************
	 */
	private void OnClick()
	{
		// Sets the flag before the action; the waiting coroutine polls only the flag and then
		// reads lastAction, and both are set in the same frame.
		AnimateDeadPanel.clicked = true;
		AnimateDeadPanel.lastAction = action;
	}
}
