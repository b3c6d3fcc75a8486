/*
 * Hero picker button: clicking an assigned hero other than the current one selects it in the
 * equipment panel.
 */
using UnityEngine;

public class ForgeHeroButton : MonoBehaviour {
    public WorldUnitData unit;
    public UISprite sprite;
    public UISprite glow;

    public void OnClick(){
        if (WorldGUI.equipmentPanel.currentHero == unit || unit == null) {
            return;
        }

        WorldGUI.equipmentPanel.SelectHero(this);
    }
}
