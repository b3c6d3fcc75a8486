/*
 * Closes the rename panel without applying a name, and does nothing when the screen is read-only.
 */
using UnityEngine;

public class CityCancelNameChange : MonoBehaviour {

	public UIPanel nameChangerPanel;

	void OnClick()
	{
		if (CityGlobal.readOnly)
			return;

		nameChangerPanel.enabled = false;
	}
}
