/*
 * Back button of the arena screen: hides the arena panel, drops both lords and every queued unit,
 * shows the main panel, and toggles a child "hover" sprite.
 */
using UnityEngine;

public class ArenaBackButton : MonoBehaviour {

    void OnClick () 
    {
        MainGUI.me.arenaPanel.Hide(false);
        ArenaPanel.sL1 = null;
        ArenaPanel.sL2 = null;

        ArenaPanel.unitsToCreate1.Clear();
        ArenaPanel.unitsToCreate2.Clear();
        MainGUI.me.mainPanel.Show();
    }

    void OnHover(bool isOver)
    {
        transform.FindChild("hover").GetComponent<UISprite>().enabled = isOver;
    }

    void OnEnable()
    {
        transform.FindChild("hover").GetComponent<UISprite>().enabled = false;
    }

}
