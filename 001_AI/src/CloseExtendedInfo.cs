/*
 * Closes the spell info of the parent SpellbookSide, using the battle spellbook while a battle
 * runs and the world magic panel otherwise; both isResearch values take this same path.
 */
using UnityEngine;

public class CloseExtendedInfo : MonoBehaviour
{
	public bool isResearch = true;

	void OnClick()
	{
		if (isResearch) {
			if (BattleGlobal.isBattleNow) {
				BattleGUI.me.combatSpellbook.CloseSpellInfo (transform.parent.GetComponent<SpellbookSide> ());
			} else {
				WorldGUI.magicPanelManager.CloseSpellInfo (transform.parent.GetComponent<SpellbookSide> ());
			}
		} else {
			if (BattleGlobal.isBattleNow) {
				BattleGUI.me.combatSpellbook.CloseSpellInfo (transform.parent.GetComponent<SpellbookSide> ());
			} else {
				WorldGUI.magicPanelManager.CloseSpellInfo (transform.parent.GetComponent<SpellbookSide> ());
			}
		}
	}
}
