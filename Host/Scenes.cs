using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// What the game's scenes hold: the objects that its code finds by name, the managers, and the
/// scripts whose fields the code reads. Everything else a field points to is made by SceneLoader.
/// </summary>
public static class Scenes
{
	/// <summary>The scene Application.LoadLevel* asked for, built at the end of that frame.</summary>
	public static void OnLevel(string name, bool additive)
	{
		if (name == "MainMenu") MainMenu();
		else if (name == "WorldMap") World();
		else if (Singleton<WorldCombatManager>.Me != null && Singleton<WorldCombatManager>.Me.battleMaps.Any(m => m.name == name)) Battle();
		else Console.Error.WriteLine("host: the scene '" + name + "' is not built by the host");
	}

	/// <summary>The menu scene: the managers (they stay for the whole run), the audio listener and the menu's GUI.</summary>
	public static void MainMenu()
	{
		SceneLoader s = new SceneLoader();

		// The managers: one object each; their Awake keeps them across scenes (a second copy, from
		// loading the menu again, calls ReInit and goes).
		GameObject singletons = s.Root("Singletons");
		singletons.tag = "Singleton";
		foreach (Type t in SingletonTypes()) s.Child(singletons, t.Name, t);
		// What the cities copy onto the map: prefabs, not objects of the scene.
		foreach (string f in new[] { "rangeRegular", "rangeExtended", "fCaptureRange", "cityHUDObject" }) s.prefab.Add("WorldFeaturesManager." + f);
		WorldCombatManager combat = singletons.GetComponentInChildren<WorldCombatManager>(true);
		// One battle map that serves every kind of tile on every plane.
		combat.battleMaps = new BattleMapInfo[]
		{
			new BattleMapInfo { name = "Battle", tileTypes = (WorldTileType[])Enum.GetValues(typeof(WorldTileType)), planesTypes = (PlaneType[])Enum.GetValues(typeof(PlaneType)) }
		};

		s.Root("MAudioListener", typeof(AudioListener));

		GameObject root = s.Root("MainGUI", typeof(UIRoot));
		MainGUI gui = s.Get<MainGUI>(root);
		s.Child(root, "Camera", typeof(Camera), typeof(UICamera));

		// The menu: its two parts that Show/Hide switch, and the buttons.
		GameObject main = s.Child(root, "mainPanel", typeof(MainGUIMainPanel));
		gui.mainPanel = main.GetComponent<MainGUIMainPanel>();
		s.Child(main, "BottomRight");
		GameObject menu = s.Child(main, "Menu");
		foreach (Type t in new[] { typeof(MainGUISinglePlayerButton), typeof(MainGUIHotSeatButton), typeof(LoadGameMMButton), typeof(MainGUIOptionsButton),
			typeof(MainGUICreditsButton), typeof(MainGUIArenaButton), typeof(MainGUIPBEMButton) })
			s.Child(menu, t.Name, t, typeof(BoxCollider));

		// The loader shown while a game is made or loaded.
		GameObject loader = s.Child(root, "loaderPanel", typeof(UIPanel));
		gui.loaderPanel = loader.GetComponent<UIPanel>();
		gui.progressLabel = s.Child(loader, "progressLabel", typeof(UILabel)).GetComponent<UILabel>();
		gui.loader = s.Child(loader, "loader", typeof(MainGUILoaderFill)).GetComponent<MainGUILoaderFill>();
		s.StartOff(loader);

		HotSeat(s, root, gui);

		// Every other panel and popup of the menu waits, switched off, until the game shows it.
		foreach (System.Reflection.FieldInfo f in typeof(MainGUI).GetFields())
			if (!f.IsStatic && f.Name != "mainPanel" && f.Name != "mainMenuPanel" && f.Name != "buttonsPanel" && f.Name != "versionLabel")
				s.off.Add("MainGUI." + f.Name);
		s.Load();
	}

