using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The world's armies roster (F1, the bar's armies button): the armies and heroes tabs, the grids
/// of the armies, their units and the heroes, the unit's panel with its tabs (portrait, abilities,
/// equipment), and the locate, dismiss and close buttons.
/// </summary>
public static partial class Scenes
{
	/// <summary>Slots of the roster's grids (WorldGUIArmiesRoster fills them by the names "00", "01" ...).</summary>
	const int RosterArmies = 12, RosterUnits = 16, RosterHeroes = 8;

	/// <summary>The hero's slots of the roster's equipment, in the order ArmiesRosterEQPanel.ShowUnitEQ fills them.</summary>
	static readonly ItemSlotType[] RosterSlots = { ItemSlotType.MAIN_HAND, ItemSlotType.OFF_HAND, ItemSlotType.HEAD, ItemSlotType.CHEST, ItemSlotType.CLOAK, ItemSlotType.RING_1, ItemSlotType.RING_2 };

	static void Roster(SceneLoader s, GameObject guiGO, WorldGUI gui)
	{
		GameObject window = s.Child(guiGO, "armiesPanel", typeof(UIPanel), typeof(WorldGUIArmiesRoster));
		gui.armiesPanel = window.GetComponent<UIPanel>();
		s.StartOff(window);
		WorldGUIArmiesRoster roster = window.GetComponent<WorldGUIArmiesRoster>();
		roster.windowName = s.Child(window, "windowName", typeof(UILabel)).GetComponent<UILabel>();
		// The buttons chosen are the game's to set; each button finds its frame as it wakes.
		foreach (string f in new[] { "currentUnitButton", "currentArmyButton", "currentHeroButton" }) s.unset.Add("WorldGUIArmiesRoster." + f);
		s.unset.Add("ArmiesRosterArmyButton.frame");
		s.unset.Add("ArmiesRosterUnitButton.frame");

		// The two tabs: each colours its own label and dims the other's.
		roster.armiesButton = RosterTab(s, window, "ArmiesRosterArmiesTab", typeof(ArmiesRosterArmiesTabButton)).GetComponent<ArmiesRosterArmiesTabButton>();
		roster.heroesButton = RosterTab(s, window, "ArmiesRosterHeroesTab", typeof(ArmiesRosterHeroesTabButton)).GetComponent<ArmiesRosterHeroesTabButton>();
		ArmiesSelectionTab armiesTab = roster.armiesButton.GetComponent<ArmiesSelectionTab>(), heroesTab = roster.heroesButton.GetComponent<ArmiesSelectionTab>();
		armiesTab.otherLabel = heroesTab.myLabel;
		heroesTab.otherLabel = armiesTab.myLabel;
		roster.armiesButton.glow = armiesTab.transform.FindChild("glow").GetComponent<UISprite>();
		roster.heroesButton.glow = heroesTab.transform.FindChild("glow").GetComponent<UISprite>();

		// The armies tab: a page of armies (the arrows page it) and the units of the army chosen.
		GameObject armies = s.Child(window, "armiesSelection");
		roster.armiesSelection = armies.transform;
		roster.armiesSelectionInactive = s.Child(window, "armiesSelectionInactive").transform;
		roster.armiesGrid = RosterGrid(s, armies, "armiesGrid", RosterArmies, typeof(ArmiesRosterArmyButton));
		roster.unitsGrid = RosterGrid(s, armies, "unitsGrid", RosterUnits, typeof(ArmiesRosterUnitButton));
		roster.leftArrow = s.Child(armies, "leftArrow", typeof(ArmiesRosterPrevButton), typeof(BoxCollider));
		roster.rightArrow = s.Child(armies, "rightArrow", typeof(ArmiesRosterNextButton), typeof(BoxCollider));
		// The heroes tab: a page of the lord's heroes.
		GameObject heroes = s.Child(window, "heroesSelection");
		roster.heroesSelection = heroes.transform;
		roster.heroesSelectionInactive = s.Child(window, "heroesSelectionInactive").transform;
		roster.heroesGrid = RosterGrid(s, heroes, "heroesGrid", RosterHeroes, typeof(ArmiesRosterUnitButton));
		s.StartOff(heroes);

		// The unit's tabs catch no items, and the abilities' own tab leaves its button as it is.
		s.unset.Add("UnitPanelTabButton.itemCatcher");
		s.unset.Add("UnitPanelTabButton.advButton");
		// The unit chosen: its panel, whose tabs show its portrait, its abilities or (a hero's) equipment.
		GameObject unitGO = s.Child(window, "unitPanel", typeof(UnitPanel));
		roster.unitPanel = unitGO.GetComponent<UnitPanel>();
		s.StartOff(unitGO);
		GameObject portrait = s.Child(unitGO, "portrait");
		GameObject abilities = s.Child(unitGO, "abilities");
		s.StartOff(abilities);
		roster.eqPanel = RosterEquipment(s, window);
		GameObject equipment = roster.eqPanel.gameObject;
		s.StartOff(equipment);
		GameObject[] pages = { portrait, abilities, equipment };
		UnitPanelTabButton portraitTab = UnitTab(s, unitGO, "UnitPortraitTab", portrait, pages);
		UnitPanelTabButton abilitiesTab = UnitTab(s, unitGO, "UnitAbilitiesTab", abilities, pages);
		UnitInfoAdvancedButton advanced = s.Get<UnitInfoAdvancedButton>(abilitiesTab.gameObject);
		roster.unitPanel.advButton = advanced;
		advanced.advancedTooltips = abilities;
		advanced.grid = s.Child(abilities, "grid", typeof(UIGrid)).GetComponent<UIGrid>();
		advanced.label = s.Child(abilities, "label", typeof(UILabel)).GetComponent<UILabel>();
		foreach (string f in new[] { "strLabel", "dexLabel", "conLabel", "intLabel", "wisLabel", "chaLabel" })
			typeof(UnitInfoAdvancedButton).GetField(f).SetValue(advanced, s.Child(advanced.grid.gameObject, f, typeof(UILabel)).GetComponent<UILabel>());
		// The equipment's button: only a hero's panel shows it.
		UnitPanelTabButton eqTab = UnitTab(s, window, "eqButton", equipment, pages);
		roster.eqButton = s.Get<UIButton>(eqTab.gameObject);
		ArmiesRosterEQButton eq = s.Get<ArmiesRosterEQButton>(eqTab.gameObject);
		eq.eqPanel = equipment.GetComponent<UIPanel>();
		eq.roster = window;
		eq.eqStartPos = s.Child(window, "eqStartPos").transform;
		eq.eqEndPos = s.Child(window, "eqEndPos").transform;
		roster.inventoryObjects.Add(eqTab.gameObject);
		roster.portraitTabButton = portraitTab;
		List<UILabel> tabLabels = new List<UILabel> { portraitTab.myLabel, abilitiesTab.myLabel, eqTab.myLabel };
		foreach (UnitPanelTabButton tab in new[] { portraitTab, abilitiesTab, eqTab })
		{
			tab.otherLabels = tabLabels.Where(l => l != tab.myLabel).ToList();
			// The tabs that hide the abilities tell its button so (the unit's panel then stops refilling them).
			if (tab != abilitiesTab) tab.advButton = advanced;
		}

		roster.locateButton = s.Child(window, "locateButton", typeof(UIButton), typeof(ArmiesRosterLocateButton), typeof(BoxCollider)).GetComponent<UIButton>();
		s.Child(window, "ArmiesRosterDismissButton", typeof(ArmiesRosterDismissButton), typeof(BoxCollider));
		s.Child(window, "ArmiesRosterCloseButton", typeof(ArmiesRosterCloseButton), typeof(BoxCollider));
	}

