/*
 * Holds one race's starting setup and per-citizen yields, plus a list of its relations to other
 * races, which GetOtherRaceParams searches by race.
 */
using System.Collections.Generic;

public class RaceParams
{
    public FactionRace race;
    public PlaneType startPlane;

    public int citiesCount;

    public int[] units;

    public List<WFCityBuildingType> buildings;

    public List<WorldTileType> possibleCityTileTypes;

    public float foodNEIncomePerFarmer;

    public float productionIncomePerFarmer;

    public float productionIncomePerWorker;

    public float researchIncomePerResearcher;

    public float powerPerCitizen;

    public float populationGrowthBonus;


    public int startPopulation;

    public int garnisonUnit;

    public List<RaceRaceParams> otherRacesParams;

    /// <summary>
    /// Returns the first entry whose race equals otherRace; null when the list is unset or nothing
    /// matches.
    /// </summary>
    public RaceRaceParams GetOtherRaceParams(FactionRace otherRace)
    {
        if (otherRacesParams != null)
        {
            return otherRacesParams.Find(r => r.race == otherRace);
        }
        return null;
    }
}

public class RaceRaceParams
{
    public FactionRace race;
    public float racialUnrest;
}
