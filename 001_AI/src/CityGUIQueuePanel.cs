/*
 * Builds the rows of the city's construction queue panel for the current page, one instantiated
 * entry per queue item, using the small or big template according to the shared simple flag. Each
 * row shows cost, name and turns. Big rows also get scrap value, a packed chain of non-zero upkeep
 * icons and a CityGUI.GetCityGUISpawn call at their spawnPoint. RefreshEntries only rewrites cost
 * and turns on the rows already made, so ShowEntries must run again when the queue itself changes.
 * GetEntriesCount gives the queue length that the panel control pages by.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Панель показывает очередь строительства
/// </summary>
public class CityGUIQueuePanel : CityGUIEntriesPanel
{
    /// <summary>
    /// Rows made by the last ShowEntries; RefreshEntries walks this list.
    /// </summary>
    private List<CityGUIQueueEntry> entries;

    public override void ShowEntries(bool reshow)
    {
        base.ShowEntries(reshow);
        
        entries = new List<CityGUIQueueEntry>();
        
        bool simple = CityGUIEntriesPanelControl.simple;
        // Row objects are named 10, 11, 12 and so on, in creation order.
        int z = 10;

        List<WFCityBuildQueueEntry> toShow = CityGlobal.showedCity.buildQueue;
        // With a page size of 5 on page 2, skip is 10 and count is min(queue, 15) - 10. A queue of
        // 12 yields items 10 and 11; a queue of 8 yields -2, which leaves no rows.
        int skip = Mathf.Max(0, page * (simple ? SIMPLE_COUNT : BIG_COUNT));
        int count = Mathf.Min(toShow.Count, (page + 1) * (simple ? SIMPLE_COUNT : BIG_COUNT)) - skip;

        if (count > 0)
        {
            toShow = toShow.GetRange(skip, count);
        }
        else
        {
            toShow = new List<WFCityBuildQueueEntry>();
        }

        //create entries
        foreach (var queueEntry in toShow)
        {
            CityGUIQueueEntry entry = Instantiate(simple ? smallEntryTemplate : bigEntryTemplate).GetComponent<CityGUIQueueEntry>();
            entry.gameObject.name = z++.ToString();
            entry.transform.parent = simple ? smallEntriesStart.transform : bigEntriesStart.transform;
            entry.transform.localPosition = Vector3.zero;
            entry.transform.localScale = Vector3.one;

            // Only the first queue item shows CurrentConstructionCost before a slash; the cast to
            // object compares references, not values.
            entry.costLabel.text = (object)queueEntry == (object)CityGlobal.showedCity.buildQueue[0] ? 
                                    CityGlobal.showedCity.CurrentConstructionCost + "/" : 
                                    string.Empty;
            entry.costLabel.text += queueEntry.BuildCost.ToString();
            entry.nameLabel.text  = queueEntry.LocalizedName;
            entry.qentry = queueEntry;
            
            // Housing and trade goods rows hide InfoGrid. Others show turns as ceil(BuildCost /
            // productionFromCity), so a cost of 50 at production 12 gives ceil(4.17) = 5; zero
            // production shows '-' instead of dividing by zero.
            if (queueEntry.housing || queueEntry.tradeGoods)
            {
                entry.transform.FindChild("InfoGrid").gameObject.SetActive(false);
            }
            else if (CityGlobal.showedCity.productionFromCity == 0f)
            {
                entry.turnsLabel.text = "-";
            }
            else
            {
                entry.turnsLabel.text = Mathf.CeilToInt(queueEntry.BuildCost / CityGlobal.showedCity.productionFromCity).ToString();
            }
            
            // The upkeep block runs only for big rows that are neither housing nor trade goods.
            if (!simple && !queueEntry.housing && !queueEntry.tradeGoods)
            {
                //show scrap value
                if (queueEntry.building != null)
                {
                    entry.scrapValueLabel.text = queueEntry.building.scrapValue.ToString();
                }
                else
                {
                    entry.scrapValueLabel.enabled = false;
                }
                //hide empty upkeep
                if (queueEntry.GoldUpkeep == 0 &&
                    queueEntry.FoodUpkeep == 0 &&
                    queueEntry.ManaUpkeep == 0 &&
                    queueEntry.NEUpkeep == 0)
                {
                    // With no upkeep at all, every icon after gold is hidden and the gold label
                    // shows '-'.
                    entry.goldEnd.gameObject.SetActive(false);
                    entry.foodUpkeep.SetActive(false);
                    entry.manaUpkeep.SetActive(false);
                    entry.neUpkeep.SetActive(false);
                    entry.goldUpkeepLabel.text = "-";
                }
                else
                {
                    // A zero upkeep hides its icon. Each non-zero label anchors to the end of the
                    // nearest shown icon before it, or to chainStart if there is none, so the
                    // visible icons stay packed. With gold 0, food 0, mana 2 and NE 1, mana
                    // anchors to chainStart and NE keeps its default anchor.
                    if (queueEntry.GoldUpkeep == 0)
                    {
                        entry.goldUpkeep.SetActive(false);
                    }
                    else
                    {
                        entry.goldUpkeepLabel.text = queueEntry.GoldUpkeep.ToString();
                    }
                    if (queueEntry.FoodUpkeep == 0)
                    {
                        entry.foodUpkeep.SetActive(false);
                    }
                    else
                    {
                        if (queueEntry.GoldUpkeep == 0)
                        {
                            entry.foodUpkeepLabel.GetComponent<UIAnchor>().widgetContainer = entry.chainStart;
                        }
                        entry.foodUpkeepLabel.text = queueEntry.FoodUpkeep.ToString();
                    }
                    if (queueEntry.ManaUpkeep == 0)
                    {
                        entry.manaUpkeep.SetActive(false);
                    }
                    else
                    {
                        if (queueEntry.FoodUpkeep == 0)
                        {
                            if (queueEntry.GoldUpkeep == 0)
                            {
                                entry.manaUpkeepLabel.GetComponent<UIAnchor>().widgetContainer = entry.chainStart;
                            }
                            else
                            {
                                entry.manaUpkeepLabel.GetComponent<UIAnchor>().widgetContainer = entry.goldEnd;
                            }
                        }
                        entry.manaUpkeepLabel.text = queueEntry.ManaUpkeep.ToString();
                    }
                    if (queueEntry.NEUpkeep == 0)
                    {
                        entry.neUpkeep.SetActive(false);
                    }
                    else
                    {
                        if (queueEntry.ManaUpkeep == 0)
                        {
                            if (queueEntry.FoodUpkeep == 0)
                            {
                                if (queueEntry.GoldUpkeep == 0)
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
                        entry.neUpkeepLabel.text = queueEntry.NEUpkeep.ToString();
                    }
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
        // Does nothing while hidden; housing and trade goods rows are skipped because they show no
        // turns.
        if (showed)
        {
            //fast refresh costs and duration
            foreach (var entry in entries)
            {
                WFCityBuildQueueEntry quitem = entry.qentry;
                if (quitem.housing || quitem.tradeGoods) continue;
                entry.costLabel.text = (object)quitem == (object)CityGlobal.showedCity.buildQueue[0] ? 
                                        CityGlobal.showedCity.CurrentConstructionCost + "/" : 
                                        string.Empty;
                entry.costLabel.text += quitem.BuildCost.ToString();
                if (CityGlobal.showedCity.productionFromCity == 0f)
                {
                    entry.turnsLabel.text = "-";
                }
                else
                {
                    entry.turnsLabel.text = Mathf.CeilToInt(quitem.BuildCost / CityGlobal.showedCity.productionFromCity).ToString();
                }
            }
        }
    }

    public override int GetEntriesCount()
    {
        // Must match the list that ShowEntries slices, or the page count drifts from the rows.
        return CityGlobal.showedCity.buildQueue.Count;
    }
}
