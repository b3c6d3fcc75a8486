/*
 * Binds a slider to Settings.animsSpeed. Start subscribes to changes, places the slider with
 * GetNormalizedValue and shows the value with one decimal. Each change reads ModifiedValue, stores
 * it, and copies it into twelve animSpeedsMod entries and into the fly, move and projectile
 * translate-speed modifiers of UnitSpeedInfo.
 */
using UnityEngine;

public class OptionsGUIAnimsSpeedSlider : MonoBehaviour {
	public UILabel valueLavel;
	
	void Start()
	{
		GetComponent<UISlider> ().onValueChange += OnSliderChange;
		GetComponent<UISlider> ().sliderValue = GetComponent<UISlider>().GetNormalizedValue (Settings.animsSpeed);
		valueLavel.text = Settings.animsSpeed.ToString ("F1");
	}
	
	void OnSliderChange (float v)
	{
		Settings.animsSpeed = GetComponent<UISlider>().ModifiedValue;
		valueLavel.text = Settings.animsSpeed.ToString ("F1");
		// Indices 0, 10 and 13 of animSpeedsMod are not written here.
		UnitSpeedInfo.animSpeedsMod[1] = Settings.animsSpeed;
		UnitSpeedInfo.animSpeedsMod[2] = Settings.animsSpeed;
		UnitSpeedInfo.animSpeedsMod[6] = Settings.animsSpeed;
		UnitSpeedInfo.animSpeedsMod[3] = Settings.animsSpeed;
		UnitSpeedInfo.animSpeedsMod[4] = Settings.animsSpeed;
		UnitSpeedInfo.animSpeedsMod[5] = Settings.animsSpeed;
		UnitSpeedInfo.animSpeedsMod[14] = Settings.animsSpeed;
		UnitSpeedInfo.animSpeedsMod[7] = Settings.animsSpeed;
		UnitSpeedInfo.animSpeedsMod[9] = Settings.animsSpeed;
		UnitSpeedInfo.animSpeedsMod[8] = Settings.animsSpeed;
		UnitSpeedInfo.animSpeedsMod[11] = Settings.animsSpeed;
		UnitSpeedInfo.animSpeedsMod[12] = Settings.animsSpeed;
		
		UnitSpeedInfo.flyTranslateSpeedMod = Settings.animsSpeed;
		UnitSpeedInfo.moveTranslateSpeedMod = Settings.animsSpeed;
		UnitSpeedInfo.projectileTranslateSpeedMod = Settings.animsSpeed;
	}
}
