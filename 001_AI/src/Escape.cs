/*
 * Clicking starts the selected unit's escape as a coroutine on BattleGlobal.me.
 */
using UnityEngine;

public class Escape : MonoBehaviour {

	void OnClick () {
		BattleGlobal.me.StartCoroutine(BattleGlobal.unitsMenager.UnitEscape(BattleUnitsMenager.selectedUnit));
	}
}
