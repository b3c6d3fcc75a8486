/*
 * Keyboard shortcuts on the city screen. Escape closes the screen and X deletes the selected
 * plot's building. In dev mode, K finishes the current build, J builds everything available and H
 * adds population.
 */
using System.Collections.Generic;
using UnityEngine;

public class CityKeyboardInput : MonoBehaviour
{
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Singleton<WorldFeaturesManager>.Me.HideCityScreen();
		}
      
        if(Input.GetKeyDown(KeyCode.X) && CityGlobal.selectedPlace != null)
        {
            // The selected plot may hold a spawned building model; a plot with an
            // unfinished building has only underC.
            if(CityGlobal.selectedPlace.buildingSpawn != null)
                Destroy(CityGlobal.selectedPlace.buildingSpawn.gameObject);
            // The building is removed straight from the city's list rather than through
            // RemoveBuilding, and the available units are then recomputed.
            CityGlobal.showedCity.buildings.Remove(CityGlobal.selectedPlace.building);
            CityGlobal.showedCity.RefreshAvaliableUnits(false);
        }

        if(WorldGlobal.devMode && Input.GetKeyDown(KeyCode.K))
        {
            WFCity cityToFinish = CityGlobal.showedCity;
            if(cityToFinish.CurrentBuildEntry != null)
            {
                WFCityBuildQueueEntry oldEntry = cityToFinish.CurrentBuildEntry;
                // Steps the build queue until CurrentBuildEntry is no longer the entry captured
                // above.
                do
                {
                    cityToFinish.HandleBuildQueue(false, true);
                }
                while(cityToFinish.CurrentBuildEntry == oldEntry);

                cityToFinish.RefreshAvaliableUnits(false);

                // Resources, GUI and plot models are refreshed after the instant build so the
                // screen matches the city.
                WorldGlobal.turnMenager.RefreshATSResources(false);

                CityGUI.Refresh(true);
                CityGlobal.Refresh();
            }
        } 

        if(WorldGlobal.devMode && Input.GetKeyDown(KeyCode.J))
        {
            WFCity city = CityGlobal.showedCity;
            // Each pass queues every template in BuildingsToBuild, starts the first entry and
            // steps the queue until no entry is current. The outer loop repeats while
            // BuildingsToBuild still lists any, so templates that appear after a pass are built on
            // the next.
            while(city.BuildingsToBuild.Count != 0)
            {
                foreach(WFCityBuildingTemplate building in city.BuildingsToBuild)
                {
                    WFCityBuildQueueEntry entry = new WFCityBuildQueueEntry();
                    entry.building = building;
                    entry.city = city;
                    city.buildQueue.Add(entry);
                }
                city.HandleFirstBuildQueueEntry();

                if(city.CurrentBuildEntry != null)
                {
                    do
                    {
                        city.HandleBuildQueue(false, false);
                    }
                    while(city.CurrentBuildEntry != null);
                }
            }
            
            city.RefreshAvaliableUnits(false);

            WorldGlobal.turnMenager.RefreshATSResources(false);

            CityGUI.Refresh(true);
            CityGlobal.Refresh();
        }

        if(WorldGlobal.devMode && Input.GetKeyDown(KeyCode.H))
        {
            // Adds 1000 population and then refreshes the small buildings so the scene follows the
            // new count.
            CityGlobal.showedCity.CurrentPopulation += 1000;
            CityContentManager.RefreshSmallBuildings();
        }
    }
}
