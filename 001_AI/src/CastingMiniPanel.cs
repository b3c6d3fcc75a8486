/*
 * Holds the casting mini panel's normal bar, infusion bar and infusion slider.
 */
using UnityEngine;

public class CastingMiniPanel : MonoBehaviour
{
	//bar
	public GameObject normal;
	public GameObject infuse;

	public UISlider infusionSlider;

}
