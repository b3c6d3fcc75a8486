/*
 * World feature that relies entirely on WorldFeature.
 */
using UnityEngine;

public class WFShipwreck : WorldFeature
{
}
