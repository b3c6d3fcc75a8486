/*
 * Holds the city screen's shared state in statics: the shown city, its index in a city list, the
 * plot array, the selected plot and the read-only flag. Awake loads the city from
 * WorldFeaturesManager, initializes CityContentManager and gathers the scene objects the screen
 * uses. Start sets up the screen and spawns building models onto plots. Refresh, NextCity and
 * PreviousCity tear those models down and spawn them again. OnDestroy and Clear reset the statics.
 */
using System.Collections.Generic;
using UnityEngine;

public class CityGlobal : MonoBehaviour
{
    /// <summary>
    /// The same city object as WorldFeaturesManager.showedCity; both are assigned together when the
    /// city changes.
    /// </summary>
    public static WFCity showedCity = null;    
    public static CityPlace selectedPlace = null;

    /// <summary>
    /// Indexed by a building's parcelNumber, so each parcel number in use must be a valid index
    /// into it.
    /// </summary>
    public static CityPlace[] cityPlaces = null;

    public static int currentCityIndex;

    public static CityGlobal me = null;
    
    public static bool readOnly = false;
    
    public GameObject cityTester = null;

    /// <summary>
    /// Filled in Awake; entries from GameObject.Find are null when no object of that name exists in
    /// the scene.
    /// </summary>
    public static List<GameObject> cityObjectsToDeactivate = null;

    /// <summary>
    /// Indexed by (int)race, so it needs an entry for each race value a shown city can have.
    /// </summary>
    public Color[] raceColors = null;

    void Awake()
    {
        me = this;
        
        // The test city must be built before showedCity is read below, because SetUpTestCity
        // assigns WorldFeaturesManager.showedCity.
        if(GetComponent<CityTester>() != null && GetComponent<CityTester>().enabled)
        {
            GetComponent<CityTester>().SetUpTestCity();
        }
       
        showedCity = WorldFeaturesManager.showedCity;
        // Taken from the owner's city list; NextCity and PreviousCity then step through
        // WorldGlobal.currentPlayerFaction.cities from this index.
        currentCityIndex = showedCity.CapturedBy.cities.IndexOf(showedCity); 
        CityContentManager.Init(showedCity);

        cityObjectsToDeactivate = new List<GameObject>();
        cityObjectsToDeactivate.Add(this.gameObject);
        cityObjectsToDeactivate.Add(CityContentManager.cRenderSettings.gameObject);
        cityObjectsToDeactivate.Add(CityContentManager.cTerrains.gameObject);
        cityObjectsToDeactivate.Add(CityContentManager.cParcels.gameObject);
        cityObjectsToDeactivate.Add(CityContentManager.cEnviro.gameObject);
        cityObjectsToDeactivate.Add(CityContentManager.cLights.gameObject);
        cityObjectsToDeactivate.Add(CityContentManager.cExtraBuildings.gameObject);
        cityObjectsToDeactivate.Add(CityContentManager.terrainRenderer.gameObject);
        cityObjectsToDeactivate.Add(GameObject.Find("CGUI"));
        cityObjectsToDeactivate.Add(GameObject.Find("CMainCamera"));
        cityObjectsToDeactivate.Add(GameObject.Find("ShadowWaterReflectionCMainCamera"));
        cityObjectsToDeactivate.Add(GameObject.Find("ShadowWaterReflectionSceneCamera"));

        // Shadows reach 150 units while the city screen is open; OnDestroy sets them back to 25.
        QualitySettings.shadowDistance = 150f;
    }

    void Start()
    {
        CityContentManager.SetUpCityScreen();
        SpawnCityGOs();
        // Destroys the tester object only when it has been deactivated.
        if(cityTester != null && !cityTester.activeSelf)
        {
            Destroy(cityTester);
        }
    }

