/*
 * Centers the map on the tile of the current event's first affected city.
 */
using UnityEngine;

public class EventLocalizeButton : MonoBehaviour 
{
	

    private void OnClick()
    {
        WorldGlobal.mapControl.CenterAt(WorldGlobal.eventManager.currentEvent.affectedCities[0].tile);
       


    }

}
