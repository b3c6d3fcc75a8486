/*
 * A gateway feature moves a visiting army to its linked feature's tile after a successful base
 * interaction. It asks a human player to confirm, refuses while blocked, and first fights a
 * hostile army on the exit tile. If the exit holds an army of the same faction, it calls Transfer
 * directly. WFGatewayToTheHells adds nothing to WorldFeatureSpawner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WFGateway : WorldFeature {
	public bool blocked = false;

	public override IEnumerator InteractWith(WorldArmyData army) {
		yield return WorldGlobal.me.StartCoroutine(base.InteractWith(army));
		if (lastAction == FeatureLastAction.NotEnoughMP ||
		    lastAction == FeatureLastAction.ERROR || guardians != null) {
			yield break;
		}

		// The move needs a free exit tile. A blocked gateway refuses travel in every case.
		if (connectedWorldFeature.tile.army == null || blocked) {
			if (!blocked) {
				if (army.faction.isControledByPlayer) {
					yield return WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(
						0, Vector2.one / 2f,
						"fi_GatewayTravelConfirm",
						null, "sw_YES", "sw_NO", null,
						Localization.Localize(connectedWorldFeature.tile.plane.type.ToString())));
					// Choosing No cancels the move. AI armies never see the prompt.
					if (SimpleWindowsSpawner.lastAction == SimpleWindowAction.NO) {
						yield break;
					}
				}
			} else {
				if (army.faction.isControledByPlayer) {
					yield return WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(
						0, Vector2.one / 2f, "gateway_blocked",
						"sw_OK", null, null, null));
				}
				yield break;
			}
			Singleton<WorldArmyManager>.Me.Transfer(army, army.faction, connectedWorldFeature.tile);
			if (army.faction.isControledByPlayer) {
				WorldGlobal.mapControl.CenterAt(connectedWorldFeature.tile);
				// For human players the map is centred on the exit, followed by a half-second
				// pause.
				yield return new WaitForSeconds(0.5f);
			}
		} else if (connectedWorldFeature.tile.army.faction != army.faction) {
			yield return WorldGlobal.me.StartCoroutine(Singleton<WorldCombatManager>.Me.AttackArmy(army, connectedWorldFeature.tile.army, false));
			// The transfer runs only if this tile still holds an army and the exit tile is empty
			// after the fight.
			if (tile.army != null && connectedWorldFeature.tile.army == null) {
				Singleton<WorldArmyManager>.Me.Transfer(army, army.faction, connectedWorldFeature.tile);
				if (army.faction.isControledByPlayer) {
					WorldGlobal.mapControl.CenterAt(connectedWorldFeature.tile);
					yield return new WaitForSeconds(0.5f);
				}
			}
		} else {
			Singleton<WorldArmyManager>.Me.Transfer(army, army.faction, connectedWorldFeature.tile);
		}
	}

	public override void SpawnCustomReward() {
		SpecialFeatureReward rewardButton = WorldGUI.featureInfo.SpawnSpecialReward();
		rewardButton.text = Localization.Localize("fi_WFGatewayReward");
	}
}

public class WFGatewayToTheHells : WorldFeatureSpawner {}
