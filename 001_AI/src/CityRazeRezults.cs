/*
 * Works out what a city loses when an army razes or destroys it. Fame shifts between the owner and
 * a sorcerer attacker. Gold is rolled and moved from the owner to the attacker. Men and buildings
 * are lost at a death rate that grows with the turn count. Every effect is applied inside the
 * constructor and recorded in the public fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class CityRazeRezults {
	public List<WFCityBuilding> destroyedBuildings = new List<WFCityBuilding>();
	public float gold;
	public int populationLoss;
	public bool destroyed;
	public bool playerWasAttacked;
	public int fame;


	public CityRazeRezults(WFCity city, WorldArmyData attacker, int turns = 0, bool isDestroyed = false) {
		playerWasAttacked = !attacker.IsCurrentPlayer;
		destroyed = isDestroyed;

		// Fame is one point per 5000 population, truncated, so 12000 people give 2.
		fame = (int)(city.currentPopulation / 5000f);
		if (city.CapturedBy.IsSorcerer) {
			(city.CapturedBy as WorldSorcererLord).Fame -= fame;
		}
		if (attacker.faction.IsSorcerer) {
			if (isDestroyed) {
				(attacker.faction as WorldSorcererLord).Fame -= fame;
			} else {
				(attacker.faction as WorldSorcererLord).Fame += fame;
			}
		}

		// One six-sided roll is made per man, plus one per looting unit, so 3 men and 1 looter
		// give 4 rolls and 4 to 24 gold.
		int gold_formula = city.MenCount;

		foreach (var el in attacker.units.Where(a => a.stats.HasAbility(SpecialAbility.Looting))) {
			gold_formula += 1; //one extra gold roll for each looting unit
		}

		gold = 0;
		for (int i = 0; i < gold_formula; i++) {
			gold += UnityEngine.Random.Range(1, 7);
		}

		if (destroyed) {
			gold *= 2;
		}

		// pillager bonus
		if (attacker.faction.IsSorcerer && (attacker.faction as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Pillager)) {
			gold = (int)((float)gold * (1f + Constants.DisciplineConsts.disciplinePillagerBonus));
		}

		if (city.CapturedBy.IsSorcerer) {
			// Loot is capped at what a sorcerer owner currently holds.
			gold = gold > (city.CapturedBy as WorldSorcererLord).Gold ? (city.CapturedBy as WorldSorcererLord).Gold : gold;			
		}

		if (gold < 1) {
			gold = 0;
		}

		// The death rate is 5 up to 10 turns, then rises by one per turn (20 turns give 15), and
		// is fixed at 25 from 30 turns.
		int deathRate = 5;
		if (turns >= 30) {
			deathRate = 25;
		} else if (turns > 10) {
			deathRate += turns - 10;
		}

		// butcher penalty
		if (attacker.faction.IsSorcerer && (attacker.faction as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Butcher)) {
			deathRate = (int)((float)deathRate * (1f + Constants.DisciplineConsts.disciplineButcherPenalty));
		}

		for (int i = 0; i < city.MenCount; i++) {
			// Integer Range excludes 101, so rolls run 1 to 100, and a rate of 15 loses a man on
			// 14 rolls in 100.
			if (UnityEngine.Random.Range(1, 101) < deathRate) {
				populationLoss++;
			}
		}

		if (attacker.faction != null && attacker.faction.IsSorcerer) {
			(attacker.faction as WorldSorcererLord).Gold += this.gold;
			if (city.CapturedBy != null && city.CapturedBy.IsSorcerer) {
				(city.CapturedBy as WorldSorcererLord).Gold -= this.gold;
				if ((city.CapturedBy as WorldSorcererLord).Gold < 0) {
					(city.CapturedBy as WorldSorcererLord).Gold = 0;
				}
			}
			if (WorldTurnManager.IsPlayerTurn)
				WorldGUI.main.RefreshUpperBar();
		}

		if (! destroyed) {
			for (int i = 0; i < city.buildings.Count; i++) {
				if (city.buildings[i] != null && !city.buildings[i].underConstruction && UnityEngine.Random.Range(1, 101) < deathRate) {
					destroyedBuildings.Add(city.buildings[i]);
				}
			}
			// Removal happens after the scan, so the indexed loop never runs over a list that may
			// change.
			foreach (var b in destroyedBuildings) {
				city.RemoveBuilding(b, true);
			}
		}
	}
}
