/*
 * Lets the player remove one of their own global enchantments by clicking it outside battle, after
 * a yes/no confirmation. On yes, the enchantment is removed and both the faction's enchantment
 * list and the armies roster are refreshed.
 */
using System.Collections;
using UnityEngine;

public class DispelOwnUnitEnchantment : MonoBehaviour {

	public GlobalEnchantmentContainer gec;

	void OnClick()
	{
		if (!BattleGlobal.isBattleNow)
		{
			if (gec.owner == WorldGlobal.currentPlayerFaction && gec.spell.id <= 9000)
			{
				StartCoroutine(Dispeler());
			}
		}
	}

	IEnumerator Dispeler()
	{
		yield return StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(0, Vector2.one / 2,"dispelConfirm", null, "sw_YES", "sw_NO"));
		if (SimpleWindowsSpawner.lastAction == SimpleWindowAction.YES)
		{
			gec.Remove();
			(WorldTurnManager.currentFaction as WorldSorcererLord).RefreshGEs();
			WorldGUI.armiesRoster.Show(WorldGUI.armiesRoster.currentUnit.stats.IsHero ? 1 : 0);
		}
	}
}
