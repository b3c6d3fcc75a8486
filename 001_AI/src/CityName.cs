/*
 * Lets the player rename the shown city, starting with the current name in the input. Submitting
 * copies the input text to the city, the main panel label and the city HUD, then re-inits the HUD.
 * The label's collider is rebuilt after each change so it fits the new text.
 */
using UnityEngine;

public class CityName : MonoBehaviour {
	public CityUIInput cityNameInput;
    public string tempContainer;

	// Use this for initialization
	void Start () {
        cityNameInput.label.text = CityGlobal.showedCity.name;
        NGUITools.AddWidgetCollider(CityGUI.main.cityNameLabel.gameObject);
        tempContainer = CityGlobal.showedCity.name;
	}

    void OnSubmit()
    {
        tempContainer = UIInput.current.text;
        SetName();
    }

    void OnDoubleClick()
    {
        cityNameInput.selected = true;
    }

    public void SetName()
    {
        CityGlobal.showedCity.name = cityNameInput.text;
        CityGUI.main.cityNameLabel.text = cityNameInput.text;
        NGUITools.AddWidgetCollider(CityGUI.main.cityNameLabel.gameObject);
        CityGlobal.showedCity.cityHUD.name.text = cityNameInput.text;
        CityGlobal.showedCity.cityHUD.Init();
    }
}
