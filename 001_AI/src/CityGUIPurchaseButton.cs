/*
 * Buy button that finishes the city's current build at once, paid in gold or, for UNHALLOWED
 * cities, in population. Enable works out the price and whether it is affordable. OnClick relies
 * on the canClick and cost values that only Enable sets.
 */
using UnityEngine;

public class CityGUIPurchaseButton : MonoBehaviour
{
	public UISprite bg;
	public UILabel label;
	public UILabel purchaseLabel;

	public Color okColor;
	public Color disabledColor;

	bool canClick = false;
	int cost = 0;

	/// <summary>
	/// True while OnClick completes the build. Enable returns early while it is set, so canClick
	/// and cost stay unchanged until the purchase is paid.
	/// </summary>
	bool processing = false;

	void Start()
	{
		UniversalTooltip tooltip = transform.GetComponent<UniversalTooltip>();

		tooltip.key = CityGlobal.showedCity.race == FactionRace.UNHALLOWED ? "tooltipCity23":"tooltipCity21";
	}

	void OnClick()
	{
		if(CityGlobal.readOnly)return;
		WFCity city = CityGlobal.showedCity;

		if(!canClick || city.tradeGoods || city.housing)return;

		if(city.CurrentBuildEntry != null)
		{
			WFCityBuildQueueEntry oldEntry = city.CurrentBuildEntry;

			processing = true;

			// Advances the build queue until its head entry is no longer the one being bought.
			do
			{
				city.HandleBuildQueue(false, true);
			}
			while(city.CurrentBuildEntry == oldEntry);

			city.RefreshAvaliableUnits(false);

			WorldGlobal.turnMenager.RefreshATSResources(false);

			CityGUI.Refresh(true);
			CityGlobal.Refresh();
		}

		float beforePurchasePopulation = city.CurrentPopulation;

		if(city.race == FactionRace.UNHALLOWED)
		{
			city.CurrentPopulation -= cost;
		}
		else
		{
			((WorldSorcererLord)city.CapturedBy).Gold -= cost;
			MasterAudio.PlaySoundAndForget("ui_town_panel_purchase");
		}

		// Population is counted in whole thousands to decide whether citizens are lost. For
		// example, 5200 paying 300 leaves 4900; popChange is floor(-0.3) = -1 and 4 < 5, so one
		// citizen goes. 5900 paying 700 stays at 5 thousand, so nothing changes. Gold purchases do
		// not change population, so neither branch runs.
		int popChange = Mathf.FloorToInt((city.CurrentPopulation - beforePurchasePopulation) / 1000f);

		if(Mathf.FloorToInt(city.CurrentPopulation / 1000f) > Mathf.FloorToInt(beforePurchasePopulation / 1000f))
		{
			city.farmerCount += popChange;
		}
		else if(Mathf.FloorToInt(city.CurrentPopulation / 1000f) < Mathf.FloorToInt(beforePurchasePopulation / 1000f))
		{
			popChange *= -1;

			// Citizens come from farmers while that keeps minimalFarmerCount, otherwise from
			// workers, otherwise from researchers. If no single group can cover the loss, they are
			// taken one at a time from workers and then from researchers.
			if(city.farmerCount - popChange >= city.minimalFarmerCount)
			{
				city.farmerCount -= popChange;
			}
			else if(city.workerCount - popChange >= 0)
			{
				city.workerCount -= popChange;
			}
			else if(city.researcherCount - popChange >= 0)
			{
				city.researcherCount -= popChange;
			}
			else
			{
				for(int i = 0;i < popChange;i++)
				{
					if(city.workerCount > 0)city.workerCount--;
					else if(city.researcherCount > 0)city.researcherCount--;
				}
			}
		}

		processing = false;

		CityGUI.Refresh();
	}

	public void Disable()
	{
		bg.color = disabledColor;
		label.color = disabledColor;

		canClick = false;

		purchaseLabel.text = string.Empty;
	}

	public void Enable()
	{
		if(CityGlobal.readOnly)
		{
			Disable();
			return;
		}

		if(processing)
		{
			return;
		}

		WFCity city = CityGlobal.showedCity;
		
		if(city.tradeGoods || city.housing)
		{
			Disable();
			
			return;
		}
		
		WFCityBuildQueueEntry entry = city.CurrentBuildEntry;
		
		float cost = 0f;
		
		if(entry != null)
		{
			if(entry.building != null)
			{
				if(city.constructedBuilding != null)
				{
					cost = city.constructedBuilding.productionCost;
				}
			}
			else if(entry.unit != null)
			{
				if(city.constructedUnit != null)
				{
					cost = city.constructedUnit.productionCost;
				}
			}
		}
		
		// Under 34% progress triples the production cost; otherwise it is quadrupled. For example,
		// cost 50 at progress 0.5 gives 200.
		if(1f - city.CurrentConstructionProgress > 0.66)
		{
			cost *= 3f;
		}
		else
		{
			cost *= 4f;
		}

		if(city.race == FactionRace.UNHALLOWED)
		{
			// UNHALLOWED cities pay twice the price in population and must keep more than 1000.
			// For example, price 200 costs 400 people, so the button is enabled only above 1400.
			if(Mathf.RoundToInt(cost*2f) < city.currentPopulation - 1000f)
			{
				bg.color = okColor;
				label.color = okColor;
				
				canClick = true;
			}
			else
			{
				Disable();
			}
		}
		else
		{
			if(Mathf.RoundToInt(cost) <= ((WorldSorcererLord)city.CapturedBy).Gold)
			{
				bg.color = okColor;
				label.color = okColor;
				
				canClick = true;
			}
			else
			{
				Disable();
			}
		}

		// The local cost shadows this field. The field keeps the rounded price that OnClick
		// deducts and the label shows.
		this.cost = city.race == FactionRace.UNHALLOWED ? Mathf.RoundToInt(cost*2f) : Mathf.RoundToInt(cost);

		purchaseLabel.text = this.cost.ToString();
	}
}
