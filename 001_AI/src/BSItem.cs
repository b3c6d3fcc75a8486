/*
 * Holds two labels, an icon and two sliders; it has no logic.
 */
using UnityEngine;

public class BSItem : MonoBehaviour
{
	public UILabel label0;

	public UILabel label1;

	public UISprite icon;

	public UISlider slider0;

	public UISlider slider1;
}
