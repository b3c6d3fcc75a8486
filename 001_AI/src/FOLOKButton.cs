/*
 * Confirms the fountain panel's hero choice; setPanel must run before a click.
 */
using UnityEngine;

public class FOLOKButton : MonoBehaviour {

    FountainOfLifePanel myPanel;

    public void setPanel(FountainOfLifePanel p)
    {
        myPanel = p;
    }

    void OnClick()
    {
        myPanel.SelectionAccepted();
    }


}
