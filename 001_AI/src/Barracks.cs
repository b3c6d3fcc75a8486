/*
 * Adds no members beyond an empty constructor, so everything comes from WFCityBuilding.
 */
using UnityEngine;

public class Barracks : WFCityBuilding {

    public Barracks()
    {
    }

}
