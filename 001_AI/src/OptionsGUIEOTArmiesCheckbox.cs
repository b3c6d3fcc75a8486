/*
 * Mirrors Settings.eotArmiesEnabled. Awake loads it into the checkbox, and each click writes the
 * checkbox state back.
 */
using UnityEngine;

public class OptionsGUIEOTArmiesCheckbox : MonoBehaviour {

    void Awake()
    {
        GetComponent<UICheckbox>().isChecked = Settings.eotArmiesEnabled;
    }

    void OnClick()
    {
        Settings.eotArmiesEnabled = GetComponent<UICheckbox>().isChecked;
    }
}
