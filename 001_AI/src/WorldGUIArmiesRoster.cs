/*
 * Roster window for the current player's armies, their units and their heroes, shown in fixed slot
 * grids of 12, 16 and 8 buttons. Each slot is a grid child found by a two-digit name such as "00".
 * Show registers the window, loads the faction's lists, resets paging and selection, and then
 * calls a tab button's OnClick. The Fill methods page a list into their grid and hide any leftover
 * slots. ShowUnit drives the unit panel and toggles the equipment panel depending on whether the
 * unit is a hero. CloseWindow hides everything and clears the current army and unit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class WorldGUIArmiesRoster : GenericGUIWindow
{
			public UILabel windowName;

			public UnitPanel unitPanel;
			public GameObject leftArrow;
			public GameObject rightArrow;

			public ArmiesRosterArmiesTabButton armiesButton;
			public ArmiesRosterHeroesTabButton heroesButton;

			public List<WorldArmyData> armies;
			public List<WorldUnitData> heroes;
			public List<WorldUnitData> units = new List<WorldUnitData>();

			public ArmiesRosterUnitButton currentUnitButton;
			public WorldUnitData currentUnit;

			public ArmiesRosterArmyButton currentArmyButton;
			public WorldArmyData currentArmy;
			public ArmiesRosterUnitButton currentHeroButton;

			public int armyShowIndex;
			public int heroIndex;

			public int currentMode;

			public Transform armiesSelection;
			public Transform heroesSelection;

			public Transform armiesSelectionInactive;
			public Transform heroesSelectionInactive;

			public Transform armiesGrid;
			public Transform unitsGrid;
			public Transform heroesGrid;

			public UIButton locateButton;
			
			public UIButton eqButton;
			public ArmiesRosterEQPanel eqPanel;
			public UnitPanelTabButton portraitTabButton;
			public List<GameObject> inventoryObjects = new List<GameObject>();
			public bool eqOn = false;
			public int aaLevel;
	
	public WorldGUIArmiesRoster ()
	{
	}

	public void Show(int mode = 0)
	{
		// Prevents a duplicate registration when Show is called while the window is already open.
		if(!WorldGlobal.gui.activeGUIWindow.Contains(this))
			WorldGlobal.gui.activeGUIWindow.Add(this);

		gameObject.SetActive(true);

		armies = WorldGlobal.currentPlayerFaction.armies;
		heroes = WorldGlobal.currentPlayerFaction.GetHeroes();

		armyShowIndex = 0;
		heroIndex = 0;
		currentArmyButton = null;
		currentHeroButton = null;
		currentUnitButton = null;

		// Mode 0 opens the armies tab, and any other value opens the heroes tab.
		if(mode == 0)
		    armiesButton.OnClick();
		else
			heroesButton.OnClick();

		// Stores the current anti-aliasing level in aaLevel each time the window is shown.
		aaLevel = QualitySettings.antiAliasing;
	}

	public void RefreshCurrentUnit()
	{
		ShowUnit(currentUnit);
	}

	public void ShowUnit(WorldUnitData unit)
	{
		// The unit panel always receives the unit, including null.
		unitPanel.ShowPanel(unit);

		if(unit != null)
		{
			// Heroes show the inventory objects and enable the equipment panel, but its contents
			// are refreshed only while eqOn is set.
			if (unit.stats.IsHero)
			{
				foreach (GameObject inventoryElement in inventoryObjects)
				{
					inventoryElement.SetActive(true);
				}
				eqPanel.transform.GetComponent<UIPanel>().enabled = true;
				
				if (eqOn)
					eqPanel.ShowUnitEQ(unit);
			}
			else
			{
				// For a non-hero while the equipment view is open, clicking the portrait tab
				// leaves that view. Otherwise the inventory objects are hidden and the panel is
				// disabled.
				if (eqOn)
				{
					portraitTabButton.OnClick();
				}
				else
				{
					foreach (GameObject inventoryElement in inventoryObjects)
						inventoryElement.SetActive(false);

					eqPanel.transform.GetComponent<UIPanel>().enabled = false;
				}
			}
		}
		else
		{
			eqPanel.transform.GetComponent<UIPanel>().enabled = false;
		}
	}

	public void ShowSelection()
	{
		if(currentUnit != null)
			ShowSelection(currentUnit);
	}

	public void ShowSelection(WorldUnitData unit)
	{
		// currentMode 0 is the armies view. Any other value is the heroes view.
		if (currentMode == 0)
		{
			if (currentArmyButton != null)
				currentArmyButton.selectionFrame.enabled = true;
			if (currentUnitButton != null)
				currentUnitButton.selectionFrame.enabled = true;

			// Each button before the match becomes currentArmyButton in turn with its frame
			// switched off. The match gets its frame on and stops the loop, and buttons after it
			// are not touched. With no match, currentArmyButton ends as the last child with its
			// frame off. The unit loop below works the same way.
			foreach (Transform armyTransform in armiesGrid)
			{
				if (armyTransform.GetComponent<ArmiesRosterArmyButton>().army == unit.army)
				{
					currentArmyButton = armyTransform.GetComponent<ArmiesRosterArmyButton>();
					currentArmyButton.selectionFrame.enabled = true;
					break;
				}
				currentArmyButton = armyTransform.GetComponent<ArmiesRosterArmyButton>();
				currentArmyButton.selectionFrame.enabled = false;
			}
			foreach (Transform unitTransform in unitsGrid)
			{
				if (unitTransform.GetComponent<ArmiesRosterUnitButton>().unit == unit)
				{
					currentUnitButton = unitTransform.GetComponent<ArmiesRosterUnitButton>();
					currentUnitButton.selectionFrame.enabled = true;
					break;
				}
				currentUnitButton = unitTransform.GetComponent<ArmiesRosterUnitButton>();
				currentUnitButton.selectionFrame.enabled = false;
			}
		}
		else
		{
			// Resets the previous hero's frame sprite before a new hero is searched for.
			if (currentHeroButton != null)
				currentHeroButton.frame.spriteName = "hero_inactive";

			foreach (Transform unitTransform in heroesGrid)
			{
				if (unitTransform.GetComponent<ArmiesRosterUnitButton>().unit == unit)
				{
					currentHeroButton = unitTransform.GetComponent<ArmiesRosterUnitButton>();
					currentHeroButton.selectionFrame.enabled = true;
					break;
				}
				currentHeroButton = unitTransform.GetComponent<ArmiesRosterUnitButton>();
				currentHeroButton.selectionFrame.enabled = false;
			}
		}
	}

	public void FillArmiesGrid(int startIndex)
	{
		// With 20 armies and startIndex 15, truncatedIndex is 15 and truncatedCount is 20, so
		// slots 00 to 04 are filled and 05 to 11 are hidden. For an empty list, the Count check
		// below skips the loop.
		int truncatedIndex = Mathf.Clamp(startIndex, 0, armies.Count - 1);
		int truncatedCount = Mathf.Clamp(truncatedIndex + 12, 0, armies.Count);
		int lastUsedSlot = -1;
		if(armies.Count > 0)
		{
			for(int i = truncatedIndex, j = 0; i < truncatedCount && j < 12; i++, j++)
			{
				ArmiesRosterArmyButton slot = armiesGrid.FindChild(j.ToString("D2")).GetComponent<ArmiesRosterArmyButton>();
				slot.gameObject.SetActive(true);
				slot.selectionFrame.enabled = false;
				
				slot.army = armies[i];
				UISprite icon = slot.transform.FindChild("icon").GetComponent<UISprite>();
				IconsManager.SetIcon(armies[i].leader, icon);
				
				lastUsedSlot = j;
			}
		}

		// The right arrow appears only when entries remain past this page of 12. The left arrow
		// appears only when the page does not start at index 0.
		if(truncatedIndex + 12 < armies.Count)
			rightArrow.SetActive(true);
		else
			rightArrow.SetActive(false);
		if(truncatedIndex > 0)
			leftArrow.SetActive(true);
		else
			leftArrow.SetActive(false);

		// Unused slots are hidden, and their army reference is cleared so no stale army stays
		// attached.
		for(int i = lastUsedSlot + 1; i < 12; i++)
		{
			ArmiesRosterArmyButton slot = armiesGrid.FindChild(i.ToString("D2")).GetComponent<ArmiesRosterArmyButton>();
			slot.gameObject.SetActive(false);
			slot.army = null;
		}

		// The units grid is redrawn from its first page using the current units list, which this
		// method does not change.
		FillUnitsGrid(0);
	}

	public void FillUnitsGrid(int startIndex = 0)
	{
		int truncatedIndex = Mathf.Clamp(startIndex, 0, units.Count - 1);
		int truncatedCount = Mathf.Clamp(truncatedIndex + 16, 0, units.Count);
		int lastUsedSlot = -1;
		if(units.Count > 0)
		{
			for(int i = truncatedIndex, j = 0; i < truncatedCount && j < 16; i++, j++)
			{
				ArmiesRosterUnitButton slot = unitsGrid.FindChild(j.ToString("D2")).GetComponent<ArmiesRosterUnitButton>();
				slot.gameObject.SetActive(true);

				slot.unit = units[i];
				UISprite icon = slot.transform.FindChild("icon").GetComponent<UISprite>();
				IconsManager.SetIcon(units[i], icon);

				lastUsedSlot = j;
			}
		}

		for(int i = lastUsedSlot + 1; i < 16; i++)
		{
			ArmiesRosterUnitButton slot = unitsGrid.FindChild(i.ToString("D2")).GetComponent<ArmiesRosterUnitButton>();
			slot.gameObject.SetActive(false);
			slot.unit = null;
		}
	}

	public void FillHeroes(int startIndex = 0)
	{
		int truncatedIndex = Mathf.Clamp(startIndex, 0, heroes.Count - 1);
		int truncatedCount = Mathf.Clamp(truncatedIndex + 8, 0, heroes.Count);
		int lastUsedSlot = -1;
		
		if(heroes.Count > 0)
		{
			for(int i = truncatedIndex, j = 0; i < truncatedCount && j < 8; i++, j++)
			{
				ArmiesRosterUnitButton slot = heroesGrid.FindChild(j.ToString("D2")).GetComponent<ArmiesRosterUnitButton>();
				slot.gameObject.SetActive(true);
				// The collider makes the slot clickable. Unused slots below get it disabled, their
				// icon hidden and their frame reset.
				slot.GetComponent<Collider>().enabled = true;
				
				slot.unit = heroes[i];
				UISprite icon = slot.transform.FindChild("icon").GetComponent<UISprite>();
				IconsManager.SetIcon(heroes[i], icon);
				icon.enabled = true;
				slot.transform.FindChild("Sprite (frame)").GetComponent<UISprite>().spriteName = "hero_inactive";
				slot.selectionFrame.enabled = false;
				
				lastUsedSlot = j;
			}
		}
		
		for(int i = lastUsedSlot + 1; i < 8; i++)
		{
			ArmiesRosterUnitButton slot = heroesGrid.FindChild(i.ToString("D2")).GetComponent<ArmiesRosterUnitButton>();
			slot.gameObject.SetActive(false);
			slot.GetComponent<Collider>().enabled = false;
			slot.unit = null;
			slot.transform.FindChild("icon").GetComponent<UISprite>().enabled = false;
			slot.transform.FindChild("Sprite (frame)").GetComponent<UISprite>().spriteName = "hero_inactive";
		}
	}

	private void FillHeroesGrid(int startIndex)
	{

	}

	public override void CloseWindow()
	{
		// The base window handling runs first. Then the unit panel is hidden and the current army
		// and unit are cleared, so the next Show starts with no selection.
		base.CloseWindow();

		unitPanel.HidePanel(true);
		
		gameObject.SetActive(false);
		
		currentArmy = null;
		currentUnit = null;
	}
}
