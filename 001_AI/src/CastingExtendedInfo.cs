/*
 * Opens the extended cast info for the parent SpellbookContent's spell, either in the battle
 * spellbook as a TacticalSpell or in the world magic panel; the click does nothing without that
 * parent component.
 */
using UnityEngine;

public class CastingExtendedInfo : MonoBehaviour
{
	public bool isCombat;
	public bool isAbility;
	
	
	void OnClick()
	{
		if (isCombat) {
			var spbk = transform.parent.GetComponent<SpellbookContent> ();
			if (spbk != null) {
				BattleGlobal.battleGUI.combatSpellbook.ShowCastSpellInfo (spbk.side, spbk.spell as TacticalSpell, isAbility);
			}
		} else {
			var spbk = transform.parent.GetComponent<SpellbookContent> ();
			if (spbk != null) {
				WorldGUI.magicPanelManager.ShowCastSpellInfo(spbk.side,spbk.spell);
			}
		}
	}
}
