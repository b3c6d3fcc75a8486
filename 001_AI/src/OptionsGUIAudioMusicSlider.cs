/*
 * Binds a slider to MasterAudio.PlaylistMasterVolume. Start loads the volume, each change writes
 * it back, and the label shows a whole percentage such as 40 percent for 0.4.
 */
using UnityEngine;

public class OptionsGUIAudioMusicSlider : MonoBehaviour {
    public UILabel valueLavel;

    void Start()
    {
        GetComponent<UISlider> ().onValueChange += OnSliderChange;
		GetComponent<UISlider> ().sliderValue = MasterAudio.PlaylistMasterVolume;
        valueLavel.text = GetComponent<UISlider>().sliderValue.ToString("P0");
    }

    void OnSliderChange (float v)
    {
		MasterAudio.PlaylistMasterVolume = GetComponent<UISlider> ().sliderValue;
        valueLavel.text = GetComponent<UISlider> ().sliderValue.ToString ("P0");
    }
}
