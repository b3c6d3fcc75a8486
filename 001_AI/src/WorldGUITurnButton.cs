/*
 * On click, only during a player-controlled faction's turn, hides the spell reminder and starts
 * the next-faction coroutine on WorldGlobal.me.
 */
using UnityEngine;
using System.Collections;


public class WorldGUITurnButton : MonoBehaviour {

	IEnumerator OnClick() {
	    if (WorldTurnManager.currentFaction.isControledByPlayer)
	    {
			NGUITools.SetActive(WorldGlobal.gui.spellReminderPanel.gameObject, false);
		    WorldGlobal.me.StartCoroutine(WorldGlobal.turnMenager.NextFaction(false));
		}
		yield break;
	}
}
