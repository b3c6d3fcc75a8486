/*
 * Mirrors Settings.eotCitiesEnabled. Awake loads it into the checkbox, and each click writes the
 * checkbox state back.
 */
using UnityEngine;

public class OptionsGUIEOTCitiesCheckbox : MonoBehaviour {

    void Awake()
    {
        GetComponent<UICheckbox>().isChecked = Settings.eotCitiesEnabled;
    }

    void OnClick()
    {
        Settings.eotCitiesEnabled = GetComponent<UICheckbox>().isChecked;
    }
}