	/// <summary>A tab of the roster: its label (coloured active or passive) and its glow while the mouse is over it.</summary>
	static GameObject RosterTab(SceneLoader s, GameObject parent, string name, Type script)
	{
		GameObject go = s.Child(parent, name, typeof(ArmiesSelectionTab), script, typeof(BoxCollider));
		ArmiesSelectionTab tab = go.GetComponent<ArmiesSelectionTab>();
		tab.myLabel = s.Child(go, "label", typeof(UILabel)).GetComponent<UILabel>();
		tab.activeColor = Color.white;
		tab.passiveColor = Color.gray;
		s.Child(go, "glow", typeof(UISprite));
		return go;
	}

	/// <summary>A grid of the roster's buttons "00", "01" ...: each with its icon, its frame and the frame of the one selected.</summary>
	static Transform RosterGrid(SceneLoader s, GameObject parent, string name, int count, Type button)
	{
		GameObject grid = s.Child(parent, name, typeof(UIGrid));
		for (int i = 0; i < count; i++)
		{
			GameObject go = s.Child(grid, i.ToString("D2"), button, typeof(BoxCollider));
			s.Child(go, "icon", typeof(UISprite));
			s.Child(go, "Sprite (frame)", typeof(UISprite));
			UISprite selection = s.Child(go, "selectionFrame", typeof(UISprite)).GetComponent<UISprite>();
			ArmiesRosterArmyButton army = go.GetComponent<ArmiesRosterArmyButton>();
			if (army != null) army.selectionFrame = selection;
			else go.GetComponent<ArmiesRosterUnitButton>().selectionFrame = selection;
		}
		return grid.transform;
	}

