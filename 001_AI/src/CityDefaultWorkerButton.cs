/*
 * Button that sets a city's default worker mode and shows a tooltip with the per-worker income for
 * that mode.
 */
using UnityEngine;

public class CityDefaultWorkerButton : MonoBehaviour
{
	public int mode;
	public WFCity city;
	public UISprite myFrame;
	public UISprite otherFrame1;
	public UISprite otherFrame2;

	private void OnClick()
	{
		// With no city assigned, the button acts on CityGlobal.showedCity, is ignored in read-only
		// mode, and refreshes the whole city GUI instead of toggling frames.
		if(city == null)
		{
			if(CityGlobal.readOnly) { return; }
			CityGlobal.showedCity.defaultWorkerMode = mode;
			CityGUI.main.Refresh();
			return;
		}

		city.defaultWorkerMode = mode;
		myFrame.enabled = true;
		otherFrame1.enabled = false;
		otherFrame2.enabled = false;
	}
	
	private void OnTooltip(bool show)
	{
		if(show)
		{
			RaceParams raceParams;

			if(city == null)
			{
				raceParams = CityGlobal.showedCity.raceParams;
			}
			else
			{
				raceParams = city.raceParams;
			}

			// Mode 0 selects the farmer text (UNHALLOWED has its own), 1 the worker text and 2 the
			// sage text; any other mode shows nothing.
			switch(mode)
			{
				case 0:
					if(raceParams.race == FactionRace.UNHALLOWED)
					{
						UITooltip.ShowText(string.Format(Localization.Localize("tooltip_cityWorker_farmer_uh"), raceParams.foodNEIncomePerFarmer.ToString(), raceParams.productionIncomePerFarmer.ToString()));
					}
					else
					{
						UITooltip.ShowText(string.Format(Localization.Localize("tooltip_cityWorker_farmer"), raceParams.foodNEIncomePerFarmer.ToString(), raceParams.productionIncomePerFarmer.ToString()));
					}
				break;
				case 1:
					UITooltip.ShowText(string.Format(Localization.Localize("tooltip_cityWorker_worker"), raceParams.productionIncomePerWorker.ToString())); break;
				case 2:
					UITooltip.ShowText(string.Format(Localization.Localize("tooltip_cityWorker_sage"), raceParams.researchIncomePerResearcher.ToString()) ); break;
			}
		}
		else
		{
			UITooltip.ShowText(null);
		}
	}
}
