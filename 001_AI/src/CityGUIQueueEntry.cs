/*
 * List row that holds one entry of the city's build queue.
 */
using UnityEngine;

public class CityGUIQueueEntry : CityGUIListEntry {
	public WFCityBuildQueueEntry qentry;
}
