/*
 * Two fountain features. The fountain of life lets a human sorcerer lord revive one dead hero:
 * InteractWith opens a selection panel, and SelectedHeroForResurrection handles the chosen hero ID
 * by creating the hero on the fountain tile and marking the fountain looted, which blocks later
 * use. The fountain of youth restores full hit points at each turn end to every non-UNHALLOWED
 * unit standing on it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WFFountainOfLife : WorldFeature {
	public override IEnumerator InteractWith(WorldArmyData army) {
		yield return WorldGlobal.me.StartCoroutine(base.InteractWith(army));
		if (guardians != null) {
			yield break;
		}

		if (Looted || !army.faction.IsSorcerer || !army.faction.isControledByPlayer) {
			yield break;
		}

		WorldSorcererLord sl = army.faction as WorldSorcererLord;
		if (sl.deadHeroesTemplatesIds.Count > 0) {
			WorldGUI.foLifePanel.PresentHeroes(this, sl, army);
		} else {
			WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(
				0, Vector2.one / 2f,
				"fi_WFFountainReviveHeroNoHero",
				"sw_OK", null, null, null));
		}
	}

	public void SelectedHeroForResurrection(WorldSorcererLord sLord, WorldArmyData sourceArmy, int heroID) {
		// An ID missing from the dead list is rejected with a message. If the army has left the
		// fountain's tile, nothing happens and no message is shown.
		if (!sLord.deadHeroesTemplatesIds.Contains(heroID)) {
			WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(
				0, Vector2.one / 2f,
				"fi_WFFountainReviveHeroMissingHero",
				"sw_OK", null, null, null));
			return;
		}
		if (sourceArmy.Tile.worldFeature != this) {
			return;
		}
		// Removing the ID after creation keeps that hero from being revived twice.
		Singleton<WorldArmyManager>.Me.CreateUnit(heroID, tile, sLord);
		sLord.deadHeroesTemplatesIds.Remove(heroID);
		WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(
			0, Vector2.one / 2f,
			"fi_WFFountainReviveHeroSuccess",
			"sw_OK", null, null, null));
		Looted = true;
		StatsAndAchievements.UnlockAchievement("RESURRECT_HERO");
	}

	public override void SpawnCustomReward() {
		SpecialFeatureReward rewardButton = WorldGUI.featureInfo.SpawnSpecialReward();
		rewardButton.text = Localization.Localize("fi_WFFountainReviveHeroReward");
	}
}

public class WFFountainOfYouth : WorldFeature {
	public override void OnTurnEnd() {
		base.OnTurnEnd();

		if (tile.army != null) {
			foreach (var u in tile.army.units) {
				if (u.stats.race != FactionRace.UNHALLOWED) {
					u.stats.hitPoints = u.stats.MaxHitPoints;
				}
			}
		}
	}

	public override void SpawnCustomReward() {
		SpecialFeatureReward rewardButton = WorldGUI.featureInfo.SpawnSpecialReward();
		rewardButton.text = Localization.Localize("fi_WFFountainOfYouthReward");
	}
}
