/*
 * Builds the paged list of buildings a city can choose to construct and keeps its production
 * figures current. ShowEntries joins the city's BuildingsToBuild with every other template of the
 * city's race that is neither built nor queued. It then cuts one page from that list and, on the
 * first page only, puts a fixed Housing entry ahead of it, plus a Trade Goods entry for races
 * other than UNHALLOWED. Each entry comes from the small or big prefab according to the shared
 * simple flag, and only the big form gets prerequisites, scrap value and a CityGUI.GetCityGUISpawn
 * call. RefreshEntries later rewrites cost and turns on the stored entries, and GetEntriesCount
 * gives the total that paging works from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CityGUIBuildingPanel : CityGUIEntriesPanel {
	/// <summary>
	/// Entries built by the last ShowEntries call, kept so RefreshEntries can update them without
	/// rebuilding the page.
	/// </summary>
	private List<CityGUIBuildingEntry> entries;
	
	public override void ShowEntries(bool reshow = false) {
		base.ShowEntries(reshow);
		
		// Entry names count up from 10, so on a page with fewer than 90 entries every name has two
		// digits and string order matches creation order.
		int entriesNameCount = 10;
		bool simple = CityGUIEntriesPanelControl.simple;
		
		List<WFCityBuildingTemplate> toBuild = CityGlobal.showedCity.BuildingsToBuild;
		// Templates the city cannot build yet. They are listed after the buildable ones and drawn
		// with a red name and no button.
		List<WFCityBuildingTemplate> rest = new List<WFCityBuildingTemplate>();
		foreach(var kvp in WorldFeaturesManager.buildings[CityGlobal.showedCity.race]) {
			if (!toBuild.Contains(kvp.Value)) {//Current And ToBuild building can not be added here, just checking if it can be build at all.
				if (!CityGlobal.showedCity.buildings.Any(bi => bi.type == kvp.Value.type)) {
					if (!CityGlobal.showedCity.buildQueue.Any(q => q.building != null && q.building.type == kvp.Value.type)) {
						rest.Add(kvp.Value);
					}
				}
			}
		}
		toBuild.AddRange(rest);
		// True for every race except UNHALLOWED, and decides whether page 0 holds two fixed
		// entries (Housing and Trade Goods) or one (Housing).
		bool unhallowed = CityGlobal.showedCity.race != FactionRace.UNHALLOWED;
		
		// The fixed entries take slots on page 0 only, so later pages shift back by that many.
		// Example in simple view (9 per page) with two fixed entries: page 0 takes templates 0 to
		// 6 (7 plus 2 fixed), and page 1 starts at 9 - 2 = 7 and ends before 18 - 2 = 16.
		int fromIndex = Mathf.Max(0, page * (simple ? SIMPLE_COUNT : BIG_COUNT) - (unhallowed ? 2 : 1));
		// Clamping to toBuild.Count makes the last page short, and a page past the end gives a
		// count of zero or less, which empties the list below.
		int count = Mathf.Min(toBuild.Count, ((page + 1) * (simple ? SIMPLE_COUNT : BIG_COUNT)) - (unhallowed ? 2 : 1)) - fromIndex;
		
		if (count > 0) {
			toBuild = toBuild.GetRange(fromIndex, count);
		} else {
			toBuild.Clear();
		}
		
		
		//Not unable to build Building ----------------------------------
		entries = new List<CityGUIBuildingEntry>();
		CityGUIBuildingEntry entry = null;
		if (page == 0) {
			entry = ((GameObject)GameObject.Instantiate(simple ? smallEntryTemplate : bigEntryTemplate)).GetComponent<CityGUIBuildingEntry>();
			entry.name = (entriesNameCount++).ToString();
			// Setting parent keeps the world position, so local position and scale are reset next
			// to place the entry inside the grid.
			entry.transform.parent = simple ? smallEntriesStart.transform : bigEntriesStart.transform;
			entry.transform.localPosition = Vector3.zero;
			entry.transform.localScale = Vector3.one;
			entry.costLabel.text = string.Empty;
			entry.nameLabel.text = Localization.Localize("building_Housing");
			entry.turnsLabel.text = string.Empty;
			// A null Template marks a fixed entry, which RefreshEntries skips.
			entry.Template = null;
			entry.housing = true;
			entry.tradeGoods = false;
			entry.GetComponent<CityGUIListEntryTooltip>().entry = entry;
			entry.transform.FindChild("InfoGrid").gameObject.SetActive(false);
	
			if (!simple) {
				CityGUI.GetCityGUISpawn(entry, entry.spawnPoint);
			} else {
				entry.transform.FindChild("Upkeep").gameObject.SetActive(false);
			}

			entries.Add(entry);
			
			if (CityGlobal.showedCity.race != FactionRace.UNHALLOWED) {
				entry = ((GameObject)GameObject.Instantiate(simple ? smallEntryTemplate : bigEntryTemplate)).GetComponent<CityGUIBuildingEntry>();
				entry.name = (entriesNameCount++).ToString();
				entry.transform.parent = simple ? smallEntriesStart.transform : bigEntriesStart.transform;
				entry.transform.localPosition = Vector3.zero;
				entry.transform.localScale = Vector3.one;
				entry.costLabel.text = string.Empty;
				entry.nameLabel.text = Localization.Localize("building_TradeGoods");
				entry.turnsLabel.text = string.Empty;
				entry.Template = null;
				entry.housing = false;
				entry.tradeGoods = true;
				entry.GetComponent<CityGUIListEntryTooltip>().entry = entry;
				entry.transform.FindChild("InfoGrid").gameObject.SetActive(false);
				if (!simple) {
					CityGUI.GetCityGUISpawn(entry, entry.spawnPoint);
				} else {
					entry.transform.FindChild("Upkeep").gameObject.SetActive(false);
				}
				
				entries.Add(entry);
			}
		}
		foreach(WFCityBuildingTemplate template in toBuild) {
			entry = ((GameObject)GameObject.Instantiate(simple ? smallEntryTemplate : bigEntryTemplate)).GetComponent<CityGUIBuildingEntry>();
			entry.name = (entriesNameCount++).ToString();
			entry.transform.parent = simple ? smallEntriesStart.transform : bigEntriesStart.transform;
			entry.transform.localPosition = Vector3.zero;
			entry.transform.localScale = Vector3.one;
			entry.costLabel.text = template.productionCost.ToString();
			entry.nameLabel.text = Localization.Localize("building_" + template.buildingID);

			// Unbuildable templates stay visible for information but cannot be picked.
			if (rest.Contains(template)) {
				entry.nameLabel.color = Color.red;
				entry.button.gameObject.SetActive(false);
			}
			
			// A city with no production shows '-' instead of dividing by zero.
			if (CityGlobal.showedCity.productionFromCity == 0) {
				entry.turnsLabel.text = "-";
			} else {
				entry.turnsLabel.text = Mathf.CeilToInt(template.productionCost / CityGlobal.showedCity.productionFromCity).ToString();
			}
			entry.Template = template;
			if (!simple) {
				SetRequiredBuildingsString(entry.prerqLabel, template.race, template.requiredBuildings, CityGlobal.showedCity.buildings);
				entry.scrapValueLabel.text = template.scrapValue.ToString();
			}
			// With no upkeep at all only the gold label stays, showing '-', and the gold end
			// marker and other icons are hidden.
			if ((template.goldCost == 0) && (template.foodCost == 0) && (template.manaCost == 0) && (template.neCost == 0)) {
				entry.goldEnd.gameObject.SetActive(false);
				entry.foodUpkeep.SetActive(false);
				entry.manaUpkeep.SetActive(false);
				entry.neUpkeep.SetActive(false);
				entry.goldUpkeepLabel.text = "-";
			} else {
				// When items before an upkeep item are hidden, it is re-anchored to the end of the
				// nearest shown one, or to chainStart if none is shown, so hidden items leave no
				// gap. Otherwise it keeps its prefab anchor. Example: gold 0, food 0, mana 3
				// anchors mana to chainStart, while gold 2, food 0, mana 3 anchors it to goldEnd.
				if (template.goldCost == 0) {
					entry.goldUpkeep.SetActive(false);
				} else {
					entry.goldUpkeepLabel.text = template.goldCost.ToString();
				}
				if (template.foodCost == 0) {
					entry.foodUpkeep.SetActive(false);
				} else {
					if (template.goldCost == 0) {
						entry.foodUpkeepLabel.GetComponent<UIAnchor>().widgetContainer = entry.chainStart;
					}
					entry.foodUpkeepLabel.text = template.foodCost.ToString();
				}
				if (template.manaCost == 0) {
					entry.manaUpkeep.SetActive(false);
				} else {
					if (template.foodCost == 0) {
						if (template.goldCost == 0) {
							entry.manaUpkeepLabel.GetComponent<UIAnchor>().widgetContainer = entry.chainStart;
						} else {
							entry.manaUpkeepLabel.GetComponent<UIAnchor>().widgetContainer = entry.goldEnd;
						}
					}
					entry.manaUpkeepLabel.text = template.manaCost.ToString();
				}
				if (template.neCost == 0) {
					entry.neUpkeep.SetActive(false);
				} else {
					if (template.manaCost == 0) {
						if (template.foodCost == 0) {
							if (template.goldCost == 0) {
								entry.neUpkeepLabel.GetComponent<UIAnchor>().widgetContainer = entry.chainStart;
							} else {
								entry.neUpkeepLabel.GetComponent<UIAnchor>().widgetContainer = entry.goldEnd;
							}
						} else {
							entry.neUpkeepLabel.GetComponent<UIAnchor>().widgetContainer = entry.foodEnd;
						}
					}
					entry.neUpkeepLabel.text = template.neCost.ToString();
				}
			}
			if (!simple) {
				CityGUI.GetCityGUISpawn(entry, entry.spawnPoint);
			}
			
			entry.GetComponent<CityGUIListEntryTooltip>().entry = entry;
			
			entries.Add(entry);
		}
		
		// Lays out the grid now that every entry of this page is added.
		if (simple) {
			smallEntriesStart.Reposition();
		} else {
			bigEntriesStart.Reposition();
		}
	}
	
	/// <summary>
	/// Writes the localized names of the required building types into label, separated by commas.
	/// Types with no template for the race are dropped, and an empty result shows '-'. A
	/// requirement with no finished building of its type in currentBuildings (one under
	/// construction does not count) is wrapped in the colour tags held in green and end.
	/// </summary>
	public static void SetRequiredBuildingsString(UILabel label, FactionRace race, List<WFCityBuildingType> types, List<WFCityBuilding> currentBuildings) {
		string green = "[ff0000]";
		string end = "[-]";
		
		List<WFCityBuildingTemplate> required = new List<WFCityBuildingTemplate>();
		foreach(WFCityBuildingType requiredType in types) {
			if (WorldFeaturesManager.buildings.ContainsKey(race) && WorldFeaturesManager.buildings[race].ContainsKey(requiredType)) {
				required.Add(WorldFeaturesManager.buildings[race][requiredType]);
			}
		}
		
		label.text = string.Empty;
		if (required.Count == 0) {
			label.text = "-";
		}
		foreach(WFCityBuildingTemplate reqTemplate in required) {
			bool hasRequired = true;
			if (currentBuildings.Any(b => !b.underConstruction && b.type == reqTemplate.type)) {
				hasRequired = false;
			}
			
			label.text += (hasRequired ? green : string.Empty) + Localization.Localize("building_" + reqTemplate.buildingID) + (hasRequired ? end : string.Empty);
			// Compares by reference against the last template, so no comma follows the final name.
			if ((object)reqTemplate != (object)required[required.Count - 1]) {
				label.text += ", ";
			}
		}
	}
	
	/// <summary>
	/// Only cost and turns are rewritten from the current production, so entries keep their place
	/// and layout. Nothing happens while the panel is not showed.
	/// </summary>
	public override void RefreshEntries() {
		if (showed) {
			foreach (CityGUIBuildingEntry entry in entries) {
				if (entry.Template != null) {
					WFCityBuildingTemplate template = entry.Template;
					
					entry.costLabel.text = template.productionCost.ToString();
					if (CityGlobal.showedCity.productionFromCity == 0) {
						entry.turnsLabel.text = "-";
					} else {
						entry.turnsLabel.text = Mathf.CeilToInt(template.productionCost / CityGlobal.showedCity.productionFromCity).ToString();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Total for paging: BuildingsToBuild, the other unbuilt templates of the race, plus the one or
	/// two fixed entries.
	/// </summary>
	public override int GetEntriesCount() {
		bool unhallowed = CityGlobal.showedCity.race != FactionRace.UNHALLOWED;
		
		List<WFCityBuildingTemplate> toBuild = CityGlobal.showedCity.BuildingsToBuild;
		List<WFCityBuildingTemplate> rest = new List<WFCityBuildingTemplate>();
		foreach(var kvp in WorldFeaturesManager.buildings[CityGlobal.showedCity.race]) {
			if (!toBuild.Contains(kvp.Value) && !CityGlobal.showedCity.buildings.Any(bi => bi.type == kvp.Value.type)) {
				rest.Add(kvp.Value);
			}
		}
		
		return toBuild.Count + rest.Count + (unhallowed ? 2 : 1);
	}
}
