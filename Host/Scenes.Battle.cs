using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The battles: the confirmation windows of every GUI, the world's panels before and after a
/// battle, the battle scene and the menu's arena.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// Where a GUI shows its confirmation windows (Camera/SimpleWindowsPanel); with the spawner (the
	/// menu's, built once for the whole run) also the windows' prefabs, one per SimpleWindowType.
	/// </summary>
	static void SimpleWindows(SceneLoader s, GameObject camera, SimpleWindowsSpawner spawner)
	{
		s.Child(camera, "SimpleWindowsPanel", typeof(UIPanel));
		if (spawner == null) return;
		spawner.simpleWindowPrefabs = new[]
		{
			SimpleWindowPrefab(s, SimpleWindowType.OK, SimpleWindowAction.CONFIRM),
			SimpleWindowPrefab(s, SimpleWindowType.YES_NO, SimpleWindowAction.YES, SimpleWindowAction.NO),
			SimpleWindowPrefab(s, SimpleWindowType.YES_NO_CANCEL, SimpleWindowAction.YES, SimpleWindowAction.NO, SimpleWindowAction.CANCEL),
			SimpleWindowPrefab(s, SimpleWindowType.YES_NO_BLUR_BACK, SimpleWindowAction.YES, SimpleWindowAction.NO),
			SimpleWindowPrefab(s, SimpleWindowType.SIMPLE_WINDOW_WOOD, SimpleWindowAction.CONFIRM),
		};
	}

	/// <summary>
	/// What the managers hold for battles: the tiles of a battle fought out of sight (auto-resolve,
	/// the threat estimates), and what shows a spell's name over the tile it is cast on.
	/// </summary>
	static void BattleManagers(SceneLoader s, WorldCombatManager combat)
	{
		s.none.Add(typeof(BattleUnit));
		combat.tileTemplate = s.Prefab("autoTileTemplate", typeof(BattleTile));
		combat.autoTilesParent = s.Child(combat.gameObject, "autoTilesParent").transform;
		s.extras["SpellManager.spellNameHUD"] = new[] { typeof(UIFollowTarget), typeof(HUDText) };
	}

	/// <summary>
	/// The world's panels of a battle: before it (the opponent's units, the threat, and the choice:
	/// fight, resolve automatically or flee) and after it (both sides' units, the rewards, and the
	/// button that closes it).
	/// </summary>
	static void WorldBattles(SceneLoader s, GameObject guiGO, WorldGUI gui)
	{
		GameObject before = s.Child(guiGO, "beforeBattlePanel", typeof(UIPanel), typeof(BBPanel));
		gui.beforeBattlePanel = before.GetComponent<UIPanel>();
		s.StartOff(before);
		BBPanel bb = before.GetComponent<BBPanel>();
		bb.header = s.Child(before, "header", typeof(UILabel)).GetComponent<UILabel>();
		bb.threatLabel = s.Child(before, "threatLabel", typeof(UILabel)).GetComponent<UILabel>();
		bb.diplomacyWarning = s.Child(before, "diplomacyWarning", typeof(UILabel)).GetComponent<UILabel>();
		bb.grid = s.Child(before, "grid", typeof(UIGrid)).GetComponent<UIGrid>();
		GameObject icon = s.Prefab("template", typeof(BBUnitIcon), typeof(BoxCollider));
		s.Child(icon, "icon", typeof(UISprite));
		bb.template = icon.GetComponent<BBUnitIcon>();
		bb.manual = BBChoice(s, before, "manual", false, false);
		bb.automatic = BBChoice(s, before, "automatic", true, false);
		bb.flee = BBChoice(s, before, "flee", false, true);

		GameObject summary = s.Child(guiGO, "battleSummaryPanel", typeof(UIPanel), typeof(BSPanel));
		gui.battleSummaryPanel = summary.GetComponent<UIPanel>();
		s.StartOff(summary);
		BSPanel bs = summary.GetComponent<BSPanel>();
		// The title tells the experience the player's side won.
		UILabel title = s.Child(summary, "headers", typeof(UILabel)).GetComponent<UILabel>();
		title.key = "bsp_Experience";
		bs.headers = new[] { title };
		// The player's units, the enemy's, and the rewards; each list scrolls.
		bs.spawnGrids = new[] { "myUnits", "enemyUnits", "rewards" }.Select(n => s.Child(summary, n, typeof(UIGrid)).GetComponent<UIGrid>()).ToArray();
		bs.myScroll = s.Child(summary, "myScroll", typeof(UIScrollBar)).GetComponent<UIScrollBar>();
		bs.enemyScroll = s.Child(summary, "enemyScroll", typeof(UIScrollBar)).GetComponent<UIScrollBar>();
		bs.rewardsScroll = s.Child(summary, "rewardsScroll", typeof(UIScrollBar)).GetComponent<UIScrollBar>();
		foreach (System.Reflection.FieldInfo f in typeof(BSPanel).GetFields().Where(f => f.FieldType == typeof(BSItem)))
			f.SetValue(bs, SummaryItem(s, f.Name));
		s.Child(summary, "BSCloseButton", typeof(BSCloseButton), typeof(BoxCollider));
	}

	/// <summary>A choice of the panel before a battle: a sprite with its button and its tooltip.</summary>
	static UISprite BBChoice(SceneLoader s, GameObject panel, string name, bool autoBattle, bool flee)
	{
		GameObject go = s.Child(panel, name, typeof(UISprite), typeof(BBChooseButton), typeof(UniversalTooltip), typeof(BoxCollider));
		go.GetComponent<BBChooseButton>().autoBattle = autoBattle;
		go.GetComponent<BBChooseButton>().flee = flee;
		return go.GetComponent<UISprite>();
	}

	/// <summary>A line of the summary: a unit's (or a reward's) icon, two labels and two bars.</summary>
	static BSItem SummaryItem(SceneLoader s, string name)
	{
		GameObject go = s.Prefab(name, typeof(BSItem));
		BSItem item = go.GetComponent<BSItem>();
		item.icon = s.Child(go, "icon", typeof(UISprite)).GetComponent<UISprite>();
		item.label0 = s.Child(go, "label0", typeof(UILabel)).GetComponent<UILabel>();
		item.label1 = s.Child(go, "label1", typeof(UILabel)).GetComponent<UILabel>();
		item.slider0 = s.Child(go, "slider0", typeof(UISlider)).GetComponent<UISlider>();
		item.slider1 = s.Child(go, "slider1", typeof(UISlider)).GetComponent<UISlider>();
		return item;
	}

	/// <summary>A window: its text, and its buttons (named YES, NO, CANCEL, OK) two levels under it, each with its label.</summary>
	static SimpleWindow SimpleWindowPrefab(SceneLoader s, SimpleWindowType type, params SimpleWindowAction[] actions)
	{
		GameObject go = s.Prefab("SimpleWindow" + type, typeof(SimpleWindow), typeof(UIPanel));
		SimpleWindow window = go.GetComponent<SimpleWindow>();
		window.label = s.Child(go, "label", typeof(UILabel)).GetComponent<UILabel>();
		GameObject buttons = s.Child(go, "buttons");
		foreach (SimpleWindowAction action in actions)
		{
			GameObject button = s.Child(buttons, action == SimpleWindowAction.CONFIRM ? "OK" : action.ToString(), typeof(SimpleWindowButton), typeof(BoxCollider));
			s.Child(button, "Label", typeof(UILabel));
			button.GetComponent<SimpleWindowButton>().action = action;
		}
		return window;
	}

	/// <summary>
	/// The menu's arena: a tab for the battle map (one board, preselected) and one for the armies
	/// (each side's race, its units to pick from, the units picked), Back, and Done that starts the
	/// battle once both sides have a unit.
	/// </summary>
	static void Arena(SceneLoader s, GameObject root, MainGUI gui)
	{
		GameObject arena = s.Child(root, "arenaPanel", typeof(ArenaPanel));
		ArenaPanel panel = arena.GetComponent<ArenaPanel>();
		gui.arenaPanel = panel;
		s.StartOff(arena);
		panel.menuParent = s.Child(arena, "Menu").transform;
		panel.start = s.Child(arena, "start").transform;

		GameObject boards = s.Child(arena, "boardSelectionPanel", typeof(BoardSelectionPanel), typeof(UIPanel));
		panel.boardSelectionPanel = boards.GetComponent<UIPanel>();
		s.StartOff(boards);
		GameObject boardsGrid = s.Child(boards, "boards", typeof(UIGrid));
		GameObject board = s.Child(boardsGrid, "Board" + ArenaBoard, typeof(UIButton), typeof(UIButtonScale), typeof(BoardSelectionButton), typeof(BoxCollider));
		BoardSelectionButton boardButton = board.GetComponent<BoardSelectionButton>();
		boardButton.boardSceneName = ArenaBoard;
		boardButton.selected = true;
		board.GetComponent<UIButton>().tweenTarget = s.Child(board, "picture", typeof(UITexture));
		boardButton.frame = s.Child(board, "frame", typeof(UITexture)).GetComponent<UITexture>();
		boards.GetComponent<BoardSelectionPanel>().lastButton = boardButton;

		GameObject armies = s.Child(arena, "armiesSelection", typeof(ArmiesSelectionPanel), typeof(UIPanel));
		ArmiesSelectionPanel selection = armies.GetComponent<ArmiesSelectionPanel>();
		gui.armiesSelection = selection;
		panel.unitsSelectionPanel = armies.GetComponent<UIPanel>();
		s.StartOff(armies);
		// The races a side can take: the start races (the panel keeps those the player owns, and adds the animals and the summons).
		selection.legalRaces = ((FactionRace[])Enum.GetValues(typeof(FactionRace))).Where(r => r != FactionRace.ANIMALS && r != FactionRace.SUMMONS).ToList();
		// A unit to pick: its icon and name; a picked one: its icon, name and count. Both scroll their list.
		GameObject unit = s.Prefab("arenaUnitTemplate", typeof(ArenaUnitTemplate), typeof(UIDragPanelContents), typeof(BoxCollider));
		selection.arenaUnitTemplate = unit.GetComponent<ArenaUnitTemplate>();
		selection.arenaUnitTemplate.icon = s.Child(unit, "icon", typeof(UISprite)).GetComponent<UISprite>();
		selection.arenaUnitTemplate.plus = s.Child(unit, "plus", typeof(UISprite)).GetComponent<UISprite>();
		selection.arenaUnitTemplate.nameLabel = s.Child(unit, "nameLabel", typeof(UILabel)).GetComponent<UILabel>();
		GameObject picked = s.Prefab("selectedUnitTemplate", typeof(ArenaSelectedUnit), typeof(UIDragPanelContents), typeof(BoxCollider));
		selection.selectedUnitTemplate = picked.GetComponent<ArenaSelectedUnit>();
		selection.selectedUnitTemplate.icon = s.Child(picked, "icon", typeof(UISprite)).GetComponent<UISprite>();
		selection.selectedUnitTemplate.nameLabel = s.Child(picked, "nameLabel", typeof(UILabel)).GetComponent<UILabel>();
		selection.selectedUnitTemplate.countLabel = s.Child(picked, "countLabel", typeof(UILabel)).GetComponent<UILabel>();
		foreach (bool left in new[] { true, false })
		{
			string side = left ? "left" : "right";
			GameObject units = s.Child(armies, side + "DragPanel", typeof(UIPanel), typeof(UIDraggablePanel));
			GameObject unitsGrid = s.Child(units, side + "Grid", typeof(UIGrid));
			UIScrollBar unitsScroll = s.Child(armies, side + "UnitsScroll", typeof(UIScrollBar)).GetComponent<UIScrollBar>();
			GameObject chosen = s.Child(armies, side + "Clipper", typeof(UIPanel), typeof(UIDraggablePanel));
			GameObject chosenGrid = s.Child(chosen, side + "SelectedGrid", typeof(UIGrid));
			UIScrollBar chosenScroll = s.Child(armies, side + "Scroll", typeof(UIScrollBar)).GetComponent<UIScrollBar>();
			UILabel race = s.Child(armies, side + "RaceLabel", typeof(UILabel)).GetComponent<UILabel>();
			foreach (bool next in new[] { false, true })
			{
				ArenaChangeRace change = s.Child(armies, "ArenaChangeRace" + (left ? "Left" : "Right") + (next ? "Next" : "Previous"), typeof(ArenaChangeRace), typeof(BoxCollider)).GetComponent<ArenaChangeRace>();
				change.isPlayer = left;
				change.isNext = next;
			}
			s.Child(armies, "ArenaClear" + (left ? "Left" : "Right"), typeof(ArenaClear), typeof(BoxCollider)).GetComponent<ArenaClear>().isPlayer = left;
			if (left)
			{
				selection.leftDragPanel = units.GetComponent<UIDraggablePanel>();
				selection.leftGrid = unitsGrid.GetComponent<UIGrid>();
				selection.leftUnitsScroll = unitsScroll;
				selection.leftClipper = chosen.GetComponent<UIDraggablePanel>();
				selection.leftSelectedGrid = chosenGrid.GetComponent<UIGrid>();
				selection.leftScroll = chosenScroll;
				selection.leftRaceLabel = race;
			}
			else
			{
				selection.rightDragPanel = units.GetComponent<UIDraggablePanel>();
				selection.rightGrid = unitsGrid.GetComponent<UIGrid>();
				selection.rightUnitsScroll = unitsScroll;
				selection.rightClipper = chosen.GetComponent<UIDraggablePanel>();
				selection.rightSelectedGrid = chosenGrid.GetComponent<UIGrid>();
				selection.rightScroll = chosenScroll;
				selection.rightRaceLabel = race;
			}
		}

		MainGUITopMenuButton boardTab = Tab(s, panel, "ArenaBoardTab", typeof(MainGUITopMenuButton), boards.GetComponent<BoardSelectionPanel>());
		MainGUITopMenuButton armiesTab = Tab(s, panel, "ArenaArmiesTab", typeof(MainGUITopMenuButton), selection);
		MainGUITopMenuButton done = Tab(s, panel, "ArenaDoneButton", typeof(ArenaDoneButton), selection);
		s.Child(done.gameObject, "Label", typeof(UILabel));
		panel.buttons = new[] { boardTab, armiesTab, done };
		panel.panels = new MainGUIGenericPanel[] { boards.GetComponent<BoardSelectionPanel>(), selection };
		GameObject back = s.Child(panel.menuParent.gameObject, "ArenaBackButton", typeof(ArenaBackButton), typeof(BoxCollider));
		s.Child(back, "hover", typeof(UISprite));
		RandomArmies(s, armies);
	}

	/// <summary>The arena's one board: the battle scene that the host builds.</summary>
	const string ArenaBoard = "Battle";

	/// <summary>
	/// A battle, loaded beside the world (or the menu, for the arena): PreLoader switches its parts
	/// on in turn. A 16x16 field of flat ground, the battle's managers on BGlobal (BattleTurnControl
	/// first: its Awake sets the sides that BattleGlobal's Awake reads), its GUI and its cameras.
	/// </summary>
	public static void Battle()
	{
		SceneLoader s = new SceneLoader();
		// The units and the tiles of the field are made by the game as the battle starts.
		s.none.Add(typeof(BattleUnit));
		s.none.Add(typeof(BattleTile));
		// The grid and its fill are projected on the ground.
		GameObject grid = s.Root("BGrid", typeof(Projector));
		grid.GetComponent<Projector>().material = new Material(Shader.Find("Standard"));
		s.Child(grid, "Fill", typeof(Projector)).GetComponent<Projector>().material = new Material(Shader.Find("Standard"));

		GameObject guiGO = BattleGui(s);
		BattleGUI gui = guiGO.GetComponent<BattleGUI>();

		GameObject global = s.Root("BGlobal", typeof(BattleTurnControl), typeof(BattleGlobal), typeof(BattleMouseInput), typeof(BattleKeyboardInput), typeof(CameraControl),
			typeof(CombatLog), typeof(DamageHintManager), typeof(BattleUnitsMenager), typeof(BattleAI), typeof(BattleProjector), typeof(BattleFeaturesManager),
			typeof(DamageHUDController), typeof(Thinksquirrel.Utilities.CameraShake));
		BattleGlobal battle = global.GetComponent<BattleGlobal>();
		// The battle's tiles: clickable (tag and layer that BattleMouseInput's ray takes), each with its mist of spells.
		int clickable = LayerMask.NameToLayer("Default");
		GameObject tile = s.Prefab("tileTemplate", typeof(BattleTile), typeof(BoxCollider));
		tile.tag = "BTile";
		tile.layer = clickable;
		tile.GetComponent<BoxCollider>().size = new Vector3(1f, 0.1f, 1f);
		battle.tileTemplate = tile;
		battle.spellMist = s.Prefab("spellMist");
		battle.battleMapMark = s.Prefab("battleMapMark");
		battle.spawnPointPrefab = s.Prefab("spawnPointPrefab");
		battle.hudTextTemplate = s.Prefab("hudTextTemplate", typeof(HUDText));
		battle.groundLayerMask = 1 << clickable;
		battle.collisionLayerMask = 1 << LayerMask.NameToLayer("Obstacles");
		global.GetComponent<BattleMouseInput>().battleClickable = 1 << clickable;
		// A unit: its squad's models come from the units' spawns; a collider (tagged for clicks) under it.
		GameObject unit = s.Prefab("unitTemplate", typeof(BattleUnit));
		GameObject collider = s.Child(unit, "collider", typeof(BoxCollider));
		collider.tag = "BUnit";
		collider.layer = clickable;
		global.GetComponent<BattleUnitsMenager>().unitTemplate = unit;
		// What the projector paints on the tiles: textures of one tile of 64x64 pixels (and of 2x2 tiles), and the grid of the 16x16 field.
		BattleProjector projector = global.GetComponent<BattleProjector>();
		foreach (System.Reflection.FieldInfo f in typeof(BattleProjector).GetFields().Where(f => f.FieldType == typeof(Texture2D)))
			f.SetValue(projector, f.Name == "battleGrid" ? new Texture2D(16 * 64, 16 * 64) : f.Name.Contains("2x2") ? new Texture2D(128, 128) : new Texture2D(64, 64));
		DamageHUDController damage = global.GetComponent<DamageHUDController>();
		// The numbers of a hit: a holder that follows the unit hit, rises and fades after two seconds; a number (and its damage type's icon) each.
		GameObject numbers = s.Prefab("parentObject", typeof(UIFollowTarget), typeof(DamageHUDContainer));
		s.Child(numbers, "numbers");
		DamageHUDContainer fade = numbers.GetComponent<DamageHUDContainer>();
		fade.timeToFadeout = 2f;
		fade.alphaChange = 0.05f;
		fade.maxYOffset = 20f;
		fade.yStep = 2f;
		damage.parentObject = numbers;
		GameObject number = s.Prefab("damageElementPrefab", typeof(DamageHUDElement));
		number.GetComponent<DamageHUDElement>().sprite = s.Child(number, "sprite", typeof(UISprite)).GetComponent<UISprite>();
		number.GetComponent<DamageHUDElement>().label = s.Child(number, "label", typeof(UILabel)).GetComponent<UILabel>();
		damage.damageElementPrefab = number;
		damage.maxObjectsPerLine = 3;
		DamageHintManager hints = global.GetComponent<DamageHintManager>();
		hints.elementTemplate = s.Prefab("elementTemplate", typeof(DamageHintElement)).GetComponent<DamageHintElement>();
		hints.subelementTemplate = s.Prefab("subelementTemplate", typeof(DamageHintSubelement)).GetComponent<DamageHintSubelement>();

		// The ground that rays from above hit at height 0.
		GameObject terrain = s.Root("Terrain", typeof(Terrain), typeof(BoxCollider));
		terrain.GetComponent<BoxCollider>().center = new Vector3(15.5f, -0.5f, 15.5f);
		terrain.GetComponent<BoxCollider>().size = new Vector3(64f, 1f, 64f);
		// The arena's battle has no world whose path finder it could borrow.
		if (AstarPath.active == null) s.Root("AstarPath", typeof(AstarPath));

		GameObject pre = s.Root("PreLoader", typeof(PreLoader));
		PreLoader loader = pre.GetComponent<PreLoader>();
		loader.bGUI = gui;
		loader.bGlobal = battle;
		loader.terrain = terrain.GetComponent<Terrain>();
		loader.enviro = s.Root("CEnviro");
		// What a city's battle shows of the city (CityContentManager picks among their contents: none ship).
		s.Root("CExtraBuildings");
		s.Root("CTerrains");
		s.Root("CTerrain", typeof(MeshRenderer));
		loader.spawnPoint = s.Root("UnitSpawnPoint");
		loader.markSpotlight = s.Root("MarkSpotlight", typeof(Light));
		// The battle's cameras: the perspective one looks at the field from above its near edge.
		loader.perspectiveCamera = s.Root("PerspectiveCamera", typeof(Camera), typeof(PerspectiveCamera), typeof(UICamera));
		loader.perspectiveCamera.tag = "MainCamera";
		loader.perspectiveCamera.transform.position = new Vector3(7.5f, 14f, -8f);
		loader.perspectiveCamera.transform.rotation = Quaternion.Euler(50f, 0f, 0f);
		loader.orthoCamera = s.Root("OrthoCamera", typeof(Camera));
		loader.orthoCamera.GetComponent<Camera>().orthographic = true;
		CameraControl cameras = global.GetComponent<CameraControl>();
		cameras.perspective = loader.perspectiveCamera.GetComponent<Camera>();
		cameras.orthographic = loader.orthoCamera.GetComponent<Camera>();
		cameras.pCameraTool = loader.perspectiveCamera.GetComponent<PerspectiveCamera>();
		loader.weather = s.Root("Weather");
		loader.grid = s.Root("BattleGridView");
		// The loader's continue button: the loader switches it on once the battle is ready.
		PreLoader.continueButton = s.Child(pre, "continueButton", typeof(UIButton), typeof(BoxCollider)).GetComponent<UIButton>();
		foreach (GameObject go in new[] { guiGO, global, terrain, loader.enviro, loader.spawnPoint, loader.markSpotlight, loader.perspectiveCamera, loader.orthoCamera, loader.weather, loader.grid })
			s.StartOff(go);
		s.Load();
	}

	/// <summary>
	/// The battle's GUI: its camera (with the confirmation windows' panel), the HUD root, the main
	/// panel with the mana bar, the end-of-turn, spellbook and end-battle-now buttons and the combat
	/// log, the deploy panel, the selected unit's panel with its abilities, the lord's spellbook, and
	/// the windows that wait switched off.
	/// </summary>
	static GameObject BattleGui(SceneLoader s)
	{
		GameObject guiGO = s.Root("BGUI", typeof(UIRoot), typeof(BattleGUI));
		BattleGUI gui = guiGO.GetComponent<BattleGUI>();
		GameObject camera = GuiCamera(s, guiGO);
		Tooltip(s, guiGO);
		SimpleWindows(s, camera, null);
		s.Child(guiGO, "HUD root");
		GameObject main = s.Child(guiGO, "mainPanel", typeof(UIPanel));
		gui.mainPanel = main.GetComponent<UIPanel>();
		gui.manabar = s.Child(main, "manabar", typeof(UISprite)).GetComponent<UISprite>();
		gui.manabarSpecular = s.Child(main, "manabarSpecular", typeof(UISprite)).GetComponent<UISprite>();
		gui.manaLabel = s.Child(main, "manaLabel", typeof(UILabel)).GetComponent<UILabel>();
		gui.eotButton = s.Child(main, "BattleEOT", typeof(BattleEOT), typeof(BoxCollider)).GetComponent<BattleEOT>();
		gui.spellbookButton = s.Child(main, "Spellbook", typeof(GenericButton), typeof(BetterUIButton), typeof(SpellbookButton), typeof(BoxCollider));
		// The end of the battle at once, as fought out of sight.
		s.Child(main, "EndBattleNowButton", typeof(EndBattleNowButton), typeof(BoxCollider));
		// The combat log: its text beside the console's frame, collapsed or expanded.
		GameObject console = s.Child(main, "console");
		s.Child(console, "frame", typeof(UISlicedSprite));
		CombatLogText log = s.Child(console, "consoleText", typeof(CombatLogText), typeof(BoxCollider)).GetComponent<CombatLogText>();
		gui.consoleText = log;
		log.label = s.Child(log.gameObject, "label", typeof(UILabel)).GetComponent<UILabel>();
		log.consoleCollider = log.GetComponent<BoxCollider>();
		log.colliderCollapsed = s.Child(console, "colliderCollapsed", typeof(BoxCollider)).GetComponent<BoxCollider>();
		log.colliderExpanded = s.Child(console, "colliderExpanded", typeof(BoxCollider)).GetComponent<BoxCollider>();
		log.consoleCollapsed = s.Child(console, "consoleCollapsed", typeof(UISprite)).GetComponent<UISprite>();
		log.consoleExpanded = s.Child(console, "consoleExpanded", typeof(UISprite)).GetComponent<UISprite>();
		log.toggleCollapsed = s.Child(console, "toggleCollapsed", typeof(BoxCollider));
		log.toggleExpanded = s.Child(console, "toggleExpanded", typeof(BoxCollider));
		// The deploy panel: the icons of the units to place, and the button that ends the deployment.
		GameObject deploy = s.Child(guiGO, "deployPanel", typeof(DeployPanel));
		DeployPanel deployPanel = deploy.GetComponent<DeployPanel>();
		gui.deployPanel = deployPanel;
		deployPanel.unitsGrid = s.Child(deploy, "unitsGrid", typeof(UIGrid)).GetComponent<UIGrid>();
		deployPanel.bgSprite = s.Child(deploy, "bgSprite", typeof(UISprite)).GetComponent<UISprite>();
		deployPanel.textLabel = s.Child(deploy, "textLabel", typeof(UILabel)).GetComponent<UILabel>();
		GameObject icon = s.Prefab("unitIconPrefab", typeof(DeployUnitIcon), typeof(BoxCollider));
		s.Child(icon, "Icon", typeof(UISprite));
		s.Child(icon, "Glow", typeof(UISprite));
		deployPanel.unitIconPrefab = icon;
		s.Child(deploy, "EndDeployButton", typeof(EndDeployButton), typeof(BoxCollider));
		s.StartOff(deploy);
		BattleMenu(s, guiGO, gui);
		// The selected unit's panel (shown while a unit is selected) holds its abilities: a button opens their panel, a
		// button for each of the unit's first three abilities, its icon the button's first child.
		gui.rightMiniPanel = s.Child(guiGO, "rightMiniPanel", typeof(UnitMiniPanel)).GetComponent<UnitMiniPanel>();
		s.StartOff(gui.rightMiniPanel.gameObject);
		gui.abilityButton = s.Child(gui.rightMiniPanel.gameObject, "abilityButton", typeof(AbilityButton), typeof(ActiveAbilitiesButton), typeof(BoxCollider)).GetComponent<ActiveAbilitiesButton>();
		GameObject abilities = s.Child(gui.rightMiniPanel.gameObject, "abilityPanel", typeof(AbilityPanel));
		gui.abilityPanel = abilities.GetComponent<AbilityPanel>();
		s.StartOff(abilities);
		gui.abilityPanel.aButtons = Enumerable.Range(1, 3).Select(i => s.Child(abilities, "UseAbilityButton" + i, typeof(UseAbilityButton), typeof(BoxCollider)).GetComponent<UseAbilityButton>()).ToArray();
		foreach (UseAbilityButton button in gui.abilityPanel.aButtons) s.Child(button.gameObject, "icon", typeof(UISprite));
		// The lord's spellbook of the battle: the world's casting spellbook, its buttons acting on the battle's.
		GameObject book = s.Child(guiGO, "combatSpellbook", typeof(UIPanel), typeof(BattleSpellbook));
		BattleSpellbook combat = book.GetComponent<BattleSpellbook>();
		gui.combatSpellbook = combat;
		s.StartOff(book);
		combat.castItems = CastingBook<CastItemBattle>(s, book, true, out combat.left, out combat.right, out combat.castTabs, out combat.allTab, out combat.previousSpellbookPage, out combat.nextSpellbookPage);
		AnimateDead(s, guiGO, gui);
		// The windows wait, switched off, until the game opens them.
		foreach (string f in new[] { "escMenuPanel", "controlsPanel", "unitPanel", "abilitiesSpellbook", "endMenuPanel", "storyEndMenuPanel", "dispelPanel", "animateDead", "overloadManager" })
			s.off.Add("BattleGUI." + f);
		return guiGO;
	}
}