	/// <summary>A tab of the unit's panel: it shows its page and hides the others.</summary>
	static UnitPanelTabButton UnitTab(SceneLoader s, GameObject parent, string name, GameObject page, GameObject[] pages)
	{
		GameObject go = s.Child(parent, name, typeof(UnitPanelTabButton), typeof(BoxCollider));
		UnitPanelTabButton tab = go.GetComponent<UnitPanelTabButton>();
		tab.panelToAtivate = page;
		tab.panelsToDeactivate = pages.Where(p => p != page).ToList();
		tab.myLabel = s.Child(go, "label", typeof(UILabel)).GetComponent<UILabel>();
		tab.glow = s.Child(go, "glow", typeof(UISprite)).GetComponent<UISprite>();
		return tab;
	}

	/// <summary>
	/// A hero's equipment in the roster: the seven slots, a page of 16 of the lord's items not worn
	/// (cells "00" to "15"), the sort buttons (all, then one per type) and the pages' arrows.
	/// </summary>
	static ArmiesRosterEQPanel RosterEquipment(SceneLoader s, GameObject window)
	{
		GameObject go = s.Child(window, "eqPanel", typeof(UIPanel), typeof(ArmiesRosterEQPanel));
		ArmiesRosterEQPanel eq = go.GetComponent<ArmiesRosterEQPanel>();
		eq.slots = RosterSlots.Select(t => s.Child(go, "RosterSlot" + t, typeof(ItemsDragableSlot), typeof(UISprite), typeof(BoxCollider)).GetComponent<ItemsDragableSlot>()).ToArray();
		eq.itemsGrid = s.Child(go, "itemsGrid", typeof(UIGrid)).GetComponent<UIGrid>();
		for (int i = 0; i < 16; i++)
		{
			GameObject cell = s.Child(eq.itemsGrid.gameObject, i.ToString("D2"), typeof(ItemsDragableItem), typeof(BoxCollider));
			ItemsDragableItem item = cell.GetComponent<ItemsDragableItem>();
			item.itemSprite = s.Child(cell, "itemSprite", typeof(UISprite)).GetComponent<UISprite>();
			item.glowSprite = s.Child(cell, "glowSprite", typeof(UISprite)).GetComponent<UISprite>();
		}
		ItemType[] types = (ItemType[])Enum.GetValues(typeof(ItemType));
		eq.allButton = RosterSortButton(s, go, "RosterSortAll", types);
		eq.sortButtons = types.Select(t => RosterSortButton(s, go, "RosterSort" + t, new[] { t })).ToArray();
		eq.nextButton = s.Child(go, "nextButton", typeof(BoxCollider));
		eq.prevButton = s.Child(go, "prevButton", typeof(BoxCollider));
		return eq;
	}

	static ItemsSortButton RosterSortButton(SceneLoader s, GameObject parent, string name, ItemType[] types)
	{
		ItemsSortButton button = s.Child(parent, name, typeof(ItemsSortButton), typeof(BoxCollider)).GetComponent<ItemsSortButton>();
		button.types = types;
		button.glow = s.Child(button.gameObject, "glow", typeof(UISprite)).GetComponent<UISprite>();
		return button;
	}
}
