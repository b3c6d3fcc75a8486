/*
 * Forwards clicks to BattleGUI.ButtonLogic while the component is enabled, and removes the
 * "Objective" button outside campaign battles.
 */
using JsonFx.Json;
using UnityEngine;

public class GenericButton : MonoBehaviour {

	public string spell;
	public string icon;
	public bool isCircle = true;
	
	// Use this for initialization
	void Start () {
		if (this.name == "Objective" && !BattleGlobal.isCampaignBattle){
			Destroy(this.gameObject);
		}
	}
	
	void OnClick () {
		if (enabled) BattleGlobal.battleGUI.ButtonLogic(this);
	}
}
