/*
 * Declares several world feature kinds with no behaviour of their own, and the druid henge. When a
 * sorcerer lord's army visits the henge successfully, it grants one random listed discipline the
 * lord lacks, tells a human player which one, then removes itself from the map even if nothing was
 * left to grant.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class WFDarkHenge : WorldFeature {}

public class WFDen : WorldFeature {}

public class WFDragonsLair : WorldFeature {}

public class WFDruidHenge : WorldFeature {
	public List<DisciplineEnum> randomDisciplines = null;

	public override IEnumerator InteractWith(WorldArmyData army) {
		yield return WorldGlobal.me.StartCoroutine(base.InteractWith(army));
		// Stops when the base interaction failed for lack of movement points or an error, or while
		// guardians still hold the site.
		if (lastAction == FeatureLastAction.NotEnoughMP ||
		    lastAction == FeatureLastAction.ERROR || guardians != null) {
			yield break;
		}
		// AI armies under an explore order leave the henge in place.
		if (!army.faction.isControledByPlayer && army.AIStats.ContainsOrder(AIArmyOrderType.EXPLORE_FEATURE)) {
			yield break;
		}

		//Sprawdz czy czarodziej
		if (!army.faction.IsSorcerer) {
			yield break;
		}

		WorldSorcererLord sLord = army.faction as WorldSorcererLord;

		var toChooseFrom = randomDisciplines.Where(i => !sLord.disciplines.Contains(i)).ToList();
		if (toChooseFrom.Count > 0) {
			DisciplineEnum choosen = toChooseFrom[UnityEngine.Random.Range(0, toChooseFrom.Count)];
			if (army.faction.isControledByPlayer) {
				yield return WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(
					0, Vector2.one / 2f,
					"fi_DruidHengeDiscipline",
					"sw_OK", null, null, null,
					Localization.Localize("discipline" + choosen)));
			}
			sLord.disciplines.Add(choosen);
		}

		//Remove feature after usage
		Singleton<WorldFeaturesManager>.Me.RemoveFeature(this);

		yield break;
	}

	public override void SpawnCustomReward() {
		SpecialFeatureReward rewardButton = WorldGUI.featureInfo.SpawnSpecialReward();
		rewardButton.text = Localization.Localize("fi_WFDruidHengeReward");
	}
}

public class WFDungeon : WorldFeature {}

public class WFForgottenCamp : WorldFeature {}
