/*
 * Shows a hover tooltip for one world tile, built from the tile's WorldTileData. OnTooltip(true)
 * fills and opens the shared world tooltip for explored tiles. OnTooltip(false) clears
 * WorldGlobal.showPermanentTooltip and closes the tooltip half a second later, unless the flag was
 * set again in the meantime. PreparePermanentTooltip does the filling: it loads the neighbours and
 * prepares the surveyor panel, then writes the bonus labels and lists terrain, feature and
 * resource names as localized items. DelayedTooltip places a given tooltip over the tile after two
 * seconds if the pointer is still on the given object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldTileTooltip : MonoBehaviour {

	#region Variables
	public WorldTile tile;

    public WorldTileData tileData;

    /// <summary>
    /// Replaced by a fresh copy of the tile's Neighbours20AndI list each time a tooltip is
    /// prepared.
    /// </summary>
    public List < WorldTileData > adjacentTileList = new List < WorldTileData > ();
	#endregion

	#region Unity Logic
	void Awake ()
    {
		tile = gameObject.GetComponent < WorldTile > ();
	}
	#endregion

	#region Logic
	public void OnTooltip(bool show)
	{
		// Hover events that arrive before the world is set up are ignored.
		if (!WorldGlobal.isInitialized) {
			return;
		}

		if (show)
        {
            // tileData is refreshed on every show; PreparePermanentTooltip and LoadAdjacentTiles
            // read this field rather than the tile.
            tileData = tile.Data;

            // Unexplored tiles open nothing and leave showPermanentTooltip unchanged.
            if (!tileData.IsExploredByCurrentPlayer)
            {
                return;
            }

            WorldGlobal.showPermanentTooltip = true;
            WorldGlobal.gui.worldTooltip.gameObject.SetActive(true);

            PreparePermanentTooltip(WorldGlobal.gui.worldTooltip);
		}
		else
		{
			WorldGlobal.showPermanentTooltip = false;
            // The flag is cleared now but the close waits, so moving onto another explored tile
            // within 0.5 s sets the flag back to true and refills the open tooltip instead of
            // hiding it.
            StartCoroutine(DelayedClose());
		}
	}

    public IEnumerator DelayedTooltip(GameObject obj, PermanentTooltip tooltip)
    {
        yield return new WaitForSeconds(2);

        // Gives up if, after the wait, the UI raycast's last hit is no longer obj.
        if(UICamera.lastHit.collider.gameObject != obj)
        {
            yield break;
        }

        // Converts the tile position to viewport coordinates with the game camera and back to
        // world space with the GUI camera, so the tooltip sits over the tile on screen; z is then
        // forced to 0.
        Vector3 pos = WorldGUI.gameCamera.WorldToViewportPoint(tile.transform.position);

        tooltip.transform.position = WorldGUI.guiCamera.ViewportToWorldPoint(pos);
        tooltip.transform.position = new Vector3(tooltip.transform.position.x, tooltip.transform.position.y,0);
        
        tooltip.gameObject.SetActive(true);
        PreparePermanentTooltip(tooltip, true);
    }

	private void PreparePermanentTooltip(PermanentTooltip tooltip, bool showOnwer = false)
	{
		LoadAdjacentTiles ();
        WorldGUI.surveyor.PrepareSurveyor(tileData);

        tooltip.items.Clear();

		// Getting bonuses...
		float extraNE = 0f;
		float extraFood = 0f;
		float extraProduction = 0f;
		float extraPopulation = 0f;

		if (tileData.isRiver) 
		{
			RiverCustomInfo myRiverCustomInfo;

            Constants.GetRiverCustomInfo(WorldGlobal.currentPlayerFaction.race, out myRiverCustomInfo);

			if (myRiverCustomInfo != null) 
			{
				extraProduction = myRiverCustomInfo.productionBonus;
				extraFood = myRiverCustomInfo.foodBonus;
				extraNE = myRiverCustomInfo.neBonus;
				extraPopulation = myRiverCustomInfo.maxPopulation;
			}
		}

		// Volcano tiles get "-" in all three labels and no terrain item; the feature code below
		// still lists the volcano under its type name.
		if (tileData.worldFeature != null && tileData.worldFeature.GetType() == typeof(WFVolcano))
		{
			tooltip.foodLabel.text = "-";
			tooltip.populationLabel.text = "-";
			tooltip.productionLabel.text = "-";
		}
		else
		{
			tooltip.items.Add(Localization.Localize("terrainType" + tileData.Type.ToString() + (tileData.Corrupted ? "Corrupted" : string.Empty)));
		
			// UNHALLOWED players see NE instead of food in the first label, using race- and
			// plane-specific tile info when it exists and the default info otherwise. E.g. neBonus
			// 0.25 plus a river bonus of 0.25 gives 100 * 0.5, shown as "+50%".
			if (WorldGlobal.currentPlayerFaction.race == FactionRace.UNHALLOWED)
			{
				tooltip.foodNESprite.spriteName = "n_energy";
                WorldTileCustomInfo myCustomInfo;
                if (Constants.GetTileCustomInfo(tileData.Type, WorldGlobal.currentPlayerFaction.race, tileData.plane.type, out myCustomInfo))
                {
                    tooltip.foodLabel.text = "+" + (100 * (myCustomInfo.neBonus + extraNE)).ToString() + "%";
                    tooltip.populationLabel.text = "+" + (myCustomInfo.maxPopulation + extraPopulation).ToString();
                    tooltip.productionLabel.text = "+" + (100 * (myCustomInfo.productionBonus + extraProduction)).ToString() + "%";
                }
                else
                {
                    WorldTileDefaultInfo myDefaultInfo = Constants.GetTileDefaultInfo(tileData.Type);
                    tooltip.foodLabel.text = "+" + (100 * (myDefaultInfo.neBonus + extraNE)).ToString() + "%";
                    tooltip.populationLabel.text = "+" + (myDefaultInfo.maxPopulation + extraPopulation).ToString();
                    tooltip.productionLabel.text = "+" + (100 * (myDefaultInfo.productionBonus + extraProduction)).ToString() + "%";
                }
			}
			else
			{
				// Other races always use the default tile info with foodBonus; population is shown
				// as a plain sum, not a percentage.
				tooltip.foodNESprite.spriteName = "food";
				WorldTileDefaultInfo myDefaultInfo = Constants.GetTileDefaultInfo(tileData.Type);
				tooltip.foodLabel.text = "+" + (100 * (myDefaultInfo.foodBonus + extraFood)).ToString() + "%";
				tooltip.populationLabel.text = "+" + (myDefaultInfo.maxPopulation + extraPopulation).ToString();
				tooltip.productionLabel.text = "+" + (100 * (myDefaultInfo.productionBonus + extraProduction)).ToString() + "%";
			}
		}

		// Cities add no item here.
		if(tileData.worldFeature != null && tileData.worldFeature.GetType() != typeof(WFCity))
		{
			if (tileData.worldFeature.GetType() == typeof(WFShrine)) 
			{
				if((tileData.worldFeature as WFShrine).IsCorrupted == false)
				{
					tooltip.items.Add(Localization.Localize("WFShrinePure"));
				}
				else
				{
					tooltip.items.Add(Localization.Localize("WFShrineCorrupted"));
				}
			}
			else if (tileData.worldFeature.GetType() == typeof(WFNode)) 
			{
				// Turns the node type into a capitalised key: a type that prints as "ABC" becomes
				// "abc", then "Abc", giving the key "NodeAbc".
				string tempString = (tileData.worldFeature as WFNode).nodeType.ToString().ToLower();
				tempString = char.ToUpper(tempString[0]) + tempString.Substring(1);
				tooltip.items.Add(Localization.Localize("Node" + tempString));
			}
			else if(tileData.worldFeature.GetType() == typeof(WFGateway))
			{
				// Uses the gateway object's name without its last seven characters as the key,
				// e.g. "Gate(Clone)" gives "Gate"; a name shorter than seven characters makes
				// Substring throw.
				string tempString = (tileData.worldFeature as WFGateway).gameObject.name;
				tooltip.items.Add (Localization.Localize(tempString.Substring(0,(tempString.Length - 7))));
			}
			else
			{
				// Any other feature is looked up by its type's full name.
				tooltip.items.Add(Localization.Localize(tileData.worldFeature.GetType().ToString()));
			}
		}

		if(tileData.resource != WorldTileResources.NONE)
		{
			tooltip.items.Add(Localization.Localize("resource" + tileData.resource.ToString()));
		}

		// Runs after every item has been added, so the label fits the final list.
		tooltip.FitTooltipLabel();
	}

	public void LoadAdjacentTiles()
	{
		adjacentTileList = new List<WorldTileData>(tileData.Neighbours20AndI);
	}

	public IEnumerator DelayedClose()
	{
		// The flag is checked only after the delay, so a re-show in between keeps the tooltip
		// open.
		yield return new WaitForSeconds (0.5f);

		if (!WorldGlobal.showPermanentTooltip)
		{
			WorldGlobal.gui.worldTooltip.gameObject.SetActive(false);
		}
	}
	#endregion
}
