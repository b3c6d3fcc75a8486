/*
 * Declares a spawner feature that adds nothing to WorldFeatureSpawner.
 */
using UnityEngine;

public class WFBanditCamp : WorldFeatureSpawner
{

}
