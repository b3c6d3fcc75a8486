/*
 * Binds a slider to the volume of the MasterAudio "UI Sounds" bus. Start loads the bus volume into
 * the slider, and each change writes it back. The label shows a whole percentage, so 0.5 formats
 * as 50 percent.
 */
using UnityEngine;

public class OptionsGUIAudioGUISlider : MonoBehaviour {
    public UILabel valueLavel;

    void Start()
    {
        GetComponent<UISlider> ().onValueChange += OnSliderChange;
		GetComponent<UISlider> ().sliderValue = MasterAudio.GrabBusByName ("UI Sounds").volume;
        valueLavel.text = GetComponent<UISlider>().sliderValue.ToString("P0");
    }

    void OnSliderChange (float v)
    {
		MasterAudio.SetBusVolumeByName ("UI Sounds", GetComponent<UISlider> ().sliderValue);
        valueLavel.text = GetComponent<UISlider> ().sliderValue.ToString ("P0");
    }
}
