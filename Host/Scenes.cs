using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// What the game's scenes hold: the objects that its code finds by name, the managers, and the
/// scripts whose fields the code reads. Everything else a field points to is made by SceneLoader.
/// </summary>
public static partial class Scenes
{
	/// <summary>The scene Application.LoadLevel* asked for, built at the end of that frame.</summary>
	public static void OnLevel(string name, bool additive)
	{
		if (name == "MainMenu") MainMenu();
		else if (name == "WorldMap") World();
		else if (name.StartsWith("cityScreen_")) City();
		else if (Singleton<WorldCombatManager>.Me != null && Singleton<WorldCombatManager>.Me.battleMaps.Any(m => m.name == name)) Battle();
		else if (WorldCombatManager.attacker != null) Battle();
		else Console.Error.WriteLine("host: the scene '" + name + "' is not built by the host");
	}

	/// <summary>The menu scene: the managers (they stay for the whole run), the audio listener and the menu's GUI.</summary>
	public static void MainMenu()
	{
		SceneLoader s = new SceneLoader();
		s.none.Add(typeof(WorldFeature));
		s.none.Add(typeof(UnitAnimationControler));

		// The audio listener stays for the whole run, as the managers do (a battle of the arena switches it off).
		s.Root("MAudioListener", typeof(AudioListener)).tag = "Singleton";

		// The managers: one object each; their Awake keeps them across scenes (a second copy, from
		// loading the menu again, calls ReInit and goes).
		GameObject singletons = s.Root("Singletons");
		singletons.tag = "Singleton";
		foreach (Type t in SingletonTypes()) s.Child(singletons, t.Name, t);
		// The lords' portraits, as IconsManager looks them up ("<icon id>_big"): a blank one per ready-made lord (icon ids 0-3, their ids in Constants.xml).
		singletons.GetComponentInChildren<IconsManager>(true).baseSorcerersPortraits = Enumerable.Range(0, 4).Select(id => new Texture2D(32, 32) { name = id + "_big" }).ToArray();
		// What the cities copy onto the map: prefabs, not objects of the scene.
		foreach (string f in new[] { "rangeRegular", "rangeExtended", "fCaptureRange", "cityHUDObject" }) s.prefab.Add("WorldFeaturesManager." + f);
		s.extras["WorldFeaturesManager.cityHUDObject"] = new[] { typeof(CityHUD), typeof(CityHUDFollowTarget) };
		WorldFeaturesManager features = singletons.GetComponentInChildren<WorldFeaturesManager>(true);
		GameObject city = s.Prefab("City", typeof(WFCity));
		s.unset.Add("WFCity.cityRange");
		s.Child(city, "displayParent");
		s.Child(city, "scriptsParent");
		features.cityFeatureTemplate = city.GetComponent<WFCity>();
		// The nodes and the gateways, one of each per plane: Prime, Fire, Water, Paradise, Shadow, Earth, Air.
		PlaneType[] featurePlanes = { PlaneType.PRIME, PlaneType.FIRE, PlaneType.WATER, PlaneType.PARADISE, PlaneType.SHADOW, PlaneType.EARTH, PlaneType.AIR };
		features.nodeTemplates = featurePlanes.Select(t => Node(s, t)).ToArray();
		features.gatewayTemplates = featurePlanes.Select(t => s.Prefab("Gateway" + t, typeof(WFGateway)).GetComponent<WFGateway>()).ToArray();
		WorldMapFeatures(s, features);
		// The cities' models (the High Men's serve every race): by growth, walls and the capital's tower.
		CityLevelsContainer models = s.Prefab("CityModels", typeof(CityLevelsContainer)).GetComponent<CityLevelsContainer>();
		models.race = FactionRace.HIGH_MEN;
		foreach (string f in new[] { "level1", "level2", "level3", "palisade", "wall", "tower" }) s.prefab.Add("CityLevelsContainer." + f);
		features.cityObjects.Add(models);
		// What the cities show of their buildings: a model per race, built and under construction.
		FactionRace[] races = (FactionRace[])Enum.GetValues(typeof(FactionRace));
		features.defaultBuildingSpawn = races.Select(r => s.Prefab("Building" + r)).ToArray();
		features.underConstructionSpawn = races.Select(r => s.Prefab("Construction" + r)).ToArray();
		// The units' models, one per spawn id (indexed by it, named "<id>_"): a world and a battle variant.
		WorldArmyManager armies = singletons.GetComponentInChildren<WorldArmyManager>(true);
		armies.spawns = Enumerable.Range(0, UnitSpawns).Select(i => UnitModel(s, i)).ToArray();
		WorldMapArmies(s, armies);
		MagicVisuals(s, singletons.GetComponentInChildren<SpellManager>(true));
		// The armies' flags: a material per race, and one (the 14th) for the neutrals.
		s.extras["WorldArmyManager.flagPrefab"] = new[] { typeof(MeshRenderer) };
		s.extras["WorldArmyManager.unitSpawnTemplate"] = new[] { typeof(WorldArmy) };
		armies.flagsMaterials = Enumerable.Range(0, 14).Select(i => new Material(Shader.Find("Standard"))).ToArray();
		WorldCombatManager combat = singletons.GetComponentInChildren<WorldCombatManager>(true);
		// One battle map that serves every kind of tile on every plane.
		combat.battleMaps = new BattleMapInfo[]
		{
			new BattleMapInfo { name = "Battle", tileTypes = (WorldTileType[])Enum.GetValues(typeof(WorldTileType)), planesTypes = (PlaneType[])Enum.GetValues(typeof(PlaneType)) }
		};
		BattleManagers(s, combat);

		GameObject root = s.Root("MainGUI", typeof(UIRoot));
		MainGUI gui = s.Get<MainGUI>(root);
		GameObject menuCamera = GuiCamera(s, root);
		Tooltip(s, root);
		Tutorials(s, menuCamera);
		SimpleWindows(s, menuCamera, singletons.GetComponentInChildren<SimpleWindowsSpawner>(true));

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
		PBEM(s, root, gui);
		Options(s, root, gui);
		MenuSaves(s, root, gui);
		TutorialHints(s, singletons.GetComponentInChildren<TutorialManager>(true));
		NewGame(s, root, gui);
		Arena(s, root, gui);
		// The button of a menu's last good click is the game's to set.
		s.unset.Add("MainGUITopMenuPanel.lastGoodClickButton");
		FollowTargets(s);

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

		GameObject planes = s.Child(root, "planesChooser", typeof(PlanesChooserPanel));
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
			PlaneLists(s, button);
			gui.planesChooser.planeButtons.Add(button);
		}
		GameObject lords = s.Child(root, "lordsChooserPanel", typeof(LordsChooserPanel));
		gui.lordsChooserPanel = lords.GetComponent<LordsChooserPanel>();
		s.StartOff(lords);

