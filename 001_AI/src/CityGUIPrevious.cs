/*
 * Click handler that switches to the previous city unless read-only.
 */
using UnityEngine;

public class CityGUIPrevious : MonoBehaviour
{
	void OnClick()
	{
		if(CityGlobal.readOnly)return;
		CityGlobal.PreviousCity();
	}
}
