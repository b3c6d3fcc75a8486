/*
 * Clicking runs BattleGlobal.me.EndBattleNow as a coroutine hosted on this button.
 */
using UnityEngine;

public class EndBattleNowButton : MonoBehaviour {

	void OnClick () {
		StartCoroutine(BattleGlobal.me.EndBattleNow());
	}
}