		MainGUITopMenuButton planesTab = Tab(s, panel, "HotSeatPlanesTab", typeof(MainGUITopMenuButton), gui.planesChooser);
		MainGUITopMenuButton lordsTab = Tab(s, panel, "HotSeatLordsTab", typeof(MainGUITopMenuButton), gui.lordsChooserPanel);
		MainGUITopMenuButton done = Tab(s, panel, "HotSeatDone", typeof(HotSeatDoneButton), gui.lordsChooserPanel);
		s.Child(done.gameObject, "Label", typeof(UILabel));
		panel.buttons = new[] { planesTab, lordsTab, done };
		panel.panels = new MainGUIGenericPanel[] { gui.planesChooser, gui.lordsChooserPanel };

		// The picker's swatches belong to no slot: the slot's own swatch takes their colour.
		s.unset.Add("LordsChooserColorChoose.slot");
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
			// The slot's swatch opens the picker; the picker's swatches hold the lords' colours.
			LordsChooserColorChoose own = s.Child(slot.enabledContent, "LordsSlot" + i + "Swatch", typeof(LordsChooserColorChoose), typeof(BoxCollider)).GetComponent<LordsChooserColorChoose>();
			own.slot = slot;
			own.picker = slot.picker;
			slot.picker.choose = own;
			for (int k = 0; k < LordColors.Length; k++)
			{
				LordsChooserColorChoose swatch = s.Child(slot.picker.gameObject, "LordsSlot" + i + "Color" + (k + 1), typeof(LordsChooserColorChoose), typeof(BoxCollider)).GetComponent<LordsChooserColorChoose>();
				swatch.fromPicker = true;
				swatch.colorValue = LordColors[k];
				swatch.picker = slot.picker;
			}
			s.StartOff(slot.picker.gameObject);
			SlotParts(s, slot, i);
			gui.lordsChooserPanel.slots.Add(slot);
		}
	}

	/// <summary>A node of a plane, with its siphon (switched off until a hero builds it).</summary>
	static WFNode Node(SceneLoader s, PlaneType type)
	{
		WFNode node = s.Prefab("Node" + type, typeof(WFNode)).GetComponent<WFNode>();
		node.nodeType = type;
		GameObject siphon = s.Child(node.gameObject, "siphon", typeof(Siphon));
		node.siphon = siphon.GetComponent<Siphon>();
		node.siphon.node = node;
		s.StartOff(siphon);
		return node;
	}

	/// <summary>Spawn ids of the units' models (the units' data names ids below this).</summary>
	const int UnitSpawns = 512;

	static GameObject UnitModel(SceneLoader s, int id)
	{
		GameObject unit = s.Prefab(id + "_Unit", typeof(UnitSpawnInfo), typeof(UnitSpeedInfo), typeof(UnitSounds));
		UnitSpawnInfo info = unit.GetComponent<UnitSpawnInfo>();
		info.spawns = new[] { UnitVariant(s, unit, "W_Model"), UnitVariant(s, unit, "B_Model") };
		info.worldScale = new[] { Vector3.one, Vector3.one };
		info.battleScale = new[] { Vector3.one, Vector3.one };
		// How fast its squad walks and flies over the battle's field (tiles a second, roughly).
		UnitSpeedInfo speed = unit.GetComponent<UnitSpeedInfo>();
		speed.moveTranslateSpeed = speed.flyTranslateSpeed = 2f;
		return unit;
	}

	/// <summary>A model of a unit, with its animations (none ship) listed as the editor lists them.</summary>
	static GameObject UnitVariant(SceneLoader s, GameObject unit, string name)
	{
		GameObject variant = s.Child(unit, name, typeof(Animation), typeof(UnitAnimationControler), typeof(UnitRenderers));
		variant.GetComponent<UnitAnimationControler>().BuildAnimations();
		return variant;
	}

	/// <summary>The colours a lord can take (white and cyan are the neutral factions').</summary>
	static readonly Color32[] LordColors =
	{
		new Color32(200, 30, 30, 255), new Color32(30, 60, 200, 255), new Color32(30, 160, 40, 255), new Color32(220, 200, 30, 255),
		new Color32(150, 40, 170, 255), new Color32(230, 120, 20, 255), new Color32(120, 70, 30, 255), new Color32(60, 60, 60, 255),
	};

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
		// The world's features (cities, ...) and the cities' buildings are made by the game as it plays.
		s.none.Add(typeof(WorldFeature));
		s.none.Add(typeof(Gamelogic.Grids.CellLogic));
		s.none.Add(typeof(WorldPatch));
		FollowTargets(s);
		s.none.Add(typeof(WFCityBuilding));
		// The map's camera: the one root that the end of a battle keeps besides the managers (by its name).
		GameObject camera = s.Root("WCamera", typeof(Camera), typeof(AudioListener), typeof(UICamera));
		camera.tag = "MainCamera";
		camera.layer = LayerMask.NameToLayer("Terrain");
		camera.GetComponent<Camera>().cullingMask = ~(1 << LayerMask.NameToLayer("UI"));
		// The path finder of the A* library, one per scene. It, the managers' roots, the seabed and the
		// second grid are tagged Singleton, the tag that the end of a battle reads: it keeps them (a
		// level load still replaces them).
		s.Root("AstarPath", typeof(AstarPath)).tag = "Singleton";
		// WorldGlobal wakes first: its Awake sets the statics that the others' Awake read; it starts
		// last: its Start builds the world from what the others' Start load (ItemManager's items).
		GameObject global = s.Root("WGlobal", typeof(WorldGlobal));
		global.tag = "Singleton";
		s.startLast.Add(global.GetComponent<WorldGlobal>());
		GameObject generators = s.Root("WGenerators", typeof(WorldMapGenerator), typeof(WorldPathGenerator), typeof(WorldMapCreator), typeof(WorldMapControl), typeof(DiamondSquareNoise));
		GameObject other = s.Root("WOther", typeof(CSVParser), typeof(WorldTurnManager), typeof(WorldAI), typeof(ShoreCreator), typeof(WorldRandomEventManager),
			typeof(ItemManager), typeof(CityNameManager), typeof(HeroesManager), typeof(SpellcastingAI), typeof(StrategicViewGlobal), typeof(AmbientController));
		other.tag = "Singleton";
		StrategicView(s, other.GetComponent<StrategicViewGlobal>());
		// The scene's switch of the random events: HOST_EVENTS=off turns them off (the tests of the
		// other jobs, whose turns an event's panel would hold up by chance).
		other.GetComponent<WorldRandomEventManager>().eventsEnabled = Environment.GetEnvironmentVariable("HOST_EVENTS") != "off";
		GameObject input = s.Root("WInput", typeof(WorldMouseInput), typeof(WorldKeyboardInput));
		// The cursors, in the order WorldMouseInput.SetCursor indexes them.
		WorldMouseInput mouse = input.GetComponent<WorldMouseInput>();
		mouse.cursors = Enumerable.Range(0, 9).Select(i => new Texture2D(32, 32)).ToArray();
		mouse.hotSpots = new Vector2[9];
		// How each plane is made (indexed by PlaneType): one object per plane type.
		WorldMapGenerator mapGenerator = generators.GetComponent<WorldMapGenerator>();
		mapGenerator.creationInfos = ((PlaneType[])Enum.GetValues(typeof(PlaneType)))
			.Select(t => { PlaneCreationInfo info = s.Child(generators, t.ToString(), typeof(PlaneCreationInfo)).GetComponent<PlaneCreationInfo>(); info.planeType = t; info.fowMaterial = new[] { new Material(Shader.Find("Standard")) }; return info; })
			.OrderBy(info => (int)info.planeType).ToArray();
		// The map is drawn by a few patches of 8x8 tiles that move with the camera.
		WorldMapCreator mapCreator = generators.GetComponent<WorldMapCreator>();
		mapCreator.patchSizeX = mapCreator.patchSizeY = 8;
		mapCreator.patchGOCountX = 4;
		mapCreator.patchGOCountY = 3;
		mapCreator.patchGOTemplate = Patch(s);
		// The meshes that the ground and the coasts are made of: a tile of 5x5 vertices, and quads.
		mapCreator.plainMesh = Grid(5);
		mapCreator.plainMesh1x1 = Grid(2);
		mapCreator.cloudMesh = Grid(2);
		mapCreator.coastSingleLineMeshes = new[] { Grid(2) };
		mapCreator.coastInsideSingleCornerMeshes = new[] { Grid(2) };
		mapCreator.coastInsideDoubleCornerMeshes = new[] { Grid(2) };
		mapCreator.coastOutsideCornerMeshes = new[] { Grid(2) };

		WorldMapControl mapControl = generators.GetComponent<WorldMapControl>();
		mapControl.camera = camera.GetComponent<Camera>();
		// The map's scrolling (keys, glides to a tile, drags), in tiles a second, and its camera: at an
		// angle (ISO, as it starts) or looking down (TD), placed so that the tile under the view's
		// centre (the ray through 0.45, 0.45 that ends a glide) is the tile it centres.
		mapControl.scrollSpeed = mapControl.smoothScrollSpeed = mapControl.dragScrollSpeed = 10f;
		mapControl.scrollAcc = mapControl.smoothScrollAcc = mapControl.dragScrollAcc = 20f;
		mapControl.scrollSlowing = mapControl.smoothScrollSlowing = mapControl.dragScrollSlowing = 15f;
		mapControl.cameraRotISO = new Vector3(50f, 45f, 0f);
		mapControl.cameraISOOffset = new Vector3(5f, 8f, 3.5f);
		mapControl.cameraRotTD = new Vector3(90f, 0f, 0f);
		mapControl.cameraTDOffset = new Vector3(9f, 8f, 8.5f);
		camera.transform.rotation = Quaternion.Euler(mapControl.cameraRotISO);
		// The mouse rests in the middle of the screen (at its edges the map scrolls).
		Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);

		GameObject guiGO = s.Root("WGUI", typeof(UIRoot), typeof(WorldGUI));
		WorldGUI gui = guiGO.GetComponent<WorldGUI>();
		GameObject guiCamera = GuiCamera(s, guiGO);
		guiCamera.tag = "UICamera";
		Tooltip(s, guiGO);
		Tutorials(s, guiCamera);
		SimpleWindows(s, guiCamera, null);
		s.Child(guiGO, "HUD root");
		// What the map's HUD copies per tile: an icon of its resource and a counter of turns.
		foreach (string f in new[] { "emptyHUDContainer", "resourceIcon", "turnIcon" }) s.prefab.Add("WorldGUI." + f);
		s.extras["WorldGUI.resourceIcon"] = new[] { typeof(ResourceUIFollowTarget) };
		s.extras["WorldGUI.turnIcon"] = new[] { typeof(TurnCounterUIFollowTarget) };
		// The main panel (switched on once the world is made) holds the army switcher and a button per plane.
		GameObject main = s.Child(guiGO, "mainPanel", typeof(UIPanel), typeof(WorldGUIMain));
		gui.mainPanel = main.GetComponent<UIPanel>();
		s.StartOff(main);
		gui.unitSwitcherObject = s.Child(main, "unitSwitcherObject", typeof(UnitSwitcher));
		s.extras["UnitSwitcher.previous"] = s.extras["UnitSwitcher.next"] = new[] { typeof(BoxCollider) };
		// The minimap (clipped by its panel) and the nine marks of the camera's view on it.
		WorldGUIMain bar = main.GetComponent<WorldGUIMain>();
		GameObject miniMap = s.Child(s.Child(main, "miniMapPanel", typeof(UIPanel)), "miniMap", typeof(UITexture), typeof(BoxCollider));
		bar.miniMap = miniMap.GetComponent<UITexture>();
		bar.cameraIcon = s.Child(miniMap, "cameraIcon").transform;
		for (int i = 0; i < 9; i++) s.Child(bar.cameraIcon.gameObject, "view" + i, typeof(UISprite));
		GameObject planes = s.Child(main, "planesButtons", typeof(UIGrid));
		gui.planesButtons = ((PlaneType[])Enum.GetValues(typeof(PlaneType)))
			.Select(t => { WorldGUIPlanesButton b = s.Child(planes, "Plane" + t, typeof(WorldGUIPlanesButton), typeof(BoxCollider)).GetComponent<WorldGUIPlanesButton>(); b.type = t; return b; })
			.ToArray();
		// The panel of the selected army: a slot per unit (copies of a prefab) and the leader's slot.
		GameObject armyPanel = s.Child(guiGO, "armyInfoPanel", typeof(UIPanel), typeof(ArmyInfo));
		gui.armyInfoPanel = armyPanel.GetComponent<UIPanel>();
		s.StartOff(armyPanel);
		ArmyInfo armyInfo = armyPanel.GetComponent<ArmyInfo>();
		armyInfo.armyIconPrefab = UnitSlot(s, s.Prefab("armyIconPrefab")).gameObject;
		armyInfo.selectedMainUnit = UnitSlot(s, s.Child(armyPanel, "selectedMainUnit"));
		// The army's orders: a button each, with its action and the frame that marks the one given.
		Func<string, WorldArmyAction, ArmyActionButton> order = (name, action) =>
		{
			ArmyActionButton b = s.Child(armyPanel, name, typeof(ArmyActionButton), typeof(BoxCollider)).GetComponent<ArmyActionButton>();
			b.actionEnum = action;
			b.frame = s.Child(b.gameObject, "frame", typeof(UISprite)).GetComponent<UISprite>();
			return b;
		};
		armyInfo.waitButton = order("waitButton", WorldArmyAction.WAIT);
		armyInfo.skipButton = order("skipButton", WorldArmyAction.SKIP);
		armyInfo.healButton = order("healButton", WorldArmyAction.HEAL);
		armyInfo.fortifyButton = order("fortifyButton", WorldArmyAction.FORTIFY);
		armyInfo.gotoButton = order("gotoButton", WorldArmyAction.GOTO);
		armyInfo.abilityButtons = AbilityButtons(s, armyPanel);
		CitiesList(s, gui, guiGO, main);
		Magic(s, guiGO, gui, main);
		WorldBattles(s, guiGO, gui);
		Roster(s, guiGO, gui);
		// The scripts that WorldGUI's Awake takes from the objects of its panels.
		Dictionary<string, Type> panels = new Dictionary<string, Type>
		{
			{ "featureInfoPanel", typeof(FeatureInfoPanel) }, { "surveyorPanel", typeof(SurveyorPanel) },
			{ "titansAltarPanel", typeof(AltarOfTitansPanel) }, { "folPanel", typeof(FountainOfLifePanel) }, { "chooseTargetLordPanel", typeof(TargetLordPanel) },
		};
		foreach (KeyValuePair<string, Type> p in panels) s.extras["WorldGUI." + p.Key] = new[] { p.Value };
		FeaturePanels(s, guiGO, gui);
		WorldSaves(s, guiGO, gui);
		WorldOptions(s, guiGO, gui);
		WorldPBEM(s, guiGO, gui);
		EndGame(s, guiGO, gui);
		// The windows wait, switched off, until the game opens them.
		foreach (System.Reflection.FieldInfo f in typeof(WorldGUI).GetFields())
			if (!f.IsStatic && (typeof(UIPanel).IsAssignableFrom(f.FieldType) || f.Name == "optionsPanel" || f.Name == "loadGamePanel" || f.Name == "saveGamePanel"
				|| f.Name == "simpleDispelPanel" || f.Name == "reportsPanel" || (f.Name.StartsWith("pbem") && f.Name != "pbemListener")))
				s.off.Add("WorldGUI." + f.Name);

		// Popups inside the windows, shown when the game has something to ask.
		s.off.Add("DiplomacyMainPanel.offers");

		WorldMap(s, guiGO, gui, mapGenerator, mapCreator, other.GetComponent<StrategicViewGlobal>());

		// The roots that the game finds by name.
		foreach (string name in new[] { "WSpotMark", "WEndOfWorldFog", "FinalPathAnimation" }) s.Root(name);
		Heroes(s, guiGO, gui, main, other);
		// The water (switched off on planes of clouds), the clouds, and the seabed.
		GameObject water = s.Child(s.Root("WWater"), "Water4Example (Advanced)", typeof(WaterBase), typeof(SetFakeMVPMatrix), typeof(MeshRenderer));
		mapCreator.waterGO = water.transform;
		mapCreator.cloudsGO = s.Root("WClouds", typeof(MeshRenderer));
		generators.GetComponent<WorldMapControl>().seabedGO = s.Root("WSeabed", typeof(MeshRenderer));
		generators.GetComponent<WorldMapControl>().seabedGO.tag = "Singleton";
		s.Root("WLight", typeof(Light));

		WorldGlobal world = global.GetComponent<WorldGlobal>();
		world.gridGO = s.Root("WGrid");
		world.gridGO2 = s.Root("WGrid2");
		world.gridGO2.tag = "Singleton";
		world.generatorsGO = generators;
		world.otherGO = other;
		world.guiGO = guiGO;
		world.inputGO = input;
		s.Load();
	}

	/// <summary>
	/// The strategic view's pictures (one sprite per table: a table per frame, that is per kind of
	/// tile and the shores of three planes; four of shore edges) and the prefab of its cells.
	/// </summary>
	static void StrategicView(SceneLoader s, StrategicViewGlobal view)
	{
		view.sprites = Enumerable.Range(0, 12).Select(i => new SpriteTable { sprites = new[] { Picture() } }).ToArray();
		view.shoreSprites = Enumerable.Range(0, 4).Select(i => new SpriteTable { sprites = new[] { Picture() } }).ToArray();
		view.expShadow = Picture();
		view.armyIcon = Picture();
		view.destinationIcon = Picture();
		GameObject cell = s.Prefab("Cell", typeof(Gamelogic.Grids.CellLogic), typeof(SpriteRenderer), typeof(CellController));
		view.cellPrefab = cell.GetComponent<Gamelogic.Grids.CellLogic>();
		view.cellPrefab.myRenderer = cell.GetComponent<SpriteRenderer>();
		view.cellPrefab.myRenderer.sprite = Picture();
		view.cellPrefab.myController = cell.GetComponent<CellController>();
	}

	/// <summary>A square of one unit in the x-y plane, of n x n vertices.</summary>
	static Mesh Grid(int n)
	{
		Vector3[] vertices = new Vector3[n * n];
		Vector2[] uv = new Vector2[n * n];
		List<int> triangles = new List<int>();
		for (int j = 0; j < n; j++)
			for (int i = 0; i < n; i++)
			{
				uv[j * n + i] = new Vector2(i / (n - 1f), j / (n - 1f));
				vertices[j * n + i] = new Vector3(uv[j * n + i].x - 0.5f, uv[j * n + i].y - 0.5f, 0f);
				if (i < n - 1 && j < n - 1) triangles.AddRange(new[] { j * n + i, (j + 1) * n + i, j * n + i + 1, j * n + i + 1, (j + 1) * n + i, (j + 1) * n + i + 1 });
			}
		Mesh mesh = new Mesh { name = "Grid" + n, vertices = vertices, uv = uv, colors = Enumerable.Repeat(Color.white, n * n).ToArray(), triangles = triangles.ToArray() };
		mesh.RecalculateBounds();
		return mesh;
	}

	/// <summary>A sprite one unit wide.</summary>
	static Sprite Picture()
	{
		return Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
	}

	/// <summary>The camera of a GUI: it draws the "UI" layer only.</summary>
	static GameObject GuiCamera(SceneLoader s, GameObject root)
	{
		GameObject camera = s.Child(root, "Camera", typeof(Camera), typeof(UICamera));
		camera.layer = LayerMask.NameToLayer("UI");
		camera.GetComponent<Camera>().cullingMask = 1 << camera.layer;
		return camera;
	}

	/// <summary>The UI kit's tooltip of a GUI, the one that UITooltip.ShowText fills: its text is a label.</summary>
	static void Tooltip(SceneLoader s, GameObject root)
	{
		GameObject tooltip = s.Child(root, "tooltip", typeof(UITooltip));
		tooltip.GetComponent<UITooltip>().text = s.Child(tooltip, "text", typeof(UILabel)).GetComponent<UILabel>();
	}

	/// <summary>
	/// The HUD's followers (of a city, a tile's resource, work and turns): the game gives them their
	/// target, and they find the cameras as they start, so the scene leaves these unset.
	/// </summary>
	static void FollowTargets(SceneLoader s)
	{
		foreach (Type t in new[] { typeof(CityHUDFollowTarget), typeof(WorkProgressFollowTarget), typeof(ResourceUIFollowTarget), typeof(TurnCounterUIFollowTarget) })
			foreach (string f in new[] { "target", "gameCamera", "uiCamera" }) s.unset.Add(t.Name + "." + f);
	}

	/// <summary>A unit's slot in the army panel: its icon, frame and bar of hit points (found by name).</summary>
	static ArmyInfoUnit UnitSlot(SceneLoader s, GameObject go)
	{
		ArmyInfoUnit slot = s.Get<ArmyInfoUnit>(go);
		s.Child(go, "icon", typeof(UISprite));
		s.Child(go, "frame", typeof(UISprite));
		s.Child(go, "HpBar", typeof(UISlider));
		return slot;
	}

	/// <summary>Where TutorialManager shows its windows: one anchor per side of the screen.</summary>
	static void Tutorials(SceneLoader s, GameObject camera)
	{
		GameObject panel = s.Child(camera, "TutorialPanel", typeof(UIPanel));
		foreach (UIAnchor.Side side in Enum.GetValues(typeof(UIAnchor.Side))) s.Child(panel, side.ToString(), typeof(UIAnchor));
	}

	/// <summary>
	/// The patch prefab: the ground, coast and foam meshes, and the holder of its tiles (copies of
	/// the tile prefab, which WorldPatch's Awake makes).
	/// </summary>
	static GameObject Patch(SceneLoader s)
	{
		GameObject patch = s.Prefab("Patch", typeof(WorldPatch));
		foreach (string part in new[] { "ground", "coast", "foam" }) s.Child(patch, part, typeof(MeshRenderer), typeof(MeshFilter));
		s.Get<WaveAnimation>(patch.transform.FindChild("foam").gameObject);
		s.Child(patch, "tiles");
		// One layer of fog of war (each plane has a material for it).
		GameObject fow = s.Child(patch, "fow", typeof(MeshRenderer), typeof(MeshFilter));
		WorldPatch script = patch.GetComponent<WorldPatch>();
		script.fowChildRE = new Renderer[] { fow.GetComponent<MeshRenderer>() };
		script.fowChildMF = new[] { fow.GetComponent<MeshFilter>() };
		GameObject tile = s.Prefab("Tile", typeof(WorldTile), typeof(BoxCollider), typeof(WorldTileTooltip));
		WorldTile tileScript = tile.GetComponent<WorldTile>();
		tileScript.tileTooltip = tile.GetComponent<WorldTileTooltip>();
		tileScript.tileTooltip.tile = tileScript;
		patch.GetComponent<WorldPatch>().tileGOTemplate = tile;
		return patch;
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
