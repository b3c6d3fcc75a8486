/*
 * Resets the battle's spell-cast flag and ongoing effects, then loads the campaign scene, loads
 * the main menu, or closes the world map, depending on battle type.
 */
using UnityEngine;

public class ExitToMainMenuButton : MonoBehaviour {

	void OnClick () {
		BattleGlobal.spellCastThisTurn = false;
		BattleGlobal.currentOngoingEffects.Clear();
		
		if (BattleGlobal.isCampaignBattle){
			Application.LoadLevel("BattleCampaign");
		}else if (BattleGlobal.isCustomBattle){ 
			Application.LoadLevel("MainMenu");
		} else {
			WorldGlobal.CloseWorldMap(true);
		}
	}
}
