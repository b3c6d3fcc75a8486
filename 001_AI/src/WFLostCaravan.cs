/*
 * Declares a WorldFeature subtype that adds no members of its own.
 */
using UnityEngine;

public class WFLostCaravan : WorldFeature
{
}
