/*
 * Closes the diplomacy window on click, unless an AI request still awaits an answer.
 */
using UnityEngine;

public class DiplomacyExitButton : MonoBehaviour 
{
    void OnClick()
    {
        if (WorldGUI.diplomacy.RequestMode) return;

        WorldGUI.diplomacy.CloseWindow();
    }
}
