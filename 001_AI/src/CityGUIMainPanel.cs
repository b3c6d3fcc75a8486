/*
 * Drives the city screen's main panel for CityGlobal.showedCity. It fills the income, population
 * and job labels, the garrisoned army's icons, the build queue, the perk strip and the owner's
 * global resources. Start applies the race-specific layout once and calls Refresh, which rebuilds
 * everything from the city's current state. ButtonClick moves citizens between farmers and workers
 * or researchers, then asks CityGUI to refresh. FillQueue and FillPerks destroy and recreate their
 * grid children from templates each time, so state on those objects lasts only until the next
 * refresh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CityGUIMainPanel : MonoBehaviour {
	/// <summary>
	/// Refresh enables only the frame whose index equals the city's default worker mode and loops
	/// over indices 0 to 2, so three frames are expected.
	/// </summary>
	public UISprite[] defaultWorkerFrames = new UISprite[3];
	public UILabel cityNameLabel;
	public UILabel raceNameLabel;
	public UILabel populationLabel;
	public UILabel goldIncomeLabel;
	public UILabel foodIncomeLabel;
	public UILabel manaIncomeLabel;
	public UILabel productionPointsLabel;
	public UILabel researchersPointsLabel;
	public UILabel NEIncomeLabel;
	public UILabel farmersCountLabel;
	public UILabel workersCountLabel;
	public UILabel researchersCountLabel;
	public UILabel rebelsCountLabel;
	public UIButton workersPlusButton;
	public UIButton workersMinusButton;
	public UIButton researchersPlusButton;
	public UIButton researchersMinusButton;
	public UIButton perksNextButton;
	public UIButton perksPrevButton;
	public UIButton backButton;
	public UISprite[] unitsIcons;
	public UIButton nextCity;
	public UIButton previousCity;
	public GameObject rebelsGO;
	public GameObject farmersGO;
	public GameObject globalGoldGO, globalFoodGO, globalNEGO;
	
	public UISprite militiaSprite;
	public UILabel militiaCount;
	
	public UIGrid perksGrid;
	
	/// <summary>
	/// Refresh copies the city's spell list here before calling FillPerks, which reads it.
	/// </summary>
	[System.NonSerialized]
	public List<StrategicSpell> activeSpells = new List<StrategicSpell>();
	
	public CityGUIPurchaseButton purchaseButton;
	
	//Global state
	public UILabel globalFoodLabel;
	public UILabel globalManaLabel;
	public UILabel globalGoldLabel;
	public UILabel globalNELabel;
	
	//Queue stuff
	[Space(10)]
	public UIGrid queueGrid;
	/// <summary>
	/// Cloned once per queue row; the clone must carry a CityGUIQueueEntry with a button.
	/// </summary>
	public GameObject queueTemplate;
	public GameObject productionSpriteTemplate;

	//Perks stuff
	[Space(20)]
	public CGUIPerkResource resourcePerkTemplate;
	public CGUIPerkBuilding buildingPerkTemplate;
	public CGUIPerkEvent eventPerkTemplate;
	public CGUIPerkSpell spellPerkTemplate;

    public UIGrid mainResGrid;

	/// <summary>
	/// Position that list open buttons slide back to when the pointer leaves them.
	/// </summary>
	public Transform listButtonStopTransform;

    /// <summary>
    /// Unhallowed cities hide rebels and food, show negative energy, and move the farmers block to
    /// local y 0 instead of 51.3779. The resource grid is then laid out again before the first
    /// Refresh.
    /// </summary>
    void Start() {
        rebelsGO.SetActive(CityGlobal.showedCity.race != FactionRace.UNHALLOWED);
        farmersGO.transform.localPosition = new Vector3(farmersGO.transform.localPosition.x, CityGlobal.showedCity.race == FactionRace.UNHALLOWED ? 0.0f : 51.3779f, farmersGO.transform.localPosition.z);
        globalFoodGO.SetActive(CityGlobal.showedCity.race != FactionRace.UNHALLOWED);
        globalNEGO.SetActive(CityGlobal.showedCity.race == FactionRace.UNHALLOWED);
        mainResGrid.Reposition();
        Refresh();
	}

	/// <summary>
	/// activeSpells must be set before FillPerks, which reads it.
	/// </summary>
	public void Refresh() {
		WFCity city = CityGlobal.showedCity;
		
		cityNameLabel.text = city.name;
		raceNameLabel.key = city.race.ToString();
		raceNameLabel.Localize();
		populationLabel.text = Localization.instance.Get("cs_PopulationLabel") + " " + city.CurrentPopulation + " (" + Utils.SignAndRoundedValue(city.populationGrowth) + ")";
		goldIncomeLabel.text = (city.goldFromCity + city.buildingsGoldCost).ToString("N2");
        foodIncomeLabel.text = (CityGlobal.showedCity.race == FactionRace.UNHALLOWED) ? Localization.Localize("NA") : city.foodFromCity.ToString("N2");
		manaIncomeLabel.text = city.powerFromCity.ToString("N2");
		productionPointsLabel.text = city.productionFromCity.ToString("N2");
		researchersPointsLabel.text = city.researchFromCity.ToString("N2");
		// Farmers show as the required minimum plus the extra ones, so 10 farmers with a minimum
		// of 6 read "6 + 4".
		farmersCountLabel.text = city.minimalFarmerCount + " + " + (city.farmerCount - city.minimalFarmerCount);
		workersCountLabel.text = city.workerCount.ToString();
		researchersCountLabel.text = city.researcherCount.ToString();
		rebelsCountLabel.text = city.RebelsCount.ToString();
		activeSpells = city.activeSpells;
        NEIncomeLabel.text = (CityGlobal.showedCity.race == FactionRace.UNHALLOWED) ? city.neFromCity.ToString("N2") : "NA";
		FillQueue();
		FillUnitsIcons(0);
		FillPerks(0);
		RefreshNavigationButtons();
		// Purchasing needs something queued, so the button is off while the queue is empty.
		if (city.buildQueue.Count == 0) {
			purchaseButton.Disable();
		} else {
			purchaseButton.Enable();
		}
		
		// Global resources and the tutorial are updated only when editing is allowed, and the
		// city's captor is read as a WorldSorcererLord.
		if (!CityGlobal.readOnly) {
			WorldSorcererLord owner = city.CapturedBy as WorldSorcererLord;
			globalGoldLabel.text = System.Math.Round(owner.Gold).ToString() + " (" + Utils.SignAndRoundedValue(owner.GoldDiff) + ")";
			// Food is clamped to 0..MaxFoodStorage before rounding to two places, so 130 stored
			// with a cap of 100 shows 100.
			globalFoodLabel.text = System.Math.Round(Mathf.Clamp(owner.Food, 0, owner.MaxFoodStorage), 2) + " (" + Utils.SignAndRoundedValue(owner.FoodDiff) + ")";
			globalManaLabel.text = Mathf.RoundToInt(owner.manaCrystals) + " (" + Utils.SignAndRoundedValue(owner.ManaDiff) + ")";
			globalNELabel.text = owner.NegativeEnergy.ToString("F0") + " (" + Utils.SignAndRoundedValueFood(owner.NegativeEnergyDiff) + ")";
			
			Singleton<TutorialManager>.Me.FireTutorial(GUIType.CityGUI, TutorialType.City_Screen, UIAnchor.Side.TopRight);
		}
		for (int i = 0; i <= 2; i++) {
			defaultWorkerFrames[i].enabled = (i == CityGlobal.showedCity.defaultWorkerMode);
		}

		RefreshMilitia();
	}
	
	/// <summary>
	/// Plus buttons move one farmer into the job, and minus buttons move one back. A move that
	/// fails its check returns before the refresh, and every other path, the back button included,
	/// ends in CityGUI.Refresh(false).
	/// </summary>
	public void ButtonClick(UIButton button) {
		var city = CityGlobal.showedCity;
		
		if (button == backButton) {
			Singleton<WorldFeaturesManager>.Me.HideCityScreen();
		} else if (button == workersPlusButton) {
			// Farmers must stay above their minimum: with 7 farmers and a minimum of 6, one move
			// is allowed, leaving 6, and the next is refused.
			if (CityGlobal.readOnly || city.farmerCount <= city.minimalFarmerCount) return;
			city.workerCount++;
			city.farmerCount--;
		} else if (button == workersMinusButton) {
			// Taking a worker back needs at least one worker and fewer farmers than MenCount.
			if (CityGlobal.readOnly || city.farmerCount >= city.MenCount || city.workerCount <= 0) return;
			city.workerCount--;
			city.farmerCount++;
		} else if (button == researchersPlusButton) {
			if (CityGlobal.readOnly || city.farmerCount <= city.minimalFarmerCount) return;
			city.researcherCount++;
			city.farmerCount--;
		} else if (button == researchersMinusButton) {
			if (CityGlobal.readOnly || city.farmerCount >= city.MenCount || city.researcherCount <= 0) return;
			city.researcherCount--;
			city.farmerCount++;
		}
		
		CityGUI.Refresh(false);
	}
	
	/// <summary>
	/// Hides every icon, then shows up to 16 army units from index start, one per slot. With start
	/// 0 and 5 units, max is 5 and slots 0 to 4 are filled; with 20 units, max is 16.
	/// </summary>
	void FillUnitsIcons(int start) {
		foreach (var unitIcon in unitsIcons) {
			unitIcon.gameObject.SetActive(false);
		}
		
		WFCity city = CityGlobal.showedCity;
		if (city != null && city.tile.army != null) {
			int max = Mathf.Clamp(start + 16, 0, city.tile.army.units.Count);
			for (int i = start, j = 0; i < max; i++, j++) {
				unitsIcons[j].gameObject.SetActive(true);
				
				IconsManager.SetIcon(city.tile.army.units[i], unitsIcons[j]);
				unitsIcons[j].GetComponent<UniversalTooltip>().key = city.tile.army.units[i].stats.name;
			}
		}
	}

    /// <summary>
    /// Rebuilds the queue grid with one row per queue item, named by a counter from 1000 upward.
    /// When the queue is empty, it adds a single placeholder row for housing or trade goods
    /// instead.
    /// </summary>
    public void FillQueue()
    {
        queueGrid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();

        // Old rows are destroyed immediately so the Reposition at the end of this call lays out
        // only the new rows.
        Utils.DestroyChildrenImmidiate(queueGrid.transform);

        int i = 1000;
        foreach (var q in CityGlobal.showedCity.buildQueue)
        {
            GameObject go = Instantiate(queueTemplate) as GameObject;
            go.name = (i++).ToString();
            go.transform.parent = queueGrid.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = queueTemplate.transform.localScale;

            var qentry = go.GetComponent<CityGUIQueueEntry>();
            qentry.qentry = q;
            qentry.nameLabel.text = q.LocalizedName;
            if (q.housing || q.tradeGoods)
            {
                qentry.turnsLabel.enabled = false;
            }
            else if (CityGlobal.showedCity.productionFromCity == 0)
            {
                qentry.turnsLabel.text = "-";
            }
            else if (q == CityGlobal.showedCity.buildQueue[0])
            {
                qentry.turnsLabel.text = Mathf.CeilToInt(CityGlobal.showedCity.CurrentConstructionCost / CityGlobal.showedCity.productionFromCity) + " (" + CityGlobal.showedCity.CurrentConstructionCost + "/";
                qentry.turnsLabel.text += q.BuildCost + ")";
            }
            else
            {
                // Later items use their whole BuildCost: 60 at production 10 gives 6.
                qentry.turnsLabel.text = Mathf.CeilToInt(q.BuildCost / CityGlobal.showedCity.productionFromCity).ToString();
            }

            CityGUI.GetCityGUISpawn(q, qentry.spawnPoint);
        }

        // A counter still at 1000 means the loop added no row, so the queue is empty.
        if (i == 1000)
        {
            GameObject go = Instantiate(queueTemplate) as GameObject;
            go.name = (i++).ToString();
            go.transform.parent = queueGrid.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = queueTemplate.transform.localScale;

            WFCityBuildQueueEntry e = new WFCityBuildQueueEntry();
            e.city = CityGlobal.showedCity;
            e.housing = CityGlobal.showedCity.housing;
            e.tradeGoods = CityGlobal.showedCity.tradeGoods;
            // With neither flag set on the city, housing is chosen and written back to the city,
            // so showing the placeholder also changes the city's state.
            if (!e.housing && !e.tradeGoods)
            {
                e.housing = true;
                CityGlobal.showedCity.housing = true;
            }
            
            var qentry = go.GetComponent<CityGUIQueueEntry>();
            qentry.qentry = e;
            qentry.nameLabel.text = e.LocalizedName;
            qentry.turnsLabel.enabled = false;
            // The placeholder is not in the queue, so its remove button is hidden.
            qentry.button.gameObject.SetActive(false);
            CityGUI.GetCityGUISpawn(e, qentry.spawnPoint);
        }

        queueGrid.Reposition();
        // The scroll view is reset a second time now that the rows are laid out.
        queueGrid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
    }

	/// <summary>
	/// Rebuilds the perk strip in this order: active spells, then events when editing is allowed,
	/// then usable adjacent resources.
	/// </summary>
	public void FillPerks(int startIndex) {
		Utils.DestroyChildrenImmidiate(perksGrid.transform);
		
		if (activeSpells.Count > 0) {
			for (int i = 0; i < activeSpells.Count; i++) {
				CGUIPerkSpell go = (CGUIPerkSpell)Instantiate(spellPerkTemplate);
				
				IconsManager.SetIcon(activeSpells[i], go.icon);
				go.spell = activeSpells[i];
				
				go.transform.parent = perksGrid.transform;
				go.transform.localScale = Vector3.one;
			}
		}
		
		if (!CityGlobal.readOnly) {
			// show captured sorcerer events with this city
			List<BaseRandomEvent> allEvents = (CityGlobal.showedCity.CapturedBy as WorldSorcererLord).activeEvents.Where(a => a.affectedCities.Contains(CityGlobal.showedCity)).ToList();
			// add global player events
			allEvents.AddRange(WorldGlobal.eventManager.activeGlobalEvents);
			// add other captured sorcerers events
			foreach (var sorcerer in WorldTurnManager.Sorcerers) {
				// Every sorcerer other than the current player faction adds its events that list
				// this city.
				if (sorcerer != WorldGlobal.currentPlayerFaction) {
					allEvents.AddRange(sorcerer.activeEvents.Where(a => a.affectedCities.Contains(CityGlobal.showedCity)).ToList());
				}
			}
			
			foreach (var ev in allEvents) {
				CGUIPerkEvent go = (CGUIPerkEvent)Instantiate(eventPerkTemplate);
				
				go.ev = ev;
				go.icon.spriteName = ev.icon;
				
				go.transform.parent = perksGrid.transform;
				go.transform.localScale = Vector3.one;
			}
		}
	
		foreach (var resource in CityGlobal.showedCity._AdjacentTileListUsable) {
			// Only tiles whose resource is set and not blocked get an icon, and the sprite name is
			// the resource's enum name.
			if (resource.resource != ResourceType.NONE && !resource.blockedResource) {
				var go = (CGUIPerkResource)Instantiate(resourcePerkTemplate);
				go.transform.parent = perksGrid.transform;
				go.transform.localScale = Vector3.one;
				
				go.resource = resource.resource;
				go.icon.spriteName = resource.resource.ToString();
			}
		}
		// Asks the grid to reposition on its next update rather than now.
		perksGrid.repositionNow = true;
	}
	
	/// <summary>
	/// With exactly one city, both buttons lose their colliders so clicks stop, and their sprites
	/// switch to the inactive look.
	/// </summary>
	public void RefreshNavigationButtons() {
        if (WorldGlobal.currentPlayerFaction.cities.Count == 1)
        {
            nextCity.GetComponent<Collider>().enabled = false;
            nextCity.GetComponentInChildren<UISprite>().spriteName = "next_city_inactive";

            previousCity.GetComponent<Collider>().enabled = false;
            previousCity.GetComponentInChildren<UISprite>().spriteName = "prev_city_inactive";
        }
        else
        {
            nextCity.GetComponent<Collider>().enabled = true;
            nextCity.GetComponentInChildren<UISprite>().spriteName = "next_city_active";
            
            previousCity.GetComponent<Collider>().enabled = true;
            previousCity.GetComponentInChildren<UISprite>().spriteName = "prev_city_active";
        }
	}
	
	/// <summary>
	/// Shows one militia per 4000 population, capped at 8: 13000 people give 3, and 40000 give 8.
	/// The icon comes from the race's garrison unit template.
	/// </summary>
	public void RefreshMilitia() {
		int men = CityGlobal.showedCity.MenCount;
		int amount = (int) CityGlobal.showedCity.currentPopulation / 4000;
		if (amount > 8) {
			amount = 8;
		}
		
		int unitId = Constants.GetRaceParam(CityGlobal.showedCity.race).garnisonUnit;
		var template = Singleton<WorldArmyManager>.Me.unitsTemplate[unitId];
		IconsManager.SetIcon(template, militiaSprite);
		
		militiaCount.text = amount.ToString();
	}

#region debugstuff
	/// <summary>
	/// Editor context-menu action that adds 1000 gold to the city's captor.
	/// </summary>
	[ContextMenu("gold adder")]
	public void AddGold() {
		(CityGlobal.showedCity.CapturedBy as WorldSorcererLord).Gold += 1000;
	}
#endregion
}
