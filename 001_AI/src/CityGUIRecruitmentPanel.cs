/*
 * Lists the units a city can recruit on the current page. The city's available units come first,
 * followed by every other template of the city's race whose battle type is UNIT or SHIP; those
 * locked ones are shown in red with their button hidden. The combined list is sliced by page in
 * the same way as the queue panel. All rows get the packed upkeep icons, and big rows also get
 * required-building text, hidden score labels and a spawn call. GetEntriesCount counts the same
 * combined list, so the control's page count matches what ShowEntries can slice.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Панелька юнитов
/// Класс отвечает за просчет доступных юнитов в городе
/// </summary>
public class CityGUIRecruitmentPanel : CityGUIEntriesPanel
{
    private List<CityGUIUnitEntry> entries;

    public override void ShowEntries(bool reshow)
    {
        base.ShowEntries(reshow);

        bool simple = CityGUIEntriesPanelControl.simple;
        // Refreshed before avaliableUnits is copied below.
        CityGlobal.showedCity.RefreshAvaliableUnits(false);
        
        int z = 10;
        entries = new List<CityGUIUnitEntry>();
        // A copy of the city's list, so the locked units added below stay out of the city's own.
        List<WorldUnitTemplate> toShow = new List<WorldUnitTemplate>(CityGlobal.showedCity.avaliableUnits);
        // Locked templates are those of the city's race with type UNIT or SHIP that are missing
        // from the copied list; they appear in the order unitsTemplate enumerates them.
        var newUnits = Singleton<WorldArmyManager>.Me.unitsTemplate
                       .Where(ut => ut.Value.race == CityGlobal.showedCity.race && 
                                  (ut.Value.battleStats.type == UnitType.UNIT || ut.Value.battleStats.type == UnitType.SHIP) && 
                                   !toShow.Contains(ut.Value))
                       .Select(kvp => kvp.Value)
                       .ToList();
        toShow.AddRange(newUnits);
        
        // With 3 available units, 4 locked ones and a page size of 5, page 0 shows items 0 to 4
        // and page 1 shows min(7, 10) - 5 = 2 items.
        int skip = Mathf.Max(0, page * (simple ? SIMPLE_COUNT : BIG_COUNT));
        int count = Mathf.Min(toShow.Count, (page + 1) * (simple ? SIMPLE_COUNT : BIG_COUNT)) - skip;
        
        if (count > 0)
        {
            // The list is sliced here instead of the city's list being changed.
            toShow = toShow.GetRange(skip, count);
        }
        else
        {
            // A page past the end shows no rows.
            toShow.Clear();
        }
        
        //create entries, units not yet available are marked red
        foreach (var unitTemplate in toShow)
        {
            CityGUIUnitEntry entry = Instantiate(simple ? smallEntryTemplate : bigEntryTemplate).GetComponent<CityGUIUnitEntry>();
            entry.gameObject.name = z++.ToString();
            entry.transform.parent = simple ? smallEntriesStart.transform : bigEntriesStart.transform;
            entry.transform.localPosition = Vector3.zero;
            entry.transform.localScale = Vector3.one;
            
            entry.costLabel.text = unitTemplate.ProductionCost(CityGlobal.showedCity).ToString();
            entry.nameLabel.text = Localization.instance.Get("unit_" + unitTemplate.id);
            // Locked units keep their cost and turns but get a red name and a deactivated button.
            if (newUnits.Contains(unitTemplate))
            {
                entry.nameLabel.color = Color.red;
                entry.button.gameObject.SetActive(false);
            }
            
            // A production cost of 60 at production 25 gives ceil(2.4) = 3 turns; zero production
            // shows '-'.
            if (CityGlobal.showedCity.productionFromCity == 0f)
            {
                entry.turnsLabel.text = "-";
            }
            else
            {
                entry.turnsLabel.text = Mathf.CeilToInt(unitTemplate.ProductionCost(CityGlobal.showedCity) / CityGlobal.showedCity.productionFromCity).ToString();
            }
            
            entry.template = unitTemplate;//saving template in entry
            
            if (!simple)
            {
                // Lists the unit's required buildings against the ones the city has.
                CityGUIBuildingPanel.SetRequiredBuildingsString(entry.prerqLabel, unitTemplate.race, 
                                                                unitTemplate.requiredBuildings, CityGlobal.showedCity.buildings);
                //hide score labels
                entry.scrapValueLabel.transform.parent.FindChild("Label").gameObject.SetActive(false);
                // The scrap value label and its sibling caption named Label are both hidden.
                entry.scrapValueLabel.enabled = false;
            }
            
            //hide empty upkeep
            if (unitTemplate.goldUpkeepCost == 0 &&
                unitTemplate.foodUpkeepCost == 0 &&
                unitTemplate.manaUpkeepCost == 0 &&
                unitTemplate.neUpkeepCost == 0)
            {
                // Upkeep icons pack in the same way as queue rows; unlike the queue panel, this
                // also runs for small rows.
                entry.goldEnd.gameObject.SetActive(false);
                entry.foodUpkeep.SetActive(false);
                entry.manaUpkeep.SetActive(false);
                entry.neUpkeep.SetActive(false);
                entry.goldUpkeepLabel.text = "-";
                
            }
            else
            {
                if (unitTemplate.goldUpkeepCost == 0)
                {
                    entry.goldUpkeep.SetActive(false);
                }
                else
                {
                    entry.goldUpkeepLabel.text = unitTemplate.goldUpkeepCost.ToString();
                }
                
                if (unitTemplate.foodUpkeepCost == 0)
                {
                    entry.foodUpkeep.SetActive(false);
                }
                else
                {
                    if (unitTemplate.goldUpkeepCost == 0)
                    {
                        entry.foodUpkeepLabel.GetComponent<UIAnchor>().widgetContainer = entry.chainStart;
                    }
                    entry.foodUpkeepLabel.text = unitTemplate.foodUpkeepCost.ToString();
                }
                
                if (unitTemplate.manaUpkeepCost == 0)
                {
                    entry.manaUpkeep.SetActive(false);
                }
                else
                {
                    if (unitTemplate.foodUpkeepCost == 0)
                    {
                        if (unitTemplate.goldUpkeepCost == 0)
                        {
                            entry.manaUpkeepLabel.GetComponent<UIAnchor>().widgetContainer = entry.chainStart;
                        }
                        else
                        {
                            entry.manaUpkeepLabel.GetComponent<UIAnchor>().widgetContainer = entry.goldEnd;
                        }
                    }
                    entry.manaUpkeepLabel.text = unitTemplate.manaUpkeepCost.ToString();
                }
                
                if (unitTemplate.neUpkeepCost == 0)
                {
                    entry.neUpkeep.SetActive(false);
                }
                else
                {
                    if (unitTemplate.manaUpkeepCost == 0)
                    {
                        if (unitTemplate.foodUpkeepCost == 0)
                        {
                            if (unitTemplate.goldUpkeepCost == 0)
                            {
                                entry.neUpkeepLabel.GetComponent<UIAnchor>().widgetContainer = entry.chainStart;
                            }
                            else
                            {
                                entry.neUpkeepLabel.GetComponent<UIAnchor>().widgetContainer = entry.goldEnd;
                            }
                        }
                        else
                        {
                            entry.neUpkeepLabel.GetComponent<UIAnchor>().widgetContainer = entry.foodEnd;
                        }
                    } 
                    entry.neUpkeepLabel.text = unitTemplate.neUpkeepCost.ToString();
                }
            }
            
            if (!simple)
            {
                // Only big rows get the spawn call.
                CityGUI.GetCityGUISpawn(entry, entry.spawnPoint);
            }
            entries.Add(entry);
        }

        (simple ? smallEntriesStart : bigEntriesStart).Reposition();
    }

    public override void RefreshEntries()
    {
        if (showed)
        {
            // Rewrites cost and turns on existing rows, locked ones included, without re-checking
            // which units are available.
            foreach (var entry in entries)
            {
                if (entry.template != null)
                {
                    WorldUnitTemplate unitTemplate = entry.template;
                    entry.costLabel.text = unitTemplate.ProductionCost(CityGlobal.showedCity).ToString();
                    if (CityGlobal.showedCity.productionFromCity == 0f)
                    {
                        entry.turnsLabel.text = "-";
                    }
                    else
                    {
                        entry.turnsLabel.text = Mathf.CeilToInt(unitTemplate.ProductionCost(CityGlobal.showedCity) / CityGlobal.showedCity.productionFromCity).ToString();
                    }
                }
            }
        }
    }
    
    public override int GetEntriesCount()
    {
        // Reads avaliableUnits without refreshing it first, so it counts whatever the last
        // RefreshAvaliableUnits left.
        return CityGlobal.showedCity.avaliableUnits.Count + 
               Singleton<WorldArmyManager>.Me.unitsTemplate
                   .Count(ut => ut.Value.race == CityGlobal.showedCity.race && (ut.Value.battleStats.type == UnitType.UNIT || ut.Value.battleStats.type == UnitType.SHIP) && 
                               !CityGlobal.showedCity.avaliableUnits.Contains(ut.Value));
    }
}
