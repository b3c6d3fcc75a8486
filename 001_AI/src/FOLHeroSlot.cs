/*
 * One clickable hero entry in FountainOfLifePanel; clicks go to the panel's Select once setPanel
 * has run, and ToggleSelect shows or hides the marker.
 */
using UnityEngine;

public class FOLHeroSlot : MonoBehaviour {

    public UISprite heroIcon;
    public UISprite selectionMarker;
    public UILabel nameLabel;
    public UILabel lvlLabel;
    [HideInInspector]
    public int heroID;
    FountainOfLifePanel myPanel;

    void OnClick()
    {
        if (myPanel != null)
            myPanel.Select(this);
    }

    public void ToggleSelect(bool state)
    {
        selectionMarker.gameObject.SetActive(state);
    }

    public void setPanel(FountainOfLifePanel p)
    {
        myPanel = p;
    }

}
