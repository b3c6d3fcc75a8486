using UnityEngine;

/**
 * Custom button action (like Ok, Accept, Cancel)
 */
public class DispelActionButton : MonoBehaviour {

	/**
	 * Action
	 */
	public DispelWindowEnum action;

	/**
	 ********************** EVENTS **********************
	 */
	void OnClick()
	{
		// Same pattern as the animate dead button: the panel waits for the flag and then reads
		// lastAction.
		DispelPanel.clicked = true;
		DispelPanel.lastAction = action;
	}
}
