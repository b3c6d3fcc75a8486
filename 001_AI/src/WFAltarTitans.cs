/*
 * Declares a world feature that adds nothing to WorldFeature.
 */
using UnityEngine;

public class WFAltarTitans : WorldFeature
{
   
}
