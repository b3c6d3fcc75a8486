/*
 * One row of a dispel list; a click selects it on the battle panel during a battle and on the
 * world panel otherwise.
 */
using UnityEngine;

public class DispelTemplate : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel chanceLabel;
    public UISprite spellIcon;
    public UISprite selected;
    public UIDragPanelContents dragContents;
    public GeneralSpell spell;
    /// <summary>
    /// The panels set only one of these two per row, and that choice picks the removal path.
    /// </summary>
    public TacticalSpell spellT;
    public StrategicSpell spellS;
    public int dispelChance;

    void OnClick()
    {
        if (BattleGlobal.isBattleNow)
            BattleGUI.me.dispelPanel.SelectSpell(this);
        else
            WorldGUI.dispelPanel.SelectSpell(this);
    }
}
