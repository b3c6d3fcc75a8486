/*
 * Balances a faction's economy each turn. It moves city citizens between farming, work and
 * research, chooses a tax rate, splits power among mana, spellcraft and research, trades gold for
 * mana crystals, queues buildings, reorders build queues and hands out free items. Most decisions
 * work by trial: change a value on the lord or a city, call
 * WorldGlobal.turnMenager.RefreshATSResources, then read the per-turn figures such as GoldATS,
 * FoodATS, NegativeEnergyATS and ManaDiff. SetTaxes reruns SetMaxFarmers and SetWorkers for each
 * rate it tries. ManageCitiesResources runs taxes, then farmers, then workers, then one final
 * refresh.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// Class responsible for managing all faction resources.
// This includes: Gold, Food, NegativeEnergy and Mana.
// It should be First commander to act!
public class AIResourcesCommander {

	// Detecting governorless cities and reasonably assign governorless units
	public void SetMaxFarmers(WorldFaction faction) {
		Logger.Log("Set max farmers.", WorldGlobal.ai, 0);
		foreach(WFCity city in faction.cities) {
			// Firstly get rid of all act- workers
			for(int i = 0; i < 10; ++i) {
				// Each pass moves at most one worker and one researcher into farming, and
				// farmerCount never passes MenCount. Example: MenCount 8, F3 W4 R2. Pass one gives
				// F4 W3, then F5 R1. Pass two gives F6 W2, then F7 R0. Pass three gives F8 W1, and
				// the loop then stops moving anyone.
				if(city.farmerCount < city.MenCount && city.workerCount > 0) {
					city.workerCount--;
					city.farmerCount++;
				}
				if(city.farmerCount < city.MenCount && city.researcherCount > 0) {
					city.researcherCount--;
					city.farmerCount++;
				}
			}

			// Recomputed after the reassignment, so the logged minimalFarmerCount and the one
			// SetWorkers later compares against match the new split.
			city.RefreshMinimalFarmerCount();
			Logger.Log(city.name + 
					   " F: " + city.farmerCount +
				       " MF: " + city.minimalFarmerCount +
			           " W: " + city.workerCount +
				       " R: " + city.researcherCount +
				       " RB: " + city.RebelsCount,
			           WorldGlobal.ai, 1);
		}
		Logger.Log("Set max farmers ends.", WorldGlobal.ai, 0);
	}

	// Determining FarmersPerResourcesRatio. If it is not equal 1, scale Farmers and Workers proportionally.
	// Fancy NOT-AI version, use for debug
	public void SetFarmersToWorkers(WorldFaction faction, float farmersToWorkersRatio) {
		
		foreach(WFCity city in faction.cities) {
			int farmersAndWorkers = city.MenCount;
			
			// A ratio above 1 makes every nth citizen also add a worker. A ratio below 1 makes
			// every nth add a farmer. Otherwise each slot adds one of each until the city is full.
			// Example: ratio 3 and MenCount 6 ends with W1 F5. Ratio 1 and MenCount 5 ends with W3
			// F2, because the worker is tried first in each step.
			int workerPattern = farmersToWorkersRatio > 1 ? Mathf.Clamp(Mathf.RoundToInt(farmersToWorkersRatio), 1, int.MaxValue) : 1;
			int farmerPattern = farmersToWorkersRatio < 1 ? Mathf.Clamp(Mathf.RoundToInt(1f / farmersToWorkersRatio), 1, int.MaxValue) : 1;
			
			// Both counts start from zero and the cap checks use their sum, so workers plus
			// farmers end at most MenCount. researcherCount is left as it was.
			city.workerCount = 0;
			city.farmerCount = 0;
			for(int c = 1; c <= farmersAndWorkers; c++) {
				if(c % workerPattern == 0 && city.workerCount + city.farmerCount < farmersAndWorkers)
					city.workerCount++;
				
				if(c % farmerPattern == 0 && city.workerCount + city.farmerCount < farmersAndWorkers)
					city.farmerCount++;
			}
			
			city.RefreshMinimalFarmerCount();
		}
	}

	// Detecting governorless cities and reasonably assign governorless units
	public void SetMaxWorkers(WorldFaction faction) {
		Logger.Log("Set max workers.", WorldGlobal.ai, 0);
		foreach(WFCity city in faction.cities) {
			// Firstly get rid of all act- workers
			for(int i = 0; i < 20; ++i) {
				// Same first step as SetMaxFarmers, but with 20 passes, so up to 20 workers and 20
				// researchers become farmers.
				if(city.farmerCount < city.MenCount && city.workerCount > 0) {
					city.workerCount--;
					city.farmerCount++;
				}
				if(city.farmerCount < city.MenCount && city.researcherCount > 0) {
					city.researcherCount--;
					city.farmerCount++;
				}
			}

			city.RefreshMinimalFarmerCount();
			// Then every farmer above minimalFarmerCount is moved to work, at most 20 per city,
			// leaving the city with only its minimum of farmers.
			for(int i = 0; i < 20; ++i) {
				if(city.farmerCount > city.minimalFarmerCount) {
					city.workerCount++;
					city.farmerCount--;
				}
			}

			Logger.Log(city.name + 
					   " F: " + city.farmerCount +
				       " MF: " + city.minimalFarmerCount +
			           " W: " + city.workerCount +
				       " R: " + city.researcherCount +
				       " RB: " + city.RebelsCount,
			           WorldGlobal.ai, 1);
		}
		Logger.Log("Set max workers ends.", WorldGlobal.ai, 0);
	}

	// Set tax rates and assign Farmer/Workers to have highest possible gold/food
	public void SetTaxes(WorldSorcererLord lord) {
		Logger.Log("Set taxes.", WorldGlobal.ai, 0);
		// UNHALLOWED lords always get a zero tax rate and skip the search.
		if(lord.race == FactionRace.UNHALLOWED) {
			lord.TaxRate = 0;
		} else {
			// 1) Looking for tax rate which satisfy: Positive Gold and Food flow and low unrest for all cities.
			List<int> LowUnrestPosRates = new List<int>();
			// Rates are tried from 10 down to 0, so LowUnrestPosRates is in descending order. Each
			// trial reassigns citizens in every city, so the cities keep the split from the last
			// rate tried, which is rate 0.
			for(int i = 10; i >= 0; i--) {
				lord.TaxRate = i;
				// Doing temporary preparation
				SetMaxFarmers(lord);
				SetWorkers(lord);
				WorldGlobal.turnMenager.RefreshATSResources(lord, false, null);
				if(lord.GoldATS > 0 && lord.FoodATS > 0) {
					LowUnrestPosRates.Add(i);
				}
			}
			if(LowUnrestPosRates.Count > 0) {
				// 2) Within positive rates, find those which have low unrest in most cities
				List<int> LowUnrestPosRates2 = new List<int>();
				for(int i = 0; i < LowUnrestPosRates.Count; i++) {
					// Step 2 sets TaxRate and reads city.Unrest with no refresh call in between.
					lord.TaxRate = LowUnrestPosRates[i];
					bool isunrestLow = true;
					// In case of extreme small faction without any city
					if(lord.cities.Count == 0) {
						// With no cities the foreach never runs, so this keeps an empty faction
						// from counting every rate as low unrest.
						isunrestLow = false;
					}
					foreach(var city in lord.cities) {
						// A rate qualifies only if every city's Unrest is at most 0.1.
						if(city.Unrest > 0.1f) {
							isunrestLow = false;
							break;
						}
					}
					if(isunrestLow) {
						LowUnrestPosRates2.Add(LowUnrestPosRates[i]);
					}
				}
				if(LowUnrestPosRates2.Count > 0) {
					// 3) Choose tax rate with best possible gold flow
					int OutTaxRate = 0;
					float bestGold = float.MinValue;
					// The comparison is strict, so on equal gold the earlier entry wins, which is
					// the higher rate. Gold is measured with the citizen split left from the
					// rate-0 trial, because step 1 does not rerun here.
					for(int i = 0; i < LowUnrestPosRates2.Count; i++) {
						lord.TaxRate = LowUnrestPosRates2[i];
						WorldGlobal.turnMenager.RefreshATSResources(lord, false, null);
						if(lord.GoldATS > bestGold) {
							bestGold = lord.GoldATS;
							OutTaxRate = LowUnrestPosRates2[i];
						}
					}
					lord.TaxRate = OutTaxRate;
				} else {
					// No rate keeps unrest low in every city, so the best gold among all rates
					// with positive gold and food is taken instead.
					int OutTaxRate = 0;
					float bestGold = float.MinValue;
					for(int i = 0; i < LowUnrestPosRates.Count; i++) {
						lord.TaxRate = LowUnrestPosRates[i];
						WorldGlobal.turnMenager.RefreshATSResources(lord, false, null);
						if(lord.GoldATS > bestGold) {
							bestGold = lord.GoldATS;
							OutTaxRate = LowUnrestPosRates[i];
						}
					}
					lord.TaxRate = OutTaxRate;
				}
			} else {
				// Looking for best resources flow
				int OutTaxRate = 0;
				float bestResourceProfit = float.MinValue;
				// Fallback when no rate yields both positive gold and food: the largest GoldATS +
				// FoodATS wins. Rates run upward here, so ties keep the lower rate.
				for(int i = 0; i < 11; ++i) {
					lord.TaxRate = i;
					// Doing temporary preparation
					SetMaxFarmers(lord);
					SetWorkers(lord);
					WorldGlobal.turnMenager.RefreshATSResources(lord, false, null);
					if((lord.GoldATS + lord.FoodATS) > bestResourceProfit) {
						bestResourceProfit = lord.GoldATS + lord.FoodATS;
						OutTaxRate = i;
					}
				}
				lord.TaxRate = OutTaxRate;
			}
		}

		Logger.Log("Set taxes ends.", WorldGlobal.ai, 0);
	}

	// Simple function controlling workers-farmers based on food supply
	public void SetWorkers(WorldSorcererLord lord) {
		Logger.Log("Add some workers.", WorldGlobal.ai, 0);

		// A faction-wide refresh first. Each city then gets its own refresh before its per-city
		// loop.
		WorldGlobal.turnMenager.RefreshATSResources(lord, false, null);

		// Adding unassigned workers to cities
		foreach(var city in lord.cities) {
			WorldGlobal.turnMenager.RefreshATSResources(lord, false, city);

			// Because && binds tighter than ?:, UNHALLOWED lords test only NegativeEnergyATS > 0.
			// Other lords also require farmerCount to differ from minimalFarmerCount. Each step
			// moves one farmer to work and refreshes. It stops when the surplus is gone or farmers
			// are at or below the minimum.
			while(lord.race == FactionRace.UNHALLOWED ? lord.NegativeEnergyATS > 0 : lord.FoodATS > 0 && city.minimalFarmerCount != city.farmerCount) {
				if(city.farmerCount > city.minimalFarmerCount) {
					city.workerCount++;
					city.farmerCount--;
					WorldGlobal.turnMenager.RefreshATSResources(lord, false, city);
				} else 
					break;
			}

			// If the city ends in deficit, only one worker goes back to farming. A larger deficit
			// is not fully corrected in this call.
			if((lord.race == FactionRace.UNHALLOWED ? lord.NegativeEnergyATS < 0 : lord.FoodATS < 0) && city.farmerCount < city.MenCount && city.workerCount > 0) {
				city.workerCount--;
				city.farmerCount++;
				WorldGlobal.turnMenager.RefreshATSResources(lord, false, city);
			}
			Logger.Log(city.name + " W: " + city.workerCount, WorldGlobal.ai, 0);
		}
	}

	/// <summary>
	/// Order matters: taxes first, because SetTaxes itself reshuffles citizens. Then the final
	/// split, then a refresh so later readers see current figures.
	/// </summary>
	public void ManageCitiesResources(WorldSorcererLord lord, bool setTaxes) {
		if(setTaxes)
			SetTaxes(lord);
		SetMaxFarmers(lord);
		SetWorkers(lord);

		// Update all parameters
		WorldGlobal.turnMenager.RefreshATSResources(lord, false, null);
	}

	public void SetPower(WorldSorcererLord lord) {
		// let refresh
		WorldGlobal.turnMenager.RefreshATSResources(lord, false, null);

		// Check manaDiff and modify power allocation to keep mana >= 3
		if((int)lord.ManaDiff < 3) {
			// Scale Mana up
			do {
				// Mana rises in steps of 0.05 until the truncated ManaDiff reaches 3 or
				// manaPercent reaches 0.9. Truncation means ManaDiff 2.9 still counts as 2.
				if(lord.manaPercent < 0.9f) {
					SetMana(lord, lord.manaPercent + 0.05f);
					WorldGlobal.turnMenager.RefreshATSResources(lord, false, null);
				} else
					break;
			} while((int)lord.ManaDiff < 3);
		} else {
			// Scale Mana down
			do {
				// Mana falls in steps of 0.05 while the truncated ManaDiff is above 3, stopping
				// once manaPercent is at or below 0.1.
				if(lord.manaPercent > 0.1f) {
					SetMana(lord, lord.manaPercent - 0.05f);
					WorldGlobal.turnMenager.RefreshATSResources(lord, false, null);
				} else
					break;
			} while((int)lord.ManaDiff > 3);
		}
		
		// Grows from 0.2 at turn 0 to 0.8 at turn 500 and later. Example: turn 250 gives 0.5.
		float spellRatio = Mathf.Lerp(0.2f, 0.8f, Mathf.Clamp(WorldTurnManager.turnCounter, 0, 500) / 500f);
		
		lord.manaLock = true;
		// The power left after mana is split between spellcraft (share spellRatio) and research
		// (the rest). Example: manaPercent 0.4 at turn 250 gives 0.3 each. manaLock is true only
		// while spellcraft is set and is cleared before research.
		SetSpellcraft(lord, Mathf.Clamp(1.0f - lord.manaPercent, 0.0f, 1.0f ) * spellRatio);
		
		lord.manaLock = false;
		SetResearch(lord, Mathf.Clamp(1.0f - lord.manaPercent, 0.0f, 1.0f ) * (1.0f - spellRatio));
	}

	/// <summary>
	/// Stores the share as a fraction from 0 to 1 and the designation scaled by 100, then lets the
	/// lord readjust all power designations.
	/// </summary>
	void SetMana(WorldSorcererLord lord, float val) {
		lord.PowerManaDesignation = val * 100;
		lord.manaPercent = val;
		lord.ReadjustPowerDesignations();
	}
	
	void SetResearch(WorldSorcererLord lord, float val) {
		lord.PowerResearchDesignation = val * 100;
		lord.researchPercent = val;
		lord.ReadjustPowerDesignations();
	}
	
	void SetSpellcraft(WorldSorcererLord lord, float val) {
		lord.PowerSpellcraftDesignation = val * 100;
		lord.spellcraftPercent = val;
		lord.ReadjustPowerDesignations();
	}
	
	public void ManageAlchemy(WorldSorcererLord lord) {
		// Buying crystals with gold, simple but works.
		int soldierPromotion = 0;
		// Runs only with positive gold income and when CanAffordAHero returns 1. That call also
		// outputs soldierPromotion, the gold held back from the trade.
		if(lord.GoldATS > 0 && WorldGlobal.heroesManager.CanAffordAHero(lord, out soldierPromotion) == 1) {
			// Example: Gold 119.2 and soldierPromotion 50 give toSell 120 - 50 = 70. Without the
			// Alchemist discipline this returns 35 crystals and leaves Gold at 49.2.
			int toSell = Mathf.CeilToInt(lord.Gold) - soldierPromotion;
			int toReturn = toSell;
			if(!lord.disciplines.Contains(DisciplineEnum.Alchemist))
				toReturn = Mathf.RoundToInt((float)toSell * 0.5f);
			lord.Gold -= toSell;
			
			lord.manaCrystals += toReturn;
		}
	}
	
	public void ManageCitiesBuildings(WorldFaction faction) {
		if(faction.IsSorcerer) {
			WorldSorcererLord lord = faction as WorldSorcererLord;
			// Smallest cities go first. The ordered list is a snapshot, so changes made during the
			// loop do not reorder it.
			foreach(var city in lord.cities.OrderBy(cc => cc.currentPopulation).ToList()) {
				int buildingsToBuild = 0;
				// Both flags are cleared each turn. housing becomes true only when nothing was
				// queued for the city.
				city.housing = false;
				city.tradeGoods = false;
				// Only progression nodes whose population threshold is below the city's current
				// population are considered.
				foreach(var node in city.cityProgression.nodes.Where(n => n.population < city.currentPopulation)) {
					foreach(int buildingID in node.buildings) {
						var building = WorldFeaturesManager.GetBuildingTemplate(buildingID);
						if(city.BuildingsToBuildWithoutQueue.Contains(building)) {
							// Calculate Mana/Gold diff
							var b = city.AddBuilding(building, building.parcelNumber, false, false);
							WorldGlobal.turnMenager.RefreshATSResources(lord, true, null);
							city.RemoveBuilding(b, true);
							if((lord.race == FactionRace.UNHALLOWED && lord.NegativeEnergyATS > 0) || (lord.race != FactionRace.UNHALLOWED && lord.GoldATS > 0)) {
								WFCityBuildQueueEntry cbe = new WFCityBuildQueueEntry();
								cbe.building = building;
								cbe.city = city;
								city.buildQueue.Add(cbe);
								city.HandleFirstBuildQueueEntry();
								buildingsToBuild++;
								Logger.Log(city.name + " Add: " + building.type, WorldGlobal.ai, 0);
							}
						}
						
						// At most three buildings are queued per city per call.
						if(buildingsToBuild >= 3)
							break;
					}
					if(buildingsToBuild >= 3)
						break;
				}
				// Do not build housing
				if(buildingsToBuild == 0)
					city.housing = true;
			}
		} else {
			foreach(var city in faction.cities.OrderBy(cc => cc.currentPopulation).ToList()) {
				// Lords that are not sorcerers only queue into an empty queue. They take the first
				// available building with no economic check and stop after one.
				if(city.buildQueue.Count == 0) {
					bool builtSomething = false;
					// Find and build self sufficient buildings and housing
					foreach(var node in city.cityProgression.nodes.Where(n => n.population < city.currentPopulation)) {
						foreach(int buildingID in node.buildings) {
							var building = WorldFeaturesManager.GetBuildingTemplate(buildingID);
							if(city.BuildingsToBuildWithoutQueue.Contains(building)) {
								WFCityBuildQueueEntry cbe = new WFCityBuildQueueEntry();
								cbe.building = building;
								cbe.city = city;
								city.buildQueue.Add(cbe);
								city.HandleFirstBuildQueueEntry();
								builtSomething = true;
								Logger.Log(city.name + " Add " + building.type, WorldGlobal.ai, 0);
								break;
							}
						}
						if(builtSomething)
							break;
					}
				}
			}
		}
	}
	
	public void ManageLordCrafting(WorldSorcererLord lord) {
		// The interval is the base free-item turn count scaled by the lord's crafting slider and
		// rounded.
		int XItemTurnCount = Mathf.RoundToInt(AIConstants.CheatConsts.freeItemTurnCount * lord.AIStats.BaseSliders[AIBaseSliderType.QQ_CRAFTING].GetCustomNormalizationValue(
			AIConstants.Other.freeItemQQCraftingFreqMin, AIConstants.Other.freeItemQQCraftingFreqMax));

		if(WorldTurnManager.turnCounter % XItemTurnCount == 0) {
			int itemEnchantment = 0;
			int turnAbs = WorldTurnManager.turnCounter;
			
			// Improvement with AI paramtere and turnCount
			if(turnAbs < 100) {
				// Random.Range with ints excludes its maximum. The base enchantment is 0 to 2
				// before turn 100, 1 to 4 before turn 200, 2 to 6 before turn 400, 2 to 7 before
				// turn 600, and 3 to 9 after that. The crafting slider then scales it.
				itemEnchantment = UnityEngine.Random.Range(0, 3);
			} else if(turnAbs < 200) {
				itemEnchantment = UnityEngine.Random.Range(1, 5);
			} else if(turnAbs < 400) {
				itemEnchantment = UnityEngine.Random.Range(2, 7);
			} else if(turnAbs < 600) {
				itemEnchantment = UnityEngine.Random.Range(2, 8);
			} else {
				itemEnchantment = UnityEngine.Random.Range(3, 10);
			}
			// Make it more difficult
			itemEnchantment = Mathf.RoundToInt(itemEnchantment * lord.AIStats.BaseSliders[AIBaseSliderType.QQ_CRAFTING].GetCustomNormalizationValue(
				AIConstants.Other.freeItemQQCraftingEnchMin, AIConstants.Other.freeItemQQCraftingEnchMax));

			
			var heroes = lord.GetHeroes();
			if(heroes.Count() > 0) {
				List<ItemSlot> slots = new List<ItemSlot>();
				foreach(var hero in heroes)
					slots.AddRange(hero.stats.itemsContainer.GetFreeSlotsAI());

				if(slots.Count() > 0) {
					// Nice place for something new
					var selectedSlot = slots.GetRandom();
					var rndItemNew = ItemManager.CreateRandomItem(selectedSlot.type, lord, 0, itemEnchantment);
					if(rndItemNew != null) {
						selectedSlot.parent.EquipSlot(selectedSlot.type, rndItemNew);
						lord.items.Add(rndItemNew);
					}
				} else {
					// Needs some overwrite
					List<KeyValuePair<ItemSlot, Item>> itemList = new List<KeyValuePair<ItemSlot, Item>>();
					foreach(var hero in heroes)
						foreach(var slot in hero.stats.itemsContainer.slots.Where(sl => sl.item != null))
							itemList.Add(new KeyValuePair<ItemSlot, Item>(slot, slot.item));
					itemList = itemList.OrderBy(kvp => kvp.Value.itemValue).ToList();
					
					Item selectedItem = null;
					ItemSlot selectedSlot = null;
					if(itemList.Count > 0) {
						selectedItem = itemList[0].Value;
						selectedSlot = itemList[0].Key;
					}
					
					if(selectedItem != null) {
						var rndItemReplacement = ItemManager.CreateRandomItem(selectedItem.type, lord, 0, itemEnchantment);
						if(rndItemReplacement != null && rndItemReplacement.itemValue > selectedItem.itemValue) {
							selectedSlot.parent.EquipSlot(selectedSlot.type, rndItemReplacement);
							lord.items.Add(rndItemReplacement);
						} else if(rndItemReplacement != null) {
							// Unequip 'obsolete item' do not foget about mana!
							lord.manaCrystals += rndItemReplacement.itemValue;
						}
					}
				}
			} else {
				// A lord with no heroes receives the generated item's value as mana crystals.
				var rndItemLast = ItemManager.CreateRandomItem(0, itemEnchantment);
				if(rndItemLast != null) {
					lord.manaCrystals += rndItemLast.itemValue;
				}
			}

		}
	}

	public void ManageBuildingQueues(WorldFaction faction) {
		// Is building troops needed or more economical buildings?
		if(faction.IsSorcerer) {
			// Ignore neutal/anarch queues
			WorldSorcererLord lord = (WorldSorcererLord)faction;

			// Strength is recomputed for every sorcerer before any comparison, so the
			// GetSorcererStrength() reads below use fresh values.
			WorldTurnManager.SorcerersAll.ForEach(sa => sa.GetSorcererStrength(WorldAI.majorArmyTypes, true, false));
			bool reanalize = false;
			if(lord.AIStats.AtWar) {
				// Really do it or only believe?
				if(lord.GetSorcererStrength() > 1.5f * lord.AIStats.GetSorcerersAtWar().Sum(l => l.GetSorcererStrength())) {
					reanalize = true;
				}
			} else {
				if(lord.GetSorcererStrength() > 0.6f * lord.AIStats.OpponentsAll.Average(l => l.GetSorcererStrength())) {
					reanalize = true;
				}
			}
			
			foreach(var city in lord.cities) {
				// Take current queue
				List<WFCityBuildQueueEntry> queue = new List<WFCityBuildQueueEntry>(city.buildQueue);
				if(queue.Count == 0) {
					continue;
				}
				
				// remove current
				if(queue[0].building != null)
					queue.RemoveAt(0);
				else if(queue[0].unit != null) {
					// The entry in progress is removed from the copy. For a unit, every unit entry
					// sharing its AIID is removed too, since those stay in the live queue.
					int id = queue[0].AIID;
					queue.RemoveAll(e => e.unit != null && e.AIID == id);
				}
				
				// if queue empty continue
				if(queue.Count == 0)
					continue;
				
				// divide queue
				List<WFCityBuildQueueEntry> outQueue = new List<WFCityBuildQueueEntry>();
				
				// GARRISON ARMIES GOES AS FIRST
				foreach(var e in queue)
					if(e.unit != null && e.AIArmyType == AIArmyType.GARRISON)
						outQueue.Add(e);
				// Each group is moved with foreach and then RemoveAll, so entries keep their
				// relative order within a group, and anything left over is appended last. At war
				// with a reorder: garrisons, warfare buildings, other buildings, rest. At war
				// without one: garrisons, field, siege, patrol and default-type units, warfare
				// buildings, other buildings, rest. At peace: garrisons and settlers, then all
				// buildings and the rest, or else patrol and scout units, buildings, rest.
				queue.RemoveAll(e => e.unit != null && e.AIArmyType == AIArmyType.GARRISON);
				
				if(lord.AIStats.AtWar) {
					// Build whatever you want for goodbye
					if(reanalize) {
						foreach(var e in queue)
							if(e.building != null && e.building.warfareStructure)
								outQueue.Add(e);
						queue.RemoveAll(e => e.building != null && e.building.warfareStructure);
						
						foreach(var e in queue)
							if(e.building != null && !e.building.warfareStructure)
								outQueue.Add(e);
						queue.RemoveAll(e => e.building != null && !e.building.warfareStructure);
						
						// else put units on last positions to recalculate units
						outQueue.AddRange(queue);
					} else {
						// Gold/(Food) positive factions will have patrol in queue!
						foreach(var e in queue)
							if(e.unit != null)
								if(e.AIArmyType == default(AIArmyType) || e.AIArmyType == AIArmyType.FIELD || e.AIArmyType == AIArmyType.FIELD_PLUS_SIEGE || e.AIArmyType == AIArmyType.PATROL)
									outQueue.Add(e);
						queue.RemoveAll(e => e.unit != null && (e.AIArmyType == default(AIArmyType) || e.AIArmyType == AIArmyType.FIELD || e.AIArmyType == AIArmyType.FIELD_PLUS_SIEGE || e.AIArmyType == AIArmyType.PATROL));

						foreach(var e in queue)
							if(e.building != null && e.building.warfareStructure)
								outQueue.Add(e);
						queue.RemoveAll(e => e.building != null && e.building.warfareStructure);
						
						foreach(var e in queue)
							if(e.building != null && !e.building.warfareStructure)
								outQueue.Add(e);
						queue.RemoveAll(e => e.building != null && !e.building.warfareStructure);
						
						// else put units on last positions to recalculate units
						outQueue.AddRange(queue);						
					}
				} else {
					// SETTLERS are next
					foreach(var e in queue)
						if(e.unit != null && e.AIArmyType == AIArmyType.SETTLERS)
							outQueue.Add(e);
					queue.RemoveAll(e => e.unit != null && e.AIArmyType == AIArmyType.SETTLERS);
					// Peace/Prepare
					if(reanalize) {
						// Build whatever you want for goodbye
						foreach(var e in queue)
							if(e.building != null)
								outQueue.Add(e);
						queue.RemoveAll(e => e.building != null);
						
						// else put units on last positions to recalculate units
						outQueue.AddRange(queue);
					} else {
						// Gold/(Food) positive factions will have xUnit in queue!
						foreach(var e in queue)
							if(e.unit != null)
								if(e.AIArmyType == AIArmyType.PATROL || e.AIArmyType == AIArmyType.SCOUT)
									outQueue.Add(e);
						queue.RemoveAll(e => e.unit != null && (e.AIArmyType == AIArmyType.PATROL || e.AIArmyType == AIArmyType.SCOUT));
						
						foreach(var e in queue)
							if(e.building != null)
								outQueue.Add(e);
						queue.RemoveAll(e => e.building != null);
						
						// else put units on last positions to recalculate units
						outQueue.AddRange(queue);						
					}
				}
				
				// Cuts the live queue to the entry in progress before appending. For units this
				// keeps only the unit entries with the same AIID, matching the ones the copy above
				// removed.
				if(city.buildQueue[0].building != null) {
					city.buildQueue.RemoveRange(1, city.buildQueue.Count - 1);
				} else if(city.buildQueue[0].unit != null) {
					int id = city.buildQueue[0].AIID;
					city.buildQueue.RemoveAll(e => e.unit == null || e.AIID != id);
				}	
				
				// apply new queue
				city.buildQueue.AddRange(outQueue);
			}
		}
	}
}
