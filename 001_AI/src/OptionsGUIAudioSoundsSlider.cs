/*
 * Binds a slider to the game-sound volume. Start reads only the "Ch Sounds" bus, while each change
 * writes the same value to both "Ch Sounds" and "Ambients". The starting position therefore
 * reflects only "Ch Sounds", and the label shows a whole percentage.
 */
using UnityEngine;

public class OptionsGUIAudioSoundsSlider : MonoBehaviour {
    public UILabel valueLavel;

    void Start()
    {
        GetComponent<UISlider> ().onValueChange += OnSliderChange;
		GetComponent<UISlider> ().sliderValue = MasterAudio.GrabBusByName ("Ch Sounds").volume;
        valueLavel.text = GetComponent<UISlider>().sliderValue.ToString("P0");
    }

    void OnSliderChange (float v)
    {
		MasterAudio.SetBusVolumeByName ("Ch Sounds", GetComponent<UISlider> ().sliderValue);
		MasterAudio.SetBusVolumeByName ("Ambients", GetComponent<UISlider> ().sliderValue);
        valueLavel.text = GetComponent<UISlider> ().sliderValue.ToString ("P0");
    }
}
