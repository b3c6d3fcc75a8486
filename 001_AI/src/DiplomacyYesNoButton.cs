/*
 * Stores this button's yes or no answer, flags that an answer was given, then closes the diplomacy
 * window.
 */
using UnityEngine;
using Random = UnityEngine.Random;


public class DiplomacyYesNoButton : MonoBehaviour
{
    public bool yes;

    private void OnClick()
    {
        WorldGUI.diplomacy.clickedYes = yes;
        WorldGUI.diplomacy.yesNoClicked = true;
        WorldGUI.diplomacy.CloseWindow();
    }
}
