/*
 * On click, request mode records a yes answer and closes the window. Otherwise it builds the
 * panel's offer, sends it through the sender's stats, resets the tab and shows the localized
 * answer state.
 */
using UnityEngine;

public class DiplomacyProceedButton: MonoBehaviour 
{
    void OnClick()
    {
        if (WorldGUI.diplomacy.RequestMode)
        {
            WorldGUI.diplomacy.clickedYes = true;
            WorldGUI.diplomacy.yesNoClicked = true;
            WorldGUI.diplomacy.CloseWindow();
        }
        else
        {
            AIDiplomacyRequest r = WorldGUI.diplomacy.offers.GetRequest();
            WorldGUI.diplomacy.offers.ASidedStats.SendRequest(r);
            WorldGUI.diplomacy.offers.ResetTab();
            WorldGUI.diplomacy.offers.infoLabel.text = Localization.Localize(r.answerState.ToString());
        }
    }
}
