/*
 * Clicking clears BattleGlobal.deployMode, which ends the deploy phase.
 */
using UnityEngine;

public class EndDeployButton : MonoBehaviour {

	void OnClick () {
		BattleGlobal.deployMode = false;
	}
}
