/*
 * Declares a WFCityBuilding subtype whose only member is an empty constructor.
 */
using UnityEngine;

public class MaritimeGuild : WFCityBuilding {

    public MaritimeGuild()
    {
    }
}