	/// <summary>
	/// The hot-seat panel: tabs for the planes and the lords, the lords' slots, and the button that
	/// starts the game.
	/// </summary>
	static void HotSeat(SceneLoader s, GameObject root, MainGUI gui)
	{
		GameObject hs = s.Child(root, "hotSeatPanel", typeof(HotSeatPanel));
		HotSeatPanel panel = hs.GetComponent<HotSeatPanel>();
		gui.hotSeatPanel = panel;
		s.StartOff(hs);
		panel.menuParent = s.Child(hs, "Menu").transform;
		panel.start = s.Child(hs, "start").transform;

		GameObject planes = s.Child(hs, "planesChooser", typeof(PlanesChooserPanel));
		gui.planesChooser = planes.GetComponent<PlanesChooserPanel>();
		s.StartOff(planes);
		// A button per plane type ("PlaneAIR", ...): a click selects or drops that plane.
		foreach (PlaneType type in Enum.GetValues(typeof(PlaneType)))
		{
			GameObject go = s.Child(planes, "Plane" + type, typeof(PlanesChooserChooseButton), typeof(BoxCollider));
			PlanesChooserChooseButton button = go.GetComponent<PlanesChooserChooseButton>();
			button.planeType = type;
			s.Child(go, "Icon", typeof(UISprite));
			s.Child(go, "NameLabel", typeof(UILabel));
			button.tick = s.Child(go, "tick", typeof(UISprite)).GetComponent<UISprite>();
			gui.planesChooser.planeButtons.Add(button);
		}
		GameObject lords = s.Child(hs, "lordsChooserPanel", typeof(LordsChooserPanel));
		gui.lordsChooserPanel = lords.GetComponent<LordsChooserPanel>();
		s.StartOff(lords);

		MainGUITopMenuButton planesTab = Tab(s, panel, "HotSeatPlanesTab", typeof(MainGUITopMenuButton), gui.planesChooser);
		MainGUITopMenuButton lordsTab = Tab(s, panel, "HotSeatLordsTab", typeof(MainGUITopMenuButton), gui.lordsChooserPanel);
		MainGUITopMenuButton done = Tab(s, panel, "HotSeatDone", typeof(HotSeatDoneButton), gui.lordsChooserPanel);
		s.Child(done.gameObject, "Label", typeof(UILabel));
		panel.buttons = new[] { planesTab, lordsTab, done };
		panel.panels = new MainGUIGenericPanel[] { gui.planesChooser, gui.lordsChooserPanel };

		// Four slots: the first is the player's, the others are switched on by a click.
		gui.lordsChooserPanel.slots = new List<LordsChooserSlot>();
		for (int i = 1; i <= 4; i++)
		{
			GameObject go = s.Child(lords, "LordsSlot" + i, typeof(LordsChooserSlot), typeof(BoxCollider));
			LordsChooserSlot slot = go.GetComponent<LordsChooserSlot>();
			slot.enabledContent = s.Child(go, "enabledContent");
			slot.disabledContent = s.Child(go, "disabledContent");
			slot.pbemContent = s.Child(go, "pbemContent");
			slot.lordIcon = s.Child(slot.enabledContent, "lordIcon", typeof(UISprite)).GetComponent<UISprite>();
			slot.raceIcon = s.Child(slot.enabledContent, "raceIcon", typeof(UISprite)).GetComponent<UISprite>();
			slot.templateSelection = s.Child(slot.enabledContent, "LordsSlot" + i + "Template", typeof(LordsChooserTemplateSelection), typeof(UIPopupList)).GetComponent<LordsChooserTemplateSelection>();
			slot.templateSelection.slot = slot;
			slot.picker = s.Child(slot.enabledContent, "LordsSlot" + i + "Color", typeof(LordsChooserColorPicker)).GetComponent<LordsChooserColorPicker>();
			gui.lordsChooserPanel.slots.Add(slot);
		}
	}

	static MainGUITopMenuButton Tab(SceneLoader s, MainGUITopMenuPanel panel, string name, Type type, MainGUIGenericPanel opens)
	{
		GameObject go = s.Child(panel.menuParent.gameObject, name, type, typeof(UILabel), typeof(BoxCollider));
		s.Child(go, "hover", typeof(UISprite));
		MainGUITopMenuButton button = (MainGUITopMenuButton)go.GetComponent(type);
		button.topPanel = panel;
		button.panel = opens;
		return button;
	}

