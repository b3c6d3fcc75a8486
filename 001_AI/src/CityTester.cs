/*
 * Builds a stand-alone city from inspector settings so the city screen can run without a generated
 * world. It creates a WFCity with a 21-tile neighbourhood, an owning lord, chosen buildings, a
 * wall level and a population. The city is then registered as WorldFeaturesManager.showedCity for
 * CityGlobal.Awake to pick up.
 */
using UnityEngine;
using System.Collections.Generic;

public class CityTester : MonoBehaviour
{
    public FactionRace race;

    public PlaneType plane;

    public int wallLevel = 0;

    public bool isCapital = false;

    public int population = 0;

    public bool buildAll = false;

    public List<int> toAdd;

	public bool corruptedNeighbours = false;

    /// <summary>
    /// Indices 0 to 19 are the surrounding tiles and 20 is the city's own tile; the array needs at
    /// least 21 entries because AdjacentTileList[20] is read below.
    /// </summary>
    public WorldTileType[] tiles = new WorldTileType[21];

    public void SetUpTestCity()
    {
        WorldGlobal.devMode = true;
        WorldGlobal.initLordsCount = 1;
        GameObject go = new GameObject("tmpCity");
        WFCity city = go.AddComponent<WFCity>();

        WorldPlaneData plane = new WorldPlaneData();
        plane.type = this.plane;
        for(int i = 0; i < tiles.Length; i++)
        {
            WorldTileData tileData = null;
			// The city tile's flag follows whether the race is UNHALLOWED, while neighbour tiles
			// take corruptedNeighbours.
			if(i == 20)
			{
				tileData = new WorldTileData(i, i, race == FactionRace.UNHALLOWED);
			}
			else
			{
				tileData = new WorldTileData(i, i, corruptedNeighbours);
			}
            tileData.Type = tiles[i];
            tileData.plane = plane;
            city.AdjacentTileList.Add(tileData);
        }

        city.race = race;
        city.tile = city.AdjacentTileList[20];
        // Indices 0 to 7 ring the city tile clockwise starting at left. Indices 8 to 19 form the
        // outer ring, each hung off an inner tile; index 9, for example, is up.up.
        city.tile.left = city.AdjacentTileList[0];
        city.tile.upLeft = city.AdjacentTileList[1];
        city.tile.up = city.AdjacentTileList[2];
        city.tile.upRight = city.AdjacentTileList[3];
        city.tile.right = city.AdjacentTileList[4];
        city.tile.downRight = city.AdjacentTileList[5];
        city.tile.down = city.AdjacentTileList[6];
        city.tile.downLeft = city.AdjacentTileList[7];
        city.tile.upLeft.up = city.AdjacentTileList[8];
        city.tile.up.up = city.AdjacentTileList[9];
        city.tile.upRight.up = city.AdjacentTileList[10];
        city.tile.right.upRight = city.AdjacentTileList[11];
        city.tile.right.right = city.AdjacentTileList[12];
        city.tile.right.downRight = city.AdjacentTileList[13];
        city.tile.downRight.down = city.AdjacentTileList[14];
        city.tile.down.down = city.AdjacentTileList[15];
        city.tile.down.downLeft = city.AdjacentTileList[16];
        city.tile.left.downLeft = city.AdjacentTileList[17];
        city.tile.left.left = city.AdjacentTileList[18];
        city.tile.left.upLeft = city.AdjacentTileList[19];

        SorcererLordTemplate template = new SorcererLordTemplate();
        template.disciplines = new List<DisciplineEnum>();
        // The lord is always a red HIGH_MEN lord whatever race is chosen; only the city carries
        // the chosen race.
        WorldSorcererLord lord = new WorldSorcererLord(Color.red, FactionRace.HIGH_MEN, template, true, true);
        city.CapturedBy = lord;

        WorldFeaturesManager.showedCity = city;

        if(isCapital)
        {
            lord.capital = city;
        }

        List<WFCityBuilding> wallBuildingsToRemove = new List<WFCityBuilding>();
        if(buildAll)
        {
            // Adds every buildable template until BuildingsToBuild is empty. The four CITY_WALLS
            // types are recorded so they can be removed after the loop.
            while(city.BuildingsToBuild.Count != 0)
            {
                foreach(WFCityBuildingTemplate building in city.BuildingsToBuild)
                {
                    if(building.type == WFCityBuildingType.CITY_WALLS0 || building.type == WFCityBuildingType.CITY_WALLS1 || building.type == WFCityBuildingType.CITY_WALLS2 || building.type == WFCityBuildingType.CITY_WALLS3)
                    {
                        wallBuildingsToRemove.Add(city.AddBuilding(building, building.parcelNumber, false, true));
                    }
                    else
                    {
                        city.AddBuilding(building, building.parcelNumber, false, true);
                    }
                }
            }
        }
        else if(toAdd != null && toAdd.Count > 0)
        {
            foreach(int i in toAdd)
            {
                // Entries are template ids; ids with no template, or with a template of another
                // race, are skipped.
                WFCityBuildingTemplate building = WorldFeaturesManager.GetBuildingTemplate(i);
                if(building != null && building.race == race)
                {
                    city.AddBuilding(building, building.parcelNumber, false, true);
                }
            }
        }

        foreach(WFCityBuilding bigWall in wallBuildingsToRemove)
        {
            city.RemoveBuilding(bigWall, true);
        }

        // A bare building whose only ability is ADD_WALLS carries wallLevel;
        // CityGlobal.SpawnCityGOs spawns no model for it.
        WFCityBuilding wallBuilding = new WFCityBuilding();
        wallBuilding.abilities = new List<WFCityBuildingAbility>();
        WFCityBuildingAbility ability = new WFCityBuildingAbility();
        ability.type = WFCityBuildingAbilityType.ADD_WALLS;
        ability.intValues = new int[]{wallLevel};
        wallBuilding.abilities.Add(ability);
        wallBuilding.underConstruction = false;
        city.buildings.Add(wallBuilding);

        // Sets the field directly, unlike the dev key H, which adds to the CurrentPopulation
        // property.
        city.currentPopulation = population;
    }
}
