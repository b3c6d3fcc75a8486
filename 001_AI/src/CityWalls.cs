/*
 * Declares a WFCityBuilding subtype with an empty constructor and an empty OnDestroy method.
 */
using UnityEngine;

public class CityWalls : WFCityBuilding {
    
    public CityWalls()
    {
    }

    void OnDestroy()
    {
    }
}