	/// <summary>The world map, loaded beside the menu: the objects WorldGlobal's Awake and Start read.</summary>
	public static void World()
	{
		SceneLoader s = new SceneLoader();
		GameObject generators = s.Root("WGenerators", typeof(WorldMapGenerator), typeof(WorldPathGenerator), typeof(WorldMapCreator), typeof(WorldMapControl), typeof(DiamondSquareNoise));
		GameObject other = s.Root("WOther", typeof(CSVParser), typeof(WorldTurnManager), typeof(WorldAI), typeof(ShoreCreator), typeof(WorldRandomEventManager),
			typeof(ItemManager), typeof(CityNameManager), typeof(HeroesManager), typeof(SpellcastingAI), typeof(StrategicViewGlobal), typeof(AmbientController));
		GameObject input = s.Root("WInput", typeof(WorldMouseInput), typeof(WorldKeyboardInput));
		// How each plane is made (indexed by PlaneType): one object per plane type.
		WorldMapGenerator mapGenerator = generators.GetComponent<WorldMapGenerator>();
		mapGenerator.creationInfos = ((PlaneType[])Enum.GetValues(typeof(PlaneType)))
			.Select(t => { PlaneCreationInfo info = s.Child(generators, t.ToString(), typeof(PlaneCreationInfo)).GetComponent<PlaneCreationInfo>(); info.planeType = t; return info; })
			.OrderBy(info => (int)info.planeType).ToArray();

		GameObject camera = s.Root("Main Camera", typeof(Camera), typeof(AudioListener), typeof(UICamera));
		camera.tag = "MainCamera";
		camera.layer = LayerMask.NameToLayer("Terrain");
		generators.GetComponent<WorldMapControl>().camera = camera.GetComponent<Camera>();

		GameObject guiGO = s.Root("WGUI", typeof(UIRoot), typeof(WorldGUI));
		GameObject guiCamera = s.Child(guiGO, "Camera", typeof(Camera), typeof(UICamera));
		guiCamera.tag = "UICamera";
		s.Child(guiGO, "HUD root");
		// The scripts that WorldGUI's Awake takes from the objects of its panels.
		Dictionary<string, Type> panels = new Dictionary<string, Type>
		{
			{ "mainPanel", typeof(WorldGUIMain) }, { "itemsPanel", typeof(WorldGUIItems) }, { "armyInfoPanel", typeof(ArmyInfo) },
			{ "armiesPanel", typeof(WorldGUIArmiesRoster) }, { "battleSummaryPanel", typeof(BSPanel) }, { "beforeBattlePanel", typeof(BBPanel) },
			{ "citiesListPanel", typeof(CLCityListPanel) }, { "magicPanel", typeof(PowerSplitManager) }, { "mirrorPanel", typeof(MirrorPanel) },
			{ "unitSwitcherObject", typeof(UnitSwitcher) }, { "diplomacyPanel", typeof(DiplomacyMainPanel) }, { "featureInfoPanel", typeof(FeatureInfoPanel) },
			{ "surveyorPanel", typeof(SurveyorPanel) }, { "innPanel", typeof(TavernPanel) }, { "titansAltarPanel", typeof(AltarOfTitansPanel) },
			{ "folPanel", typeof(FountainOfLifePanel) }, { "spellReminderPanel", typeof(SpellReminder) }, { "lvlPanel", typeof(LvlUpPanel) },
			{ "infoMessagesPanel", typeof(InfoMessagesManager) }, { "chooseTargetLordPanel", typeof(TargetLordPanel) }, { "resInfoPanel", typeof(ResourcesInfoPanel) },
			{ "forgeEqPanel", typeof(ForgeEQPanel) }, { "winLoseOB", typeof(WinLoseManager) }, { "dispel", typeof(DispelPanel) },
			{ "spellbinding", typeof(SpellBindingPanel) }, { "lordStatusPanel", typeof(LordStatusPanel) }, { "optionsPanel", typeof(GenericGUIWindow) },
			{ "menuPanel", typeof(GenericGUIWindow) },
		};
		foreach (KeyValuePair<string, Type> p in panels) s.extras["WorldGUI." + p.Key] = new[] { p.Value };
		// The windows wait, switched off, until the game opens them (the main panel too: the game
		// switches it on once the world is made).
		foreach (System.Reflection.FieldInfo f in typeof(WorldGUI).GetFields())
			if (!f.IsStatic && (typeof(UIPanel).IsAssignableFrom(f.FieldType) || f.Name == "optionsPanel" || f.Name == "loadGamePanel" || f.Name == "saveGamePanel"
				|| f.Name == "winLoseOB" || f.Name == "simpleDispelPanel" || f.Name.StartsWith("pbem")))
				s.off.Add("WorldGUI." + f.Name);

		// The roots that the game finds by name.
		foreach (string name in new[] { "WSpotMark", "WCraftingPlace", "WEndOfWorldFog", "FinalPathAnimation", "WUnitPlace", "WWater" }) s.Root(name);
		s.Root("WLight", typeof(Light));

		GameObject global = s.Root("WGlobal", typeof(WorldGlobal));
		WorldGlobal world = global.GetComponent<WorldGlobal>();
		world.gridGO = s.Root("WGrid");
		world.gridGO2 = s.Root("WGrid2");
		world.generatorsGO = generators;
		world.otherGO = other;
		world.guiGO = guiGO;
		world.inputGO = input;
		s.Load();
	}

