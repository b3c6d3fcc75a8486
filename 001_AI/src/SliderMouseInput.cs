/*
 * The scroll wheel changes the slider value by minus delta times speed, so delta 0.2 with speed
 * 0.5 lowers it by 0.1.
 */
using UnityEngine;

public class SliderMouseInput : MonoBehaviour 
{
	public float speed;

	void OnScroll (float delta)
	{
		GetComponent<UISlider>().sliderValue -= delta * speed;
	}
}
