/*
 * Unity component that only holds two sprite renderer references, Range and CityIcon.
 */
using UnityEngine;

public class SVCityRange : MonoBehaviour {

    public SpriteRenderer Range;
    public SpriteRenderer CityIcon;
}
