/*
 * Click handler that switches to the next city unless read-only.
 */
using UnityEngine;

public class CityGUINext : MonoBehaviour
{
	void OnClick()
	{
		if(CityGlobal.readOnly)return;
		CityGlobal.NextCity();
	}
}
