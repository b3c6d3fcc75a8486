using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The world's heroes, inns and items: the items' models, the forge (its window, its crafting
/// place and the hero's equipment), the inn's panel, the level-up panel and diplomacy between lords.
/// </summary>
public static partial class Scenes
{
	/// <summary>The forge's equipment grid: 8 rows of 13 cells (5 of them in hero mode).</summary>
	const int ForgeRows = 8, ForgeColumns = 13;

	/// <summary>The hero's slots of the forge, in the order ForgeEQPanel.ShowUnitEQ fills them.</summary>
	static readonly ItemSlotType[] ForgeSlots = { ItemSlotType.MAIN_HAND, ItemSlotType.OFF_HAND, ItemSlotType.HEAD, ItemSlotType.CHEST, ItemSlotType.CLOAK, ItemSlotType.RING_1, ItemSlotType.RING_2 };

	static void Heroes(SceneLoader s, GameObject guiGO, WorldGUI gui, GameObject main, GameObject other)
	{
		// What the game sets as it plays: the last choices, the hero shown, an action's grids and
		// the action it was expanded from, a subject's action and its linked subject.
		foreach (string f in new[] { "WorldGUIItems.lastPlusButton", "ForgeEQPanel.currentHeroButton", "LvlUpPanel.lastClickedItem",
			"DiplomacyActionButton.parentGrid", "DiplomacyActionButton.subjectGrid", "DiplomacyActionButton.parent",
			"DiplomacySubjectButton.action", "DiplomacySubjectButton.connected" })
			s.unset.Add(f);
		// The bar's buttons of the forge and of diplomacy.
		gui.forgeButton = s.Child(main, "forgeButton", typeof(WorldGUIItemsButton), typeof(BoxCollider)).GetComponent<WorldGUIItemsButton>();
		gui.diplomacyButton = s.Child(main, "diplomacyButton", typeof(DiplomacyShowButton), typeof(BoxCollider)).GetComponent<DiplomacyShowButton>();

		// The items' models: one per type, named with its 3-digit id; a NONE subtype serves every subtype.
		ItemManager items = other.GetComponent<ItemManager>();
		items.spawns = ((ItemType[])Enum.GetValues(typeof(ItemType)))
			.Select(t => { ItemSpawn spawn = s.Prefab(((int)t).ToString("D3") + "_" + t, typeof(ItemSpawn)).GetComponent<ItemSpawn>(); spawn.type = t; spawn.subTypes = new[] { ItemSubType.NONE }; return spawn; })
			.ToArray();

		// Where the forge shows the item it makes, and where the equipment panel shows the hero.
		GameObject crafting = s.Root("WCraftingPlace");
		s.Child(crafting, "CraftingCamera", typeof(Camera), typeof(Glow11.Glow11));
		items.spawnPoint = s.Child(crafting, "spawnPoint").transform;
		GameObject unitPlace = s.Root("WUnitPlace");
		s.Child(unitPlace, "UnitSpawnPoint");
		s.Child(unitPlace, "UnitSpawnCamera", typeof(Camera));

		Forge(s, guiGO, gui);
		Diplomacy(s, guiGO, gui);
		Tavern(s, guiGO, gui);
		LevelUp(s, guiGO, gui);
	}

	/// <summary>The forge's window: the choice of the item, the enhancement buttons, the button that crafts, the crafting queue, the name, the cost, and the hero's equipment.</summary>
	static void Forge(SceneLoader s, GameObject guiGO, WorldGUI gui)
	{
		GameObject window = s.Child(guiGO, "itemsPanel", typeof(UIPanel), typeof(WorldGUIItems));
		gui.itemsPanel = window.GetComponent<UIPanel>();
		s.StartOff(window);
		WorldGUIItems forge = window.GetComponent<WorldGUIItems>();
		// An enhancement button per step (+1 ... +5).
		for (int i = 1; i <= 5; i++)
		{
			GameObject go = s.Child(window, "ItemsPlus" + i, typeof(ItemsPlusButton), typeof(BoxCollider));
			ItemsPlusButton plus = go.GetComponent<ItemsPlusButton>();
			plus.val = i;
			plus.fill = s.Child(go, "fill", typeof(UISprite)).GetComponent<UISprite>();
			forge.plusButtons.Add(plus);
		}
		s.Child(window, "ItemsCreateButton", typeof(ItemsCreateButton), typeof(BoxCollider));
		// The choice of the item's type, subtype and material: each manager with its next and previous buttons
		// (ItemsTypeNext, ItemsTypePrevious, ItemsSubTypeNext, ..., ItemsMaterialPrevious).
		forge.typeSelectionManager = Selection<ItemsTypeSelectionManager>(s, window, "typeSelectionManager", "ItemsType");
		forge.subtypeSelectionManager = Selection<ItemsSubTypeSelectionManager>(s, window, "subtypeSelectionManager", "ItemsSubType");
		forge.materialSelectionManager = Selection<ItemsMaterialSelectionManager>(s, window, "materialSelectionManager", "ItemsMaterial");
		// The crafting queue: an entry per place of it (12, ItemsCreateButton's cap), ItemsQueue1 ..., each with
		// its icon and its Cancel button.
		forge.entries = Enumerable.Range(1, 12).Select(i =>
		{
			GameObject go = s.Child(window, "ItemsQueue" + i, typeof(ItemsQueueEntry));
			ItemsQueueEntry entry = go.GetComponent<ItemsQueueEntry>();
			entry.icon = s.Child(go, "icon", typeof(UISprite)).GetComponent<UISprite>();
			s.Child(go, "Cancel", typeof(ItemsQueueCancelButton), typeof(BoxCollider)).GetComponent<ItemsQueueCancelButton>().entry = entry;
			return entry;
		}).ToArray();
		forge.nameInput = s.Child(window, "nameInput", typeof(UIInput), typeof(BoxCollider)).GetComponent<UIInput>();
		forge.nameInput.label = s.Child(forge.nameInput.gameObject, "Label", typeof(UILabel)).GetComponent<UILabel>();
		forge.costLabel = s.Child(window, "costLabel", typeof(UILabel)).GetComponent<UILabel>();
		// The chosen abilities: rows copied from a template.
		GameObject ability = s.Prefab("itemAbilityTemplate", typeof(ItemsAbilityTemplate), typeof(BoxCollider));
		ItemsAbilityTemplate row = ability.GetComponent<ItemsAbilityTemplate>();
		row.label = s.Child(ability, "label", typeof(UILabel)).GetComponent<UILabel>();
		row.frame = s.Child(ability, "frame", typeof(UISprite)).GetComponent<UISprite>();
		row.dot = s.Child(ability, "dot", typeof(UISprite)).GetComponent<UISprite>();
		row.materialDot = s.Child(ability, "materialDot", typeof(UISprite)).GetComponent<UISprite>();
		forge.itemAbilityTemplate = row;

		// The equipment: the grid of the lord's items (cells "<row><col:D2>"), the hero's slots, the heroes' buttons.
		GameObject eqGO = s.Child(window, "forgeEqPanel", typeof(UIPanel), typeof(ForgeEQPanel));
		gui.forgeEqPanel = eqGO.GetComponent<UIPanel>();
		ForgeEQPanel eq = eqGO.GetComponent<ForgeEQPanel>();
		eq.eqCollider = s.Child(eqGO, "eqCollider", typeof(BoxCollider)).GetComponent<BoxCollider>();
		GameObject catcherGO = s.Child(eqGO, "itemsCatcher", typeof(ForgeItemsCacher), typeof(BoxCollider));
		ForgeItemsCacher catcher = catcherGO.GetComponent<ForgeItemsCacher>();
		eq.itemsGrid = s.Child(eqGO, "itemsGrid", typeof(UIGrid)).GetComponent<UIGrid>();
		eq.framesGrid = s.Child(eqGO, "framesGrid", typeof(UIGrid)).GetComponent<UIGrid>();
		catcher.itemsGrid = eq.itemsGrid;
		for (int r = 0; r < ForgeRows; r++)
			for (int c = 0; c < ForgeColumns; c++)
			{
				string name = r.ToString() + c.ToString("D2");
				GameObject cell = s.Child(eq.itemsGrid.gameObject, name, typeof(ItemsDragableItemForge), typeof(BoxCollider));
				ItemsDragableItemForge item = cell.GetComponent<ItemsDragableItemForge>();
				item.itemSprite = s.Child(cell, "itemSprite", typeof(UISprite)).GetComponent<UISprite>();
				item.glowSprite = s.Child(cell, "glowSprite", typeof(UISprite)).GetComponent<UISprite>();
				s.Child(s.Child(eq.framesGrid.gameObject, name), "frame", typeof(UISprite));
			}
		eq.slots = ForgeSlots.Select(t =>
		{
			GameObject go = s.Child(eqGO, "Slot" + t, typeof(ItemsDragableSlotForge), typeof(UISprite), typeof(BoxCollider));
			ItemsDragableSlotForge slot = go.GetComponent<ItemsDragableSlotForge>();
			slot.slotBg = s.Child(go, "slotBg", typeof(UISprite)).GetComponent<UISprite>();
			slot.normal = "slot_normal";
			slot.lit = "slot_lit";
			slot.tooltipKey = "empty_" + t;
			return slot;
		}).ToArray();
		// The sort buttons: all items, then one per type.
		eq.allButton = SortButton(s, eqGO, "ItemsSortAll", (ItemType[])Enum.GetValues(typeof(ItemType)), catcher);
		eq.sortButtons = ((ItemType[])Enum.GetValues(typeof(ItemType))).Select(t => SortButton(s, eqGO, "ItemsSort" + t, new[] { t }, catcher)).ToArray();
		eq.nextButton = s.Child(eqGO, "nextButton", typeof(BoxCollider));
		eq.prevButton = s.Child(eqGO, "prevButton", typeof(BoxCollider));
		GameObject show = s.Child(eqGO, "heroButton", typeof(ForgeShowHeroButton), typeof(BoxCollider));
		eq.heroButton = show.GetComponent<ForgeShowHeroButton>();
		eq.heroButton.itemCatcher = catcher;
		eq.heroPanel = s.Child(eqGO, "heroPanel");
		eq.heroNameLabel = s.Child(eq.heroPanel, "heroNameLabel", typeof(UILabel)).GetComponent<UILabel>();
		eq.heroButtons = Enumerable.Range(1, 4).Select(i =>
		{
			GameObject go = s.Child(eq.heroPanel, "ForgeHero" + i, typeof(ForgeHeroButton), typeof(BoxCollider));
			ForgeHeroButton hero = go.GetComponent<ForgeHeroButton>();
			hero.sprite = s.Child(go, "sprite", typeof(UISprite)).GetComponent<UISprite>();
			hero.glow = s.Child(go, "glow", typeof(UISprite)).GetComponent<UISprite>();
			return hero;
		}).ToArray();
		s.StartOff(eq.heroPanel);
	}

	/// <summary>A selection manager of the forge, and its buttons that send it Next and Previous.</summary>
	static T Selection<T>(SceneLoader s, GameObject window, string name, string buttons) where T : MonoBehaviour
	{
		GameObject manager = s.Child(window, name, typeof(T));
		foreach (string step in new[] { "Next", "Previous" })
		{
			UIButtonMessage message = s.Child(window, buttons + step, typeof(UIButtonMessage), typeof(BoxCollider)).GetComponent<UIButtonMessage>();
			message.target = manager;
			message.functionName = step;
		}
		return manager.GetComponent<T>();
	}

	/// <summary>A popup list of diplomacy with the label that shows its choice.</summary>
	static UIPopupList PopupList(SceneLoader s, GameObject parent, string name)
	{
		UIPopupList list = s.Child(parent, name, typeof(UIPopupList), typeof(BoxCollider)).GetComponent<UIPopupList>();
		list.textLabel = s.Child(list.gameObject, "textLabel", typeof(UILabel)).GetComponent<UILabel>();
		return list;
	}

	static ItemsSortButtonForge SortButton(SceneLoader s, GameObject parent, string name, ItemType[] types, ForgeItemsCacher catcher)
	{
		GameObject go = s.Child(parent, name, typeof(ItemsSortButtonForge), typeof(BoxCollider));
		ItemsSortButtonForge button = go.GetComponent<ItemsSortButtonForge>();
		button.types = types;
		button.glow = s.Child(go, "glow", typeof(UISprite)).GetComponent<UISprite>();
		button.itemCatcher = catcher;
		return button;
	}

	/// <summary>
	/// The diplomacy window: its tabs; the offers to another lord (the actions of each side, the
	/// subjects they add, the lords and threats to choose, the proceed button); a request of another
	/// lord to the player, and its declaration of war.
	/// </summary>
	static void Diplomacy(SceneLoader s, GameObject guiGO, WorldGUI gui)
	{
		GameObject window = s.Child(guiGO, "diplomacyPanel", typeof(UIPanel), typeof(DiplomacyMainPanel));
		gui.diplomacyPanel = window.GetComponent<UIPanel>();
		s.StartOff(window);
		DiplomacyMainPanel diplomacy = window.GetComponent<DiplomacyMainPanel>();
		diplomacy.tabs = s.Child(window, "tabs");

		GameObject offersGO = s.Child(window, "offers", typeof(DiplomacyOffersPanel));
		DiplomacyOffersPanel offers = offersGO.GetComponent<DiplomacyOffersPanel>();
		diplomacy.offers = offers;
		s.StartOff(offersGO);
		offers.content = s.Child(offersGO, "content");
		offers.infoLabel = s.Child(offersGO, "infoLabel", typeof(UILabel)).GetComponent<UILabel>();
		offers.aSideContent = s.Child(offers.content, "aSideContent");
		offers.bSideContent = s.Child(offers.content, "bSideContent");
		offers.aSidePlayerNameLabel = s.Child(offers.aSideContent, "aSidePlayerNameLabel", typeof(UILabel)).GetComponent<UILabel>();
		offers.bSidePlayerNameLabel = s.Child(offers.bSideContent, "bSidePlayerNameLabel", typeof(UILabel)).GetComponent<UILabel>();
		offers.aFrame = s.Child(offers.aSideContent, "aFrame", typeof(UISprite)).GetComponent<UISprite>();
		offers.aIcon = s.Child(offers.aFrame.gameObject, "aIcon", typeof(UISprite)).GetComponent<UISprite>();
		offers.bFrame = s.Child(offers.bSideContent, "bFrame", typeof(UISprite)).GetComponent<UISprite>();
		offers.bIcon = s.Child(offers.bFrame.gameObject, "bIcon", typeof(UISprite)).GetComponent<UISprite>();
		offers.lordsPopUp = PopupList(s, offers.bSideContent, "lordsPopUp");
		offers.threatsPopUp = PopupList(s, s.Child(offers.content, "threats"), "threatsPopUp");
		offers.aSideSubjects = s.Child(offers.aSideContent, "aSideSubjects", typeof(UIGrid)).GetComponent<UIGrid>();
		offers.bSideSubjects = s.Child(offers.bSideContent, "bSideSubjects", typeof(UIGrid)).GetComponent<UIGrid>();
		offers.aSideActions = s.Child(offers.aSideContent, "aSideActions", typeof(UIGrid)).GetComponent<UIGrid>();
		offers.bSideActions = s.Child(offers.bSideContent, "bSideActions", typeof(UIGrid)).GetComponent<UIGrid>();
		// What each side can put in: "Give..." is the player's side, "Ask..." the other lord's.
		DiplomacyActions(s, offers.aSideActions.gameObject, "Give");
		DiplomacyActions(s, offers.bSideActions.gameObject, "Ask");
		// The template of an action that an expanded one lists, and the subjects the actions add.
		offers.actionTemplate = Action(s, s.Prefab("actionTemplate"));
		offers.goldTemplate = Subject(s, "goldTemplate", 1);
		offers.goldTurnTemplate = Subject(s, "goldTurnTemplate", 2);
		offers.manaTemplate = Subject(s, "manaTemplate", 1);
		offers.manaTurnTemplate = Subject(s, "manaTurnTemplate", 2);
		offers.worldResTemplate = Subject(s, "worldResTemplate", 0);
		offers.worldResTurnTemplate = Subject(s, "worldResTurnTemplate", 2);
		offers.simpleTemplate = Subject(s, "simpleTemplate", 0);
		// The button that sends the offer, labelled with its kind (gift, proposal ...).
		GameObject proceed = s.Child(offers.content, "DiplomacyProceedButton", typeof(DiplomacyProceedButton), typeof(BoxCollider));
		offers.proccedLabel = s.Child(proceed, "proccedLabel", typeof(UILabel)).GetComponent<UILabel>();

		// The treaties in force with a lord, and the relations of a lord with the others.
		GameObject treatiesGO = s.Child(window, "treaties", typeof(DiplomacyTreatiesPanel));
		DiplomacyTreatiesPanel treaties = treatiesGO.GetComponent<DiplomacyTreatiesPanel>();
		diplomacy.treaties = treaties;
		treaties.content = s.Child(treatiesGO, "content");
		treaties.infoLabel = s.Child(treatiesGO, "infoLabel", typeof(UILabel)).GetComponent<UILabel>();
		treaties.lordsSelection = PopupList(s, treaties.content, "lordsSelection");
		treaties.tbGrid = s.Child(treaties.content, "tbGrid", typeof(UIGrid)).GetComponent<UIGrid>();
		treaties.tbEntryTemplate = s.Prefab("tbEntryTemplate", typeof(DiplomacyTBEntry));
		s.StartOff(treatiesGO);
		GameObject relationsGO = s.Child(window, "relations", typeof(DiplomacyRelationsPanel));
		DiplomacyRelationsPanel relations = relationsGO.GetComponent<DiplomacyRelationsPanel>();
		diplomacy.relations = relations;
		relations.content = s.Child(relationsGO, "content");
		relations.infoLabel = s.Child(relationsGO, "infoLabel", typeof(UILabel)).GetComponent<UILabel>();
		relations.playerSelection = PopupList(s, relations.content, "playerSelection");
		relations.relationsGrid = s.Child(relations.content, "relationsGrid", typeof(UIGrid)).GetComponent<UIGrid>();
		relations.separatorsGrid = s.Child(relations.content, "separatorsGrid", typeof(UIGrid)).GetComponent<UIGrid>();
		// A row per lord met: the name, the state of the relations, the lord's icon, the spell it casts.
		GameObject row = s.Prefab("playerRelationTemplate");
		s.Child(row, "Name", typeof(UILabel));
		s.Child(row, "Relation", typeof(UILabel));
		GameObject rowIcon = s.Child(row, "PlayerIcon");
		s.Child(rowIcon, "Icon", typeof(UISprite));
		s.Child(rowIcon, "Frame", typeof(UISprite));
		GameObject casting = s.Child(row, "Casting", typeof(RelationCastingItem));
		s.Child(casting, "Icon", typeof(UISprite));
		s.StartOff(casting);
		relations.playerRelationTemplate = row;
		s.StartOff(relationsGO);
		// The tabs: offers, treaties, relations.
		DiplomacyTabPanel[] tabPanels = { offers, treaties, relations };
		List<UILabel> tabLabels = new List<UILabel>();
		List<DiplomacyTabButton> tabButtons = new List<DiplomacyTabButton>();
		foreach (DiplomacyTabPanel panel in tabPanels)
		{
			GameObject go = s.Child(diplomacy.tabs, "Diplomacy" + char.ToUpper(panel.name[0]) + panel.name.Substring(1) + "Tab", typeof(DiplomacyTabButton), typeof(BoxCollider));
			DiplomacyTabButton tab = go.GetComponent<DiplomacyTabButton>();
			tab.panelToAtivate = panel;
			tab.panelsToDeactivate = tabPanels.Where(p => p != panel).ToList();
			tab.myLabel = s.Child(go, "label", typeof(UILabel)).GetComponent<UILabel>();
			tab.glow = s.Child(go, "glow", typeof(UISprite)).GetComponent<UISprite>();
			tabLabels.Add(tab.myLabel);
			tabButtons.Add(tab);
		}
		foreach (DiplomacyTabButton tab in tabButtons) tab.otherLabels = tabLabels.Where(l => l != tab.myLabel).ToList();

		// A request of another lord to the player: its subjects (the offers' templates), the threat
		// in its own box (hidden when the request makes none); answered yes or no.
		GameObject request = s.Child(window, "requestPanel", typeof(DiplomacyRequestPanel));
		DiplomacyRequestPanel requestPanel = request.GetComponent<DiplomacyRequestPanel>();
		diplomacy.requestPanel = requestPanel;
		s.StartOff(request);
		requestPanel.goldTemplate = offers.goldTemplate;
		requestPanel.goldTurnTemplate = offers.goldTurnTemplate;
		requestPanel.manaTemplate = offers.manaTemplate;
		requestPanel.manaTurnTemplate = offers.manaTurnTemplate;
		requestPanel.worldResTemplate = offers.worldResTemplate;
		requestPanel.worldResTurnTemplate = offers.worldResTurnTemplate;
		requestPanel.simpleTemplate = offers.simpleTemplate;
		requestPanel.threatLabel = s.Child(s.Child(request, "threat"), "threatLabel", typeof(UILabel)).GetComponent<UILabel>();
		YesNo(s, request, "DiplomacyYes", true);
		YesNo(s, request, "DiplomacyNo", false);
		// A declaration of war, or a call to a war on a third lord: the sender's side and the third
		// lord's (hidden for a declaration), each with its name, icon and frame; yes and no answer
		// a call, the proceed button takes a declaration.
		GameObject war = s.Child(window, "requestWar", typeof(DiplomacyRequestWarPanel));
		DiplomacyRequestWarPanel requestWar = war.GetComponent<DiplomacyRequestWarPanel>();
		diplomacy.requestWar = requestWar;
		s.StartOff(war);
		GameObject bSide = s.Child(war, "bSide"), cSide = s.Child(war, "cSide");
		requestWar.bSidePlayerNameLabel = s.Child(bSide, "bSidePlayerNameLabel", typeof(UILabel)).GetComponent<UILabel>();
		requestWar.cSidePlayerNameLabel = s.Child(cSide, "cSidePlayerNameLabel", typeof(UILabel)).GetComponent<UILabel>();
		requestWar.bSidePlayerName = requestWar.bSidePlayerNameLabel.gameObject;
		requestWar.cSidePlayerName = requestWar.cSidePlayerNameLabel.gameObject;
		requestWar.bFrame = s.Child(bSide, "bFrame", typeof(UISprite)).GetComponent<UISprite>();
		requestWar.bIcon = s.Child(requestWar.bFrame.gameObject, "bIcon", typeof(UISprite)).GetComponent<UISprite>();
		requestWar.cFrame = s.Child(cSide, "cFrame", typeof(UISprite)).GetComponent<UISprite>();
		requestWar.cIcon = s.Child(requestWar.cFrame.gameObject, "cIcon", typeof(UISprite)).GetComponent<UISprite>();
		requestWar.yesButton = YesNo(s, war, "DiplomacyWarYes", true);
		requestWar.noButton = YesNo(s, war, "DiplomacyWarNo", false);
		requestWar.proceedButton = YesNo(s, war, "DiplomacyWarOk", true);
	}

	/// <summary>A button that answers a request: yes (or proceed) or no.</summary>
	static GameObject YesNo(SceneLoader s, GameObject panel, string name, bool yes)
	{
		GameObject go = s.Child(panel, name, typeof(DiplomacyYesNoButton), typeof(BoxCollider));
		go.GetComponent<DiplomacyYesNoButton>().yes = yes;
		return go;
	}

	/// <summary>The actions of one side, by what they offer: the state of the relations, gold, mana, cities.</summary>
	static void DiplomacyActions(SceneLoader s, GameObject grid, string side)
	{
		foreach (Type t in new[] { typeof(DiplomacyStateAction), typeof(DiplomacyGoldAction), typeof(DiplomacyManaAction), typeof(DiplomacyCitiesAction) })
		{
			GameObject go = Action(s, s.Child(grid, side + t.Name.Substring("Diplomacy".Length, t.Name.Length - "DiplomacyAction".Length), t));
			DiplomacyActionButton action = go.GetComponent<DiplomacyActionButton>();
			action.expandable = true;
			action.useExpandIcon = true;
			s.Child(go, "expand", typeof(UISprite));
		}
	}

	/// <summary>An action's button: its collider, its hover and its label.</summary>
	static GameObject Action(SceneLoader s, GameObject go)
	{
		s.Get<BoxCollider>(go);
		s.Child(go, "hover", typeof(UISprite));
		s.Child(go, "label", typeof(UILabel));
		return go;
	}

	/// <summary>A subject of an offer: a label, and the inputs of its amount ("Input0") and turns ("Input1").</summary>
	static DiplomacySubjectButton Subject(SceneLoader s, string name, int inputs)
	{
		GameObject go = s.Prefab(name, typeof(DiplomacySubjectButton), typeof(BoxCollider));
		s.Child(go, "label", typeof(UILabel));
		for (int i = 0; i < inputs; i++)
		{
			GameObject input = s.Child(go, "Input" + i, typeof(UIInput), typeof(BoxCollider));
			input.GetComponent<UIInput>().label = s.Child(input, "Label", typeof(UILabel)).GetComponent<UILabel>();
		}
		return go.GetComponent<DiplomacySubjectButton>();
	}

	/// <summary>The inn's panel: two heroes, two mercenaries and two items to buy, and the 14 rows each of a unit's abilities and perks.</summary>
	static void Tavern(SceneLoader s, GameObject guiGO, WorldGUI gui)
	{
		GameObject window = s.Child(guiGO, "innPanel", typeof(UIPanel), typeof(TavernPanel));
		gui.innPanel = window.GetComponent<UIPanel>();
		s.StartOff(window);
		TavernPanel tavern = window.GetComponent<TavernPanel>();
		tavern.hero1 = TavernUnit(s, window, "hero1", true);
		tavern.hero2 = TavernUnit(s, window, "hero2", true);
		tavern.unit1 = TavernUnit(s, window, "unit1", false);
		tavern.unit2 = TavernUnit(s, window, "unit2", false);
		tavern.item1 = TavernItem(s, window, "item1");
		tavern.item2 = TavernItem(s, window, "item2");
		tavern.abilitiesGrid = s.Child(window, "abilitiesGrid", typeof(UIGrid)).transform;
		tavern.perksGrid = s.Child(window, "perksGrid", typeof(UIGrid)).transform;
		for (int i = 0; i < 14; i++)
		{
			tavern.abilitiesLabels.Add(AbilityRow(s, tavern.abilitiesGrid.gameObject, "ability" + i.ToString("D2")));
			tavern.perksLabels.Add(AbilityRow(s, tavern.perksGrid.gameObject, "perk" + i.ToString("D2")));
		}
	}

	static TavernUnitTemplate TavernUnit(SceneLoader s, GameObject parent, string name, bool hero)
	{
		GameObject go = s.Child(parent, name, typeof(TavernUnitTemplate), typeof(BoxCollider));
		TavernUnitTemplate button = go.GetComponent<TavernUnitTemplate>();
		button.isHero = hero;
		button.unitIcon = s.Child(go, name + "Icon", typeof(UISprite)).GetComponent<UISprite>();
		button.unitGlow = s.Child(go, name + "Glow", typeof(UISprite)).GetComponent<UISprite>();
		button.costLabel = s.Child(go, name + "Cost", typeof(UILabel)).GetComponent<UILabel>();
		return button;
	}

	static TavernItemTemplate TavernItem(SceneLoader s, GameObject parent, string name)
	{
		GameObject go = s.Child(parent, name, typeof(TavernItemTemplate), typeof(BoxCollider));
		TavernItemTemplate button = go.GetComponent<TavernItemTemplate>();
		button.unitIcon = s.Child(go, name + "Icon", typeof(UISprite)).GetComponent<UISprite>();
		button.unitGlow = s.Child(go, name + "Glow", typeof(UISprite)).GetComponent<UISprite>();
		button.costLabel = s.Child(go, name + "Cost", typeof(UILabel)).GetComponent<UILabel>();
		return button;
	}

	static AbilityPerkItem AbilityRow(SceneLoader s, GameObject grid, string name)
	{
		GameObject go = s.Child(grid, name, typeof(AbilityPerkItem), typeof(BoxCollider));
		AbilityPerkItem row = go.GetComponent<AbilityPerkItem>();
		row.nameLabel = s.Child(go, "nameLabel", typeof(UILabel)).GetComponent<UILabel>();
		return row;
	}

	/// <summary>The level-up panel: the hero's stats, the abilities to choose from (copies of a template) and the button that takes the choice.</summary>
	static void LevelUp(SceneLoader s, GameObject guiGO, WorldGUI gui)
	{
		GameObject window = s.Child(guiGO, "lvlPanel", typeof(UIPanel), typeof(LvlUpPanel));
		gui.lvlPanel = window.GetComponent<UIPanel>();
		LvlUpPanel lvl = window.GetComponent<LvlUpPanel>();
		lvl.container = s.Child(window, "container");
		lvl.panel = s.Child(lvl.container, "panel");
		lvl.abilitiesPanel = s.Child(lvl.panel, "abilitiesPanel");
		lvl.grid = s.Child(lvl.abilitiesPanel, "grid", typeof(UIGrid)).GetComponent<UIGrid>();
		lvl.statsGrid = s.Child(lvl.panel, "statsGrid", typeof(UIGrid)).GetComponent<UIGrid>();
		lvl.closeButton = s.Child(lvl.panel, "LvlUpCloseButton", typeof(LvlUpCloseButton), typeof(BoxCollider)).GetComponent<LvlUpCloseButton>();
		// The hero's name, class, level and stats are shown on the panel, and go with it when it closes.
		foreach (System.Reflection.FieldInfo f in typeof(LvlUpPanel).GetFields().Where(f => f.FieldType == typeof(UILabel)))
			f.SetValue(lvl, s.Child(lvl.panel, f.Name, typeof(UILabel)).GetComponent<UILabel>());
		GameObject item = s.Prefab("itemTemplate", typeof(LvlUpItem), typeof(BoxCollider));
		lvl.itemTemplate = item.GetComponent<LvlUpItem>();
		lvl.itemTemplate.label = s.Child(item, "label", typeof(UILabel)).GetComponent<UILabel>();
		lvl.itemTemplate.sprite = s.Child(item, "sprite", typeof(UISprite)).GetComponent<UISprite>();
		lvl.itemTemplate.selectedGlow = s.Child(item, "selectedGlow", typeof(UISprite)).GetComponent<UISprite>();
		GameObject icon = s.Prefab("iconTemplate", typeof(LvlUpIcon));
		lvl.iconTemplate = icon.GetComponent<LvlUpIcon>();
		lvl.iconTemplate.icon = s.Child(icon, "icon", typeof(UISprite)).GetComponent<UISprite>();
		lvl.iconTemplate.label = s.Child(icon, "label", typeof(UILabel)).GetComponent<UILabel>();
		s.StartOff(lvl.container);
	}
}