    static void SpawnCityGOs()
    {
        foreach (WFCityBuilding building in showedCity.buildings)
        {
            if (building.HasAbility(WFCityBuildingAbilityType.ADD_WALLS)) //dont spawn the building if its a wall building (wall already spawned)
                continue;

            GameObject instance = null;            
            // The unfinished-building prefab depends on the city's race; when it is null, an
            // unfinished building spawns its normal model instead.
            GameObject underCPrefab = Singleton<WorldFeaturesManager>.Me.GetBuildingCityUnfinishedSpawn(showedCity.race);

            if (building.underConstruction && underCPrefab != null)
            {
                instance = Instantiate(underCPrefab) as GameObject;
                instance.transform.parent = CityGlobal.cityPlaces[building.parcelNumber].spawnPoint;
                instance.transform.localPosition = Vector3.zero;                
                instance.transform.localScale = underCPrefab.transform.localScale;
                // The unfinished model takes the prefab's local rotation as its world rotation,
                // while finished models copy local position, rotation and scale from citySpawn.
                instance.transform.rotation = underCPrefab.transform.localRotation;
                cityPlaces[building.parcelNumber].underC = instance;
            }
            else
            {
                instance = Instantiate(building.citySpawn) as GameObject;
                instance.transform.parent = CityGlobal.cityPlaces[building.parcelNumber].spawnPoint;
                instance.transform.localPosition = building.citySpawn.transform.localPosition;
                instance.transform.localRotation = building.citySpawn.transform.localRotation;
                instance.transform.localScale = building.citySpawn.transform.localScale;
                cityPlaces[building.parcelNumber].buildingSpawn = instance;
            }           
            
            cityPlaces[building.parcelNumber].building = building;
            cityPlaces[building.parcelNumber].GetComponent<Renderer>().enabled = true;
            // Setting sharedMaterial changes the material asset itself, so every renderer sharing
            // that material takes the race colour.
            cityPlaces[building.parcelNumber].GetComponent<Renderer>().sharedMaterial.color = me.raceColors[(int)showedCity.race];
        }        
        CityContentManager.ChooseExtraBuildings();
    }

    static void RemoveCityGOs()
    {
        foreach (CityPlace place in CityGlobal.cityPlaces)
        {
            if (place.buildingSpawn != null)
            {
                Destroy(place.buildingSpawn);
            }

            if(place.underC != null)
            {
                Destroy(place.underC);
            }

            // Clearing the building and hiding the renderer leaves each plot empty, ready for
            // SpawnCityGOs to fill the occupied ones again.
            place.building = null;
            place.GetComponent<Renderer>().enabled = false;
        }
    }

    /// <summary>
    /// Call after the city's building list changes so the plot models match it.
    /// </summary>
    public static void Refresh()
    {
        RemoveCityGOs();
        SpawnCityGOs();
    }    
    
    public static void NextCity()
    {
        RemoveCityGOs();

        currentCityIndex++;
        // Wraps forward: with 3 cities, index 2 becomes 3 % 3 = 0. With no cities the modulo
        // divides by zero and throws.
        currentCityIndex = currentCityIndex % (WorldGlobal.currentPlayerFaction.cities.Count);

        WorldFeaturesManager.showedCity = WorldGlobal.currentPlayerFaction.cities[currentCityIndex];
        CityGlobal.showedCity = WorldFeaturesManager.showedCity;
        // CityContentManager is pointed at the new city before the screen is set up and models are
        // spawned; the GUI refreshes last.
        CityContentManager.SetCity(showedCity);
        CityContentManager.SetUpCityScreen();
        SpawnCityGOs();
        CityGUI.Refresh(true);
        CityGUI.RefreshRaceBasedGUI();
    }

    public static void PreviousCity()
    {
        RemoveCityGOs();

        currentCityIndex--;
        // Wraps backward: index 0 becomes -1 and is then reset to count - 1.
        if (currentCityIndex < 0)
        {
            currentCityIndex = (WorldGlobal.currentPlayerFaction.cities.Count - 1);
        }

        WorldFeaturesManager.showedCity = WorldGlobal.currentPlayerFaction.cities[currentCityIndex];
        CityGlobal.showedCity = WorldFeaturesManager.showedCity;
        CityContentManager.SetCity(showedCity);
        CityContentManager.SetUpCityScreen();
        SpawnCityGOs();
        CityGUI.Refresh(true);
        CityGUI.RefreshRaceBasedGUI();
    }

    void OnDestroy()
    {
        QualitySettings.shadowDistance = 25f;
        CityGlobal.showedCity = null;
    }

    /// <summary>
    /// Resets every static, including those OnDestroy leaves alone, and empties and drops the list
    /// of objects to deactivate.
    /// </summary>
    public static void Clear()
    {
        showedCity = null;
        selectedPlace = null;
        cityPlaces = null;
        me = null;
        CityContentManager.Clear();
        if(cityObjectsToDeactivate != null)
        {
            cityObjectsToDeactivate.Clear();
            cityObjectsToDeactivate = null;
        }        
    }
}
