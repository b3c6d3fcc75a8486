/*
 * A UISlider that also carries a GUIMagicSliderTypesEnum type value.
 */
using UnityEngine;

public class GUIMagicSlider : UISlider
{
    public GUIMagicSliderTypesEnum type;
}
