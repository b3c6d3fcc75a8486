/*
 * Runs the pre-battle deployment bar. Show fills a grid with one icon per army unit still waiting
 * to be placed, sizes the background to the icon count and, on a first show, colours the deploy
 * tiles on the battle map. Refresh rebuilds the icons after a placement, and Hide tears the panel
 * down and leaves deploy mode. SpawnMiniUnit creates the model for the icon held in the shared
 * selectedIcon.
 */
using System;
using System.Linq;
using UnityEngine;

public class DeployPanel : MonoBehaviour 
{
	/// <summary>
	/// Shared across instances; SelectNext and SpawnMiniUnit read it, and SpawnMiniUnit needs it to
	/// be set.
	/// </summary>
	public static DeployUnitIcon selectedIcon = null;
	public GameObject unitIconPrefab;
	public UIGrid unitsGrid;

	public UISprite bgSprite;
	public Color selected;
	public Color notSelected;
	public float spriteWidth = 40;
	public float offset;

	public static GameObject miniUnit;
	public UILabel textLabel;

	WorldArmyData showedArmy;

	/// <summary>
	/// Acts only when nothing is selected and at least one icon exists, by clicking the first icon
	/// in the grid.
	/// </summary>
	public void SelectNext ()
	{
		if (selectedIcon == null && unitsGrid.transform.childCount > 0)
		{
			unitsGrid.transform.GetChild(0).GetComponent<DeployUnitIcon>().OnClick();
		}
	}

	/// <summary>
	/// Passing refresh as true skips the tile colouring; Refresh does this because the tiles are
	/// already marked.
	/// </summary>
	public void Show(WorldArmyData army, bool refresh = false)
	{
		showedArmy = army;
		int count = 0;
		// Only units that are not yet deployed, have no directDeploy and are not ships get an
		// icon. Icons are named 0, 1, 2 and so on, in that order.
		foreach (WorldUnitData u in army.units.Where(uu => !uu.deployed && uu.directDeploy == null && uu.stats.type != UnitType.SHIP))
		{
			var newUnitIcon = Instantiate(unitIconPrefab);
			newUnitIcon.name = (count++).ToString();

            DeployUnitIcon iconScript = newUnitIcon.GetComponent<DeployUnitIcon>();
			iconScript.unit = u;
			
			newUnitIcon.transform.parent = unitsGrid.transform;
			newUnitIcon.transform.localScale = unitIconPrefab.transform.localScale;
            newUnitIcon.transform.localPosition = Vector3.zero;
		}
		unitsGrid.repositionNow = true;

		gameObject.SetActive(true);

        if(!refresh)
        {
            var tiles = BattleGlobal.tiles; // nacitavanie vsetkych policok na mape

		    foreach (var tile in tiles)
            {
                BattleGlobal.battleProjector.MarkTile(tile.x, tile.y, TileColorEnum.NEUTRAL);
                // Every tile is first reset to neutral. For a player-controlled army, tiles that
                // allow deployment for its side, attacker or defender, are then marked as ally.
                if(army.faction.isControledByPlayer)
                {
                    if (((army == BattleUnitsMenager.attacker && tile.AttackerDeployEnabled) || 
                        (army == BattleUnitsMenager.defender && tile.DefenderDeployEnabled)))
                        BattleGlobal.battleProjector.MarkTile(tile.x, tile.y, TileColorEnum.ALLY);
                }
            }

            BattleGlobal.battleProjector.battleGrid.Apply();
        }
		
		// The background width grows with the icons: three icons with spriteWidth 40 and offset 10
		// give 130.
		bgSprite.transform.localScale = new Vector3(count * spriteWidth + offset, 96.0f, 1.0f);

		// This count includes ships and units with directDeploy, so the done text appears only
		// when every unit of the army is deployed.
		if(army.units.Count(uu => !uu.deployed) == 0)
		{
			textLabel.text = Localization.Localize("bbp_autodeploy_done");
		}
		else
		{
			textLabel.text = Localization.Localize("bbp_autodeploy");
		}
	}

	public void Hide()
	{
		Utils.DestroyChildrenImmidiate(unitsGrid.transform);
		
		gameObject.SetActive(false);

        var tiles = BattleGlobal.tiles; // nacitavanie vsetkych policok na mape
        
        foreach (var tile in tiles)
        {
            tile.tileFog.SetActive(false);
        }

        if(miniUnit != null) Destroy(miniUnit);

        BattleGlobal.deployMode = false;
	}

	/// <summary>
	/// Rebuilds the icon list for the same army, first turning off fog on tiles that now hold a
	/// unit.
	/// </summary>
	public void Refresh()
	{
		Utils.DestroyChildrenImmidiate(unitsGrid.transform);

		var tiles = BattleGlobal.tiles; // nacitavanie vsetkych policok na mape

        foreach (var tile in tiles)
        {
			if(tile.tileFog.activeSelf && tile.unit != null) tile.tileFog.SetActive(false);
        }

		Show(showedArmy, true);
	}

	public void SpawnMiniUnit()
	{
		Vector3 scale;
		// GetWorldSpawn returns the prefab and its scale. The model is shown at 90% of that scale
		// and turned 180 degrees when the attacker faction is not player-controlled.
		miniUnit = (GameObject)Instantiate(selectedIcon.unit.spawn.GetWorldSpawn(out scale));
		miniUnit.transform.localScale = scale * 0.9f;
		miniUnit.transform.localRotation = Quaternion.Euler(0, BattleTurnControl.attackerFaction.isControledByPlayer?0:180, 0);
        // attacker is true when the selected unit's army belongs to the attacking faction.
        miniUnit.AddComponent<DeployMiniUnit>().attacker = (selectedIcon.unit.army.faction == BattleTurnControl.attackerFaction);
	}
}
