using UnityEngine;

/// <summary>
/// The end-of-turn button of the battle screen (also pressed by the end-turn key). A click ends
/// the player's turn once: clickOnce stays set until BattleTurnControl hands the turn back, or
/// refuses it, and clears it.
/// </summary>
public class BattleEOT : MonoBehaviour
{
	/// <summary>Set while an end of turn asked for by the button is under way.</summary>
	public static bool clickOnce;

	public void OnClick()
	{
		if (clickOnce)
			return;
		if (BattleGlobal.battleEnded)
			return;
		if (!BattleTurnControl.IsPlayerTurn)
			return;

		clickOnce = true;
		BattleGlobal.turnMenager.StartCoroutine(BattleGlobal.turnMenager.NextFaction());
	}
}
