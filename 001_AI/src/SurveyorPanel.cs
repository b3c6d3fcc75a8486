/*
 * Surveyor window that previews what founding a city on a tile would yield for a chosen race.
 * PrepareSurveyor loads the tile's Neighbours20AndI, sums each tile's bonuses (race- and
 * plane-specific info, else defaults, plus river info), and writes the totals and found resources
 * to labels. It shows a city-range preview unless a city lies within NeighboursXbyX(7). The arrows
 * cycle possibleRaces, and OpenWindow starts from the player faction's race.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class SurveyorPanel : GenericGUIWindow
{

	#region Variables

	public GameObject neObject;

	public GameObject foodObject;

	public UILabel foodLabel;

	public UILabel neLabel;

	public UILabel productionLabel;

	public UILabel populationLabel;

	public UILabel mainLabel;

	public UILabel raceLabel;

	public FactionRace currentRace; // What race on the previw...

	public List < FactionRace > possibleRaces = new List < FactionRace > ();

	/// <summary>
	/// Index into possibleRaces, kept in step with currentRace by the arrow methods.
	/// </summary>
	public int currentRaceID;

	public List < WorldTileData > adjacentTileList = new List < WorldTileData > ();

	public CityRangeAnimation cityRange;

	#endregion
	#region Arrow buttons
	/// <summary>
	/// Wraps past the end: with three races, index 2 goes to 0. The list must not be empty, or the
	/// indexer throws.
	/// </summary>
	public void NextRace()
	{
		currentRaceID ++;
		if (currentRaceID >= possibleRaces.Count)
		{
			currentRaceID = 0;
		}
		currentRace = possibleRaces[currentRaceID];
	}

	/// <summary>
	/// Wraps below zero to the last race; with three races, 0 goes to 2.
	/// </summary>
	public void PreviousRace()
	{
		currentRaceID --;
		if (currentRaceID < 0)
		{
			currentRaceID = possibleRaces.Count - 1;
		}
		currentRace = possibleRaces[currentRaceID];
	}
	#endregion

	#region Logic
	public void PrepareSurveyor(WorldTileData tile)
	{
		LoadAdjacentTiles(tile);

		float ne = 0f;
		float food = 0f;
		float production = 0f;
		float population = 0f;
		List < WorldTileResources > resources = new List < WorldTileResources > ();

		// Getting bonuses...
		foreach (WorldTileData adjacentTile in adjacentTileList)
		{
			if(adjacentTile.resource != WorldTileResources.NONE)
			{
				resources.Add(adjacentTile.resource);
			}

			// UNHALLOWED uses NE in place of food, so the NE row is shown and the food row hidden;
			// the other races get the reverse.
			if (currentRace == FactionRace.UNHALLOWED)
			{
				neObject.SetActive(true);
				foodObject.SetActive(false);

				WorldTileCustomInfo myCustomInfo;
				// Race- and plane-specific info overrides the tile type's defaults completely
				// instead of adding to them.
				if (Constants.GetTileCustomInfo(adjacentTile.Type, currentRace, adjacentTile.plane.type, out myCustomInfo))
				{
					ne += myCustomInfo.neBonus;
					population += myCustomInfo.maxPopulation;
					production += myCustomInfo.productionBonus;
				}
				else
				{
					WorldTileDefaultInfo myDefaultInfo = Constants.GetTileDefaultInfo(adjacentTile.Type);
					ne += myDefaultInfo.neBonus;
					population += myDefaultInfo.maxPopulation;
					production += myDefaultInfo.productionBonus;
				}
			}
			else
			{
				neObject.SetActive(false);
				foodObject.SetActive(true);

				WorldTileCustomInfo myCustomInfo;
				if (Constants.GetTileCustomInfo(adjacentTile.Type, currentRace, adjacentTile.plane.type, out myCustomInfo))
				{
					food += myCustomInfo.foodBonus;
					population += myCustomInfo.maxPopulation;
					production += myCustomInfo.productionBonus;
				}
				else
				{
					WorldTileDefaultInfo myDefaultInfo = Constants.GetTileDefaultInfo(adjacentTile.Type);
					food += myDefaultInfo.foodBonus;
					population += myDefaultInfo.maxPopulation;
					production += myDefaultInfo.productionBonus;
				}
			}

			// River bonuses are added on top and include both food and NE for every race, though
			// only the one matching the race is displayed.
			if (adjacentTile.isRiver)
			{
				RiverCustomInfo myCustomInfo;
				Constants.GetRiverCustomInfo (currentRace, out myCustomInfo);
				if (myCustomInfo != null)
				{
					food += myCustomInfo.foodBonus;
					ne += myCustomInfo.neBonus;
					population += myCustomInfo.maxPopulation;
					production += myCustomInfo.productionBonus;
				}
			}
		}

		// Updating the surveyor...
		productionLabel.text = string.Format(Localization.Localize("surveyor_production"), Math.Round((production * 100), 2));
		populationLabel.text = string.Format(Localization.Localize("surveyor_population"), population);

		if (currentRace == FactionRace.UNHALLOWED)
		{
			neLabel.text = string.Format(Localization.Localize("surveyor_ne"), Math.Round((ne * 100), 2));
		}
		else
		{
			foodLabel.text = string.Format(Localization.Localize("surveyor_food"), Math.Round((food * 100), 2));
		}

		// Adjacent structures reading
		bool SkipFeature = false;
		foreach (WorldTileData t in tile.NeighboursXbyX(7))
		{
			if (t.worldFeature != null)
			{
				// Only an exact WFCity type matches; a subclass of it would not block the preview.
				if (t.worldFeature.GetType() == typeof(WFCity))
				{
					SkipFeature = true;
				}
			}
		}

		if(!SkipFeature)
		{
			// Each tile's resource is listed once per occurrence, so two tiles with the same
			// resource show it twice, joined by commas.
			if(resources.Count == 0)
			{
				mainLabel.text = Localization.Localize("surveyor_noResources");
			}
			else if (resources.Count == 1)
			{
				mainLabel.text = string.Format(Localization.Localize("surveyor_resources"), Localization.Localize("resource" + resources[0].ToString()));
			}
			else
			{
				string tempRes = Localization.Localize("resource" + resources[0].ToString());
				for (int i = 1; i < resources.Count; i++)
				{
					tempRes = tempRes + ", " + Localization.Localize("resource" + resources[i].ToString());
				}
				mainLabel.text = string.Format(Localization.Localize("surveyor_resources"), tempRes);
			}

			// city range preview
			if (WorldGUI.me.activeGUIWindow.Contains(WorldGUI.surveyor.gameObject.GetComponent<GenericGUIWindow>()))
			{
				EnableCityRange(tile);
			}
		}
		else
		{
			mainLabel.text = Localization.Localize("surveyor_cantBuild");
			DisableCityRange();
		}
	}

	/// <summary>
	/// Resets the surveyor panel to be indepenedent on WorldTile's content
	/// </summary>
	public void ResetSurveyor()
	{
		mainLabel.text = Localization.Localize("surveyor_desc");
		neObject.SetActive(false);
		foodObject.SetActive(true);
		foodLabel.text = "-";
		populationLabel.text = "-";
		productionLabel.text = "-";
		// The race label is refreshed here, so the arrow buttons depend on this call to show the
		// new race.
		raceLabel.text = Localization.Localize(currentRace.ToString());
	}

	/// <summary>
	/// Copies the neighbours into a new list; PrepareSurveyor iterates this copy.
	/// </summary>
	public void LoadAdjacentTiles(WorldTileData tileData)
	{
		adjacentTileList = new List<WorldTileData>(tileData.Neighbours20AndI);
	}
	#endregion

	#region Window logic
	/// <summary>
	/// Also hides the range preview, which lives outside this window.
	/// </summary>
	public override void CloseWindow()
	{
		base.CloseWindow();
		gameObject.SetActive(false);
		DisableCityRange();
	}

	public override void OpenWindow()
	{
		base.OpenWindow();
		gameObject.SetActive(true);
		currentRace = WorldGlobal.currentPlayerFaction.race;
		// If the player's race is not in possibleRaces, the index is -1; the next arrow click
		// lands on the first or last race.
		currentRaceID = possibleRaces.IndexOf(currentRace);
		raceLabel.text = Localization.Localize(currentRace.ToString());
	}
	#endregion

	#region City range
	/// <summary>
	/// Only deactivates the preview; the instance is kept for reuse.
	/// </summary>
	public void DisableCityRange()
	{
		if(cityRange != null)
		{
			cityRange.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Instantiates the preview once and reuses it. Each call re-parents it under the tile patch's
	/// features parent and places it at the tile's local position, raised to the tile's height at
	/// its origin.
	/// </summary>
	public void EnableCityRange(WorldTileData tile)
	{
		if(cityRange == null)
		{
			cityRange = GameObject.Instantiate(Singleton < WorldFeaturesManager > .Me.rangeRegular);
			cityRange.gameObject.name = "CityRangePreview";
		}

		Vector3 rangeVector = Vector3.zero;
		rangeVector.y = tile.GetHeight (rangeVector, true);

		cityRange.gameObject.SetActive(true);
		cityRange.SetColor (WorldGlobal.currentPlayerFaction.factionColor);
		cityRange.transform.parent = tile.GetTilePatch().patchFeaturesParent.transform;
		cityRange.transform.localPosition = rangeVector + tile.LocalPosition;
	}

	#endregion

}
