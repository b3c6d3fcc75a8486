/*
 * Click handlers for the surveyor window. The arrows cycle the previewed race and then reset the
 * panel labels, one button opens the window when CheckWindows allows it, and one closes it.
 */
#define IG_GUI
using UnityEngine;

public class SurveyorArrow : MonoBehaviour
{
    public SurveyorPanel survPanel;
    public bool next;

    void OnClick()
    {
        if(next)
            survPanel.NextRace();
        else
            survPanel.PreviousRace();

        survPanel.ResetSurveyor();
    }
}

public class SurveyorOpen : MainGUIGenericButton
{
    public void OnClick()
    {
        if (CheckWindows(WorldGUI.surveyor.GetComponent<GenericGUIWindow>()))
        {
            WorldGUI.surveyor.GetComponent<GenericGUIWindow>().OpenWindow();
        }
    }
}

public class SurveyorClose : MonoBehaviour
{
    public GenericGUIWindow survPanel;

    void OnClick()
    {
        survPanel.CloseWindow();
    }
}
