/*
 * Picks the spellbook tooltip: a banished text when the current faction is a banished sorcerer
 * lord, otherwise one of two keys chosen by tooltipDisabled.
 */
using UnityEngine;

public class SpellbookButton : MonoBehaviour {

	public bool tooltipDisabled;
	
	void OnTooltip (bool show) {
		if (show) {
			// BattleTurnControl.currentFaction must be set whenever the tooltip is shown.
			if(BattleTurnControl.currentFaction.IsSorcerer && (BattleTurnControl.currentFaction as WorldSorcererLord).banished){
				UITooltip.ShowText (Localization.instance.Get("spellbook_banished"));
			}else{
				if (!tooltipDisabled){ 
					UITooltip.ShowText (Localization.instance.Get("tooltipBattleMain3"));
				}else{
					UITooltip.ShowText (Localization.instance.Get("tooltipBattleMain3_1"));
				}
			}
		} else {
			UITooltip.ShowText (null);
		}
	}
}
