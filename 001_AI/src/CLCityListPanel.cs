/*
 * City list window. `ShowPanel` stores the city list in a static field and builds one row per
 * city. `FillEntries` destroys the old rows, creates new ones under the shared
 * `WorldGUI.citiesList` grid, and sets each row's name, race, capital marker and atlases. It then
 * calls `RefillEntry` to fill in the numbers. `RefillEntry` is also called alone by the tax slider
 * and worker buttons to update a single row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CLCityListPanel : GenericGUIWindow 
{
    public GameObject entryTemplate;

    /// <summary>
    /// Static and shared by all instances. When it is null, `FillEntries` leaves the list empty.
    /// </summary>
    public static List<WFCity> cities;

    /// <summary>
    /// Index-aligned with `cities`: entry i shows `cities[i]`.
    /// </summary>
    public List<CLCityEntry> entries = new List<CLCityEntry>();

    public Transform gridBeginning;

    public UIGrid grid;

    public float collapsedOffset = 0.05f;
    public float expandedOffset = 0.1f;

	//race atlases
	  
	public UIAtlas HM;
	/// <summary>
	/// Race atlases, picked per city in `AssignWorkerAtlas`. `UH` is also used for the Unhallowed
	/// income icon.
	/// </summary>
	public UIAtlas UH;
	public UIAtlas D;
	public UIAtlas GE;
	public UIAtlas MY;
	public UIAtlas DE;
	public UIAtlas DW;
	public UIAtlas O;
	
	public UIAtlas SHARED;
		
	
	public void ShowPanel(List<WFCity> cities)
	{
		// Registers itself as an active GUI window before filling and showing.
		WorldGlobal.gui.activeGUIWindow.Add(this);
		CLCityListPanel.cities = cities;
		FillEntries();
		gameObject.SetActive(true);
    }

    /// <summary>
    /// Can also be run from the inspector's context menu to rebuild the rows.
    /// </summary>
    [ContextMenu("Refill")]
    public void FillEntries()
    {
        Utils.DestroyChildrenImmidiate(WorldGUI.citiesList.gridBeginning);

        entries.Clear();

        if (cities == null)
            return;

        // Because `entries` has just been cleared, this loop creates exactly `cities.Count` new
        // rows.
        if (cities.Count > entries.Count)
        {
            while (cities.Count > entries.Count)
            {
                GameObject newE = Instantiate(entryTemplate) as GameObject;
                newE.transform.parent = WorldGUI.citiesList.gridBeginning;
                newE.transform.localScale = Vector3.one;
                entries.Add(newE.GetComponent<CLCityEntry>());
            }
        }
        else
            if (cities.Count < entries.Count)
            {
                int z = (entries.Count - cities.Count);
                for (int i = 0; i < z; i++)
                {
                    entries.RemoveAt(i);
                }
            }

        for (int i = 0; i < entries.Count; i++)
        {
            entries[i].transform.localPosition = Vector3.zero;
			entries[i].nameLabel.text = cities[i].name.ToUpper();
			entries[i].raceLabel.text = Localization.instance.Get(cities[i].race.ToString());
			
			// `RefillEntry` later rewrites this label with the growth rounded to two decimals.
			entries[i].populationLabel.text  = string.Format( Localization.Localize("cl_Population"), cities[i].CurrentPopulation.ToString() + "(" + Utils.SignAndValue(cities[i].populationGrowth) + ")");

			NGUITools.AddWidgetCollider(entries[i].raceLabel.gameObject);
            // Places the capital icon just right of the race text: its x is the label's x plus the
            // label's width times its scale. z = -1 draws it in front.
            entries[i].capitalSprite.transform.localPosition = new Vector3(entries[i].raceLabel.transform.localPosition.x + entries[i].raceLabel.relativeSize.x * entries[i].raceLabel.transform.localScale.x, entries[i].capitalSprite.transform.localPosition.y, -1);
            entries[i].city = cities[i];
			
			entries[i].incomeSprite.atlas = cities[i].race == FactionRace.UNHALLOWED ? UH : SHARED;
			
			
			
			if(entries[i].city.IsCapital)
			{
				entries[i].capitalSprite.enabled  = true;
			}else{
				entries[i].capitalSprite.enabled  = false;
			}
			
			AssignWorkerAtlas(entries[i]);
			
    	  RefillEntry(entries[i]);
        }

        // Asks the grid to lay the rows out again on its next update.
        grid.repositionNow = true;		
    }
	
	/// <summary>
	/// Recomputes the city's resources first, so that every value written below is current.
	/// </summary>
	public void RefillEntry(CLCityEntry entry)
	{
		entry.city.CheckResources();
		
		entry.populationLabel.text  = string.Format( Localization.Localize("cl_Population"), entry.city.CurrentPopulation.ToString() + "(" + Utils.Sign(entry.city.populationGrowth) + Math.Round(entry.city.populationGrowth, 2) + ")");
		
		if (entry.city.CurrentBuildEntry != null)
		{
			if (entry.city.CurrentBuildEntry.unit != null)
			{
				entry.producingLabel.text = string.Format(Localization.Localize("cl_Producing"), Localization.Localize(entry.city.CurrentBuildEntry.unit.battleStats.name.ToString()));
				// Turns left is the construction cost divided by city production, rounded up.
				// Production of 0 or less shows "-" instead of dividing.
				entry.turnsLabel.text = string.Format(Localization.Localize("cl_Turns"), entry.city.productionFromCity > 0 ? Mathf.CeilToInt(entry.city.CurrentConstructionCost / entry.city.productionFromCity).ToString() : "-"); 
			}
			else if (entry.city.CurrentBuildEntry.building != null)
			{
				entry.producingLabel.text = string.Format(Localization.Localize("cl_Producing"), Localization.Localize("building_" + entry.city.CurrentBuildEntry.building.spawnId.ToString()));
				entry.turnsLabel.text = string.Format(Localization.Localize("cl_Turns"), entry.city.productionFromCity > 0 ? Mathf.CeilToInt(entry.city.CurrentConstructionCost / entry.city.productionFromCity).ToString() : "-"); 
			}
			else 
              {
				// Housing and trade goods have no construction cost, so turns always shows "-"
				// here.
				if(entry.city.housing == true)
				{
                  entry.producingLabel.text = string.Format(Localization.Localize("cl_Producing"), Localization.Localize("building_Housing"));
				}
				else
					if(entry.city.tradeGoods == true)
					{
                  entry.producingLabel.text = string.Format(Localization.Localize("cl_Producing"), Localization.Localize("building_TradeGoods"));
					}
					entry.turnsLabel.text = string.Format(Localization.Localize("cl_Turns"), "-");
			}
		}else{
			entry.producingLabel.text = string.Format(Localization.Localize("cl_Producing"), "-");
			entry.turnsLabel.text = string.Format(Localization.Localize("cl_Turns"), "-");
		}
		
		// Unhallowed cities show "-" for gold and food. Gold shown is `goldFromCity` plus
		// `buildingsGoldCost`, rounded to 2 places.
		entry.goldLabel.text = entry.city.race == FactionRace.UNHALLOWED ? "-" : Math.Round(entry.city.goldFromCity + entry.city.buildingsGoldCost,2) +"";
		entry.foodLabel.text = entry.city.race == FactionRace.UNHALLOWED ? "-" : Math.Round(entry.city.foodFromCity,2) +"";
		
		entry.productionLabel.text = Math.Round(entry.city.productionFromCity,2) +"";
		
		entry.manaLabel.text = Math.Round(entry.city.powerFromCity,2)+"";
		
      
		entry.researchLabel.text = entry.city.researchFromCity+"";
		
		// The opposite of the gold and food rule: only Unhallowed cities show this value.
		entry.neLabel.text = entry.city.race == FactionRace.UNHALLOWED ? Math.Round(entry.city.neFromCity,2) +"" : "-";
		
		entry.unrestObject.SetActive(entry.city.race == FactionRace.UNHALLOWED ? false : true);
		
		// The bar fills with the complement of unrest, so unrest 0.25 gives a fill of 0.75.
		entry.unrestFill.fillAmount = 1-entry.city.Unrest;
		
		entry.workerCount.text = entry.city.workerCount.ToString();
		// Shown as minimum farmers plus extras. With a minimum of 3 and 5 farmers this reads "3 +
		// 2".
		entry.farmerCount.text = entry.city.minimalFarmerCount +" + " + (entry.city.farmerCount - entry.city.minimalFarmerCount);
		entry.researcherCount.text = entry.city.researcherCount.ToString();
		entry.rebelCount.text = entry.city.race == FactionRace.UNHALLOWED ? "-" : entry.city.RebelsCount.ToString();
		
		entry.lButton.entry = entry;
		entry.eButton.entry = entry;
		
		// `defaultWorkerMode` 0 marks farmer, 1 marks worker and 2 marks sage. Any other value
		// leaves all three markers off.
		entry.defaultFarmer.enabled = entry.city.defaultWorkerMode == 0;
		entry.defaultWorker.enabled = entry.city.defaultWorkerMode == 1;
		entry.defaultSage.enabled = entry.city.defaultWorkerMode == 2;
		
		entry.farmerButton.city = entry.city;
	    entry.workerButton.city = entry.city;
		entry.sageButton.city = entry.city;
		
	}

	public void AssignWorkerAtlas(CLCityEntry entry)
	{
		// `HM` is the fallback for any race not listed in the switch.
		UIAtlas a = HM;
		
		switch(entry.city.race)
		{
			case FactionRace.DRACONIANS: a = D; break;
			case FactionRace.UNHALLOWED: a = UH; break;
			case FactionRace.HIGH_MEN: a = HM; break;
			case FactionRace.GRAY_ELVES: a = GE; break;
			case FactionRace.DARK_ELVES: a = DE; break;
			case FactionRace.DWARVES: a = DW; break;
			case FactionRace.INSECTOIDS: a = MY; break;
			case FactionRace.ORCS: a = O; break;
		}
		
		entry.worker.atlas = a;
		entry.farmer.atlas = a;
		entry.rebel.atlas = a;
		entry.researcher.atlas = a;
		
		entry.workerFrame.atlas = a;
		entry.farmerFrame.atlas = a;
		entry.rebelFrame.atlas = a;
		entry.researcherFrame.atlas = a;

        entry.farmerTextFrame.atlas = a;
	}
	
	public override void CloseWindow()
	{
		base.CloseWindow();
		
		gameObject.SetActive(false);
	}
}