	/// <summary>A battle, loaded beside the world: PreLoader switches its parts on in turn.</summary>
	public static void Battle()
	{
		SceneLoader s = new SceneLoader();
		GameObject grid = s.Root("BGrid");
		s.Child(grid, "Fill");
		GameObject gui = s.Root("BGUI", typeof(BattleGUI));
		GameObject global = s.Root("BGlobal", typeof(BattleGlobal), typeof(BattleMouseInput), typeof(CameraControl), typeof(CombatLog), typeof(DamageHintManager));
		GameObject terrain = s.Root("Terrain", typeof(Terrain));
		GameObject pre = s.Root("PreLoader", typeof(PreLoader));
		PreLoader loader = pre.GetComponent<PreLoader>();
		loader.bGUI = gui.GetComponent<BattleGUI>();
		loader.bGlobal = global.GetComponent<BattleGlobal>();
		loader.terrain = terrain.GetComponent<Terrain>();
		loader.enviro = s.Root("CEnviro");
		loader.spawnPoint = s.Root("UnitSpawnPoint");
		loader.markSpotlight = s.Root("MarkSpotlight", typeof(Light));
		loader.perspectiveCamera = s.Root("PerspectiveCamera", typeof(Camera), typeof(UICamera));
		loader.orthoCamera = s.Root("OrthoCamera", typeof(Camera));
		loader.weather = s.Root("Weather");
		loader.grid = s.Root("BattleGridView");
		foreach (GameObject go in new[] { gui, global, terrain, loader.enviro, loader.spawnPoint, loader.markSpotlight, loader.perspectiveCamera, loader.orthoCamera, loader.weather, loader.grid })
			s.StartOff(go);
		s.Load();
	}

	/// <summary>The game's managers (scripts deriving from Singleton&lt;T&gt;): MainGlobal, then XMLParser (the others read its data as they start).</summary>
	static IEnumerable<Type> SingletonTypes()
	{
		return typeof(MainGlobal).Assembly.GetTypes()
			.Where(t => !t.IsAbstract && IsSingleton(t))
			.OrderBy(t => t == typeof(MainGlobal) ? 0 : t == typeof(XMLParser) ? 1 : 2).ThenBy(t => t.Name, StringComparer.Ordinal);
	}

	static bool IsSingleton(Type t)
	{
		for (Type b = t.BaseType; b != null; b = b.BaseType)
			if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(Singleton<>)) return true;
		return false;
	}
}
