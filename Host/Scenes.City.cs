using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The city screen (the scenes "cityScreen_*", one for every race) and, on the world, the list of
/// the player's cities with the taxes.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// The city screen, loaded beside the hidden world: the scenery that CityContentManager picks
	/// from (one of each kind serves every plane and race), the cameras, the GUI and, waking last,
	/// CityGlobal with the city's input.
	/// </summary>
	public static void City()
	{
		SceneLoader s = new SceneLoader();
		// Set by the game as it plays: the buildings on the parcels, the panel and button shown.
		s.none.Add(typeof(WFCityBuilding));
		s.none.Add(typeof(CityGUIShowBuildingPanelButton));

		s.Root("CEnviro");
		s.Root("CExtraBuildings");
		Content(s, s.Root("CLights"), "CLight", typeof(Light));
		Content(s, s.Root("CRenderSettings"), "CRenderSetting", typeof(RenderSettingStorage));
		Content(s, s.Root("CTerrains"), "CTerrainMaterial").terrainMaterial = new Material(Shader.Find("Standard"));
		s.Root("CTerrain", typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
		// The parcels: a prefix of seven letters and the number (ChooseParcels reads it), one for
		// every parcel that the buildings name.
		GameObject parcels = Content(s, s.Root("CParcels"), "CParcelSet").gameObject;
		int count = WorldFeaturesManager.buildings.Values.SelectMany(b => b.Values).Max(b => b.parcelNumber) + 1;
		for (int i = 0; i < count; i++)
		{
			GameObject parcel = s.Child(parcels, "CParcel" + i, typeof(CityPlace), typeof(MeshRenderer), typeof(BoxCollider));
			parcel.tag = "CPlace";
			parcel.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
		}

		GameObject camera = s.Root("CMainCamera", typeof(Camera), typeof(AudioListener), typeof(CityCamera));
		camera.tag = "MainCamera";
		s.Root("ShadowWaterReflectionCMainCamera", typeof(Camera));
		s.Root("ShadowWaterReflectionSceneCamera", typeof(Camera));

		CityScreenGUI(s);

		GameObject global = s.Root("CGlobal", typeof(CityGlobal), typeof(CityMouseInput), typeof(CityKeyboardInput));
		global.GetComponent<CityGlobal>().raceColors = Enum.GetValues(typeof(FactionRace)).Cast<FactionRace>().Select(r => Color.white).ToArray();
		s.Load();
	}

	/// <summary>A piece of scenery under its holder, tagged for every plane and race.</summary>
	static CityContentInfo Content(SceneLoader s, GameObject holder, string name, params Type[] scripts)
	{
		CityContentInfo info = s.Child(holder, name, scripts).AddComponent<CityContentInfo>();
		info.planes = (PlaneType[])Enum.GetValues(typeof(PlaneType));
		info.races = (FactionRace[])Enum.GetValues(typeof(FactionRace));
		return info;
	}

	/// <summary>
	/// The city's GUI: the main panel (labels, the citizens' buttons, the queue, purchase, back)
	/// and the side panel that shows one list at a time (buildings to build, units, the buildings
	/// there are, the queue).
	/// </summary>
	static void CityScreenGUI(SceneLoader s)
	{
		GameObject root = s.Root("CGUI", typeof(UIRoot), typeof(CityGUI));
		CityGUI gui = root.GetComponent<CityGUI>();
		Tutorials(s, GuiCamera(s, root));
		Tooltip(s, root);
		gui.factionAtlases = new[] { s.Child(root, "factionAtlas", typeof(UIAtlas)).GetComponent<UIAtlas>() };
		gui.sharedAtlas = s.Child(root, "sharedAtlas", typeof(UIAtlas)).GetComponent<UIAtlas>();

		GameObject mainGO = s.Child(root, "mainPanel", typeof(UIPanel), typeof(CityGUIMainPanel));
		gui.mainPanel = mainGO.GetComponent<UIPanel>();
		CityGUIMainPanel main = mainGO.GetComponent<CityGUIMainPanel>();
		// The frames of the default job: farmer, worker, sage.
		main.defaultWorkerFrames = Enumerable.Range(0, 3).Select(i => s.Child(mainGO, "defaultWorkerFrame" + i, typeof(UISprite)).GetComponent<UISprite>()).ToArray();
		main.workersPlusButton = MainPanelButton(s, mainGO, "workersPlusButton");
		main.workersMinusButton = MainPanelButton(s, mainGO, "workersMinusButton");
		main.researchersPlusButton = MainPanelButton(s, mainGO, "researchersPlusButton");
		main.researchersMinusButton = MainPanelButton(s, mainGO, "researchersMinusButton");
		main.backButton = MainPanelButton(s, mainGO, "backButton");
		// The icons of the units in the city (a tooltip each), the next and previous cities.
		GameObject units = s.Child(mainGO, "unitsIcons");
		main.unitsIcons = Enumerable.Range(0, 16).Select(i => s.Child(units, "unitsIcon" + i, typeof(UISprite), typeof(UniversalTooltip)).GetComponent<UISprite>()).ToArray();
		main.nextCity = CityButton(s, mainGO, "nextCity", typeof(CityGUINext));
		main.previousCity = CityButton(s, mainGO, "previousCity", typeof(CityGUIPrevious));
		GameObject purchase = s.Child(mainGO, "purchaseButton", typeof(CityGUIPurchaseButton), typeof(UniversalTooltip), typeof(BoxCollider));
		main.purchaseButton = purchase.GetComponent<CityGUIPurchaseButton>();
		main.purchaseButton.okColor = Color.white;
		main.purchaseButton.disabledColor = Color.gray;
		// The queue: a grid in a panel that scrolls, and its rows (the first can't be removed when it is the default work).
		GameObject queue = s.Child(mainGO, "queuePanel", typeof(UIPanel), typeof(UIDraggablePanel));
		main.queueGrid = s.Child(queue, "queueGrid", typeof(UIGrid)).GetComponent<UIGrid>();
		main.queueTemplate = ListEntry(s, "queueTemplate", typeof(CityGUIQueueEntry), typeof(CityGUIRemoveFromQueueButton)).gameObject;
		main.productionSpriteTemplate = s.Prefab("productionSpriteTemplate", typeof(UISprite));

		// The side panel: the lists' scripts sit on moveTransform, which slides in when one is shown.
		GameObject controlGO = s.Child(root, "entriesPanelControl", typeof(CityGUIEntriesPanelControl));
		CityGUIEntriesPanelControl control = controlGO.GetComponent<CityGUIEntriesPanelControl>();
		gui.entriesPanelControl = control;
		GameObject move = s.Child(controlGO, "moveTransform");
		control.moveTransform = move.transform;
		s.StartOff(move);
		// The side switch, and the points the lists slide between: shown (down) and hidden (up), left and right.
		control.switchButton = s.Child(controlGO, "CityGUISwitchSideButton", typeof(CityGUISwitchSideButton), typeof(UISprite), typeof(BoxCollider)).transform;
		control.leftDown = s.Child(controlGO, "leftDown").transform;
		control.leftUp = s.Child(controlGO, "leftUp").transform;
		control.leftUp.localPosition = new Vector3(0f, 1f, 0f);
		control.rightDown = s.Child(controlGO, "rightDown").transform;
		control.rightDown.localPosition = new Vector3(1f, 0f, 0f);
		control.rightUp = s.Child(controlGO, "rightUp").transform;
		control.rightUp.localPosition = new Vector3(1f, 1f, 0f);
		EntriesPanel(s, move, typeof(CityGUIBuildingPanel), "buildingsEntries", typeof(CityGUIBuildingEntry), typeof(CityGUIAddToQueueButton));
		EntriesPanel(s, move, typeof(CityGUIRecruitmentPanel), "unitsEntries", typeof(CityGUIUnitEntry), typeof(CityGUIAddToQueueButton));
		EntriesPanel(s, move, typeof(CityGUICurrentBuildingsPanel), "currentBuildingsEntries", typeof(CityGUICurrentBuildingEntry), typeof(CityGUIRemoveBuildingButton));
		EntriesPanel(s, move, typeof(CityGUIQueuePanel), "queueEntries", typeof(CityGUIQueueEntry), typeof(CityGUIRemoveFromQueueButton));
		s.Child(move, "CityGUICloseEntriesPanel", typeof(CityGUICloseEntriesPanel), typeof(BoxCollider));
		// A button per page, named by its number (CityGUIPageButton reads it), and the arrows.
		GameObject pages = s.Child(controlGO, "pages");
		control.pagesButtons = Enumerable.Range(1, 12).Select(i => s.Child(pages, i.ToString(), typeof(CityGUIPageButton), typeof(UILabel), typeof(BoxCollider)).GetComponent<CityGUIPageButton>()).ToArray();
		control.prevSmallButton = PageArrow(s, pages, "prevSmallButton", true);
		control.nextSmallButton = PageArrow(s, pages, "nextSmallButton", false);
		control.prevBigButton = PageArrow(s, pages, "prevBigButton", true);
		control.nextBigButton = PageArrow(s, pages, "nextBigButton", false);
		s.Get<UIAnchor>(control.nextSmallButton.gameObject);
		// The tabs that show a list: a label (the panel's header takes its text) and a mark while it is shown.
		GameObject tabs = s.Child(controlGO, "openButtonsParent");
		control.openButtonsParent = tabs.transform;
		CityTab(s, tabs, "CityBuildingsTab", typeof(CityGUIBuildingPanel), "cs_Buildings");
		CityTab(s, tabs, "CityRecruitmentTab", typeof(CityGUIRecruitmentPanel), "cs_Recruitment");
		CityTab(s, tabs, "CityCurrentBuildingsTab", typeof(CityGUICurrentBuildingsPanel), "cs_CurrentBuildings");
		CityTab(s, tabs, "CityQueueTab", typeof(CityGUIQueuePanel), "cs_Queue");
	}

	/// <summary>A button of the main panel: CityGUIMainPanel.ButtonClick tells them apart by their UIButton.</summary>
	static UIButton MainPanelButton(SceneLoader s, GameObject panel, string name)
	{
		return s.Child(panel, name, typeof(UIButton), typeof(CityGUIMainPanelButton), typeof(BoxCollider)).GetComponent<UIButton>();
	}

	/// <summary>The next or previous city: a button with its picture.</summary>
	static UIButton CityButton(SceneLoader s, GameObject panel, string name, Type script)
	{
		GameObject go = s.Child(panel, name, typeof(UIButton), script, typeof(BoxCollider));
		s.Child(go, "Background", typeof(UISprite));
		return go.GetComponent<UIButton>();
	}

	static CityGUIPrevNextPageButton PageArrow(SceneLoader s, GameObject parent, string name, bool prev)
	{
		CityGUIPrevNextPageButton arrow = s.Child(parent, name, typeof(CityGUIPrevNextPageButton), typeof(BoxCollider)).GetComponent<CityGUIPrevNextPageButton>();
		arrow.prev = prev;
		return arrow;
	}

	static void CityTab(SceneLoader s, GameObject parent, string name, Type panel, string label)
	{
		GameObject go = s.Child(parent, name, typeof(CityGUIShowBuildingPanelButton), typeof(BoxCollider));
		go.GetComponent<CityGUIShowBuildingPanelButton>().myPanelClassName = panel.Name;
		s.Child(go, "Label", typeof(UILabel)).GetComponent<UILabel>().text = label;
		s.Child(go, "active", typeof(UISprite));
	}

	/// <summary>A list of the side panel, on moveTransform: its grid (the same for the big and the small rows) and its row.</summary>
	static void EntriesPanel(SceneLoader s, GameObject move, Type panelType, string grid, Type entry, Type button)
	{
		CityGUIEntriesPanel panel = (CityGUIEntriesPanel)move.AddComponent(panelType);
		panel.bigEntriesStart = panel.smallEntriesStart = s.Child(move, grid, typeof(UIGrid)).GetComponent<UIGrid>();
		panel.bigEntryTemplate = panel.smallEntryTemplate = ListEntry(s, panelType.Name + "Entry", entry, button).gameObject;
	}

	/// <summary>
	/// A row of a list (a prefab): name, cost and turns (in its "InfoGrid"), what it needs, its
	/// scrap value (beside its caption "Label"), the upkeep icons in a chain, where its picture
	/// goes, and its button.
	/// </summary>
	static CityGUIListEntry ListEntry(SceneLoader s, string name, Type type, Type button)
	{
		GameObject go = s.Prefab(name, type, typeof(CityGUIListEntryTooltip), typeof(BoxCollider));
		CityGUIListEntry entry = (CityGUIListEntry)go.GetComponent(type);
		go.GetComponent<CityGUIListEntryTooltip>().entry = entry;
		entry.nameLabel = s.Child(go, "nameLabel", typeof(UILabel)).GetComponent<UILabel>();
		GameObject info = s.Child(go, "InfoGrid");
		entry.costLabel = s.Child(info, "costLabel", typeof(UILabel)).GetComponent<UILabel>();
		entry.turnsLabel = s.Child(info, "turnsLabel", typeof(UILabel)).GetComponent<UILabel>();
		entry.prerqLabel = s.Child(info, "prerqLabel", typeof(UILabel)).GetComponent<UILabel>();
		GameObject scrap = s.Child(info, "scrap");
		s.Child(scrap, "Label", typeof(UILabel));
		entry.scrapValueLabel = s.Child(scrap, "scrapValueLabel", typeof(UILabel)).GetComponent<UILabel>();
		GameObject upkeep = s.Child(go, "Upkeep");
		entry.chainStart = s.Child(upkeep, "chainStart", typeof(UISprite)).GetComponent<UISprite>();
		GameObject gold = entry.goldUpkeep = s.Child(upkeep, "goldUpkeep");
		GameObject food = entry.foodUpkeep = s.Child(upkeep, "foodUpkeep");
		GameObject mana = entry.manaUpkeep = s.Child(upkeep, "manaUpkeep");
		GameObject ne = entry.neUpkeep = s.Child(upkeep, "neUpkeep");
		entry.goldUpkeepLabel = s.Child(gold, "goldUpkeepLabel", typeof(UILabel), typeof(UIAnchor)).GetComponent<UILabel>();
		entry.foodUpkeepLabel = s.Child(food, "foodUpkeepLabel", typeof(UILabel), typeof(UIAnchor)).GetComponent<UILabel>();
		entry.manaUpkeepLabel = s.Child(mana, "manaUpkeepLabel", typeof(UILabel), typeof(UIAnchor)).GetComponent<UILabel>();
		entry.neUpkeepLabel = s.Child(ne, "neUpkeepLabel", typeof(UILabel), typeof(UIAnchor)).GetComponent<UILabel>();
		entry.goldEnd = s.Child(gold, "goldEnd", typeof(UISprite)).GetComponent<UISprite>();
		entry.foodEnd = s.Child(food, "foodEnd", typeof(UISprite)).GetComponent<UISprite>();
		entry.manaEnd = s.Child(mana, "manaEnd", typeof(UISprite)).GetComponent<UISprite>();
		entry.neEnd = s.Child(ne, "neEnd", typeof(UISprite)).GetComponent<UISprite>();
		entry.spawnPoint = s.Child(go, "spawnPoint").transform;
		entry.button = (CityGUIListButton)s.Child(go, "button", button, typeof(BoxCollider)).GetComponent(button);
		entry.button.entry = entry;
		return entry;
	}

	/// <summary>
	/// On the world: the cities button (F2 clicks it) on the main bar, and the list of the
	/// player's cities, switched off until shown: a row per city (a prefab), the close button and
	/// the taxes slider (its 11 steps are the tax rates 0 to 10).
	/// </summary>
	static void CitiesList(SceneLoader s, WorldGUI gui, GameObject guiGO, GameObject bar)
	{
		gui.citiesButton = s.Child(bar, "citiesButton", typeof(WorldGUICitiesButton), typeof(BoxCollider)).GetComponent<WorldGUICitiesButton>();
		GameObject panelGO = s.Child(guiGO, "citiesListPanel", typeof(UIPanel), typeof(CLCityListPanel));
		gui.citiesListPanel = panelGO.GetComponent<UIPanel>();
		s.StartOff(panelGO);
		CLCityListPanel panel = panelGO.GetComponent<CLCityListPanel>();
		panel.grid = s.Child(panelGO, "grid", typeof(UIGrid)).GetComponent<UIGrid>();
		panel.gridBeginning = panel.grid.transform;
		panel.entryTemplate = CityEntry(s);
		s.Child(panelGO, "CLClosePanel", typeof(CLClosePanel), typeof(BoxCollider));
		GameObject taxes = s.Child(panelGO, "CLTaxesSlider", typeof(UISlider), typeof(CLTaxesSlider), typeof(BoxCollider));
		taxes.GetComponent<UISlider>().numberOfSteps = 11;
		CLTaxesSlider slider = taxes.GetComponent<CLTaxesSlider>();
		slider.goldV = s.Child(taxes, "goldV", typeof(UILabel)).GetComponent<UILabel>();
		slider.unrestV = s.Child(taxes, "unrestV", typeof(UILabel)).GetComponent<UILabel>();
	}

	/// <summary>A row of the cities list: its labels and pictures, its buttons (locate, enter, the default job, the citizens' + and -).</summary>
	static GameObject CityEntry(SceneLoader s)
	{
		GameObject go = s.Prefab("entryTemplate", typeof(CLCityEntry));
		CLCityEntry entry = go.GetComponent<CLCityEntry>();
		foreach (System.Reflection.FieldInfo f in typeof(CLCityEntry).GetFields())
			if (f.FieldType == typeof(UILabel) || f.FieldType == typeof(UISprite))
				f.SetValue(entry, s.Child(go, f.Name, f.FieldType).GetComponent(f.FieldType));
		entry.unrestObject = s.Child(go, "unrestObject");
		entry.unrestFill.transform.parent = entry.unrestObject.transform;
		entry.lButton = s.Child(go, "lButton", typeof(CLLocateButton), typeof(BoxCollider)).GetComponent<CLLocateButton>();
		entry.eButton = s.Child(go, "eButton", typeof(CLEnterCityButton), typeof(BoxCollider)).GetComponent<CLEnterCityButton>();
		entry.farmerButton = DefaultWorkerButton(s, go, "farmerButton", 0, entry.defaultFarmer, entry.defaultWorker, entry.defaultSage);
		entry.workerButton = DefaultWorkerButton(s, go, "workerButton", 1, entry.defaultWorker, entry.defaultFarmer, entry.defaultSage);
		entry.sageButton = DefaultWorkerButton(s, go, "sageButton", 2, entry.defaultSage, entry.defaultFarmer, entry.defaultWorker);
		foreach (WorkerEnum type in Enum.GetValues(typeof(WorkerEnum)))
		{
			CLWorkerButton button = s.Child(go, type.ToString(), typeof(CLWorkerButton), typeof(BoxCollider)).GetComponent<CLWorkerButton>();
			button.type = type;
			button.entry = entry;
		}
		return go;
	}

	static CityDefaultWorkerButton DefaultWorkerButton(SceneLoader s, GameObject entry, string name, int mode, UISprite mine, UISprite other1, UISprite other2)
	{
		CityDefaultWorkerButton button = s.Child(entry, name, typeof(CityDefaultWorkerButton), typeof(BoxCollider)).GetComponent<CityDefaultWorkerButton>();
		button.mode = mode;
		button.myFrame = mine;
		button.otherFrame1 = other1;
		button.otherFrame2 = other2;
		return button;
	}
}
