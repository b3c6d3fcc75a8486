/*
 * Picks which tagged scene content to show for one city. Init or InitBattle first caches the scene
 * roots and the city. SetUpCityScreen or SetUpCityBattle then decides which plane to display from
 * the city tile and its neighbours. Each Choose method scans the CityContentInfo tags under one
 * root, hides them, and enables or applies those matching that plane, the city race and nearby
 * tile types. Most choosers fall back from the strict match to a plane-only match and then to the
 * first tag. All state is static, so one city is handled at a time, and Clear drops the cached
 * references.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class CityContentManager {

	/// <summary>
	/// Roots holding tagged content. Init sets all of them; InitBattle sets only the enviro,
	/// extra-building and terrain roots.
	/// </summary>
	public static Transform cEnviro;
	public static Transform cExtraBuildings;
	public static Transform cLights;
	public static Transform cParcels;
	public static Transform cRenderSettings;
	public static Transform cTerrains;
	public static MeshRenderer terrainRenderer;

	/// <summary>
	/// City being shown; every chooser reads its tile, race and population.
	/// </summary>
	public static WFCity city;
	/// <summary>
	/// Plane whose content is displayed, which can differ from the tile's own plane. The SetUp
	/// methods set it before any chooser runs.
	/// </summary>
	public static PlaneType showedPlaneType;

	/// <summary>
	/// GameObject.Find returns only active objects, so each named root must exist and be active in
	/// the loaded scene, or the .transform access throws.
	/// </summary>
	public static void Init(WFCity showedCity)
	{
		city = showedCity;
		cEnviro = GameObject.Find("CEnviro").transform;
		cExtraBuildings = GameObject.Find("CExtraBuildings").transform;
		cLights = GameObject.Find("CLights").transform;
		cParcels = GameObject.Find("CParcels").transform;
		cRenderSettings = GameObject.Find("CRenderSettings").transform;
		cTerrains = GameObject.Find("CTerrains").transform;
		terrainRenderer = GameObject.Find("CTerrain").GetComponent<MeshRenderer>();
	}

	/// <summary>
	/// Caches only the roots that SetUpCityBattle uses. The light, parcel and render-setting roots
	/// keep their previous values.
	/// </summary>
	public static void InitBattle(WFCity showedCity)
	{
		city = showedCity;
		cEnviro = GameObject.Find("CEnviro").transform;
		cExtraBuildings = GameObject.Find("CExtraBuildings").transform;
		cTerrains = GameObject.Find("CTerrains").transform;
		terrainRenderer = GameObject.Find("CTerrain").GetComponent<MeshRenderer>();
	}

	/// <summary>
	/// Drops every cached reference and the city; showedPlaneType keeps its last value.
	/// </summary>
	public static void Clear()
	{
		cEnviro = null;
		cExtraBuildings = null;
		cLights = null;
		cParcels = null;
		cRenderSettings = null;
		cTerrains = null;
		terrainRenderer = null;
		city = null;
	}

	/// <summary>
	/// Swaps the city without finding the scene roots again, so an earlier Init is still needed
	/// before any chooser runs.
	/// </summary>
	public static void SetCity(WFCity showedCity)
	{
		city = showedCity;
	}

	/// <summary>
	/// Plane rule: a non-shadow city with any corrupted land tile among its 8 neighbours shows
	/// SHADOW content. A SHADOW city with any uncorrupted land neighbour shows PRIME. Otherwise the
	/// city's own plane is used. Example: a prime city with one corrupted land neighbour gets
	/// SHADOW. Non-land neighbours never count.
	/// </summary>
	public static void SetUpCityBattle()
	{
		bool weHaveCorruptedNeigbours = city.tile.Neighbours8.Count(t => t.IsLand && t.Corrupted) > 0;
		bool weHaveNotCorruptedNeigbours = city.tile.Neighbours8.Count(t => t.IsLand && !t.Corrupted) > 0;
		if(city.tile.plane.type != PlaneType.SHADOW && weHaveCorruptedNeigbours)
		{
			showedPlaneType = PlaneType.SHADOW;
		}
		else if(city.tile.plane.type == PlaneType.SHADOW && weHaveNotCorruptedNeigbours)
		{
			showedPlaneType = PlaneType.PRIME;
		}
		else
		{
			showedPlaneType = (PlaneType)city.tile.plane.type;
		}
		// Battle setup skips lights, render settings and parcels, and adds the wall, capital and
		// population buildings instead.
		ChooseTerrain();
		ChooseEnviro();
		ChooseExtraBuildings();
	}

	/// <summary>
	/// Uses the same plane rule as SetUpCityBattle, then sets lights and render settings before
	/// terrain, environment and parcels.
	/// </summary>
	public static void SetUpCityScreen()
	{
		bool weHaveCorruptedNeigbours = city.tile.Neighbours8.Count(t => t.IsLand && t.Corrupted) > 0;
		bool weHaveNotCorruptedNeigbours = city.tile.Neighbours8.Count(t => t.IsLand && !t.Corrupted) > 0;
		if(city.tile.plane.type != PlaneType.SHADOW && weHaveCorruptedNeigbours)
		{
			showedPlaneType = PlaneType.SHADOW;
		}
		else if(city.tile.plane.type == PlaneType.SHADOW && weHaveNotCorruptedNeigbours)
		{
			showedPlaneType = PlaneType.PRIME;
		}
		else
		{
			showedPlaneType = (PlaneType)city.tile.plane.type;
		}
		ChooseLight();
		ChooseRenderSetting();
		ChooseTerrain();
		ChooseEnviro();
		ChooseParcels();
	}

	/// <summary>
	/// Turns every light off, then enables one. It tries a tag matching the tile's real plane and
	/// the city race, then the first tag for the displayed plane, then the first tag found. The
	/// first test uses the real plane, not showedPlaneType.
	/// </summary>
	private static void ChooseLight()
	{
		List<CityContentInfo> lightTagsList = cLights.GetComponentsInChildren<CityContentInfo>(true).ToList();
		lightTagsList.ForEach(l => l.GetComponent<Light>().enabled = false);
		CityContentInfo lightToShow = lightTagsList.Find(c => c.planes.Contains(city.tile.plane.type) && c.races.Contains((FactionRace)city.race));
		if(lightToShow != null)
		{
			lightToShow.GetComponent<Light>().enabled = true;
		}
		else
		{
			lightToShow = lightTagsList.Find(c => c.planes.Contains(showedPlaneType));
			if(lightToShow != null)
			{
				lightToShow.GetComponent<Light>().enabled = true;
			}
			else
			{
				if(lightTagsList.Count > 0)
				{
					lightTagsList[0].GetComponent<Light>().enabled = true;
				}
			}
		}
	}

	/// <summary>
	/// Same three-step fallback as ChooseLight, but nothing is switched off first; the chosen tag's
	/// RenderSettingStorage applies its settings.
	/// </summary>
	private static void ChooseRenderSetting()
	{
		List<CityContentInfo> renderSettingsTagsList = cRenderSettings.GetComponentsInChildren<CityContentInfo>(true).ToList();
		CityContentInfo settingToShow = renderSettingsTagsList.Find(c => c.planes.Contains(city.tile.plane.type) && c.races.Contains((FactionRace)city.race));
		if(settingToShow != null)
		{
			settingToShow.GetComponent<RenderSettingStorage>().SetSettings();
		}
		else
		{
			settingToShow = renderSettingsTagsList.Find(c => c.planes.Contains(showedPlaneType));
			if(settingToShow != null)
			{
				settingToShow.GetComponent<RenderSettingStorage>().SetSettings();
			}
			else if(renderSettingsTagsList.Count > 0)
			{
				renderSettingsTagsList[0].GetComponent<RenderSettingStorage>().SetSettings();
			}
		}
	}

	/// <summary>
	/// Hides every terrain tag object and copies a material onto the single terrain renderer. The
	/// strict match needs the displayed plane, the city race and at least one tile type shared with
	/// the city tile and its Neighbours20AndI. The fallbacks drop race and tiles, then take the
	/// first tag.
	/// </summary>
	private static void ChooseTerrain()
	{
		List<CityContentInfo> terrainTagsList = cTerrains.GetComponentsInChildren<CityContentInfo>(true).ToList();
		terrainTagsList.ForEach(t => t.gameObject.SetActive(false));
		List<WorldTileType> cityTileTypes =  city.tile.Neighbours20AndI.Select(t => t.Type).Distinct().ToList();
		CityContentInfo terrainToShow = terrainTagsList.Find(c => c.planes.Contains(showedPlaneType) && c.races.Contains((FactionRace)city.race) && c.tiles.Intersect(cityTileTypes).ToList().Count > 0);
		if(terrainToShow != null)
		{
			terrainRenderer.sharedMaterial = terrainToShow.terrainMaterial;
		}
		else
		{
			terrainToShow = terrainTagsList.Find(c => c.planes.Contains(showedPlaneType));
			if(terrainToShow != null)
			{
				terrainRenderer.sharedMaterial = terrainToShow.terrainMaterial;
			}
			else if(terrainTagsList.Count > 0)
			{
				terrainRenderer.sharedMaterial = terrainTagsList[0].terrainMaterial;
			}
		}
	}

	/// <summary>
	/// Unlike the other choosers, enables every tag matching plane, race and nearby tile types,
	/// with no fallback. A city with no match shows no environment.
	/// </summary>
	private static void ChooseEnviro()
	{
		List<CityContentInfo> enviroTagsList = cEnviro.GetComponentsInChildren<CityContentInfo>(true).ToList();
		enviroTagsList.ForEach(e => e.gameObject.SetActive(false));
		List<WorldTileType> cityTileTypes =  city.tile.Neighbours20AndI.Select(t => t.Type).Distinct().ToList();
		enviroTagsList.Where(c => c.planes.Contains(showedPlaneType) && c.races.Contains((FactionRace)city.race) && c.tiles.Intersect(cityTileTypes).ToList().Count > 0).ToList().ForEach(c => c.gameObject.SetActive(true));
	}

	/// <summary>
	/// Activates one parcel set (plane and race, else plane only, else the first tag) and indexes
	/// its children into CityGlobal.cityPlaces. That array stays null if no parcel tags exist.
	/// </summary>
	private static void ChooseParcels()
	{
		List<CityContentInfo> parcelTagsList = cParcels.GetComponentsInChildren<CityContentInfo>(true).ToList();
		parcelTagsList.ForEach(e => e.gameObject.SetActive(false));
		CityContentInfo parcelToShow = parcelTagsList.Find(c => c.planes.Contains(showedPlaneType) && c.races.Contains((FactionRace)city.race));
		CityPlace[] cityPlaces = null;
		if(parcelToShow != null)
		{
			parcelToShow.gameObject.SetActive(true);
			cityPlaces = new CityPlace[parcelToShow.transform.childCount];
			foreach(Transform parcelTransform in parcelToShow.transform)
			{
				// The slot comes from the child name with its first seven characters removed. For
				// example, a seven-character prefix followed by 4 fills slot 4. The rest must
				// parse as an integer below the child count, or this throws.
				int parcelNumber = int.Parse(parcelTransform.name.Remove(0,7));
				cityPlaces[parcelNumber] = parcelTransform.GetComponent<CityPlace>();
				cityPlaces[parcelNumber].number = parcelNumber;
				cityPlaces[parcelNumber].SetSeaPlace();
				// The parcel meshes stay hidden; only their CityPlace components are kept in the
				// array.
				cityPlaces[parcelNumber].GetComponent<Renderer>().enabled = false;
			}
		}
		else
		{
			parcelToShow = parcelTagsList.Find(c => c.planes.Contains(showedPlaneType));
			if(parcelToShow != null)
			{
				parcelToShow.gameObject.SetActive(true);
				cityPlaces = new CityPlace[parcelToShow.transform.childCount];
				foreach(Transform parcelTransform in parcelToShow.transform)
				{
					int parcelNumber = int.Parse(parcelTransform.name.Remove(0,7));
					cityPlaces[parcelNumber] = parcelTransform.GetComponent<CityPlace>();
					cityPlaces[parcelNumber].number = parcelNumber;
					cityPlaces[parcelNumber].SetSeaPlace();
					cityPlaces[parcelNumber].GetComponent<Renderer>().enabled = false;
				}
			}
			else if(parcelTagsList.Count > 0)
			{
				parcelToShow = parcelTagsList[0];
				parcelToShow.gameObject.SetActive(true);
				cityPlaces = new CityPlace[parcelToShow.transform.childCount];
				foreach(Transform parcelTransform in parcelToShow.transform)
				{
					int parcelNumber = int.Parse(parcelTransform.name.Remove(0,7));
					cityPlaces[parcelNumber] = parcelTransform.GetComponent<CityPlace>();
					cityPlaces[parcelNumber].number = parcelNumber;
					cityPlaces[parcelNumber].SetSeaPlace();
					cityPlaces[parcelNumber].GetComponent<Renderer>().enabled = false;
				}
			}
		}
		CityGlobal.cityPlaces = cityPlaces;
	}

	/// <summary>
	/// Hides all extra buildings, then enables walls, capital towers and population buildings for
	/// the city race. No plane filter applies here.
	/// </summary>
	public static void ChooseExtraBuildings()
	{
		List<CityContentInfo> extraBuildingTagsList = cExtraBuildings.GetComponentsInChildren<CityContentInfo>(true).ToList();
		extraBuildingTagsList.ForEach(e => e.gameObject.SetActive(false));

		int wallLevel = city.WallLevelIncludeNotBuilded;
		// True when the current build entry's building has a WallLevel other than -1. Walls tagged
		// wallsInProduction show only while such a building is queued, and the other walls only
		// when none is.
		bool wallIsNotActive = city.CurrentBuildEntry != null && city.CurrentBuildEntry.building != null && !(city.CurrentBuildEntry.building.WallLevel == -1);

		// A wall tag must match WallLevelIncludeNotBuilded exactly.
		extraBuildingTagsList.Where(b => b.walls && b.wallLevel == wallLevel && b.wallsInProduction == wallIsNotActive && b.races.Contains((FactionRace)city.race)).ToList().ForEach(b => b.gameObject.SetActive(true));
		if(city.IsCapital)
		{
			extraBuildingTagsList.Where(b => b.capitalTower && b.races.Contains((FactionRace)city.race)).ToList().ForEach(b => b.gameObject.SetActive(true));
		}
		// Population bands are inclusive at both ends. With the defaults 1000 to 2000, populations
		// of 1000 and 2000 match and 2001 does not.
		extraBuildingTagsList.Where(b => b.populationRelated && b.populationMin <= (int)city.currentPopulation && b.populationMax >= (int)city.currentPopulation && b.races.Contains((FactionRace)city.race)).ToList().ForEach(b => b.gameObject.SetActive(true));
	}

	/// <summary>
	/// Only enables matching population buildings and hides none. Buildings from an earlier band
	/// stay active until ChooseExtraBuildings runs again.
	/// </summary>
	public static void RefreshSmallBuildings()
	{
		List<CityContentInfo> extraBuildingTagsList = cExtraBuildings.GetComponentsInChildren<CityContentInfo>(true).ToList();

		extraBuildingTagsList.Where(b => b.populationRelated && b.populationMin <= (int)city.currentPopulation && b.populationMax >= (int)city.currentPopulation && b.races.Contains((FactionRace)city.race)).ToList().ForEach(b => b.gameObject.SetActive(true));
	}
}
