/*
 * Clicking casts through the battle GUI's overload manager.
 */
using UnityEngine;

public class TacticalOverloadCast : MonoBehaviour {

	void OnClick(){
		BattleGlobal.battleGUI.overloadManager.Cast();
	}
}
