/*
 * Declares a WFCityBuilding subtype whose only member is an empty constructor.
 */
using UnityEngine;

public class BlightMonolith : WFCityBuilding {

    public BlightMonolith()
    {
    }
}
