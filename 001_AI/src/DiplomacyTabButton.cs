/*
 * Tab header for the diplomacy window. A click shows its panel for the window's owner, hides the
 * listed panels, switches the listed textures on or off, and marks its own label active while
 * dimming the others. Hovering toggles a glow.
 */
using System.Collections.Generic;
using UnityEngine;

public class DiplomacyTabButton : MonoBehaviour
{
    public DiplomacyTabPanel panelToAtivate;
    public List<DiplomacyTabPanel> panelsToDeactivate = new List<DiplomacyTabPanel>();
    public List<UITexture> texturesToActivate = new List<UITexture>();
    public List<UITexture> texturesToDeactivate = new List<UITexture>();
    public Color activeColor = new Color(1f, 1f, 1f, 1f);
    public Color passiveColor = new Color(1f, 1f, 1f, 0.5f);
    public UILabel myLabel;
    public List<UILabel> otherLabels;
    public UISprite glow;

    public void OnClick()
    {
        foreach (var item in texturesToActivate)
            item.enabled = true;

        foreach (var item in texturesToDeactivate)
            item.enabled = false;

        // The new panel is shown before the others are hidden, and it receives
        // WorldGUI.diplomacy.owner as the lord.
        panelToAtivate.Show(WorldGUI.diplomacy.owner);

        foreach (var item in panelsToDeactivate)
            item.Hide();

        myLabel.color = activeColor;
        // The default passive colour is white at half opacity, against fully opaque white when
        // active.
        otherLabels.ForEach(a => a.color = passiveColor);
    }

    private void OnHover(bool isOver)
    {
        if (isOver)
            glow.enabled = true;
        else
            glow.enabled = false;
    }
}
