/*
 * Centres the map on the row's city tile when clicked.
 */
using UnityEngine;

public class CLLocateButton : MonoBehaviour {

	public CLCityEntry entry;
	
	void OnClick()
	{
		WorldGlobal.mapControl.CenterAt(entry.city.tile,false);
	}
}
