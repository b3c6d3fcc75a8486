/*
 * Confirms a city rename by hiding the rename panel and calling nameManager.SetName, unless the
 * screen is read-only.
 */
using UnityEngine;

public class CityAcceptNameChange : MonoBehaviour {

	public UIPanel nameChangerPanel;
	public CityName nameManager;
	
	void OnClick()
	{
		if (CityGlobal.readOnly)
			return;

		nameChangerPanel.enabled = false;
		nameManager.SetName();
	}

}
