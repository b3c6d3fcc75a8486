/*
 * The checkbox is checked when the game is not fullscreen, and each click sets fullscreen to the
 * opposite of the checkbox state.
 */
using UnityEngine;

public class OptionsGUIWindowedCheckbox : MonoBehaviour {

    void Awake()
    {
        GetComponent<UICheckbox>().isChecked = !Screen.fullScreen;
    }

    void OnClick()
    {
        Screen.fullScreen = !GetComponent<UICheckbox>().isChecked;
    }
}
