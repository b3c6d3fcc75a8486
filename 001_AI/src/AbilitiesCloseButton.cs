/*
 * Clicking closes the abilities spellbook's casting panel through the shared battle GUI.
 */
using UnityEngine;
using OrbCreationExt;

public class AbilitiesCloseButton : MonoBehaviour
{
    public bool isCombat;
    void OnClick()
    {
        BattleGlobal.battleGUI.abilitiesSpellbook.CloseCastingPanel();
    }
}
