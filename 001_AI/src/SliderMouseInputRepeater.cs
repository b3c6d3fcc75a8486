/*
 * Forwards scroll wheel input to a slider found by the CListSlider tag, lowering its value by
 * delta times speed.
 */
using UnityEngine;

public class SliderMouseInputRepeater : MonoBehaviour 
{
	public float speed;
	
	public UISlider slider;
	
	void Awake () 
	{
		// An object with this tag must exist when Awake runs, because the slider is looked up only
		// once.
		slider = GameObject.FindGameObjectWithTag("CListSlider").GetComponent<UISlider>();
	}

	void OnScroll (float delta)
	{
		slider.sliderValue -= delta * speed;
	}
}
