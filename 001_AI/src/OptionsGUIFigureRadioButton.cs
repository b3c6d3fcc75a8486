/*
 * One of two radio checkboxes for Settings.singleFigure. With single set, checked means true;
 * without it the mapping is inverted, so the two buttons always show opposite states.
 */
using UnityEngine;

public class OptionsGUIFigureRadioButton : MonoBehaviour {

    public bool single;


    void Awake()
    {
        GetComponent<UICheckbox>().isChecked = single ? Settings.singleFigure : !Settings.singleFigure;
    }

    void OnClick()
    {
        Settings.singleFigure = single ? GetComponent<UICheckbox>().isChecked : !GetComponent<UICheckbox>().isChecked;
    }
}
