/*
 * Shows the paged list of the city's finished buildings, leaving out any still under construction.
 * ShowEntries filters the city's buildings and takes one page of SIMPLE_COUNT or BIG_COUNT items
 * according to the shared simple flag. It then instantiates one entry per building with its name
 * and upkeep, and the big form adds scrap value and a CityGUI.GetCityGUISpawn call.
 * GetEntriesCount applies the same filter, so the page count matches what ShowEntries can show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CityGUICurrentBuildingsPanel : CityGUIEntriesPanel {
	/// <summary>
	/// Entries of the page last built by ShowEntries.
	/// </summary>
	private List<CityGUICurrentBuildingEntry> entries;
	
	public override void ShowEntries(bool reshow) {
		base.ShowEntries(reshow);
		
		int entriesNameCount = 10;
		bool simple = CityGUIEntriesPanelControl.simple;
		
		entries = new List<CityGUICurrentBuildingEntry>();
		List<WFCityBuilding> buildings = CityGlobal.showedCity.buildings.Where(b => !b.underConstruction).ToList();
		// There are no fixed entries here, so pages start at plain multiples of the page size.
		// Example in big view (4 per page) with 10 buildings: page 2 starts at 8 and takes min(10,
		// 12) - 8 = 2.
		int fromIndex = Mathf.Max(0, page * (simple ? SIMPLE_COUNT : BIG_COUNT));
		int count = Mathf.Min(buildings.Count, ((page + 1) * (simple ? SIMPLE_COUNT : BIG_COUNT))) - fromIndex;
		
		// A page past the end gives a count of zero or less and an empty page.
		if (count > 0) {
			buildings = buildings.GetRange(fromIndex, count);
		} else {
			buildings.Clear();
		}
		
		foreach(WFCityBuilding building in buildings) {
			CityGUICurrentBuildingEntry entry = ((GameObject)GameObject.Instantiate(simple ? smallEntryTemplate : bigEntryTemplate)).GetComponent<CityGUICurrentBuildingEntry>();
			entry.name = (entriesNameCount++).ToString();
			// Reparenting keeps the world position, so local position and scale are reset to fit
			// the grid.
			entry.transform.parent = simple ? smallEntriesStart.transform : bigEntriesStart.transform;
			entry.transform.localPosition = Vector3.zero;
			entry.transform.localScale = Vector3.one;
			entry.nameLabel.text = Localization.Localize("building_" + building.template.buildingID);
			entry.building = building;
			
			WFCityBuildingTemplate template = entry.building.template;
			
			// Same upkeep layout as the build list. No upkeep leaves only the gold label showing
			// '-', and a shown item whose predecessors are hidden is anchored to chainStart,
			// goldEnd or foodEnd.
			if ((template.goldCost == 0) && (template.foodCost == 0) && (template.manaCost == 0) && (template.neCost == 0)) {
				entry.goldEnd.gameObject.SetActive(false);
				entry.foodUpkeep.SetActive(false);
				entry.manaUpkeep.SetActive(false);
				entry.neUpkeep.SetActive(false);
				entry.goldUpkeepLabel.text = "-";
			} else {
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
				entry.scrapValueLabel.text = template.scrapValue.ToString();
				CityGUI.GetCityGUISpawn(entry, entry.spawnPoint);
			}
			
			entry.GetComponent<CityGUIListEntryTooltip>().entry = entry;
			
			entries.Add(entry);
		}
		
		if (simple) {
			smallEntriesStart.Reposition();
		} else {
			bigEntriesStart.Reposition();
		}
	}
	
	public override void RefreshEntries() {
	}
	
	public override int GetEntriesCount() {
		return CityGlobal.showedCity.buildings.Count(b => !b.underConstruction);
	}
}
