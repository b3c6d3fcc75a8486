/*
 * Consumed when an army that is neither roaming nor a guardian interacts with it; the reward goes
 * to the faction of the army on its tile, and the feature then removes itself. That faction's
 * nearest city on the same plane gains populationReward. With no such city, a non-UNHALLOWED
 * faction gets a random settler unit, and an UNHALLOWED sorcerer gets 40 to 59 negative energy.
 * Windows are started without waiting, so removal happens while they show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WFLostTribe : WorldFeature
{
	public override IEnumerator InteractWith(WorldArmyData army)
	{
		if (this.lastAction != FeatureLastAction.NotEnoughMP && this.lastAction != FeatureLastAction.ERROR && this.guardians == null)
		{
			// The faction comes from the army standing on the feature tile, not from the army
			// argument.
			if (this.tile.army.faction != WorldGlobal.roamingsFaction && this.tile.army.faction != WorldGlobal.guardiansFaction)
			{
				List<WFCity> cities = (from i in this.tile.army.faction.cities
				where i.tile.plane == this.tile.plane
				select i into i
				orderby WorldTileData.Distance(i.tile, this.tile, false)
				select i).ToList<WFCity>();
				if (cities.Count > 0)
				{
					float tmpPop = cities[0].CurrentPopulation;
					WFCity nearestCity = cities[0];
					nearestCity.CurrentPopulation += this.populationReward;
					nearestCity.RefreshMinimalFarmerCount();
					// A worker message fires when the population crosses a multiple of a thousand
					// and the city belongs to the current player. For example, 1900 plus 300 moves
					// the floor from 1 to 2.
					if (Mathf.FloorToInt(cities[0].CurrentPopulation / 1000f) > Mathf.FloorToInt(tmpPop / 1000f) && cities[0].CapturedBy == WorldGlobal.currentPlayerFaction)
					{
						WorldGUI.infoMessagesManager.CreateNewMessage_CityWorker(cities[0], null);
					}
					if (this.tile.army.faction.isControledByPlayer)
					{
						WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(SimpleWindowType.SIMPLE_WINDOW_WOOD, Vector2.one / 2f, "fi_WFLostTribeAddCityPop", "sw_OK", null, null, null, new string[]
						{
							cities[0].name,
							this.populationReward.ToString()
						}));
					}
				}
				else if (this.tile.army.faction.race != FactionRace.UNHALLOWED)
				{
					// Settler templates are those with strategic ability 0, not UNHALLOWED and
					// without DLC. Ordering by Random.value shuffles them and the first is taken,
					// so at least one must exist.
					WorldUnitTemplate possibleSettler = (from i in Singleton<WorldArmyManager>.Me.unitsTemplate.Values
					where i.battleStats.strategicAbilities.Contains(0) && i.race != FactionRace.UNHALLOWED && i.dlc == DLCType.NONE
					orderby UnityEngine.Random.value
					select i).ToList<WorldUnitTemplate>()[0];
					if (this.tile.army.faction.isControledByPlayer)
					{
						WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(SimpleWindowType.SIMPLE_WINDOW_WOOD, Vector2.one / 2f, "fi_WFLostTribeSpawnSettler", "sw_OK", null, null, null, new string[]
						{
							Localization.Localize(possibleSettler.race.ToString())
						}));
					}
					Singleton<WorldArmyManager>.Me.CreateUnit(possibleSettler.id, this.tile, this.tile.army.faction, false, -1, AIArmyType.EMPTY, true);
				}
				else if (this.tile.army.faction.IsSorcerer)
				{
					// Int Range excludes 60, so the gain is 40 to 59.
					int nEnergy = UnityEngine.Random.Range(40, 60);
					(this.tile.army.faction as WorldSorcererLord).NegativeEnergy += nEnergy;
					if (this.tile.army.faction.isControledByPlayer)
					{
						WorldGUI.me.StartCoroutine(SimpleWindowsSpawner.SpawnSimpleWindow(SimpleWindowType.SIMPLE_WINDOW_WOOD, Vector2.one / 2f, "fi_WFLostTribeUnhallowedReward", "sw_OK", null, null, null, new string[]
						{
							nEnergy.ToString()
						}));
					}
				}
				// Removal follows every branch, including an UNHALLOWED non-sorcerer faction that
				// receives nothing.
				Singleton<WorldFeaturesManager>.Me.RemoveFeature(this, false, false);
			}
		}
		yield break;
	}

	public override void SpawnCustomReward()
	{
		SpecialFeatureReward specialReward = WorldGUI.featureInfo.SpawnSpecialReward();
		specialReward.text = string.Format(Localization.Localize("fi_WFLostTribeReward"), this.populationReward);
	}

	public float populationReward;
}
