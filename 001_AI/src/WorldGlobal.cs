/*
 * Sets up the world-map scene and keeps its shared state in static fields. Awake caches the
 * scene's manager components into statics and builds the map patch objects. Start then either
 * generates a new game (CreateNewGame, which runs CreateLords and CreatePlanes) or loads a save.
 * Both paths then build the strategic map, collect root objects for hiding, and set masteries and
 * resources for each lord. HideWorldMap and ShowWorldMap switch the map off and back on around
 * other views, saving and restoring render settings. CloseWorldMap nulls the statics and loads the
 * main menu, so Awake has to run again before they can be used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Being a MonoBehaviour lets this class run coroutines; WorldGlobal.me exposes the live instance
/// to the static methods, which call StopAllCoroutines on it when closing.
/// </summary>
public class WorldGlobal : MonoBehaviour
{
	public static GameType GameType
	{
		get
		{
			// With no game parameters, for example when a save is loaded without going through the
			// new-game setup, the type falls back to SINGLE.
			if (MainGlobal.gameParams != null)
			{
				return MainGlobal.gameParams.gameType;
			}
			return global::GameType.SINGLE;
		}
	}

	public virtual void Awake()
	{
		// The array is rebuilt with one zeroed int per GlobalFlagsEnum value, so each time the
		// scene loads it starts with every flag at 0.
		WorldGlobal.flags = new int[Enum.GetValues(typeof(GlobalFlagsEnum)).Length];
		// Every component lookup below reads the four inspector-assigned GameObjects, so those
		// fields must be set in the scene before Awake runs.
		WorldGlobal.csvParser = this.otherGO.GetComponent<CSVParser>();
		WorldGlobal.mapGenerator = this.generatorsGO.GetComponent<WorldMapGenerator>();
		WorldGlobal.pathGenerator = this.generatorsGO.GetComponent<WorldPathGenerator>();
		WorldGlobal.mapCreator = this.generatorsGO.GetComponent<WorldMapCreator>();
		WorldGlobal.mapControl = this.generatorsGO.GetComponent<WorldMapControl>();
		WorldGlobal.gui = this.guiGO.GetComponent<WorldGUI>();
		WorldGlobal.dSN = this.generatorsGO.GetComponent<DiamondSquareNoise>();
		WorldGlobal.turnMenager = this.otherGO.GetComponent<WorldTurnManager>();
		WorldGlobal.ai = this.otherGO.GetComponent<WorldAI>();
		WorldGlobal.shoreCreator = this.otherGO.GetComponent<ShoreCreator>();
		WorldGlobal.eventManager = this.otherGO.GetComponent<WorldRandomEventManager>();
		WorldGlobal.itemManager = this.otherGO.GetComponent<ItemManager>();
		WorldGlobal.cityNameManager = this.otherGO.GetComponent<CityNameManager>();
		WorldGlobal.heroesManager = this.otherGO.GetComponent<HeroesManager>();
		WorldGlobal.spellAI = this.otherGO.GetComponent<SpellcastingAI>();
		WorldGlobal.mouseInput = this.inputGO.GetComponent<WorldMouseInput>();
		WorldGlobal.keyboardInput = this.inputGO.GetComponent<WorldKeyboardInput>();
		WorldGlobal.isHidden = false;
		WorldGlobal.me = this;
		WorldGlobal.worldObjectsToDeactivate = new List<GameObject>();
		WorldGlobal.patchesToDeactivate = new List<GameObject>();
		WorldGlobal.patchesToActivate = new List<GameObject>();
		// The map generator is initialised before the patch GameObjects are created.
		WorldGlobal.mapGenerator.Init();
		WorldGlobal.mapCreator.CreatePatchesGOs();
		Camera.main.transparencySortMode = TransparencySortMode.Orthographic;
		BattleGlobal.isCustomBattle = false;
	}

	public IEnumerator CreateNewGame(NewGameParams p)
	{
		this.CreateLords(p);
		// CreatePlanes runs as a nested coroutine, and the loop below waits for all of it to
		// finish, cities included, before it reads each lord's cities.
		yield return base.StartCoroutine(this.CreatePlanes(p));
		foreach (WorldSorcererLord lord in WorldTurnManager.Sorcerers)
		{
			lord.CheckOmniForLoad();
			// The total is the sum of GetCityCost over the lord's cities; a lord with no cities
			// gets 0.
			lord.citiesCost = (from c in lord.cities
			select AIDiplomacyRequestMaker.GetCityCost(null, c)).Sum();
			if (lord.isControledByPlayer)
			{
				// Only lords controlled by a player get their city resources managed here.
				WorldGlobal.ai.resourcesCommander.ManageCitiesResources(lord, false);
			}
		}
		Resources.UnloadUnusedAssets();
		WorldGlobal.ai.AfraidNotSlidersUpdate();
		// This depends on CreateLords having set currentPlayerFaction and on city generation
		// having given that lord at least one city.
		WorldGlobal.mapControl.CenterAt(WorldGlobal.currentPlayerFaction.cities[0].tile, true);
		yield return base.StartCoroutine(Singleton<WorldFeaturesManager>.Me.SpawnCitiesGO());
		// The generators were driven by each plane's seed; reseeding from the clock makes later
		// play independent of it. The cast keeps the low 32 bits of the tick count.
		UnityEngine.Random.seed = (int)DateTime.Now.Ticks;
		NGUITools.SetActive(WorldGlobal.gui.mainPanel.gameObject, true);
		using (List<WorldSorcererLord>.Enumerator enumerator2 = WorldTurnManager.Sorcerers.GetEnumerator())
		{
			while (enumerator2.MoveNext())
			{
				WorldSorcererLord slord = enumerator2.Current;
				if (slord.disciplines.Contains(DisciplineEnum.Mentor))
				{
					WorldUnitTemplate template = WorldGlobal.heroesManager.GetRandomHero(UnitType.HERO, 0, -1, -1);
					// groupID++ passes the current id and then increments the counter; if
					// CreateUnit returns null, the decrement restores it. For example, if groupID
					// is 7, the hero is given 7 and the counter becomes 8, and on failure it goes
					// back to 7.
					if (template != null && Singleton<WorldArmyManager>.Me.CreateUnit(template.id, slord.capital.tile, slord, false, WorldAI.groupID++, AIArmyType.FIELD, true) == null)
					{
						WorldAI.groupID--;
					}
				}
			}
		}
		// The main-menu GUI and its audio listener are destroyed only after the world is ready,
		// because CreatePlanes writes progress text to MainGUI while it runs.
		if (MainGUI.me != null)
		{
			UnityEngine.Object.Destroy(MainGUI.me.gameObject);
			UnityEngine.Object.Destroy(GameObject.Find("MAudioListener"));
		}
		WorldGlobal.isInitialized = true;
		WorldGUI.me.Init();
		yield break;
	}

	public void CreateLords(NewGameParams p)
	{
		// Only the first slot controlled by a player becomes currentPlayerFaction; later slots
		// controlled by players are still created but don't replace it.
		bool playerLord = true;
		foreach (NewSorcererLordParams item in p.players)
		{
			// Free slots and slots without a template create no lord.
			if (!item.freeSlot && item.template != null)
			{
				WorldSorcererLord worldSorcererLord = WorldGlobal.turnMenager.CreateSorcererLord(item.color, item.race, item.template, item.controledByPlayer);
				worldSorcererLord.pbemPlayerId = item.pbemId;
				if (item.startSpells != null)
				{
					foreach (int j in item.startSpells)
					{
						worldSorcererLord.ReceiveSpell(j);
					}
				}
				if (item.controledByPlayer && playerLord)
				{
					WorldGlobal.currentPlayerFaction = worldSorcererLord;
					playerLord = false;
				}
			}
		}
		// Counted before the two neutral factions below are created.
		WorldGlobal.initLordsCount = WorldTurnManager.Sorcerers.Count<WorldSorcererLord>();
		WorldGlobal.roamingsFaction = WorldGlobal.turnMenager.CreateNeutralFaction(Color.white, FactionRace.ANIMALS);
		WorldGlobal.guardiansFaction = WorldGlobal.turnMenager.CreateNeutralFaction(Color.cyan, FactionRace.DRACONIANS);
		foreach (WorldSorcererLord worldSorcererLord2 in WorldTurnManager.Sorcerers)
		{
			WorldGUI.magicPanelManager.Init(worldSorcererLord2);
			if (worldSorcererLord2.isControledByPlayer)
			{
				// Lords controlled by players get empty stats with no base sliders; AI lords get
				// the stats preset named by their template's AIID.
				worldSorcererLord2.AIStats = new AIFactionStats();
				worldSorcererLord2.AIStats.SetBaseSliders(new List<AIBaseSlider>());
			}
			else
			{
				worldSorcererLord2.AIStats = AIConstants.GetAIStats(worldSorcererLord2.template.AIID);
			}
		}
		// This is a separate pass so that every lord already has AIStats; the pair loop below
		// indexes each lord's diplomacyStats by every other lord.
		foreach (WorldSorcererLord worldSorcererLord3 in WorldTurnManager.Sorcerers)
		{
			worldSorcererLord3.AIStats.SetDiplomacySliders(worldSorcererLord3);
		}
		// The loop visits ordered pairs, so each pair of lords is seen twice. The UNHALLOWED block
		// writes both directions on each visit, so it also runs twice.
		foreach (WorldSorcererLord worldSorcererLord4 in WorldTurnManager.Sorcerers)
		{
			foreach (WorldSorcererLord worldSorcererLord5 in WorldTurnManager.Sorcerers)
			{
				if (worldSorcererLord4 != worldSorcererLord5)
				{
					// If either lord of the pair is UNHALLOWED, both sides are locked into
					// ETERNAL_WAR with hate-like at -100 and its progression at 0.
					if (worldSorcererLord4.race == FactionRace.UNHALLOWED || worldSorcererLord5.race == FactionRace.UNHALLOWED)
					{
						worldSorcererLord4.AIStats.diplomacyStats[worldSorcererLord5].currentState = AIRelationsState.ETERNAL_WAR;
						worldSorcererLord4.AIStats.diplomacyStats[worldSorcererLord5].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].Value = -100f;
						worldSorcererLord4.AIStats.diplomacyStats[worldSorcererLord5].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].progression = 0f;
						worldSorcererLord5.AIStats.diplomacyStats[worldSorcererLord4].currentState = AIRelationsState.ETERNAL_WAR;
						worldSorcererLord5.AIStats.diplomacyStats[worldSorcererLord4].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].Value = -100f;
						worldSorcererLord5.AIStats.diplomacyStats[worldSorcererLord4].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].progression = 0f;
					}
					// An AI lord's hate-like toward a player lord is raised by HLPlayerMod. If
					// that pair is also UNHALLOWED, the result depends on list order: when the AI
					// lord comes first, the later reversed visit resets its value to -100 and the
					// added value is lost.
					if (!worldSorcererLord4.isControledByPlayer && worldSorcererLord5.isControledByPlayer)
					{
						worldSorcererLord4.AIStats.diplomacyStats[worldSorcererLord5].DiplomacySliders[AIDiplomacySliderType.HATE_LIKE].Value += AIConstants.CheatConsts.HLPlayerMod;
					}
				}
			}
		}
		// Turns start with the player's faction.
		WorldTurnManager.currentFaction = WorldGlobal.currentPlayerFaction;
	}

	public IEnumerator CreatePlanes(NewGameParams ngp)
	{
		int num = 0;
		// Each plane's terrain is generated and the coroutine then yields, so at most one plane is
		// generated per frame and the loading label can update between planes.
		foreach (NewPlaneParams p in ngp.planes)
		{
			if (MainGUI.me != null)
			{
				MainGUI.me.progressLabel.text = string.Format(Localization.instance.Get("loaderGeneratePlane"), Localization.Localize(p.type.ToString()));
			}
			WorldGlobal.mapGenerator.GeneratePlane(p.width, p.height, p.genType, p.type, p.wrapMode, p.seed, 4, p.landC, true);
			num++;
			yield return null;
		}
		Stopwatch sw = Stopwatch.StartNew();
		if (MainGUI.me != null)
		{
			MainGUI.me.progressLabel.text = Localization.instance.Get("loaderGenerateCities");
		}
		// Cities and neutral cities are placed only after every plane's terrain exists.
		Singleton<WorldFeaturesManager>.Me.GenerateCities();
		Singleton<WorldFeaturesManager>.Me.GenerateNeutralCities();
		yield return null;
		UnityEngine.Debug.Log("Cities Generation Time: " + sw.Elapsed.TotalMilliseconds + " ms");
		// Reset stops the stopwatch as well as zeroing it, so the minimap texture setup below is
		// not inside any logged span.
		sw.Reset();
		WorldGlobal.mapCreator.InitMiniMapExploredTextures(true);
		sw.Start();
		yield return base.StartCoroutine(Singleton<WorldFeaturesManager>.Me.GenerateFeatures());
		// The planes graph is built after feature generation.
		WorldUniverse.CreatePlanesGraph();
		sw.Reset();
		sw.Start();
		num = 0;
		foreach (WorldPlaneData plane in WorldUniverse.planes)
		{
			// Details are generated only for planes whose generator asks for them, but every plane
			// gets its tile heights and then its ground vertex heights, in that order.
			if (plane.generatorInfo.generateDetails)
			{
				if (MainGUI.me != null)
				{
					MainGUI.me.progressLabel.text = string.Format(Localization.instance.Get("loaderGenerateDetails"), Localization.Localize(plane.type.ToString()));
				}
				WorldGlobal.mapGenerator.GenerateDetails(plane);
			}
			WorldGlobal.mapGenerator.SetTilesHeight(plane);
			plane.SetGroundVerticesHeight();
			num++;
			yield return null;
		}
		UnityEngine.Debug.Log("Map Details Generation Time: " + sw.Elapsed.TotalMilliseconds + " ms");
		sw.Reset();
		sw.Start();
		num = 0;
		foreach (WorldPlaneData wppd in WorldUniverse.planes)
		{
			if (MainGUI.me != null)
			{
				MainGUI.me.progressLabel.text = string.Format(Localization.instance.Get("loaderCreatePlane"), Localization.Localize(wppd.type.ToString()));
			}
			// Each plane's objects are built in a nested coroutine, one plane after another.
			yield return base.StartCoroutine(WorldGlobal.mapCreator.CreatePlane(wppd));
			num++;
			yield return null;
		}
		yield return null;
		UnityEngine.Debug.Log("Plane Creation Time: " + sw.Elapsed.TotalMilliseconds + " ms");
		sw.Reset();
		sw.Start();
		yield return null;
		if (MainGUI.me != null)
		{
			MainGUI.me.progressLabel.text = Localization.instance.Get("loaderFillLoot");
		}
		// Feature placement is adjusted only after every plane has been created.
		yield return base.StartCoroutine(Singleton<WorldFeaturesManager>.Me.AdjustPlacementForFeatures());
		yield return null;
		yield return null;
		if (MainGUI.me != null)
		{
			MainGUI.me.progressLabel.text = "Strategic map";
		}
		UnityEngine.Debug.Log("Features Adjustment Time: " + sw.Elapsed.TotalMilliseconds + " ms");
		yield break;
	}

	public void CreateRoamingCreatures()
	{
		// Only SUMMONS and ANIMALS templates are used; the index roll at the end of the loop needs
		// at least one.
		List<WorldUnitTemplate> list = (from ut in Singleton<WorldArmyManager>.Me.unitsTemplate.Values
		where ut.race == FactionRace.SUMMONS || ut.race == FactionRace.ANIMALS
		select ut).ToList<WorldUnitTemplate>();
		foreach (WorldPlaneData worldPlaneData in WorldUniverse.planes)
		{
			// The int overload of Random.Range leaves out the upper bound, so each plane gets 5 to
			// 9 creatures.
			int num = UnityEngine.Random.Range(5, 10);
			for (int j = 0; j < num; j++)
			{
				WorldTileData worldTileData = worldPlaneData.tiles[UnityEngine.Random.Range(0, worldPlaneData.width), UnityEngine.Random.Range(0, worldPlaneData.height)];
				// Random coordinates are rolled again until the tile is not water; the loop has no
				// other exit.
				while (worldTileData.Type == LandType.WATER)
				{
					worldTileData = worldPlaneData.tiles[UnityEngine.Random.Range(0, worldPlaneData.width), UnityEngine.Random.Range(0, worldPlaneData.height)];
				}
				// Roaming units belong to roamingsFaction, with group id -1 and army type EMPTY.
				Singleton<WorldArmyManager>.Me.CreateUnit(list[UnityEngine.Random.Range(0, list.Count)].id, worldTileData, WorldGlobal.roamingsFaction, false, -1, AIArmyType.EMPTY, true);
			}
		}
	}

	public virtual IEnumerator Start()
	{
		// The menu scene's listener is turned off and the main camera's is turned on, so only one
		// AudioListener is active.
		GameObject.Find("MAudioListener").GetComponent<AudioListener>().enabled = false;
		((Component)Camera.main.transform).GetComponent<AudioListener>().enabled = true;
		// Achievements stay enabled for a new game; while a save loads they are held off (see the
		// else branch) and turned back on after setup.
		StatsAndAchievements.temporaryDisableAchievements = false;
		if (!WorldGlobal.isLoadGame)
		{
			SaveLoadManager.currentTurn = 1;
			Stopwatch sw = Stopwatch.StartNew();
			yield return base.StartCoroutine(this.CreateNewGame(MainGlobal.gameParams));
			sw.Stop();
			UnityEngine.Debug.Log("Complete Generation Time: " + ((double)sw.Elapsed.TotalSeconds).ToString() + " s");
		}
		else
		{
			// isInitialized stays false while the save loads and is set true only once the load
			// steps below are done.
			WorldGlobal.isInitialized = false;
			StatsAndAchievements.temporaryDisableAchievements = true;
			yield return base.StartCoroutine(Singleton<SaveLoadManager>.Me.LoadTheGame());
			// City cost totals are computed again from the loaded cities, the same way as for a
			// new game.
			foreach (WorldSorcererLord lord in WorldTurnManager.Sorcerers)
			{
				lord.citiesCost = (from c in lord.cities
				select AIDiplomacyRequestMaker.GetCityCost(null, c)).Sum();
			}
			WorldUniverse.CreatePlanesGraph();
			// The view centres on the player's capital; without one it centres on a random tile of
			// the first plane.
			WFCity city = WorldGlobal.currentPlayerFaction.cities.Find((WFCity c) => c.IsCapital == true);
			if (city != null)
			{
				WorldGlobal.mapControl.CenterAt(city.tile, false);
			}
			else
			{
				WorldGlobal.mapControl.CenterAt(WorldUniverse.planes[0].tiles[UnityEngine.Random.Range(0, 32), UnityEngine.Random.Range(0, 32)], false);
			}
			yield return base.StartCoroutine(Singleton<WorldFeaturesManager>.Me.AdjustPlacementForFeatures());
			UnityEngine.Random.seed = (int)DateTime.Now.Ticks;
			NGUITools.SetActive(WorldGlobal.gui.mainPanel.gameObject, true);
			if (MainGUI.me != null)
			{
				UnityEngine.Object.Destroy(MainGUI.me.gameObject);
				UnityEngine.Object.Destroy(GameObject.Find("MAudioListener"));
			}
			WorldGlobal.isInitialized = true;
			WorldGUI.me.Init();
			// Cleared so that the next time the scene starts it generates a new game unless a load
			// is requested again.
			WorldGlobal.isLoadGame = false;
			yield return base.StartCoroutine(Singleton<WorldFeaturesManager>.Me.SpawnCitiesGO());
			WorldGlobal.mapControl.RefreshVisibilityPlanes();
			Singleton<WorldArmyManager>.Me.RefreshArmiesInvisibility();
			foreach (WorldPlaneData plane in WorldUniverse.planes)
			{
				WorldGlobal.mapCreator.SetMapInfoTextures(plane);
				WorldGlobal.mapCreator.InitMiniMapTextures(plane);
			}
			WorldGUI.main.SetMiniMap(WorldMapControl.controledPlane, WorldGlobal.currentPlayerFaction);
			WorldGlobal.heroesManager.RestoreFromSave();
			Resources.UnloadUnusedAssets();
			UnityEngine.Debug.Log("Load Completed");
			WorldGUI.main.worldMainHUDText.Add(Localization.Localize("sl_loadCompleted"), Color.white, 2f, WorldGlobal.currentPlayerFaction.factionColor);
		}
		// Both paths set isInitialized true earlier; it is turned off again while the strategic
		// map coroutine runs and turned back on afterwards.
		WorldGlobal.isInitialized = false;
		yield return base.StartCoroutine(StrategicViewGlobal.CreateStrategicMap(WorldMapControl.controledPlane));
		WorldGlobal.isInitialized = true;
		WorldGlobal.cityNameManager.RemoveUsedNames();
		WorldGlobal.mapCreator.CleanAllMeshes();
		WorldGlobal.mapControl.RefreshPatchesGO(true);
		using (List<WorldSorcererLord>.Enumerator enumerator3 = WorldTurnManager.Sorcerers.GetEnumerator())
		{
			while (enumerator3.MoveNext())
			{
				WorldSorcererLord lord2 = enumerator3.Current;
				// Only lords controlled by a player get an empty random-event queue.
				if (lord2.isControledByPlayer)
				{
					WorldGlobal.eventManager.eventsQueue[lord2] = new List<BaseRandomEvent>();
				}
				this.LoadMasteries(lord2);
			}
		}
		// GameObject.Find returns null for names that are missing or inactive; Hide and Show skip
		// null entries.
		WorldGlobal.worldObjectsToDeactivate.Add(GameObject.Find("WGUI"));
		WorldGlobal.worldObjectsToDeactivate.Add(GameObject.Find("WSpotMark"));
		WorldGlobal.worldObjectsToDeactivate.Add(GameObject.Find("WCraftingPlace"));
		WorldGlobal.worldObjectsToDeactivate.Add(GameObject.Find("WEndOfWorldFog"));
		WorldGlobal.worldObjectsToDeactivate.Add(GameObject.Find("FinalPathAnimation"));
		WorldGlobal.worldObjectsToDeactivate.Add(GameObject.Find("WGenerators"));
		WorldGlobal.worldObjectsToDeactivate.Add(GameObject.Find("WGrid"));
		WorldGlobal.worldObjectsToDeactivate.Add(GameObject.Find("WInput"));
		WorldGlobal.worldObjectsToDeactivate.Add(GameObject.Find("WLight"));
		WorldGlobal.worldObjectsToDeactivate.Add(GameObject.Find("WUnitPlace"));
		Singleton<TutorialManager>.Me.FireTutorial(GUIType.WorldGUI, TutorialType.Start, UIAnchor.Side.TopRight);
		Singleton<TutorialManager>.Me.FireTutorial(GUIType.WorldGUI, TutorialType.Camera_Movement, UIAnchor.Side.TopRight);
		Singleton<TutorialManager>.Me.FireTutorial(GUIType.WorldGUI, TutorialType.Menus, UIAnchor.Side.TopRight);
		Singleton<TutorialManager>.Me.FireTutorial(GUIType.WorldGUI, TutorialType.Selecting, UIAnchor.Side.TopRight);
		StatsAndAchievements.temporaryDisableAchievements = false;
		// Every lord has its resources checked and the three first-pass flags set.
		foreach (WorldSorcererLord lord3 in WorldTurnManager.Sorcerers)
		{
			Singleton<WorldFeaturesManager>.Me.CheckResources(lord3);
			lord3.pMDFirstPass = true;
			lord3.pRDFirtPass = true;
			lord3.pSDFirstPass = true;
			// Assigning each designation to itself runs its property setter again on the current
			// value, now that the first-pass flags are set.
			lord3.PowerManaDesignation = lord3.PowerManaDesignation;
			lord3.PowerSpellcraftDesignation = lord3.PowerSpellcraftDesignation;
			lord3.PowerResearchDesignation = lord3.PowerResearchDesignation;
		}
		AmbientController.StartAmbients();
		yield break;
	}

	/// <summary>
	/// The getter returns only the cached value; changes made straight on the input components
	/// below are not seen by it.
	/// </summary>
	public static bool AllInputEnabled
	{
		get
		{
			return WorldGlobal.allInputEnabled;
		}
		set
		{
			// One value switches mouse input, map movement, zoom and keyboard input together.
			WorldGlobal.mouseInput.AllowInput = value;
			WorldGlobal.mapControl.allowMapMove = value;
			WorldGlobal.mapControl.allowZoom = value;
			WorldGlobal.keyboardInput.allowInput = value;
			WorldGlobal.allInputEnabled = value;
		}
	}

	/// <summary>
	/// StoreRenderSettings and SetRenderSettings copy the same ten RenderSettings values in
	/// opposite directions.
	/// </summary>
	public static void StoreRenderSettings(RenderSettingsBackup rsb)
	{
		rsb.ambientLight = RenderSettings.ambientLight;
		rsb.flareStrength = RenderSettings.flareStrength;
		rsb.fog = RenderSettings.fog;
		rsb.fogColor = RenderSettings.fogColor;
		rsb.fogDensity = RenderSettings.fogDensity;
		rsb.fogEndDistance = RenderSettings.fogEndDistance;
		rsb.fogMode = RenderSettings.fogMode;
		rsb.fogStartDistance = RenderSettings.fogStartDistance;
		rsb.haloStrength = RenderSettings.haloStrength;
		rsb.skybox = RenderSettings.skybox;
	}

	public static void SetRenderSettings(RenderSettingsBackup rsb)
	{
		RenderSettings.ambientLight = rsb.ambientLight;
		RenderSettings.flareStrength = rsb.flareStrength;
		RenderSettings.fog = rsb.fog;
		RenderSettings.fogColor = rsb.fogColor;
		RenderSettings.fogDensity = rsb.fogDensity;
		RenderSettings.fogEndDistance = rsb.fogEndDistance;
		RenderSettings.fogMode = rsb.fogMode;
		RenderSettings.fogStartDistance = rsb.fogStartDistance;
		RenderSettings.haloStrength = rsb.haloStrength;
		RenderSettings.skybox = rsb.skybox;
	}

	public static void HideWorldMap()
	{
		// Any selected army is deselected before the map is hidden.
		if (WorldGlobal.selectedArmy != null)
		{
			Singleton<WorldArmyManager>.Me.DeselectArmy();
		}
		// The backup is written on every call, even when the map is already hidden, so a second
		// call replaces it with whatever settings are active then.
		WorldGlobal.StoreRenderSettings(WorldGlobal.rsb);
		if (!WorldGlobal.isHidden)
		{
			// Without a strategic view, every active root object not tagged "Singleton" is turned
			// off and remembered in hiddenObjects, because FindObjectsOfType returns only active
			// objects.
			if (StrategicViewGlobal.me == null)
			{
				WorldGlobal.hiddenObjects = new List<GameObject>(UnityEngine.Object.FindObjectsOfType(typeof(GameObject)) as GameObject[]);
				WorldGlobal.hiddenObjects = (from o in WorldGlobal.hiddenObjects
				where o.tag != "Singleton" && o.transform.parent == null
				select o).ToList<GameObject>();
				foreach (GameObject item in WorldGlobal.hiddenObjects)
				{
					item.SetActive(false);
				}
			}
			else
			{
				// The strategic-view state is saved so that ShowWorldMap can restore it.
				StrategicViewGlobal.svEnabled = StrategicViewGlobal.IsStrategicView;
				StrategicViewGlobal.IsStrategicView = false;
				StrategicViewGlobal.me.enabled = false;
				using (List<GameObject>.Enumerator enumerator2 = WorldGlobal.worldObjectsToDeactivate.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						GameObject gameObject = enumerator2.Current;
						if (gameObject != null)
						{
							gameObject.SetActive(false);
						}
					}
				}
				// Only patches that are active right now are recorded, so Show does not turn on
				// patches that were already off.
				WorldGlobal.patchesToActivate.Clear();
				using (List<GameObject>.Enumerator enumerator3 = WorldGlobal.patchesToDeactivate.GetEnumerator())
				{
					while (enumerator3.MoveNext())
					{
						GameObject gameObject2 = enumerator3.Current;
						if (gameObject2.activeSelf)
						{
							gameObject2.SetActive(false);
							WorldGlobal.patchesToActivate.Add(gameObject2);
						}
					}
				}
				foreach (WorldArmy worldArmy in WorldArmyManager.armiesGO)
				{
					if (worldArmy != null && worldArmy.gameObject != null)
					{
						worldArmy.gameObject.SetActive(false);
					}
				}
				WorldGlobal.mapCreator.cloudsGO.SetActive(false);
				WorldGlobal.mapCreator.waterGO.parent.gameObject.SetActive(false);
				// The map camera and its UICamera are turned off, so the map neither renders nor
				// takes UI input while hidden.
				WorldGlobal.mapControl.camera.enabled = false;
				WorldGlobal.mapControl.camera.gameObject.GetComponent<UICamera>().enabled = false;
			}
			WorldGlobal.isHidden = true;
		}
		AmbientController.Silence();
	}

	public static void ShowWorldMap(bool showOnly)
	{
		BattleGlobal.isCustomBattle = false;
		if (WorldGlobal.isHidden)
		{
			// This branch mirrors the hiding without a strategic view: it reactivates the
			// remembered roots and then clears battle state and reinitialises MainGlobal.
			if (StrategicViewGlobal.me == null)
			{
				foreach (GameObject gameObject in WorldGlobal.hiddenObjects)
				{
					if (gameObject != null)
					{
						gameObject.SetActive(true);
					}
				}
				BattleGlobal.Clear();
				Singleton<MainGlobal>.Me.ReInit();
			}
			else
			{
				// This branch mirrors the strategic-view branch of HideWorldMap, turning the same
				// objects back on.
				foreach (GameObject gameObject2 in WorldGlobal.worldObjectsToDeactivate)
				{
					if (gameObject2 != null)
					{
						gameObject2.SetActive(true);
					}
				}
				foreach (GameObject gameObject3 in WorldGlobal.patchesToActivate)
				{
					if (gameObject3 != null)
					{
						gameObject3.SetActive(true);
					}
				}
				foreach (WorldArmy worldArmy in WorldArmyManager.armiesGO)
				{
					if (worldArmy != null)
					{
						worldArmy.gameObject.SetActive(true);
					}
				}
				StrategicViewGlobal.me.enabled = true;
				StrategicViewGlobal.IsStrategicView = StrategicViewGlobal.svEnabled;
				// Either clouds or water are shown, never both, as chosen by the generator info of
				// the plane being viewed.
				WorldGlobal.mapCreator.cloudsGO.SetActive(WorldMapControl.controledPlane.generatorInfo.useCloudsInsteadOfWater);
				WorldGlobal.mapCreator.waterGO.parent.gameObject.SetActive(!WorldMapControl.controledPlane.generatorInfo.useCloudsInsteadOfWater);
				WorldGlobal.mouseInput.SetCursor(WorldMouseInput.CursorType.Normal, true);
				WorldGlobal.mouseInput.getNewTilePath = true;
				WorldGlobal.mapControl.camera.enabled = true;
				WorldGlobal.mapControl.camera.gameObject.GetComponent<UICamera>().enabled = true;
				WorldGlobal.mapControl.camera.gameObject.GetComponent<AudioListener>().enabled = true;
				// Both grid objects follow the showGrid toggle.
				WorldGlobal.me.gridGO.SetActive(WorldGlobal.showGrid);
				WorldGlobal.me.gridGO2.SetActive(WorldGlobal.showGrid);
			}
			WorldGlobal.isHidden = false;
		}
		// With showOnly set, the objects come back but render settings and UI fall-through stay as
		// they are.
		if (!showOnly)
		{
			WorldGlobal.SetRenderSettings(WorldGlobal.rsb);
			UICamera.fallThrough = WorldGlobal.mouseInput.gameObject;
		}
		AmbientController.Refresh();
	}

	/// <summary>
	/// Same teardown as CloseWorldMap, but the main menu loads asynchronously and the caller can
	/// wait on it.
	/// </summary>
	public static IEnumerator CloseWorldMapCoroutine(bool stopSingletonsCoroutines = false)
	{
		WorldGlobal.CloseWorldMapInternal(stopSingletonsCoroutines);
		yield return Application.LoadLevelAsync("MainMenu");
		yield break;
	}

	public static void CloseWorldMap(bool stopSingletonsCoroutines)
	{
		WorldGlobal.CloseWorldMapInternal(stopSingletonsCoroutines);
		Application.LoadLevel("MainMenu");
	}

	/// <summary>
	/// Clearing happens in this order: close the hints, hide the map, stop coroutines, drop the factions and planes,
	/// then set the statics to null. Coroutines are stopped before the data they use is cleared.
	/// </summary>
	private static void CloseWorldMapInternal(bool stopSingletonsCoroutines)
	{
		TutorialManager.CloseAllTutorials(true);
		// The map is hidden first because HideWorldMap still uses mapCreator, mapControl and
		// mouseInput, which are nulled further down.
		WorldGlobal.HideWorldMap();
		Singleton<WorldCombatManager>.Me.createdAutoTiles = false;
		Utils.DestroyChildrenImmidiate(Singleton<WorldCombatManager>.Me.autoTilesParent);
		WorldGlobal.showGrid = true;
		WorldGlobal.isInitialized = false;
		WorldGlobal.mapControl.initialized = false;
		WorldGlobal.ai.StopAllCoroutines();
		WorldGlobal.me.StopAllCoroutines();
		WorldGlobal.turnMenager.StopAllCoroutines();
		if (stopSingletonsCoroutines)
		{
			Singletons.StopAllSingletonsCoroutines();
		}
		WorldGlobal.worldObjectsToDeactivate.Clear();
		WorldGlobal.patchesToDeactivate.Clear();
		WorldGlobal.patchesToActivate.Clear();
		// Each faction's armies are cleared one by one before its army list is dropped.
		foreach (WorldFaction worldFaction in WorldTurnManager.factions)
		{
			foreach (WorldArmyData worldArmyData in worldFaction.armies)
			{
				worldArmyData.Clear();
			}
			worldFaction.cities.Clear();
			worldFaction.lastSeenTile = null;
			worldFaction.armies.Clear();
			worldFaction.armies = null;
			if (worldFaction.IsSorcerer)
			{
				WorldSorcererLord worldSorcererLord = worldFaction as WorldSorcererLord;
				worldSorcererLord.arcaneParasiteTargets = null;
				worldSorcererLord.battlefieldEnchntments = null;
				worldSorcererLord.capital = null;
				worldSorcererLord.currentlyCastSpell = null;
				worldSorcererLord.currentlyResearchedSpell = null;
				worldSorcererLord.disabledLocalEvents = null;
				worldSorcererLord.eventsToRemove = null;
				worldSorcererLord.favouriteSpells = null;
				if (worldSorcererLord.exploredMiniMap != null)
				{
					// Explored-minimap textures are destroyed from the last index down to the
					// first.
					for (int i = worldSorcererLord.exploredMiniMap.Length; i > 0; i--)
					{
						UnityEngine.Object.Destroy(worldSorcererLord.exploredMiniMap[i - 1]);
					}
				}
			}
		}
		// Meshes are cleaned before the plane data is cleared.
		WorldGlobal.mapCreator.CleanAllMeshes();
		foreach (WorldPlaneData worldPlaneData in WorldUniverse.planes)
		{
			worldPlaneData.Clear();
		}
		WorldTurnManager.factions.Clear();
		WorldGlobal.currentPlayerFaction = null;
		WorldGlobal.guardiansFaction = null;
		WorldUniverse.planes.Clear();
		WorldUniverse.patchesGO = null;
		WorldUniverse.tilesGO = null;
		WorldUniverse.currentEntry = null;
		WorldUniverse.currentExit = null;
		if (WorldUniverse.planeNodes != null)
		{
			WorldUniverse.planeNodes.Clear();
			WorldUniverse.planeNodes = null;
		}
		WorldUniverse.planesGraph = null;
		WorldTurnManager.currentFaction = null;
		WorldTurnManager.factionId = 0;
		WorldTurnManager.turnCounter = 0;
		WorldMapControl.controledPlane = null;
		WorldGlobal.abilityCaster = null;
		WorldGlobal.ai = null;
		WorldGlobal.csvParser = null;
		WorldGlobal.currentSpell = null;
		WorldGlobal.dSN = null;
		WorldGlobal.eventManager = null;
		// The GUI object is deactivated while the reference to it is still held.
		WorldGlobal.gui.gameObject.SetActive(false);
		WorldGlobal.gui = null;
		if (WorldGlobal.hiddenObjects != null)
		{
			WorldGlobal.hiddenObjects.Clear();
		}
		WorldGlobal.hiddenObjects = null;
		WorldGlobal.hoverArmy = null;
		WorldGlobal.isHidden = false;
		WorldGlobal.isInitialized = false;
		WorldGlobal.itemManager = null;
		WorldGlobal.keyboardInput = null;
		WorldGlobal.mapControl = null;
		WorldGlobal.mapCreator = null;
		WorldGlobal.mapGenerator = null;
		WorldGlobal.mouseInput = null;
		WorldGlobal.pathGenerator = null;
		WorldGlobal.selectedArmy = null;
		WorldGlobal.selectedFeature = null;
		WorldGlobal.turnMenager = null;
		WorldMapGenerator.resourcesDictionary.Clear();
		WorldMapGenerator.resourcesDictionary = null;
		WorldMapCreator.detailsDictionary.Clear();
		WorldMapCreator.detailsDictionary = null;
		StrategicViewGlobal.me.Clear();
		WorldGUI.Clear();
		ItemManager.dlcItems.Clear();
		ItemManager.premadeItems.Clear();
		CityGlobal.Clear();
		BattleGlobal.Clear();
		WorldGlobal.me = null;
	}

	/// <summary>
	/// ContextMenu adds this method to the component's inspector menu in the Unity editor.
	/// </summary>
	[ContextMenu("add research")]
	public void AddResearchToOtherLords()
	{
		// For every active sorcerer not controlled by a player, currentResearchCost of each spell
		// in spellsToResearch rises by 10.
		foreach (WorldFaction faction in WorldTurnManager.ActiveFactions)
		{
			if (faction.IsSorcerer && !faction.isControledByPlayer)
			{
				WorldSorcererLord worldSorcererLord = faction as WorldSorcererLord;
				foreach (GeneralSpell generalSpell in worldSorcererLord.spellsToResearch.Values)
				{
					generalSpell.currentResearchCost += 10;
				}
			}
		}
	}

	[ContextMenu("add spell..")]
	public void AddSpell()
	{
		// Gives the player faction the spell whose id is set in temporarySpellID.
		WorldGlobal.currentPlayerFaction.ReceiveSpell(this.temporarySpellID);
	}

	/// <summary>
	/// Each mastery discipline sets one fixed slot of lord.masteries, for example MasteryLIFE sets
	/// slot 0 and MasterySUMMONING sets slot 11, so the array needs at least 12 entries. Slots are
	/// only ever set to true, never cleared, so calling this again changes nothing.
	/// </summary>
	public void LoadMasteries(WorldSorcererLord lord)
	{
		if (lord.disciplines.Contains(DisciplineEnum.MasteryAIR))
		{
			lord.masteries[2] = true;
		}
		if (lord.disciplines.Contains(DisciplineEnum.MasteryAUGMENTATION))
		{
			lord.masteries[6] = true;
		}
		if (lord.disciplines.Contains(DisciplineEnum.MasteryBIOMANCY))
		{
			lord.masteries[7] = true;
		}
		if (lord.disciplines.Contains(DisciplineEnum.MasteryDEATH))
		{
			lord.masteries[1] = true;
		}
		if (lord.disciplines.Contains(DisciplineEnum.MasteryDESTRUCTION))
		{
			lord.masteries[8] = true;
		}
		if (lord.disciplines.Contains(DisciplineEnum.MasteryEARTH))
		{
			lord.masteries[3] = true;
		}
		if (lord.disciplines.Contains(DisciplineEnum.MasteryFIRE))
		{
			lord.masteries[4] = true;
		}
		if (lord.disciplines.Contains(DisciplineEnum.MasteryLIFE))
		{
			lord.masteries[0] = true;
		}
		if (lord.disciplines.Contains(DisciplineEnum.MasteryMENTALISM))
		{
			lord.masteries[9] = true;
		}
		if (lord.disciplines.Contains(DisciplineEnum.MasteryPROTECTION))
		{
			lord.masteries[10] = true;
		}
		if (lord.disciplines.Contains(DisciplineEnum.MasterySUMMONING))
		{
			lord.masteries[11] = true;
		}
		if (lord.disciplines.Contains(DisciplineEnum.MasteryWATER))
		{
			lord.masteries[5] = true;
		}
	}

	/// <summary>
	/// gridGO and gridGO2 are shown and hidden together by ShowWorldMap according to showGrid.
	/// </summary>
	public GameObject gridGO;

	public GameObject gridGO2;

	/// <summary>
	/// generatorsGO, guiGO, otherGO and inputGO are the objects Awake reads the manager components
	/// from.
	/// </summary>
	public GameObject generatorsGO;

	public GameObject guiGO;

	public GameObject otherGO;

	public GameObject inputGO;

	/// <summary>
	/// The static component references below are filled in Awake and set to null in
	/// CloseWorldMapInternal.
	/// </summary>
	public static WorldMapGenerator mapGenerator;

	public static WorldPathGenerator pathGenerator;

	public static WorldMapCreator mapCreator;

	public static WorldMapControl mapControl;

	public static DiamondSquareNoise dSN;

	public static WorldGUI gui;

	public static WorldTurnManager turnMenager;

	public static WorldAI ai;

	public static CSVParser csvParser;

	public static WorldRandomEventManager eventManager;

	public static ItemManager itemManager;

	public static WorldGlobal me;

	public static WorldMouseInput mouseInput;

	public static WorldKeyboardInput keyboardInput;

	public static CityNameManager cityNameManager;

	public static HeroesManager heroesManager;

	/// <summary>
	/// HideWorldMap deselects this army before hiding the map.
	/// </summary>
	public static WorldArmyData selectedArmy;

	public static WorldFeature selectedFeature;

	public static WorldArmyData hoverArmy;

	public static WorldFeature hoverFeature;

	public static WorldSorcererLord currentPlayerFaction;

	public static WorldFaction guardiansFaction;

	public static WorldFaction roamingsFaction;

	public static ShoreCreator shoreCreator;

	public static StrategicSpell currentSpell;

	public static WorldUnitData abilityCaster;

	public static bool devMode;

	/// <summary>
	/// Taken off the thresholds of the random event rolls (WorldRandomEventManager): a positive
	/// bonus makes events rarer.
	/// </summary>
	public static float eventChanceBonus;

	/// <summary>
	/// Sized by the number of GlobalFlagsEnum values; Awake allocates it again for each scene load.
	/// </summary>
	public static int[] flags = new int[Enum.GetValues(typeof(GlobalFlagsEnum)).Length];

	/// <summary>
	/// True between HideWorldMap and ShowWorldMap; calling either one again while already in that
	/// state does not repeat its object switching.
	/// </summary>
	public static bool isHidden = false;

	/// <summary>
	/// Set true at the end of new-game or load setup and again after the strategic map is built;
	/// set false on close.
	/// </summary>
	public static bool isInitialized = false;

	/// <summary>
	/// Start reads this to choose between generating a new game and loading a save; the load path
	/// clears it.
	/// </summary>
	public static bool isLoadGame = false;

	public static bool showPermanentTooltip = false;

	/// <summary>
	/// The number of sorcerer lords present once CreateLords has created them.
	/// </summary>
	public static int initLordsCount;

	/// <summary>
	/// Root objects found by name in Start; they are turned off and on with the map when a
	/// strategic view exists.
	/// </summary>
	public static List<GameObject> worldObjectsToDeactivate;

	/// <summary>
	/// HideWorldMap turns off the entries of this list that are active.
	/// </summary>
	public static List<GameObject> patchesToDeactivate;

	/// <summary>
	/// The patches that HideWorldMap actually turned off, which ShowWorldMap turns back on.
	/// </summary>
	public static List<GameObject> patchesToActivate;

	public static bool showGrid = true;

	public static SpellcastingAI spellAI;

	/// <summary>
	/// The root objects hidden when there is no strategic view, kept so that ShowWorldMap can
	/// reactivate them.
	/// </summary>
	private static List<GameObject> hiddenObjects;

	/// <summary>
	/// Cached value behind AllInputEnabled.
	/// </summary>
	private static bool allInputEnabled = true;

	/// <summary>
	/// The render settings saved by HideWorldMap and put back by ShowWorldMap when showOnly is
	/// false.
	/// </summary>
	private static RenderSettingsBackup rsb = new RenderSettingsBackup();

	/// <summary>
	/// The spell id that AddSpell gives to the player faction.
	/// </summary>
	public int temporarySpellID;
}
