/*
 * One row of the spell binding list; a click makes it the world panel's selection, and gec is the
 * container that changes owner.
 */
using UnityEngine;

public class SpellBindingTemplate : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel chanceLabel;
    public UISprite spellIcon;
    public UISprite selected;
    public UIDragPanelContents dragContents;
    public GlobalEnchantmentContainer gec;

    void OnClick()
    {
        WorldGUI.spellbindingPanel.SelectSpell(this);
    }
}
