/*
 * Drives the army info panel. ShowArmyInfo stores the army, clears the panel, builds one icon per
 * unit in mainArmyGrid, and moves the leader's data into the separate selectedMainUnit widget.
 * Clicked icons are kept in curentlySelectedUnits. RefreshSelectedUnits turns that list into frame
 * highlights and picks which unit's strategic ability buttons to show. Ability buttons are enabled
 * or greyed by checks on the army's current tile. The five action buttons appear only for the
 * current player's faction and are framed according to the selected army's action.
 * selectedMainUnit and army must be assigned before any refresh or hide call, because those
 * methods use them without checks.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class ArmyInfo : MonoBehaviour
{
	/// <summary>
	/// Icons the player has picked. An empty list means nothing is picked, and the count decides
	/// whose abilities are shown.
	/// </summary>
	public List<ArmyInfoUnit>	curentlySelectedUnits = new List<ArmyInfoUnit> ();
	public ArmyActionButton		waitButton;
	public ArmyActionButton		skipButton;
	public ArmyActionButton		healButton;
	public ArmyActionButton		fortifyButton;
	public ArmyActionButton		gotoButton;
	public GameObject			armyIconPrefab;
	public UISprite 			selectedSprite;//Currently selected day icon
	public UISprite				bottomSelectedSprite;//Currently selected day icon in the bottom bar
	public UIGrid				mainArmyGrid;
	/// <summary>
	/// Added to both terms of the fill formula in RefreshMainBG, so it shifts the background length
	/// for every unit count.
	/// </summary>
	public float				mainBGOffset;
	public UISprite 			mainArmyBG;
	public UISprite 			mainArmyBGEnd;
	public ArmyInfoAbilityButton[]			abilityButtons;
	public ArmyInfoUnit 		selectedMainUnit;
	public Color 				enabledColor;
	public Color 				disabledColor;

	public WorldArmyData army;

	private bool showPlayerArmy;
	
	public bool SelectMode
	{
		get
		{ 
			// True only for a partial selection: with 3 units, picking 1 or 2 gives true, while 0
			// or 3 gives false.
			return (curentlySelectedUnits.Count > 0 && (curentlySelectedUnits.Count != army.units.Count));
		}
	}
	
	public void ShowArmyInfo (WorldArmyData army)
		{
			// The army is stored before HideArmyInfo runs, so HideArmyInfo's
			// UpdateGraphForMe(false) call goes to this new army.
			this.army = army;

		showPlayerArmy = army.IsCurrentPlayer;

		curentlySelectedUnits.Clear();

			// Clears the old icons and the leader widget, and also deactivates the panel, which
			// the next step turns back on.
			HideArmyInfo ();


		gameObject.SetActive (true);

		SpawnIcons (mainArmyGrid, army, true, selectedMainUnit);

		RefreshMainBG();

		// Stays true only if every unit is at full hit points; one wounded unit makes it false and
		// keeps the heal button visible.
		bool flag = true;

		foreach (WorldUnitData w in army.units)
		{
			if (w.stats.hitPoints < w.stats.MaxHitPoints)
			{
				flag = false;
			}
		}

		if (army.faction == WorldGlobal.currentPlayerFaction)
		{
			// Shows all five action buttons first; the heal button is then hidden again if no unit
			// needs healing.
			ActivateButtons(true);

			if (flag)
			{
				healButton.gameObject.SetActive(false);
			}
			else
			{
				healButton.gameObject.SetActive(true);
			}

			EnableActionButtons();
		}

		else
		{
			ActivateButtons(false);
		}
	}
	
	public void RefreshCurrentArmy ()
	{
		foreach (Transform t in mainArmyGrid.transform)
		{
			t.GetComponent<ArmyInfoUnit>().Refresh();
		}
		
		// Abilities come from the selection size: nothing picked uses the leader widget, one pick
		// uses that unit, and two or more hide every ability button.
		if (curentlySelectedUnits.Count == 	0)
		{
			FillActiveStrategicAbilitiesButtons(selectedMainUnit);    
		}
		else if (curentlySelectedUnits.Count == 1)
		{
			FillActiveStrategicAbilitiesButtons(curentlySelectedUnits[0]);    
		}
		else
		{
			FillActiveStrategicAbilitiesButtons(null);    
		}
		
		if (selectedMainUnit != null)
		{
			// Movement points are stored in thousandths and shown with one decimal, so 1340
			// becomes 1.3.
			selectedMainUnit.movement.counter.text = Math.Round((double)(selectedMainUnit.unit.currentMovementPoints / 1000f), 1).ToString();
		}
	}
	
	public void RefreshMainBG ()
	{
		RefreshMainBG (mainArmyGrid.transform.childCount);
	}
	
	public void RefreshMainBG (int c)
	{
		// The floor 0.5/1.6 equals 5/16, so fewer than five icons keep the size of five: c = 3
		// gives 0.3125 + offset, and c = 8 gives 0.5 + offset.
		mainArmyBG.fillAmount = Mathf.Max(c / 16f + mainBGOffset, 0.5f / 1.6f + mainBGOffset);
		// Places the end cap where the fill stops: the background's x plus its x scale times
		// fillAmount, less one.
		mainArmyBGEnd.transform.localPosition = new Vector3(mainArmyBG.transform.localPosition.x + mainArmyBG.transform.localScale.x * mainArmyBG.fillAmount - 1, mainArmyBGEnd.transform.localPosition.y, mainArmyBGEnd.transform.localPosition.z);
	}


	public void RefreshSelectedUnits ()
	{
		foreach (Transform t in mainArmyGrid.transform)
		{
			ArmyInfoUnit a = t.GetComponent<ArmyInfoUnit>();
			// A frame shows only on icons that are in the selection list.
			a.frame.enabled = curentlySelectedUnits.Contains(a);
		}
		
		// selectedMainUnit is used here without a null check, so it must be assigned on the
		// component.
		selectedMainUnit.frame.enabled = curentlySelectedUnits.Contains(selectedMainUnit);

		selectedMainUnit.movement.counter.text = Math.Round((double)(selectedMainUnit.unit.currentMovementPoints / 1000f), 1).ToString();

		// Same selection-size rule as in RefreshCurrentArmy.
		if (curentlySelectedUnits.Count == 	0)
		{
			FillActiveStrategicAbilitiesButtons(selectedMainUnit);    
		}
		else if (curentlySelectedUnits.Count == 1)
		{
			FillActiveStrategicAbilitiesButtons(curentlySelectedUnits[0]);    
		}
		else
		{
			FillActiveStrategicAbilitiesButtons(null);    
		}
	}

	public void FillActiveStrategicAbilitiesButtons (ArmyInfoUnit aiu)
	{
		// Null hides every slot and skips all tile checks.
		if (aiu == null)
		{
			for (int i = 0; i < abilityButtons.Length; i++)
			{
				abilityButtons[i].gameObject.SetActive(false);
			}

			return;
		}
		WorldUnitData unit = aiu.unit;
		
		for (int i = 0; i < abilityButtons.Length; i++)
		{
			// Slot i shows only if the unit has more than i abilities and belongs to the current
			// player; with 2 abilities and 4 slots, slots 2 and 3 are hidden.
			if ((unit.stats.activeStrategicAbilities.Count > i) && aiu.unit.army.IsCurrentPlayer)
			{
				abilityButtons[i].gameObject.SetActive(true);
				abilityButtons[i].gameObject.GetComponent<Collider>().enabled = true;
				
				abilityButtons[i].ability = (StrategicAbility)unit.stats.activeStrategicAbilities[i];
				abilityButtons[i].owner = unit;
				// Each shown button starts out clickable, and the ID branches below may grey it
				// again. Abilities with IDs outside 0 to 4 keep this state.
				abilityButtons[i].SwitchState(true, enabledColor);
				
				IconsManager.SetIcon((GeneralAbility)unit.stats.activeStrategicAbilities[i], abilityButtons[i].transform.FindChild("icon").GetComponent<UISprite>());
				
				if (unit.stats.activeStrategicAbilities[i].ID == 0) //Found City
				{
					abilityButtons[i].gameObject.GetComponent<TutorialOverlayHandler>().tutorialKey = "TWMArmyFoundCity";

					WorldTileType currentTileType = unit.army.Tile.Type;

					bool cityInRange = false;

					// Any city on a tile in the NeighboursXbyX(7) area around the army blocks
					// founding.
					foreach (WorldTileData t in unit.army.Tile.NeighboursXbyX(7))
					{
						if ((t.worldFeature != null) && (t.worldFeature.GetType() == typeof(WFCity)))
						{
							cityInRange = true;
						}
					}

					// Blocked on air, lava, shore or water tiles, or near a city. Otherwise a bare
					// tile allows founding, and a tile with a feature allows it only for volcanic
					// or ancient ruins.
					if ((currentTileType == WorldTileType.AIR) || (currentTileType == WorldTileType.LAVA) || (currentTileType == WorldTileType.SHORE) || (currentTileType == WorldTileType.WATER) || cityInRange)
					{
						abilityButtons[i].SwitchState(false, disabledColor);
						

					}
					else
					{
						if (unit.army.Tile.worldFeature != null)
						{
							if ((unit.army.Tile.worldFeature.GetType() == typeof(WFVolcanicRuins)) || (unit.army.Tile.worldFeature.GetType() == typeof(WFAncientRuin)))
							{
								abilityButtons[i].SwitchState(true, enabledColor);
							}

							else
							{
								abilityButtons[i].SwitchState(false, disabledColor);
							}
						}
						else
						{
							abilityButtons[i].SwitchState(true, enabledColor);
						}
					}
				}

				else if (unit.stats.activeStrategicAbilities[i].ID == 1) //Build siphon/basejump
				{
					abilityButtons[i].gameObject.GetComponent<TutorialOverlayHandler>().tutorialKey = "TWMArmyBuildSiphon";

					bool aviable = false;


					// A siphon needs a node feature with null guardians on the army's own tile.
					if ((unit.army.Tile.worldFeature != null) && (unit.army.Tile.worldFeature.GetType() == typeof(WFNode)) && ((WFNode)unit.army.Tile.worldFeature).guardians == null)
					{
						aviable = true;
					}

					if (aviable)
					{
						// A node this faction has already captured counts as unavailable.
						if (((WFNode)unit.army.Tile.worldFeature).CapturedBy != null && (((WFNode)unit.army.Tile.worldFeature).CapturedBy == unit.army.faction))
						{
							aviable = false;
						}
					}

					// This branch never calls SwitchState, so canClick stays true from above; when
					// the siphon is unavailable, only the disabled collider stops clicks.
					if (aviable)
					{
						abilityButtons[i].icon.color = enabledColor;
					}

					else if (!aviable)
					{
						abilityButtons[i].icon.color = disabledColor;
						abilityButtons[i].gameObject.GetComponent<Collider>().enabled = false;
					}
				}

				else if (unit.stats.activeStrategicAbilities[i].ID == 2) //Build road
				{
					abilityButtons[i].gameObject.GetComponent<TutorialOverlayHandler>().tutorialKey = "TWMArmyBuildRoad";

					// Road, corrupt and purify each take their availability straight from one tile
					// property.
					bool aviable = unit.army.Tile.CanBuildRoad;
					abilityButtons[i].SwitchState(aviable, aviable ? enabledColor : disabledColor);
				}

				else if (unit.stats.activeStrategicAbilities[i].ID == 3) //Corrupt tile
				{
					abilityButtons[i].gameObject.GetComponent<TutorialOverlayHandler>().tutorialKey = "TWMArmyCorruptTile";

					bool aviable = unit.army.Tile.CanBeCorrupted;
					abilityButtons[i].SwitchState(aviable, aviable ? enabledColor : disabledColor);
				}

				else if (unit.stats.activeStrategicAbilities[i].ID == 4) //Purify tile
				{
					abilityButtons[i].gameObject.GetComponent<TutorialOverlayHandler>().tutorialKey = "TWMArmyPurifyTile";

					bool aviable = unit.army.Tile.CanBePurify;
					abilityButtons[i].SwitchState(aviable, aviable ? enabledColor : disabledColor);
				}
			}
			else
			{
				abilityButtons[i].gameObject.SetActive(false);
			}
		}
	}

	
	private void SpawnIcons (UIGrid grid, WorldArmyData army, bool skipLeader, ArmyInfoUnit leader = null)
	{
		// Clears the grid first, so each call rebuilds it from scratch.
		Utils.DestroyChildrenImmidiate(grid.transform);
		
		if (army != null)
		{
			// Icons are named "10", "11" and so on in unit order, so the names keep two digits for
			// up to 90 units.
			int counter = 10;

			foreach (WorldUnitData w in army.units)
			{
				GameObject obj = (GameObject)GameObject.Instantiate(armyIconPrefab);

				obj.name = (counter++).ToString();

				obj.transform.parent = grid.transform;
				obj.transform.localScale = armyIconPrefab.transform.localScale;
				obj.transform.localPosition = Vector3.zero;
				
				obj.GetComponent<ArmyInfoUnit>().unit = w;
				obj.GetComponent<ArmyInfoUnit>().movement.counter.text = Math.Round((double)w.currentMovementPoints / 1000, 1).ToString();
				
				// The leader still gets an icon, but it is hidden when skipLeader is set; the
				// leader's data goes into the leader widget below.
				if ((w == (WorldUnitData)army.leader) && skipLeader)
				{
					obj.SetActive(false);
				}
			}
		}

		grid.Reposition();
		
		if (skipLeader && leader != null)
		{
			// Copies the leader's unit and movement points into the separate widget and redraws
			// it.
			leader.unit = (WorldUnitData)army.leader;
			leader.movement.counter.text = Math.Round((double)army.leader.currentMovementPoints / 1000, 1).ToString();
			leader.Refresh();
		}

		// Reapplies selection frames and ability buttons for the rebuilt icons.
		RefreshSelectedUnits();
	}
	
	public void HideArmyInfo ()
	{
		gameObject.SetActive(false);
				
		Utils.DestroyChildrenImmidiate(mainArmyGrid.transform);

		// Detaches the leader widget from its unit and resets its tint before the selection is
		// cleared.
		selectedMainUnit.unit = null;
		selectedMainUnit.icon.color = Color.white;
		
		curentlySelectedUnits.Clear();

		// Uses this.army, so army must already be set when this runs.
		army.UpdateGraphForMe(false);
	}
	
	public void RefreshMainGrid ()
	{
		foreach (ArmyInfoUnit aiu in mainArmyGrid.GetComponentsInChildren<ArmyInfoUnit>(true))
		{
			// Every icon except the one matching the leader slot stays active. Inactive icons still
			// count in RefreshMainBG.
			aiu.gameObject.SetActive(aiu.unit != selectedMainUnit.unit);
		}
		
		mainArmyGrid.Reposition();
		
		RefreshMainBG();
	}
	
	public List<WorldUnitData> GetSelectedUnitsList ()
	{
		// The cast is to the field's own type. The result is a new list of the picked units' data,
		// in the order they were picked.
		List<ArmyInfoUnit> temp = (List<ArmyInfoUnit>)curentlySelectedUnits;

		List<WorldUnitData> result = temp.Select(u => u.unit).ToList();
		return result;
	}

	public void EnableActionButtons()
	{
		// Reads the globally selected army's action, not this.army. DEFAULT clears all frames;
		// each other listed action frames its own button without clearing the rest, and unlisted
		// actions change nothing.
		switch(WorldGlobal.selectedArmy.armyAction)
		{
		case WorldArmyAction.DEFAULT:
			UnmarkActionButtons();
			break;
		case WorldArmyAction.FORTIFY: case WorldArmyAction.FORTIFY_FORCED:
			MarkActionButton(fortifyButton, true);
			break;
		case WorldArmyAction.FORTIFY_CONFIRM:
			MarkActionButton(fortifyButton, true);
			break;
		case WorldArmyAction.GOTO:
			MarkActionButton(gotoButton, true);
			break;
		case WorldArmyAction.HEAL:
		case WorldArmyAction.HEAL_FORCED:
			MarkActionButton(healButton, true);
			break;
		case WorldArmyAction.HEAL_CONFIRM:
			MarkActionButton(healButton, true);
			break;
		case WorldArmyAction.SKIP:
			MarkActionButton(skipButton, true);
			break;
		case WorldArmyAction.WAIT:
			MarkActionButton(waitButton, true);
			break;
		}
	}

	public void UnmarkActionButtons()
	{
		waitButton.frame.enabled = false;
		skipButton.frame.enabled = false;
		healButton.frame.enabled = false;
		fortifyButton.frame.enabled = false;
		gotoButton.frame.enabled = false;
	}

	public void ActivateButtons(bool state)
	{
		waitButton.gameObject.SetActive(state);
		skipButton.gameObject.SetActive(state);
		healButton.gameObject.SetActive(state);
		fortifyButton.gameObject.SetActive(state);
		gotoButton.gameObject.SetActive(state);
	}

	/// <summary>
	/// Sets only this one button's frame; activated defaults to false, which removes the frame.
	/// </summary>
	public void MarkActionButton(ArmyActionButton target, bool activated = false)
	{
		target.frame.enabled = activated;
	}
}
