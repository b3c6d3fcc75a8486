/*
 * Mirrors Settings.eotResearchEnabled. Awake loads it into the checkbox, and each click writes the
 * checkbox state back.
 */
using UnityEngine;

public class OptionsGUIEOTResearchCheckbox : MonoBehaviour {

    void Awake()
    {
        GetComponent<UICheckbox>().isChecked = Settings.eotResearchEnabled;
    }

    void OnClick()
    {
        Settings.eotResearchEnabled = GetComponent<UICheckbox>().isChecked;
    }
}
