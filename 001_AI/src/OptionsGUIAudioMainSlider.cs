/*
 * Binds a slider to MasterAudio.MasterVolumeLevel. Start loads the level, each change writes it
 * back, and the label shows a whole percentage such as 75 percent for 0.75.
 */
using UnityEngine;

public class OptionsGUIAudioMainSlider : MonoBehaviour {
    public UILabel valueLavel;

    void Start()
    {
        GetComponent<UISlider> ().onValueChange += OnSliderChange;
		GetComponent<UISlider> ().sliderValue = MasterAudio.MasterVolumeLevel;
        valueLavel.text = GetComponent<UISlider>().sliderValue.ToString("P0");
    }

    void OnSliderChange (float v)
    {
		MasterAudio.MasterVolumeLevel = GetComponent<UISlider> ().sliderValue;
        valueLavel.text = GetComponent<UISlider> ().sliderValue.ToString ("P0");
    }
}
