/*
 * Runs one tactical battle scene and keeps its shared state in static fields that other battle
 * classes read. Awake looks up the scene's components, sets the map size and the AI action
 * thresholds, and assigns `me`. The Start coroutine then builds the A* grid graph, the tile grid
 * and any city walls, deploys both armies, prices spells, activates auras and casts
 * start-of-battle spells. If the first faction is not the player, it hands the turn to the AI.
 * EndBattle waits for animations to finish, decides the winner, and settles revival, experience,
 * fame, mana and undead raising. Clear resets the statics between battles.
 */
using Pathfinding;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One instance lives in each battle scene. Because almost all state is static, it stays in memory
/// after the scene object is gone until Clear is called.
/// </summary>
public class BattleGlobal : MonoBehaviour 
{
	#region sub-delegates
	/// <summary>
	/// Signature of the handlers kept in onSpellCastDelegates; each receives the spell being cast.
	/// </summary>
	public delegate void OnSpellCast(TacticalSpell spell);
	#endregion
	#region public variables
	public static CameraControl cameraControl;
	public static BattleGUI battleGUI;
	public DamageHintManager damageHintManager;
	public GameObject spellMist;
	public GameObject tileTemplate;
	public GameObject battleMapMark;
	private GameObject grid;
	private GameObject gridFill;
	public static BattleTile hoverTile;
	public static BattleMouseInput mouseInput;
	public static CombatLog combatLog;
	public static BattleProjector battleProjector;
	public static BattleFeaturesManager featuresManager;
	public static DamageHUDController damageHUD;
	public static Thinksquirrel.Utilities.CameraShake cameraShake;
	public static WFNode currentNode;
	public static SpellCircle currentNodeCircle;
	public static List<GameObject> battleObjects;
	/// <summary>
	/// Upkept each call to ManageCombatEnchantments, which drops entries flagged killMe; emptied in
	/// Start, RemoveAllSpells and Clear.
	/// </summary>
	public static List<CombatEnchantmentContainer> combatEnchantments = new List<CombatEnchantmentContainer>();
	/// <summary>
	/// Set by CalculateExperience as winner's experience total / 1500, then possibly negated so its
	/// sign depends on whose point of view is being reported.
	/// </summary>
	public static int lastFameGained;
	public static BattleTerrainType battleTerrain;
	public static Terrain activeTerrain;
	public GameObject hudTextTemplate;
	public static HUDText sceneHUDText;
	public GameObject[] cityWalls;
	public static List<Item> itemsLoot = new List<Item>();
	/// <summary>
	/// Set by FindNearestCities: true when the attacker faction owns at least one city on the same
	/// plane as the attacker army's tile.
	/// </summary>
	public static bool attackerOnCorrectPlane = false;
	public static bool defenderOnCorrectPlane = false;
	/// <summary>
	/// Copied from isCampaignBattle in Awake.
	/// </summary>
	public static bool singleMemberRepresentation;
	/// <summary>
	/// Each entry's ReceiveReward runs once per GetChestRewards call; the list is emptied only by
	/// Clear.
	/// </summary>
	public static List<BCChestReward> chestRewards = new List<BCChestReward>();
	public GameObject spawnPointPrefab;
	#endregion
	#region variables
	/// <summary>
	/// Reset to null in EndBattle and Clear.
	/// </summary>
	[NonSerialized] public static TacticalSpell currentSpell;
	[NonSerialized] public static TacticalAbility currentAbility;
	public List<GenericBattleFeature> battleFeatures = new List<GenericBattleFeature>();
	/// <summary>
	/// Written by FindWinner; BreathOfLife, CalculateExperience, Necromancy and the win achievement
	/// in EndBattle all read it, so FindWinner must run before them.
	/// </summary>
	public static BattleWinner battleResults;
	/// <summary>
	/// True only after the start spells have been cast in Start; set false as EndBattle begins its
	/// cleanup.
	/// </summary>
	public static bool isBattleNow = false;
	/// <summary>
	/// Guards EndBattle against running twice; Start resets it to false.
	/// </summary>
	public static bool battleEnded = false;
	/// <summary>
	/// Filled by UpdateObstaclesList with the obstacles that survived the random roll and have a
	/// CapsuleCollider.
	/// </summary>
	public static List<BattleObstacle> obstacles = new List<BattleObstacle>();
	/// <summary>
	/// Rebuilt only by UpdateGraphForObstacles(true) as the concatenation of every obstacle's
	/// coveredTiles.
	/// </summary>
	public static List<BattleTile> obstaclesTiles = new List<BattleTile>();
	public static List<OngoingEffect> currentOngoingEffects = new List<OngoingEffect>();
	public static bool canApplyEffects = false;
	#endregion
	#region private variables
	/// <summary>
	/// Assigned in Awake only when MainGlobal exists. WallBreached, SampleHeight, GetRaycastHit and
	/// GetExtraMissileAC dereference it, so they need Awake to have passed that point.
	/// </summary>
	public static BattleGlobal me;
	public static BattleAI ai;
	public static BattleTurnControl turnMenager;
	public static BattleUnitsMenager unitsMenager;
	[HideInInspector]
	public GridGraph gg;
	/// <summary>
	/// Grid built by CreateBattleTiles, indexed [x, y]. Most methods here use it directly, while
	/// the Tiles property can substitute autoTiles.
	/// </summary>
	public static BattleTile[,] tiles;
	public static BattleTile[,] autoTiles;
	public static float lastExperienceGained = 0f;
	public static bool gamePaused = false;
	public static bool spellReadyToCast = false;
	public static bool isCustomBattle = false;
	public static bool isCampaignBattle = false;
	public static bool isDefendCityBattle = false;
	public static bool spellCastThisTurn = false;
	/// <summary>
	/// False during setup and true once deployment and the projector are ready; Start sets it
	/// before building battleObjects.
	/// </summary>
	public static bool everythingReady = false;
	public bool gridEnabled = true;
	/// <summary>
	/// One WallTile per wall, tower or gate unit, built from that unit's first tile.
	/// GetExtraMissileAC compares unit rows against the first entry.
	/// </summary>
	public List<WallTile> wallTiles = new List<WallTile>();
	public List<BattleUnit> walls;
	public List<BattleUnit> gates;
	public List<BattleUnit> towers;
	/// <summary>
	/// Only read by WallBreached, when the attacker has a huge unit.
	/// </summary>
	public List<BattleTile> destroyedWallObjects;
	public List<DestroyedWall> destroyedWallsGOs = new List<DestroyedWall>();
	public static BattleUnit abilityCaster;
	/// <summary>
	/// Filled by FindNearestCities; used in the combat log line for the player's side.
	/// </summary>
	public static int attackerCityDistance;
	public static int defenderCityDistance;
	public static List<BattleEndCondition> endConditions = new List<BattleEndCondition>();
	/// <summary>
	/// Upper map size. The grid projectors clip to mapWidth / 32 and mapHeight / 32, so a 16×16 map
	/// draws half of each axis.
	/// </summary>
	public static readonly int mapMaxWidth = 32;
	public static readonly int mapMaxHeight = 32;
	public static int mapWidth;
	public static int mapHeight;
	public static int lastSpellDamage;
	/// <summary>
	/// Holds one counter per CombatFlagEnum value; Start reallocates it, so every battle starts
	/// with all counters at zero.
	/// </summary>
	public int[] combatFlags = new int[Enum.GetValues(typeof(CombatFlagEnum)).Length];
	/// <summary>
	/// Set by FindEscapeTiles. When null, defenders cannot escape, and EndBattleNow passes that
	/// fact to the auto-battle.
	/// </summary>
	public static WorldTileData defenderEscapeTile;
	public static WorldTileData attackerEscapeTile;
	/// <summary>
	/// FindEscapeTiles sets this to 16. Any positive value makes it wrap the escape coordinates on
	/// the attacker's plane.
	/// </summary>
	public static int numberOfAttackersThatCanEscape;
	public static List<WorldUnitData> attackersToEscape = new List<WorldUnitData>();
	public static List<WorldUnitData> defendersToEscape = new List<WorldUnitData>();
	/// <summary>
	/// Used for ground raycasts only when no Terrain object was found.
	/// </summary>
	public LayerMask groundLayerMask;
	public static bool deployMode;
	public static bool wallBreached;
	/// <summary>
	/// Row (y) of the first wall unit's first tile.
	/// </summary>
	public static int wallYLimit;
	public float gameSpeed = 1f;
	/// <summary>
	/// Base 0.8 for the attacker and 0.3 for the defender; Awake shifts each by the sorcerer's AI
	/// sliders.
	/// </summary>
	public static float attackerActionThreshold;
	public static float defenderActionThreshold;
	public List<TacticalSpell> tileEnchantments;
	/// <summary>
	/// Collision mask the grid graph uses when it scans for blocked nodes.
	/// </summary>
	public LayerMask collisionLayerMask;
	/// <summary>
	/// Wall level used by the CreateFakeCityWalls context-menu action.
	/// </summary>
	public int fakeWallsLevel;
	/// <summary>
	/// Makes sure EndBattle calls HideBattleMap at most once for this instance.
	/// </summary>
	public bool hideOnlyOnce;
	/// <summary>
	/// Radius-like argument passed to NeighboursXxX by the TileChecker context-menu action.
	/// </summary>
	public int testX;
	public OnSpellCast onSpellCastDelegates;
	#endregion
	#region delegates
	public static BattleUnit AbilityCaster
	{
		get { return abilityCaster; }
		set { abilityCaster = value; }
	}
	
	/// <summary>
	/// Returns autoTiles when WorldCombatManager runs in automatic mode, otherwise the scene grid
	/// in tiles.
	/// </summary>
	public static BattleTile[,] Tiles
	{
		get
		{
			if (Singleton<WorldCombatManager>.Me.automatic)
			{
				return autoTiles;
			}
			return tiles;
		}
	}

	/// <summary>
	/// With no walls the battle counts as breached. Otherwise the static wallBreached flag decides,
	/// unless the attacker has a huge unit.
	/// </summary>
	public static bool WallBreached
	{
		get
		{
			if (me.walls.Count == 0)
				return true;
			// For huge attackers, a breach needs a destroyed-wall tile with a left or right
			// neighbour that exists and is empty or holds a non-wall unit. A destroyed tile
			// between two standing wall units does not count.
			if (BattleUnitsMenager.AttackerHasHugeUnit)
			{
				foreach (BattleTile item in me.destroyedWallObjects)
				{
					if ((item.left != null && (item.left.unit == null || !item.left.unit.IsWall)) ||
						(item.right != null && (item.right.unit == null || !item.right.unit.IsWall)))
					{
						return true;
					}
				}
				return false;
			}
			else
				return wallBreached;
		}
	}

	/// <summary>
	/// Only UnitDeadConditionArgument is handled. It returns true at the first UnitDeadCondition
	/// whose Check passes; any other argument type, or an empty list, gives false.
	/// </summary>
	public static bool CheckEndConditions(BattleEndConditionArgument arg)
	{
		if (arg is UnitDeadConditionArgument)
		{
			foreach (BattleEndCondition c in endConditions.Where(c => c is UnitDeadCondition))
			{
				if ((c as UnitDeadCondition).Check(arg))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Drops the references to scene objects and empties the per-battle lists so the next battle
	/// starts fresh. Configuration statics such as isCustomBattle, isCampaignBattle and mapWidth
	/// are not touched.
	/// </summary>
	public static void Clear()
	{
		abilityCaster = null;
		activeTerrain = null;
		ai = null;
		attackerEscapeTile = null;
		attackersToEscape.Clear();
		battleGUI = null;
		battleObjects = null;
		battleProjector = null;
		cameraControl = null;
		cameraShake = null;
		chestRewards.Clear();
		combatEnchantments.Clear();
		combatLog = null;
		currentAbility = null;
		currentNode = null;
		currentOngoingEffects.Clear();
		currentSpell = null;
		damageHUD = null;
		defenderEscapeTile = null;
		defendersToEscape.Clear();
		endConditions.Clear();
		featuresManager = null;
		hoverTile = null;
		itemsLoot.Clear();
		me = null;
		mouseInput = null;
		obstacles.Clear();
		obstaclesTiles.Clear();
		sceneHUDText = null;
		tiles = null;
		turnMenager = null;
		unitsMenager = null;

		// Also resets the static selection, faction and unit-list state kept by the mouse input,
		// turn control and unit manager classes.
		BattleMouseInput.targetTile = null;
		BattleMouseInput.tilesToLight.Clear();
		BattleTurnControl.attackerFaction = null;
		BattleTurnControl.currentFaction = null;
		BattleTurnControl.defenderFaction = null;
		BattleTurnControl.playerFaction = null;
		BattleTurnControl.startFaction = null;
		BattleUnitsMenager.armyToAddFakeUnit = null;
		BattleUnitsMenager.attacker = null;
		BattleUnitsMenager.attackerCreateUndeadUnits.Clear();
		BattleUnitsMenager.attackerDefeatedUnits.Clear();
		BattleUnitsMenager.attackerSummonedUnits.Clear();
		BattleUnitsMenager.attackerTile = null;
		BattleUnitsMenager.attackerUnits.Clear();
		BattleUnitsMenager.defender = null;
		BattleUnitsMenager.defenderCreateUndeadUnits.Clear();
		BattleUnitsMenager.defenderDefeatedUnits.Clear();
		BattleUnitsMenager.defenderSummonedUnits.Clear();
		BattleUnitsMenager.defenderTile = null;
		BattleUnitsMenager.defenderUnits.Clear();
		BattleUnitsMenager.hoverUnit = null;
		BattleUnitsMenager.lastSelectedUnit = null;
		BattleUnitsMenager.selectedUnit = null;
		BattleUnitsMenager.charmedUnits.Clear();
	}
	#endregion
	#region methods
	/// <summary>
	/// The input, camera and GUI lookups come before the MainGlobal check, so these three are set
	/// even when the rest of Awake is skipped.
	/// </summary>
	void Awake()
	{
		mouseInput = GetComponent<BattleMouseInput>();
		cameraControl = GetComponent<CameraControl>();
		battleGUI = GameObject.Find("BGUI").GetComponent<BattleGUI>();

		// Without MainGlobal, Awake stops here, leaving `me`, the grid and every manager reference
		// unassigned.
		if (Singleton<MainGlobal>.Me == null)
		{
			return;
		}

		tileEnchantments = new List<TacticalSpell>();
		// Both factions must already be set on BattleTurnControl before the scene wakes, since
		// their escape lists are cleared here.
		BattleTurnControl.attackerFaction.unitsToEscape.Clear();
		BattleTurnControl.defenderFaction.unitsToEscape.Clear();
		currentAbility = null;
		singleMemberRepresentation = isCampaignBattle;
		spellCastThisTurn = false;
		combatLog = gameObject.GetComponent<CombatLog>();
		damageHintManager = gameObject.GetComponent<DamageHintManager>();
		GameObject ter = GameObject.Find("Terrain");
		if(ter != null)
			activeTerrain = ter.GetComponent<Terrain>();

		// The BGrid projector is toggled by G in Update, and its first child, the fill projector,
		// by H.
		grid = GameObject.Find("BGrid");
		gridFill = grid.transform.GetChild(0).gameObject;

		me = this;
		// Non-campaign battles are always 16×16; campaign battles keep whatever mapWidth and
		// mapHeight were set beforehand.
		if (!isCampaignBattle)
		{
			mapWidth = 16;
			mapHeight = 16;
		}
		// Reads WorldCombatManager's attacker and defender tiles, and isDefendCityBattle as it
		// stands when Awake runs.
		FindEscapeTiles();
		attackerActionThreshold = 0.8f;
		defenderActionThreshold = 0.3f;
		// Slider values are divided by 1000: the aggressive slider lowers the threshold and the
		// hasty slider raises it. For example, 0.8 − 100/1000 + 50/1000 = 0.75.
		if (!isCustomBattle)
		{
			if (BattleTurnControl.attackerFaction.IsSorcerer)
			{
				attackerActionThreshold -= (BattleTurnControl.attackerFaction as WorldSorcererLord).AIStats.BaseSliders[AIBaseSliderType.AGGRESIVE_PASSIVE].value / 1000f;
				attackerActionThreshold += (BattleTurnControl.attackerFaction as WorldSorcererLord).AIStats.BaseSliders[AIBaseSliderType.CONSERVATIVE_HASTY].value / 1000f;
			}
			if (BattleTurnControl.defenderFaction.IsSorcerer)
			{
				defenderActionThreshold -= (BattleTurnControl.defenderFaction as WorldSorcererLord).AIStats.BaseSliders[AIBaseSliderType.AGGRESIVE_PASSIVE].value / 1000f;
				defenderActionThreshold += (BattleTurnControl.defenderFaction as WorldSorcererLord).AIStats.BaseSliders[AIBaseSliderType.CONSERVATIVE_HASTY].value / 1000f;
			}
		}
		wallBreached = false;
		// 15.5 is the midpoint of the 0–31 tile range of the 32×32 maximum map. The clip values
		// then limit drawing to the real size, e.g. 16/32 = 0.5.
		grid.transform.position = new Vector3(15.5f, 0f, 15.5f);
		grid.GetComponent<Projector>().material.SetFloat("_ClipX", mapWidth / 32f);
		grid.GetComponent<Projector>().material.SetFloat("_ClipY", mapHeight / 32f);
		gridFill.GetComponent<Projector>().material.SetFloat("_ClipX", mapWidth / 32f);
		gridFill.GetComponent<Projector>().material.SetFloat("_ClipY", mapHeight / 32f);
		ai = GetComponent<BattleAI>();
		turnMenager = GetComponent<BattleTurnControl>();
		unitsMenager = GetComponent<BattleUnitsMenager>();
		battleProjector = GetComponent<BattleProjector>();
		featuresManager = GetComponent<BattleFeaturesManager>();
		damageHUD = GetComponent<DamageHUDController>();
		cameraShake = GetComponent<Thinksquirrel.Utilities.CameraShake>();

		Instantiate(spawnPointPrefab);
		Instantiate(battleMapMark);
	}

	/// <summary>
	/// Unity runs this after Awake. Each step relies on the previous one, so the order must stay as
	/// it is.
	/// </summary>
	IEnumerator Start()
	{
		// Custom battles switch off the AudioListener on the MAudioListener object.
		if (isCustomBattle)
			GameObject.Find("MAudioListener").GetComponent<AudioListener>().enabled = false;
		MasterAudioPlaylistManager.EnterBattle();
		combatFlags = new int[Enum.GetValues(typeof(CombatFlagEnum)).Length];
		combatEnchantments.Clear();
		everythingReady = false;
		battleEnded = false;
		SpellManager.activeEffectCounter = 0;
		// Mana pools are filled before any spell costs are computed or start spells are cast.
		LoadManaPools();
		// The graph must exist first: CreateBattleTiles links each tile to gg.nodes and then
		// carves obstacles out of the graph.
		CreateGraph(mapWidth, mapHeight);
		CreateBattleTiles(mapWidth, mapHeight);
		// A city under attack turns this into a city-defence battle, with wall units built on the
		// new tiles.
		if (WorldCombatManager.attackedCity != null)
		{
			isDefendCityBattle = true;
			CreateCityWalls(WorldCombatManager.attackedCity);
			CityContentManager.InitBattle(WorldCombatManager.attackedCity);
			CityContentManager.SetUpCityBattle();
			CityContentManager.Clear();
		}
		else
		{
			isDefendCityBattle = false;
		}
		// Custom battles are always LAND. Otherwise an AIR world tile gives AIR, SEA or SHORE
		// gives SEA, and anything else gives LAND.
		if(isCustomBattle)
		{
			battleTerrain = BattleTerrainType.LAND;
		}
		else if(WorldCombatManager.battleTile.Type == WorldTileType.AIR)
		{
			battleTerrain = BattleTerrainType.AIR;
		}
		else if(WorldCombatManager.battleTile.Type == WorldTileType.SEA || WorldCombatManager.battleTile.Type == WorldTileType.SHORE)
		{
			battleTerrain = BattleTerrainType.SEA;
		}
		else
		{
			battleTerrain = BattleTerrainType.LAND;
		}
		// SMART deployment is used when the autoDeploy setting is on; Start waits here until both
		// armies are placed.
		yield return StartCoroutine(unitsMenager.DeployArmies(mapWidth, mapHeight, Settings.autoDeploy ? DeployMode.SMART : DeployMode.STANDARD));
		// City distances, spell costs and auras all depend on the deployed armies, so they run
		// after DeployArmies.
		FindNearestCities();
		LoadModifiedSpellCosts();
		ActivateAllAuras();
		yield return StartCoroutine(battleProjector.Init());
		BattleTurnControl.attackerFaction.unitsToEscape.Clear();
		BattleTurnControl.defenderFaction.unitsToEscape.Clear();
		everythingReady = true;
		battleObjects = new List<GameObject>();
		battleObjects.Add(battleGUI.gameObject);
		battleObjects.Add(mouseInput.gameObject);
		battleObjects.Add(gameObject);
		battleObjects.Add(CameraControl.perspectiveCamera.gameObject);
		battleObjects.Add(CameraControl.orthographicCamera.gameObject);
		// Start spells are cast before isBattleNow is set, so they resolve before any turn begins.
		yield return StartCoroutine(CastStartSpells());
		isBattleNow = true;
		// When the opening faction is not the player's, the AI plays its whole turn and control
		// passes on.
		if (BattleTurnControl.currentFaction != BattleTurnControl.playerFaction)
		{
			yield return StartCoroutine(ai.ManageFaction(BattleTurnControl.currentFaction));
			yield return StartCoroutine(turnMenager.NextFaction());
		}
	}

	/// <summary>
	/// Looks only at obstacles on the given layer. In a city battle all of them are destroyed.
	/// Otherwise each survives with chance% probability, and survivors are listed only if they
	/// carry a CapsuleCollider.
	/// </summary>
	public static void UpdateObstaclesList(int obstacleLayer)
	{
		obstacles.Clear();
		BattleObstacle[] obsts = FindObjectsOfType(typeof(BattleObstacle)) as BattleObstacle[];
		foreach (BattleObstacle obst in obsts)
		{
			if (obst.gameObject.layer == obstacleLayer)
			{
				if (WorldCombatManager.attackedCity != null)
				{
					// DestroyImmediate removes it at once, so the graph scan that follows no
					// longer sees its collider.
					DestroyImmediate(obst.gameObject);
					continue;
				}
				// Range(0, 100) gives 0–99. The obstacle is kept when the roll is below chance, so
				// chance 30 keeps it on 30 of 100 values.
				if (UnityEngine.Random.Range(0, 100) >= obst.chance)
				{
					DestroyImmediate(obst.gameObject);
					continue;
				}
				Collider coll = obst.GetComponent<Collider>();
				if (coll != null && coll is CapsuleCollider)
				{
					obstacles.Add(obst);
				}
			}
		}
	}

	/// <summary>
	/// With init, it measures which tiles each obstacle blocks and stores them in coveredTiles.
	/// Without init, it just marks the stored covered tiles unwalkable again.
	/// </summary>
	public static void UpdateGraphForObstacles(bool init = false)
	{
		List<BattleTile> initTiles = null;
		// Every node starts walkable, so only the collision checks below can block tiles.
		if (init)
			tiles.Cast<BattleTile>().ToList().ForEach(t => t.graphNode.walkable = true);
		foreach (BattleObstacle obst in obstacles)
		{
			Collider c = obst.GetComponent<Collider>();
			if (c != null)
			{
				if (init)
					initTiles = tiles.Cast<BattleTile>().Where(t => t.graphNode.walkable).ToList();
				if (init)
				{
					// With modifyWalkability off, the nodes inside the collider bounds get their
					// walkability from the graph's own collision test instead of being forced to a
					// value.
					GraphUpdateObject guo = new GraphUpdateObject(c.bounds);
					guo.modifyWalkability = false;
					AstarPath.active.UpdateGraphs(guo);
				}
				else
				{
					obst.coveredTiles.ForEach(t => t.graphNode.walkable = false);
				}
				if (init)
				{
					AstarPath.active.FlushGraphUpdates();
					// Covered tiles are those walkable before this obstacle's update and blocked
					// after it.
					obst.coveredTiles = initTiles.Where(t => !t.graphNode.walkable).ToList();
				}
			}
		}
		if (init)
		{
			obstaclesTiles.Clear();
			foreach (BattleObstacle obstacle in obstacles)
			{
				obstaclesTiles.AddRange(obstacle.coveredTiles);
			}
		}
	}
	
	/// <summary>
	/// Creates a width × depth grid graph, puts it in slot 0 and scans it. With a node size of 1,
	/// the centre (mapWidth/2 − 0.5) puts a 16-wide map's nodes on x = 0…15, matching tile indices.
	/// </summary>
	private void CreateGraph(int width, int height)
	{
		gg = AstarPath.active.astarData.CreateGraph(typeof(GridGraph)) as GridGraph;
		gg.depth = height;
		gg.width = width;
		gg.UpdateSizeFromWidthDepth();
		// mapWidth / 2 is integer division, so an odd width like 15 gives a centre of 6.5.
		gg.center = new Vector3(mapWidth / 2 - 0.5f, 0f, mapHeight / 2 - 0.5f);
		gg.collision.collisionCheck = true;
		gg.collision.mask = collisionLayerMask;
		gg.collision.heightCheck = false;
		gg.collision.diameter = 0f;
		// Node positions use 1000 units per world unit: straight steps cost 1000 and diagonal
		// steps 1500.
		gg.neighbourCosts = new int[] { 1000, 1000, 1000, 1000, 1500, 1500, 1500, 1500 };
		AstarPath.active.astarData.graphs[0] = gg;
		// Obstacles are rolled and pruned before Scan so the removed ones never block nodes.
		UpdateObstaclesList(LayerMask.NameToLayer("Obstacles"));
		gg.Scan();
	}

	/// <summary>
	/// Casts rays down from height 50 at the four corners of the cell centred on (x, y) and adds
	/// cross products of the hit points taken relative to Vector3.up. For the cell at (0, 0) on
	/// flat ground at y = 0, the four terms are (0,.5,−1), (−1,.5,0), (0,.5,1) and (1,.5,0). They
	/// sum to (0,2,0), which normalises to straight up.
	/// </summary>
	public static Vector3 GetUpVector(float x, float y)
	{
		RaycastHit hit;
		GetRaycastHit(new Ray(new Vector3(x - 0.5f, 50, y - 0.5f), Vector3.down), out hit);
		RaycastHit hit2;
		GetRaycastHit(new Ray(new Vector3(x + 0.5f, 50, y - 0.5f), Vector3.down), out hit2);
		RaycastHit hit3;
		GetRaycastHit(new Ray(new Vector3(x - 0.5f, 50, y + 0.5f), Vector3.down), out hit3);
		RaycastHit hit4;
		GetRaycastHit(new Ray(new Vector3(x + 0.5f, 50, y + 0.5f), Vector3.down), out hit4);
		return (Vector3.Cross(hit2.point - Vector3.up, hit.point - Vector3.up) +
			Vector3.Cross(hit.point - Vector3.up, hit3.point - Vector3.up) +
			Vector3.Cross(hit3.point - Vector3.up, hit4.point - Vector3.up) +
			Vector3.Cross(hit4.point - Vector3.up, hit2.point - Vector3.up)).normalized;
	}

	/// <summary>
	/// First pass creates each tile on the ground, tilts it to the local normal, links it to its
	/// graph node and attaches a hidden fog object. Second pass links the eight neighbours.
	/// </summary>
	private void CreateBattleTiles(int width, int height)
	{
		tiles = new BattleTile[width, height];
		for (int i = 0; i < width; i++)
		{
			for (int j = 0; j < height; j++)
			{
				RaycastHit rayhit;
				// The ray starts at height 10, so ground above that height is not hit.
				GetRaycastHit(new Ray(new Vector3(i, 10f, j), Vector3.down), out rayhit);
				GameObject go = (GameObject)Instantiate(tileTemplate, new Vector3(i, rayhit.point.y, j), Quaternion.identity);
				go.transform.up = GetUpVector(i, j);
				tiles[i, j] = go.GetComponent<BattleTile>();
				tiles[i, j].name = "BTile [" + i.ToString() + ", " + j.ToString() + "]";
				tiles[i, j].x = i;
				tiles[i, j].y = j;
				// Grid graph nodes are stored row by row along z, so on a 16-wide map tile (3, 2)
				// uses node 2 × 16 + 3 = 35.
				tiles[i, j].graphNode = gg.nodes[j * width + i];
				tiles[i, j].tileFog = Instantiate(spellMist);
				tiles[i, j].tileFog.transform.parent = tiles[i, j].transform;
				tiles[i, j].tileFog.SetActive(false);
				tiles[i, j].fogActive = false;
				tiles[i, j].tileFog.transform.position = tiles[i, j].transform.position;
				// Moves the fog 2 units along the tile's own z axis after placing it at the tile's
				// position.
				tiles[i, j].tileFog.transform.Translate(0f, 0f, -2f);
			}
		}
		for (int i = 0; i < width; i++)
		{
			for (int j = 0; j < height; j++)
			{
				// Edge tiles get null for neighbours outside the map, e.g. tile (0, 0) keeps only
				// right, up and upRight.
				if (i > 0)
					tiles[i, j].left = tiles[i - 1, j];
				else
					tiles[i, j].left = null;
				if (i < width - 1)
					tiles[i, j].right = tiles[i + 1, j];
				else
					tiles[i, j].right = null;
				if (j > 0)
					tiles[i, j].down = tiles[i, j - 1];
				else
					tiles[i, j].down = null;
				if (j < height - 1)
					tiles[i, j].up = tiles[i, j + 1];
				else
					tiles[i, j].up = null;
				if (i > 0 && j < height - 1)
					tiles[i, j].upLeft = tiles[i - 1, j + 1];
				else
					tiles[i, j].upLeft = null;
				if (i < width - 1 && j < height - 1)
					tiles[i, j].upRight = tiles[i + 1, j + 1];
				else
					tiles[i, j].upRight = null;
				if (i > 0 && j > 0)
					tiles[i, j].downLeft = tiles[i - 1, j - 1];
				else
					tiles[i, j].downLeft = null;
				if (i < width - 1 && j > 0)
					tiles[i, j].downRight = tiles[i + 1, j - 1];
				else
					tiles[i, j].downRight = null;
			}
		}
		// Builds the scene HUD objects. The HUD text is parented under the scene object named "HUD
		// root", which must exist.
		GameObject hudHolder = new GameObject("SceneHud");
		hudHolder.transform.position = tiles[width / 2, height / 2].transform.position;
		GameObject hudTarget = new GameObject("Target");
		hudTarget.transform.parent = hudHolder.transform;
		hudTarget.transform.localPosition = new Vector3(0f, 2f, 0f);
		GameObject hudTextGO = Instantiate(hudTextTemplate) as GameObject;
		hudTextGO.transform.parent = GameObject.Find("HUD root").transform;
		hudTextGO.transform.localPosition = new Vector3(0, 300, 0f);
		hudTextGO.transform.localScale = new Vector3(30f, 30f, 1f);
		sceneHUDText = hudTextGO.GetComponent<HUDText>();
		// Runs last because it needs every tile's graphNode.
		UpdateGraphForObstacles(true);
	}

	/// <summary>
	/// A wall level of −1 means no walls. Otherwise it instantiates the wall prefab for that level
	/// and turns each child named W, T or G into a wall, tower or gate unit at the child's
	/// position. All of them share one new army of the defender's faction.
	/// </summary>
	private void CreateCityWalls(WFCity c)
	{
		wallTiles.Clear();
		int level = c.WallLevel;
		if (level != -1)
		{
			walls = new List<BattleUnit>();
			gates = new List<BattleUnit>();
			towers = new List<BattleUnit>();
			// The prefab is picked by level only; the city's race affects just which unit
			// templates are used.
			string wallName = "CWalls_" + FactionRace.HIGH_MEN.ToString() + "_" + level.ToString();
			GameObject cWall = null;
			foreach (GameObject g in cityWalls)
			{
				if (g.name == wallName)
				{
					cWall = g;
					break;
				}
			}
			if (cWall != null)
			{
				GameObject wallobject = Instantiate(cWall) as GameObject;
				WorldArmyData army = new WorldArmyData();
				army.faction = BattleUnitsMenager.defender.faction;
				FactionRace castleOwner = FactionRace.HIGH_MEN;
				// The race comes from the city on the defender's tile when there is one; otherwise
				// HIGH_MEN.
				if (BattleUnitsMenager.defender.Tile != null && BattleUnitsMenager.defender.Tile.worldFeature != null && BattleUnitsMenager.defender.Tile.worldFeature.GetType() == typeof(WFCity))
				{
					castleOwner = (BattleUnitsMenager.defender.Tile.worldFeature as WFCity).race;
				}
				foreach (Transform c1 in wallobject.transform)
				{
					WorldUnitData ud = null;
					List<BattleUnit> listToInsert = null;
					if (c1.name == "W")
					{
						ud = Singleton<WorldArmyManager>.Me.GetWallUnit(castleOwner, level);
						listToInsert = me.walls;
					}
					else if (c1.name == "T")
					{
						ud = Singleton<WorldArmyManager>.Me.GetTowerUnit(castleOwner, level);
						listToInsert = me.towers;
					}
					else if (c1.name == "G")
					{
						ud = Singleton<WorldArmyManager>.Me.GetGateUnit(castleOwner, level);
						listToInsert = me.gates;
					}
					army.units.Add(ud);
					ud.army = army;
					listToInsert.Add(unitsMenager.CreateWallUnit(ud, c1.transform.position));
					// The WallTile wraps the first tile of the unit just created.
					wallTiles.Add(new WallTile(listToInsert[listToInsert.Count - 1].position.tiles[0]));
				}
				// The prefab instance only supplies positions; once the units exist it is
				// destroyed.
				Destroy(wallobject);
			}
		}
		// Walls are in the prefab's child order, so the limit is the row of the first W child's
		// unit.
		if (walls.Count > 0)
		{
			wallYLimit = walls[0].position.tiles[0].y;
		}
	}

	/// <summary>
	/// Editor context-menu action that builds walls at fakeWallsLevel without a city. Unit
	/// templates use the race of the defender's first unit, and there is no −1 check.
	/// </summary>
	[ContextMenu("fake walls")]
	public void CreateFakeCityWalls()
	{
		wallTiles.Clear();
		walls = new List<BattleUnit>();
		gates = new List<BattleUnit>();
		towers = new List<BattleUnit>();
		string wallName = "CWalls_" + FactionRace.HIGH_MEN.ToString() + "_" + fakeWallsLevel.ToString();
		GameObject cWall = null;
		foreach (GameObject g in cityWalls)
		{
			if (g.name == wallName)
			{
				cWall = g;
				break;
			}
		}
		int level = fakeWallsLevel;
		if (cWall != null)
		{
			GameObject wallobject = Instantiate(cWall) as GameObject;
			WorldArmyData army = new WorldArmyData();
			army.faction = BattleUnitsMenager.defender.faction;

			foreach (Transform c1 in wallobject.transform)
			{
				WorldUnitData ud = null;
				List<BattleUnit> listToInsert = null;
				if (c1.name == "W")
				{
					ud = Singleton<WorldArmyManager>.Me.GetWallUnit(BattleUnitsMenager.defender.units[0].stats.race, level);
					listToInsert = me.walls;
				}
				else if (c1.name == "T")
				{
					ud = Singleton<WorldArmyManager>.Me.GetTowerUnit(BattleUnitsMenager.defender.units[0].stats.race, level);
					listToInsert = me.towers;
				}
				else if (c1.name == "G")
				{
					ud = Singleton<WorldArmyManager>.Me.GetGateUnit(BattleUnitsMenager.defender.units[0].stats.race, level);
					listToInsert = me.gates;
				}
				army.units.Add(ud);
				ud.army = army;
				listToInsert.Add(unitsMenager.CreateWallUnit(ud, c1.transform.position));
				wallTiles.Add(new WallTile(listToInsert[listToInsert.Count - 1].position.tiles[0]));
			}
			Destroy(wallobject);
		}
		if (walls.Count > 0)
		{
			wallYLimit = walls[0].position.tiles[0].y;
		}
	}

	/// <summary>
	/// Editor context-menu action that calls FakeRefresh on every stored WallTile.
	/// </summary>
	[ContextMenu("refresh walls")]
	public void RefreshWalls()
	{
		foreach (WallTile wt in wallTiles)
		{
			wt.FakeRefresh();
		}
	}
	
	/// <summary>
	/// Each effect's coroutine is started on battleGUI, so they run side by side. The battlefield
	/// effect remover is called right away rather than after they finish.
	/// </summary>
	public static void ApplyOngoingEffects()
	{
		foreach (OngoingEffect oe in currentOngoingEffects)
		{
			battleGUI.StartCoroutine(oe.ApplyEffect());
		}
		SpellManager.BattlefieldEffectRemover();
	}
	
	/// <summary>
	/// Rounds world x and z to the nearest tile index, e.g. (3.4, y, 7.6) gives [3, 8]. Positions
	/// outside the map throw an index exception.
	/// </summary>
	public static BattleTile GetTileAtPosition(Vector3 pos)
	{
		return Tiles[Mathf.RoundToInt(pos.x),Mathf.RoundToInt(pos.z)];
	}
	
	/// <summary>
	/// Node positions are in thousandths and the division is integer, so 3499 gives 3 before
	/// rounding.
	/// </summary>
	public static BattleTile GetTileAtPosition(Node node)
	{
		Vector3 gnodepos = new Vector3(node.position.x / 1000, node.position.y / 1000, node.position.z / 1000);
		return GetTileAtPosition(gnodepos);
	}

	/// <summary>
	/// G and H toggle the grid outline and fill projectors. In dev mode, Y spawns five test units
	/// per side, and keypad plus or minus changes the unit move speed modifier by 0.01.
	/// </summary>
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.G))
		{
			grid.GetComponent<Projector>().enabled = !grid.GetComponent<Projector>().enabled;
		}
		if (Input.GetKeyDown(KeyCode.H))
		{
			gridFill.GetComponent<Projector>().enabled = !gridFill.GetComponent<Projector>().enabled;
		}
		if (WorldGlobal.devMode)
		{
			if (Input.GetKeyDown(KeyCode.Y))
			{
				SpawnRandomUnits(true, 5);
				SpawnRandomUnits(false, 5);
			}
			if (Input.GetKeyDown(KeyCode.KeypadPlus))
			{
				UnitSpeedInfo.moveTranslateSpeedMod += 0.01f;
			}
			if (Input.GetKeyDown(KeyCode.KeypadMinus))
			{
				UnitSpeedInfo.moveTranslateSpeedMod -= 0.01f;
			}
		}
	}

	/// <summary>
	/// Keeps retrying until each unit is placed. It alternates between two column cursors that
	/// start at 7 and 8 and each advance after a try, so one row tries columns 7, 8, 8, 9, 9, 10,
	/// 10, 11, 11, 12. Then it moves one row toward the middle: up from row 0 for attackers, down
	/// from row 14 for defenders.
	/// </summary>
	private void SpawnRandomUnits(bool attacker, int number)
	{
		bool first = true;
		int firstColumn = 7;
		int secondColumn = 8;
		int y = attacker ? 0 : 14;
		for (int i = 0; i < number; i++)
		{
			bool success = false;
			// Ids 0–24 are rolled until one exists in the unit template dictionary.
			int id = UnityEngine.Random.Range(0, 25);
			while (!Singleton<WorldArmyManager>.Me.unitsTemplate.ContainsKey(id))
			{
				id = UnityEngine.Random.Range(0, 25);
			}
			do
			{
				if (first)
				{
					first = false;
					// A tile counts as free only if it has no unit and no 2×2 unit covering it.
					if (tiles[firstColumn, y].unit == null && !tiles[firstColumn, y].HasUnit(UnitSize.S2x2))
					{
						unitsMenager.AddFakeUnit(firstColumn, y, id, attacker);
						success = true;
					}
					firstColumn++;
				}
				else
				{
					first = true;
					if (tiles[secondColumn, y].unit == null && !tiles[secondColumn, y].HasUnit(UnitSize.S2x2))
					{
						unitsMenager.AddFakeUnit(secondColumn, y, id, attacker);
						success = true;
					}
					secondColumn++;
				}
				if (secondColumn == 13)
				{
					if (attacker)
						y++;
					else
						y--;
					firstColumn = 7;
					secondColumn = 8;
				}
			} while (!success);
		}
	}

	/// <summary>
	/// Resolves the rest of the fight by auto-battle. The escape flag passed is true only outside
	/// cities and features, and when a defender escape tile exists. Units left with no hit points
	/// are then removed one at a time before the normal end sequence starts.
	/// </summary>
	public IEnumerator EndBattleNow()
	{
		AIAutoBattleResult result;
		AIAutoBattle battle;
		AIAutoBattle.TestFight(BattleUnitsMenager.attacker, BattleUnitsMenager.defender, WorldCombatManager.attackedCity, WallBreached,
			WorldCombatManager.attackedCity == null && WorldCombatManager.attackedFeature == null && defenderEscapeTile != null,
			false, false, out result, out battle);
		result.MakeResultAlive(true);
		battle.CollectDeadBodies();
		// Units already in either defeated list are excluded so they are not removed a second
		// time.
		List<BattleUnit> toRemove = BattleUnitsMenager.AllUnits.Except(BattleUnitsMenager.attackerDefeatedUnits).Except(BattleUnitsMenager.defenderDefeatedUnits).ToList();
		foreach (BattleUnit u in toRemove.Where(uu => uu.Stats.hitPoints <= 0))
		{
			yield return StartCoroutine(unitsMenager.RemoveUnitCoroutine(u, UnitRemoveCause.DAMAGE));
		}
		// EndBattle is started, not awaited, so this coroutine finishes at once.
		StartCoroutine(EndBattle());
	}

	/// <summary>
	/// Waits until kill animations, attacks and moves are done, then settles the battle. Dead and
	/// summoned units are removed before FindWinner so its checks see the final armies.
	/// battleResults is set before revival, experience and necromancy read it.
	/// </summary>
	public IEnumerator EndBattle(bool forcePlayerWin = false)
	{
		if (battleEnded)
		{
			yield break;
		}
		battleEnded = true;
		foreach (BattleUnit u in BattleUnitsMenager.AllUnits)
		{
			while (!u.AreMembersEndsKillAnim)
			{
				yield return null;
			}
		}
		while (BattleUnitsMenager.someoneIsAttacking || BattleUnitsMenager.someoneIsMoving)
		{
			yield return null;
		}
		currentSpell = null;
		battleGUI.SetCursor(4);
		SpellManager.activeEffectCounter = 0;
		spellCastThisTurn = false;
		isBattleNow = false;
		yield return StartCoroutine(BlazingMartyr());
		unitsMenager.RemoveDeadUnits();
		unitsMenager.Unsummoning();
		FindWinner(forcePlayerWin);
		// Living charmed units are taken out of the side list they now sit in. They go to that
		// side's defeated list and leave that side's world army.
		RestoreCharmedUnits();
		CleanPoisonAndBleeding();
		BreathOfLife();
		RemoveAllSpells();
		RestoreMana();
		foreach (BattleUnit u in BattleUnitsMenager.AllUnits)
		{
			u.Stats.RemoveAbility(SpecialAbility.Cursed);
		}
		CalculateExperience();
		// The world-level defeated lists are rebuilt after BreathOfLife, so revived units are not
		// in them. The player and enemy lists point to the same list objects.
		WorldCombatManager.attackerDefeatedUnits = new List<WorldUnitData>();
		WorldCombatManager.defenderDefeatedUnits = new List<WorldUnitData>();
		foreach (BattleUnit bu in BattleUnitsMenager.attackerDefeatedUnits)
		{
			WorldCombatManager.attackerDefeatedUnits.Add(bu.worldUnit);
		}
		foreach (BattleUnit bu in BattleUnitsMenager.defenderDefeatedUnits)
		{
			WorldCombatManager.defenderDefeatedUnits.Add(bu.worldUnit);
		}
		if(BattleTurnControl.attackerFaction.isControledByPlayer)
		{
			WorldCombatManager.playerDefeatedUnits = WorldCombatManager.attackerDefeatedUnits;
			WorldCombatManager.enemyDefeatedUnits = WorldCombatManager.defenderDefeatedUnits;
		}
		else
		{
			WorldCombatManager.playerDefeatedUnits = WorldCombatManager.defenderDefeatedUnits;
			WorldCombatManager.enemyDefeatedUnits = WorldCombatManager.attackerDefeatedUnits;
		}
		
		if (!isCustomBattle)
		{
			// Units in the attacker's create-undead list may rise into the defender's army, and
			// vice versa. This happens only when the receiving side still has living units.
			if (BattleUnitsMenager.attackerCreateUndeadUnits.Count > 0 && BattleUnitsMenager.DefenderAliveUnits.Count > 0)
			{
				CreateUndead(BattleUnitsMenager.defender, BattleUnitsMenager.attackerCreateUndeadUnits);
			}
			if (BattleUnitsMenager.defenderCreateUndeadUnits.Count > 0 && BattleUnitsMenager.AttackerAliveUnits.Count > 0)
			{
				CreateUndead(BattleUnitsMenager.attacker, BattleUnitsMenager.defenderCreateUndeadUnits);
			}
		}
		
		Necromancy();
		if (!isCustomBattle)
		{
			// Units in the create-undead lists are excluded here so they cannot be used as corpses
			// again.
			Necromastery(BattleUnitsMenager.attackerDefeatedUnits.Except(BattleUnitsMenager.attackerCreateUndeadUnits).ToList(), BattleUnitsMenager.defenderDefeatedUnits.Except(BattleUnitsMenager.defenderCreateUndeadUnits).ToList());
			// && binds tighter than ||, so this reads: attacker won and the player attacked, or
			// defender won and the player defended.
			if (battleResults == BattleWinner.ATTACKER && BattleTurnControl.playerFaction == BattleTurnControl.attackerFaction || battleResults == BattleWinner.DEFENDER && BattleTurnControl.playerFaction == BattleTurnControl.defenderFaction)
			{
				StatsAndAchievements.UnlockAchievement("WIN_BATTLE");
			}
		}
		unitsMenager.StopAllCoroutines();
		if (!hideOnlyOnce)
		{
			hideOnlyOnce = true;
			Singleton<WorldCombatManager>.Me.HideBattleMap(isCustomBattle);
		}
	}
	
	/// <summary>
	/// Custom battles give both sides 200 mana. Otherwise each sorcerer side moves up to
	/// MaxBattlemapMana from its crystals into the battle pool: with max 200, 350 crystals become
	/// 200 in battle and 150 left, while 120 become 120 and 0. RestoreMana returns what is unspent.
	/// </summary>
	public void LoadManaPools()
	{
		if (isCustomBattle)
		{
			(BattleTurnControl.attackerFaction as WorldSorcererLord).battlemapMana = 200f;
			(BattleTurnControl.defenderFaction as WorldSorcererLord).battlemapMana = 200f;
		}
		else
		{
			if (BattleTurnControl.attackerFaction.IsSorcerer)
			{
				if ((BattleTurnControl.attackerFaction as WorldSorcererLord).manaCrystals >= (BattleTurnControl.attackerFaction as WorldSorcererLord).MaxBattlemapMana)
				{
					(BattleTurnControl.attackerFaction as WorldSorcererLord).battlemapMana = (BattleTurnControl.attackerFaction as WorldSorcererLord).MaxBattlemapMana;
					(BattleTurnControl.attackerFaction as WorldSorcererLord).manaCrystals -= (BattleTurnControl.attackerFaction as WorldSorcererLord).MaxBattlemapMana;
				}
				else
				{
					(BattleTurnControl.attackerFaction as WorldSorcererLord).battlemapMana = (BattleTurnControl.attackerFaction as WorldSorcererLord).manaCrystals;
					(BattleTurnControl.attackerFaction as WorldSorcererLord).manaCrystals = 0f;
				}
			}
			if (BattleTurnControl.defenderFaction.IsSorcerer)
			{
				if ((BattleTurnControl.defenderFaction as WorldSorcererLord).manaCrystals >= (BattleTurnControl.defenderFaction as WorldSorcererLord).MaxBattlemapMana)
				{
					(BattleTurnControl.defenderFaction as WorldSorcererLord).battlemapMana = (BattleTurnControl.defenderFaction as WorldSorcererLord).MaxBattlemapMana;
					(BattleTurnControl.defenderFaction as WorldSorcererLord).manaCrystals -= (BattleTurnControl.defenderFaction as WorldSorcererLord).MaxBattlemapMana;
				}
				else
				{
					(BattleTurnControl.defenderFaction as WorldSorcererLord).battlemapMana = (BattleTurnControl.defenderFaction as WorldSorcererLord).manaCrystals;
					(BattleTurnControl.defenderFaction as WorldSorcererLord).manaCrystals = 0f;
				}
			}
		}
		BattleGUI.UpdateManabar();
	}

	/// <summary>
	/// Editor context-menu action that logs how many tiles NeighboursXxX(testX) returns for tile
	/// (8, 8).
	/// </summary>
	[ContextMenu("TileCheck")]
	public void TileChecker()
	{
		Debug.Log(tiles[8, 8].NeighboursXxX(testX).Count);
	}
	
	/// <summary>
	/// Clears the poison and bleeding dice of living units on both sides.
	/// </summary>
	public void CleanPoisonAndBleeding()
	{
		foreach (BattleUnit u in BattleUnitsMenager.AttackerAliveUnits)
		{
			u.Stats.poisonDice.Clear();
			u.Stats.bleedingDice.Clear();
		}
		foreach (BattleUnit u in BattleUnitsMenager.DefenderAliveUnits)
		{
			u.Stats.poisonDice.Clear();
			u.Stats.bleedingDice.Clear();
		}
	}

	/// <summary>
	/// Uses the Terrain height plus the terrain's own y offset when a Terrain exists. Otherwise it
	/// casts a ray down from 100 above pos on the ground mask and returns 0 if nothing is hit.
	/// </summary>
	public static float SampleHeight(Vector3 pos)
	{
		// Reads `me` before either branch, so Awake must have assigned it even when a Terrain is
		// used.
		int layerMask = (int)me.groundLayerMask;
		if (activeTerrain != null)
		{
			return activeTerrain.SampleHeight(pos) + activeTerrain.transform.position.y;
		}
		else
		{
			RaycastHit hit;
			Ray ray = new Ray(new Vector3(pos.x, pos.y + 100f, pos.z), Vector3.down);
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
			{
				return hit.point.y;
			}
		}
		return 0f;
	}
	
	/// <summary>
	/// With a Terrain, only its collider is tested and the layer mask is ignored; otherwise physics
	/// raycasts against the ground layers.
	/// </summary>
	public static bool GetRaycastHit(Ray ray, out RaycastHit hit)
	{
		if (activeTerrain != null)
		{
			return activeTerrain.GetComponent<Collider>().Raycast(ray, out hit, Mathf.Infinity);
		}
		int layerMask = (int)me.groundLayerMask;
		return Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask);
	}

	public static void GetChestRewards()
	{
		foreach (BCChestReward cr in chestRewards)
		{
			cr.ReceiveReward();
		}
	}

	/// <summary>
	/// All enchantments get their upkeep first; then those flagged killMe are removed, walking
	/// backwards so the indices still to visit stay valid.
	/// </summary>
	public static void ManageCombatEnchantments()
	{
		combatEnchantments.ForEach(a => a.Upkeep());
		for (int i = combatEnchantments.Count - 1; i >= 0; i--)
		{
			if (combatEnchantments[i].killMe)
			{
				combatEnchantments.Remove(combatEnchantments[i]);
			}
		}
	}
	
	/// <summary>
	/// Disintegrated, Ethereal and Construct targets are skipped. Each other target rises with
	/// probability createUndeadChance, becomes Undead and is fully healed. Risen units fill the
	/// army's free capacity first; the rest go to a new army on the first neighbouring tile that
	/// has no army and no feature.
	/// </summary>
	private void CreateUndead(WorldArmyData army, List<BattleUnit> targets)
	{
		List<BattleUnit> toInsert = new List<BattleUnit>();
		foreach (BattleUnit target in targets)
		{
			if (target.Stats.disintegrated)
				continue;
			if (target.Stats.HasAbility(SpecialAbility.Ethereal))
			{
				continue;
			}
			if (target.Stats.HasAbility(SpecialAbility.Construct))
			{
				continue;
			}
			if (UnityEngine.Random.value <= Constants.Other.createUndeadChance)
			{
				toInsert.Add(target);
			}
		}
		foreach (BattleUnit bu in toInsert)
		{
			bu.Stats.AddAbility(SpecialAbility.Undead);
			bu.Stats.hitPoints = bu.Stats.MaxHitPoints;
			bu.Stats.FullHeal();
		}
		// Example: capacity 8 with 6 units and 3 risen gives insertMax 2. Two units join and the
		// third goes to the overflow army.
		if (army.capacity - army.units.Count >= toInsert.Count)
		{
			foreach (BattleUnit bu in toInsert)
			{
				bu.worldUnit.army = army;
				army.units.Add(bu.worldUnit);
			}
		}
		else
		{
			int insertMax = army.capacity - army.units.Count;
			for (int i = 0; i < insertMax; i++)
			{
				toInsert[i].worldUnit.army = army;
				army.units.Add(toInsert[i].worldUnit);
			}
			WorldTileData potential = null;
			foreach(WorldTileData d in army.Tile.Neighbours8)
			{
				if(d.army == null && d.worldFeature == null)
				{
					potential = d;
					break;
				}
			}
			// If no neighbour is free, the overflow units are not added to any army.
			if(potential != null)
			{
				WorldArmyData newArmy;
				Singleton<WorldArmyManager>.Me.CreateUnit(0, potential, army.faction, out newArmy, false, -1, AIArmyType.EMPTY, true);
				// The army created here is emptied so it holds only the overflow units added next.
				newArmy.units.Clear();
				for(int i = insertMax; i < toInsert.Count; i++)
				{
					toInsert[i].worldUnit.army = newArmy;
					newArmy.units.Add(toInsert[i].worldUnit);
				}
			}
		}
	}
	
	/// <summary>
	/// Walks the corpses backwards. Units whose corpse is used, disintegrated, Ethereal, Construct
	/// or of spawn id 111 are skipped. Each other corpse, with chance disciplineNecromancyChance,
	/// creates a spawn-id-111 unit on the army's tile for that faction and marks the corpse used.
	/// </summary>
	private void Necromancy(WorldArmyData army, List<BattleUnit> targets)
	{
		for (int i = targets.Count; i > 0; i--)
		{
			BattleUnit u = targets[i - 1];
			if (u.corspeUsed)
			{
				continue;
			}
			if (u.Stats.disintegrated)
				continue;
			if (u.Stats.HasAbility(SpecialAbility.Ethereal))
			{
				continue;
			}
			if (u.Stats.HasAbility(SpecialAbility.Construct))
			{
				continue;
			}
			if (u.worldUnit.spawnId == 111)
			{
				continue;
			}
			if (UnityEngine.Random.Range(0f, 1f) <= Constants.DisciplineConsts.disciplineNecromancyChance)
			{
				Singleton<WorldArmyManager>.Me.CreateUnit(111, army.Tile, army.faction, isCustomBattle, -1, AIArmyType.EMPTY, true);
				u.corspeUsed = true;
			}
		}
	}
	
	/// <summary>
	/// Runs only if an empty tile is found near the defender's tile. Every created unit goes on
	/// that single tile for the roaming faction. Eligibility matches Necromancy, and the chance is
	/// the NECROMANCY_SPAWNING_BONUS flag read as a percentage, e.g. 25 succeeds on 25 of 100
	/// rolls.
	/// </summary>
	private void Necromastery(List<BattleUnit> targetsA, List<BattleUnit> targetsB)
	{
		WorldTileData availableTile;
		if (SpellManager.FindEmptyTileForArmy(BattleUnitsMenager.defender.Tile, out availableTile))
		{
			List<BattleUnit> targets = new List<BattleUnit>();
			targets.AddRange(targetsA);
			targets.AddRange(targetsB);
			foreach (BattleUnit u in targets)
			{
				if (u.corspeUsed)
				{
					continue;
				}
				if (u.Stats.disintegrated)
					continue;
				if (u.Stats.HasAbility(SpecialAbility.Ethereal))
				{
					continue;
				}
				if (u.Stats.HasAbility(SpecialAbility.Construct))
				{
					continue;
				}
				if (u.worldUnit.spawnId == 111)
				{
					continue;
				}
				if (UnityEngine.Random.Range(0, 100) < WorldGlobal.flags[(int)GlobalFlags.NECROMANCY_SPAWNING_BONUS])
				{
					u.corspeUsed = true;
					Singleton<WorldArmyManager>.Me.CreateUnit(111, availableTile, WorldGlobal.roamingsFaction, false, -1, AIArmyType.EMPTY, true);
				}
			}
		}
	}

	/// <summary>
	/// A draw gives no experience or fame. Otherwise the winner earns, for each defeated enemy
	/// unit, expYield × level × (starting squads / max squads), truncated per unit. Example: 100 ×
	/// 3 × 5/10 = 150.
	/// </summary>
	public void CalculateExperience()
	{
		lastFameGained = 0;
		if (battleResults == BattleWinner.DRAW)
		{
			lastExperienceGained = 0f;
			return;
		}
		int experienceReward = 0;
		if (battleResults == BattleWinner.ATTACKER)
		{
			foreach (BattleUnit u1 in BattleUnitsMenager.defenderDefeatedUnits)
			{
				experienceReward += (int)(u1.worldUnit.expYield * u1.Stats.level * ((float)u1.Stats.startingSquadCount / u1.Stats.maxSquadCount));
			}
			// Fame is taken before the Enlightened bonus, with integer division: a 3000 total
			// gives 2 fame.
			lastFameGained = experienceReward / 1500;
			if (BattleTurnControl.attackerFaction.IsSorcerer && (BattleTurnControl.attackerFaction as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Enlightened))
			{
				experienceReward = (int)(experienceReward * (1f + Constants.DisciplineConsts.disciplineEnlightenedBonus));
			}
			// The reward is split evenly among living units that can level up. A 3600 total over 4
			// units gives 900 each; with none, everyone gets 0.
			List<BattleUnit> killableUnits = BattleUnitsMenager.AttackerAliveUnits.Where(a => a.worldUnit.CanLevelUp).ToList();
			if (killableUnits.Count == 0)
				experienceReward = 0;
			else
				experienceReward /= killableUnits.Count;
			lastExperienceGained = experienceReward;
			foreach (BattleUnit u2 in killableUnits)
			{
				u2.Stats.ReceiveExperience(experienceReward, u2.worldUnit.army.faction);
			}
			if (!isCustomBattle)
			{
				// fame finder
				if (BattleUnitsMenager.attacker.faction.IsSorcerer)
				{
					(BattleUnitsMenager.attacker.faction as WorldSorcererLord).Fame += lastFameGained;
				}
				if (BattleUnitsMenager.defender.faction.IsSorcerer)
				{
					(BattleUnitsMenager.defender.faction as WorldSorcererLord).Fame -= lastFameGained;
				}
				// Fame is moved from the loser's sorcerer to the winner's. The reported value is
				// then negated when the attacker is not the current world-turn faction.
				if (WorldTurnManager.currentFaction != BattleUnitsMenager.attacker.faction)
				{
					lastFameGained = -lastFameGained;
				}
			}
		}
		else
		{
			foreach (BattleUnit u4 in BattleUnitsMenager.attackerDefeatedUnits)
			{
				// Here a maxSquadCount of 0 is treated as 1.
				experienceReward += (int)(u4.worldUnit.expYield * u4.Stats.level * ((float)u4.Stats.startingSquadCount / Mathf.Max(u4.Stats.maxSquadCount, 1)));
			}
			lastFameGained = experienceReward / 1500;
			if (BattleTurnControl.defenderFaction.IsSorcerer && (BattleTurnControl.defenderFaction as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Enlightened))
			{
				experienceReward = (int)(experienceReward * (1f + Constants.DisciplineConsts.disciplineEnlightenedBonus));
			}
			List<BattleUnit> killableUnits = BattleUnitsMenager.DefenderAliveUnits.Where(a => a.worldUnit.CanLevelUp).ToList();
			if (killableUnits.Count == 0)
				experienceReward = 0;
			else
				experienceReward /= killableUnits.Count;
			lastExperienceGained = experienceReward;
			foreach (BattleUnit u3 in killableUnits)
			{
				u3.Stats.ReceiveExperience(experienceReward, u3.worldUnit.army.faction);
			}
			if (!isCustomBattle)
			{
				// fame finder
				if (BattleUnitsMenager.attacker.faction.IsSorcerer)
				{
					(BattleUnitsMenager.attacker.faction as WorldSorcererLord).Fame -= lastFameGained;
				}
				if (BattleUnitsMenager.defender.faction.IsSorcerer)
				{
					(BattleUnitsMenager.defender.faction as WorldSorcererLord).Fame += lastFameGained;
				}
				// In this branch the reported fame is negated when the defender is not the current
				// player faction.
				if (WorldGlobal.currentPlayerFaction != BattleUnitsMenager.defender.faction)
				{
					lastFameGained = -lastFameGained;
				}
			}
		}
	}
	
	/// <summary>
	/// Finds each side's nearest own city, starting from a ceiling of 4096. If no city is closer,
	/// the previous distance value stays. Distances in both loops are measured from the defender's
	/// tile. The player's side then gets a log line with its spell distance modifier.
	/// </summary>
	public void FindNearestCities()
	{
		int record = 4096;
		defenderOnCorrectPlane = false;
		attackerOnCorrectPlane = false;
		foreach (WFCity c in BattleUnitsMenager.attacker.faction.cities)
		{
			if (c.tile.plane == BattleUnitsMenager.attacker.Tile.plane)
			{
				attackerOnCorrectPlane = true;
			}
			float distance = BattleUnitsMenager.defender.Tile.plane.Distance(BattleUnitsMenager.defender.Tile, c.tile, false);
			if (distance < record)
			{
				record = (int)distance;
				attackerCityDistance = (int)distance;
			}
		}
		record = 4096;
		foreach (WFCity c in BattleUnitsMenager.defender.faction.cities)
		{
			if (c.tile.plane == BattleUnitsMenager.defender.Tile.plane)
			{
				defenderOnCorrectPlane = true;
			}
			float distance = BattleUnitsMenager.defender.Tile.plane.Distance(BattleUnitsMenager.defender.Tile, c.tile, false);
			if (distance < record)
			{
				record = (int)distance;
				defenderCityDistance = (int)distance;
			}
		}
		if (!isCustomBattle)
		{
			if (BattleUnitsMenager.attacker.faction.isControledByPlayer)
			{
				combatLog.LogBoth(string.Format(Localization.Localize("log_penalty"), SpellManager.GetDistanceModifier(BattleUnitsMenager.attacker.faction).ToString(), attackerOnCorrectPlane ? attackerCityDistance.ToString() : Localization.Localize("log_penalty_crossPlane")));
			}
			else if (BattleUnitsMenager.defender.faction.isControledByPlayer)
			{
				combatLog.LogBoth(string.Format(Localization.Localize("log_penalty"), SpellManager.GetDistanceModifier(BattleUnitsMenager.defender.faction).ToString(), defenderOnCorrectPlane ? defenderCityDistance.ToString() : Localization.Localize("log_penalty_crossPlane")));
			}
		}
	}
	
	/// <summary>
	/// Reprices every spell of both factions; non-sorcerer factions are skipped.
	/// </summary>
	public void LoadModifiedSpellCosts()
	{
		LoadModifiedSpellCosts(BattleTurnControl.attackerFaction);
		LoadModifiedSpellCosts(BattleTurnControl.defenderFaction);
	}
	
	/// <summary>
	/// Cost is manaCastCost × distance modifier × (1 − matching discipline discounts − Channeler
	/// discount), truncated. Example: 40 × 1.5 × (1 − 0.25) = 45 for a Summon spell with a 0.25
	/// Summoner discount and no Channeler.
	/// </summary>
	public void LoadModifiedSpellCosts(WorldFaction player)
	{
		if (!player.IsSorcerer)
		{
			return;
		}
		float modifier;
		float discount = 0f;
		if ((player as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Channeler))
		{
			discount = Constants.DisciplineConsts.disciplineChannelerDiscount;
		}
		foreach (KeyValuePair<int, TacticalSpell> spell in (player as WorldSorcererLord).tacticalSpellbook)
		{
			modifier = 1f;
			if (spell.Value.descriptors.Contains(descriptorType.Summon) && (player as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Summoner))
			{
				modifier -= Constants.DisciplineConsts.disciplineSummonerDiscount;
			}
			if (spell.Value.descriptors.Contains(descriptorType.MindAffecting) && (player as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Hypnotist))
			{
				modifier -= Constants.DisciplineConsts.disciplineHypnotistDiscount;
			}
			if (spell.Value.descriptors.Contains(descriptorType.Enchant) && (player as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Enchanter))
			{
				modifier -= Constants.DisciplineConsts.disciplineEnchanterDiscount;
			}
			spell.Value.modifiedCastingCost = (int)(spell.Value.manaCastCost * SpellManager.GetDistanceModifier(player) * (modifier - discount));
		}
	}
	
	/// <summary>
	/// The living-unit list is read once and walked from the end. Units with a positive local flag
	/// 7 are set to 0 hit points and removed, each followed by a four-frame wait.
	/// </summary>
	public IEnumerator BlazingMartyr()
	{
		List<BattleUnit> units = BattleUnitsMenager.AllAliveUnits;
		for (int i = BattleUnitsMenager.AllAliveUnits.Count - 1; i >= 0; i--)
		{
			if (units[i].Stats.localFlags[7] > 0)
			{
				units[i].Stats.hitPoints = 0;
				unitsMenager.RemoveUnit(units[i], UnitRemoveCause.DAMAGE);
				yield return null;
				yield return null;
				yield return null;
				yield return null;
			}
		}
	}

	/// <summary>
	/// Only the winning side's defeated units are checked. Those with a positive local flag 6 that
	/// were not disintegrated are recreated by id on their army's tile and taken off the defeated
	/// list. Walking backwards keeps RemoveAt indices valid.
	/// </summary>
	public void BreathOfLife()
	{
		if (battleResults == BattleWinner.DRAW)
			return;
		if (battleResults == BattleWinner.ATTACKER)
		{
			for (int i = BattleUnitsMenager.attackerDefeatedUnits.Count; i > 0; i--)
			{
				if (BattleUnitsMenager.attackerDefeatedUnits[i - 1].Stats.localFlags[6] > 0 && !BattleUnitsMenager.attackerDefeatedUnits[i - 1].Stats.disintegrated)
				{
					Singleton<WorldArmyManager>.Me.CreateUnit(BattleUnitsMenager.attackerDefeatedUnits[i - 1].worldUnit.id, BattleUnitsMenager.attacker.Tile, BattleUnitsMenager.attacker.faction, isCustomBattle, -1, AIArmyType.EMPTY, true);
					BattleUnitsMenager.attackerDefeatedUnits.RemoveAt(i - 1);
				}
			}
		}
		else
		{
			for (int i = BattleUnitsMenager.defenderDefeatedUnits.Count; i > 0; i--)
			{
				if (BattleUnitsMenager.defenderDefeatedUnits[i - 1].Stats.localFlags[6] > 0 && !BattleUnitsMenager.defenderDefeatedUnits[i - 1].Stats.disintegrated)
				{
					Singleton<WorldArmyManager>.Me.CreateUnit(BattleUnitsMenager.defenderDefeatedUnits[i - 1].worldUnit.id, BattleUnitsMenager.defender.Tile, BattleUnitsMenager.defender.faction, isCustomBattle, -1, AIArmyType.EMPTY, true);
					BattleUnitsMenager.defenderDefeatedUnits.RemoveAt(i - 1);
				}
			}
		}
	}
	
	/// <summary>
	/// A forced win goes to the player's side. Otherwise the attacker wins only if the defender is
	/// dead and the attacker is not. Both dead is a draw, and any battle where the defender still
	/// has units counts as a defender win.
	/// </summary>
	public void FindWinner(bool forcePlayerWin)
	{
		if (forcePlayerWin)
		{
			if (BattleTurnControl.playerFaction == BattleTurnControl.attackerFaction)
			{
				battleResults = BattleWinner.ATTACKER;
			}
			else
			{
				battleResults = BattleWinner.DEFENDER;
			}
		}
		else
		{
			if (BattleUnitsMenager.DefenderIsDead)
			{
				if (BattleUnitsMenager.AttackerIsDead)
				{
					battleResults = BattleWinner.DRAW;
					if (BattleTurnControl.attackerFaction == WorldGlobal.currentPlayerFaction || BattleTurnControl.defenderFaction == WorldGlobal.currentPlayerFaction)
					{
						StatsAndAchievements.UnlockAchievement("DRAW_BATTLE");
					}
				}
				else
				{
					battleResults = BattleWinner.ATTACKER;
				}
			}
			else
			{
				battleResults = BattleWinner.DEFENDER;
			}
		}
	}
	
	/// <summary>
	/// Removes spells from every tile and from every unit standing on a tile, and removes all
	/// combat enchantments. All loops run backwards because RemoveSpell and Remove take entries out
	/// of the lists being walked.
	/// </summary>
	public void RemoveAllSpells()
	{
		foreach (BattleTile t in tiles)
		{
			for (int i = t.currentTacticalSpells.Count; i > 0; i--)
			{
				t.currentTacticalSpells[i - 1].RemoveSpell(t, false);
			}
			if (t.unit != null)
			{
				for (int i = t.unit.currentTacticalSpells.Count; i > 0; i--)
				{
					t.unit.currentTacticalSpells[i - 1].RemoveSpell(t, false);
				}
			}
		}
		for (int i = combatEnchantments.Count - 1; i >= 0; i--)
		{
			// The bounds check skips indices that no longer exist if an earlier Remove shortened
			// the list.
			if (combatEnchantments.Count > i)
				combatEnchantments[i].Remove();
		}
		combatEnchantments.Clear();
	}
	
	/// <summary>
	/// Returns each sorcerer's unspent battle mana to its crystals, matching what LoadManaPools
	/// took.
	/// </summary>
	public void RestoreMana()
	{
		if (BattleTurnControl.defenderFaction.IsSorcerer)
		{
			(BattleTurnControl.defenderFaction as WorldSorcererLord).manaCrystals += (BattleTurnControl.defenderFaction as WorldSorcererLord).battlemapMana;
		}
		if (BattleTurnControl.attackerFaction.IsSorcerer)
		{
			(BattleTurnControl.attackerFaction as WorldSorcererLord).manaCrystals += (BattleTurnControl.attackerFaction as WorldSorcererLord).battlemapMana;
		}
	}
	
	/// <summary>
	/// Skipped for custom battles and draws. Only a winning sorcerer with the Necromancer
	/// discipline raises corpses, from both sides' defeated units minus the create-undead lists.
	/// </summary>
	public void Necromancy()
	{
		if (isCustomBattle)
		{
			return;
		}
		if (battleResults == BattleWinner.DRAW)
			return;
		if (battleResults == BattleWinner.ATTACKER && WorldCombatManager.attacker.faction.IsSorcerer && (WorldCombatManager.attacker.faction as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Necromancer))
		{
			Necromancy(BattleUnitsMenager.attacker, BattleUnitsMenager.attackerDefeatedUnits.Concat(BattleUnitsMenager.defenderDefeatedUnits).Except(BattleUnitsMenager.attackerCreateUndeadUnits).Except(BattleUnitsMenager.defenderCreateUndeadUnits).ToList());
		}
		else if (battleResults == BattleWinner.DEFENDER && WorldCombatManager.defender.faction.IsSorcerer && (WorldCombatManager.defender.faction as WorldSorcererLord).disciplines.Contains(DisciplineEnum.Necromancer))
		{
			Necromancy(BattleUnitsMenager.defender, BattleUnitsMenager.attackerDefeatedUnits.Concat(BattleUnitsMenager.defenderDefeatedUnits).Except(BattleUnitsMenager.attackerCreateUndeadUnits).Except(BattleUnitsMenager.defenderCreateUndeadUnits).ToList());
		}
	}
	
	/// <summary>
	/// For each living charmed unit, its presence in attackerUnits decides which side it is dropped
	/// from. The charmed list is emptied afterwards.
	/// </summary>
	public void RestoreCharmedUnits()
	{
		foreach (BattleUnit u in BattleUnitsMenager.charmedUnits)
		{
			if (!u.IsAlive)
			{
				continue;
			}
			if (BattleUnitsMenager.attackerUnits.Contains(u))
			{
				BattleUnitsMenager.attackerUnits.Remove(u);
				BattleUnitsMenager.attackerDefeatedUnits.Add(u);
				if (BattleUnitsMenager.attacker.units.Contains(u.worldUnit))
				{
					BattleUnitsMenager.attacker.units.Remove(u.worldUnit);
				}
			}
			else
			{
				BattleUnitsMenager.defenderUnits.Remove(u);
				BattleUnitsMenager.defenderDefeatedUnits.Add(u);
				if (BattleUnitsMenager.defender.units.Contains(u.worldUnit))
				{
					BattleUnitsMenager.defender.units.Remove(u.worldUnit);
				}
			}
		}
		BattleUnitsMenager.charmedUnits.Clear();
	}

	/// <summary>
	/// The attacker escapes back to its own world tile. The defender's escape tile is one step from
	/// its tile, away from the attacker on each axis: defender (10, 5) and attacker (11, 5) give
	/// (9, 5). Coordinates past a plane edge wrap to the other side.
	/// </summary>
	public static void FindEscapeTiles()
	{
		if (isCustomBattle)
			return;
		attackerEscapeTile = WorldCombatManager.attacker.Tile;
		numberOfAttackersThatCanEscape = 16;
		attackersToEscape.Clear();
		defendersToEscape.Clear();
		int x = WorldCombatManager.defender.Tile.x;
		int y = WorldCombatManager.defender.Tile.y;
		int x1 = WorldCombatManager.attacker.Tile.x;
		int y1 = WorldCombatManager.attacker.Tile.y;
		int targetX;
		if (x1 > x)
		{
			targetX = x - 1;
		}
		else if (x1 < x)
		{
			targetX = x + 1;
		}
		else
		{
			targetX = x;
		}
		int targetY;
		if (y1 > y)
		{
			targetY = y - 1;
		}
		else if (y1 < y)
		{
			targetY = y + 1;
		}
		else
		{
			targetY = y;
		}
		// numberOfAttackersThatCanEscape was set to 16 just above, so wrapping here uses the
		// attacker plane's size.
		if (numberOfAttackersThatCanEscape > 0)
		{
			if (targetX >= attackerEscapeTile.plane.width)
			{
				targetX = 0;
			}
			else if (targetX < 0)
			{
				targetX = attackerEscapeTile.plane.width - 1;
			}
			if (targetY >= attackerEscapeTile.plane.height)
			{
				targetY = 0;
			}
			else if (targetY < 0)
			{
				targetY = attackerEscapeTile.plane.height - 1;
			}
		}
		else
		{
			if (WorldCombatManager.defender.Tile != null && WorldCombatManager.defender.Tile.plane != null)
			{
				if (targetX >= WorldCombatManager.defender.Tile.plane.width)
				{
					targetX = 0;
				}
				else if (targetX < 0)
				{
					targetX = WorldCombatManager.defender.Tile.plane.width - 1;
				}
				if (targetY >= WorldCombatManager.defender.Tile.plane.height)
				{
					targetY = 0;
				}
				else if (targetY < 0)
				{
					targetY = WorldCombatManager.defender.Tile.plane.height - 1;
				}
			}
		}
		if (!isDefendCityBattle)
		{
			defenderEscapeTile = WorldCombatManager.defender.Tile.plane.tiles[targetX, targetY];
		}
		else
		{
			defenderEscapeTile = null;
		}
		// An escape tile holding a city captured by another faction cannot be used.
		if (defenderEscapeTile != null && defenderEscapeTile.worldFeature != null && defenderEscapeTile.worldFeature.IsCity && defenderEscapeTile.worldFeature.CapturedBy != WorldCombatManager.defender.faction)
		{
			defenderEscapeTile = null;
		}
	}

	/// <summary>
	/// Rejects units with a positive local flag 5, guardian units, units with fewer than 1000
	/// movement points, units already queued to escape, and units whose side has no escape tile.
	/// </summary>
	public bool CanMoveAndEscape(BattleUnit unit)
	{
		if (unit.Stats.localFlags[5] > 0)
			return false;
		// guardians do not escape
		if (unit.worldUnit.army.faction == WorldGlobal.guardiansFaction)
			return false;
		if (unit.CurrentMovementPoints < 1000)
		{
			return false;
		}
		if (BattleTurnControl.currentFaction.unitsToEscape.Contains(unit))
		{
			return false;
		}
		if (!unit.IsAttacker && defenderEscapeTile == null)
		{
			return false;
		}
		if (unit.IsAttacker && attackerEscapeTile == null)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// A defender must stand on the top row (y = mapHeight − 1). The escape tile must hold at most
	/// 15 units, and the army must be able to walk on the escape tile's type. An attacker only
	/// needs a tile on row 0. Summoned units never escape.
	/// </summary>
	public bool UnitCanEscape(BattleUnit unit)
	{
		// A unit already escaped cannot escape again unless its faction is the current world-turn
		// faction.
		if (WorldTurnManager.currentFaction != unit.worldUnit.army.faction && unit.worldUnit.escaped)
		{
			return false;
		}
		// units can only escape when sorcerer faction
		if (!unit.worldUnit.army.faction.IsSorcerer)
		{
			return false;
		}
		if (!CanMoveAndEscape(unit))
		{
			return false;
		}
		bool onEscapeSpot = false;
		bool escapeDestinationValid = false;
		if (BattleUnitsMenager.DefenderAliveUnits.Contains(unit) && !BattleUnitsMenager.defenderSummonedUnits.Contains(unit))
		{
			foreach (BattleTile bt in unit.position.tiles)
			{
				if (bt.y == mapHeight - 1)
				{
					onEscapeSpot = true;
				}
			}
			if (!onEscapeSpot)
			{
				return false;
			}
			if (defenderEscapeTile.army != null && defenderEscapeTile.army.units.Count > 15)
			{
				return false;
			}
			if (D20Utils.GetArmyTileWalkability(unit.worldUnit.army.units, defenderEscapeTile.plane.type, out escapeDestinationValid)[(int)defenderEscapeTile.Type])
			{
				return true;
			}
		}
		else if (BattleUnitsMenager.AttackerAliveUnits.Contains(unit) && !BattleUnitsMenager.attackerSummonedUnits.Contains(unit))
		{
			foreach (BattleTile bt in unit.position.tiles)
			{
				if (bt.y == 0)
				{
					onEscapeSpot = true;
				}
			}
			if (onEscapeSpot)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Called after deployment so each living unit's auras start with that unit as their owner.
	/// </summary>
	public void ActivateAllAuras()
	{
		foreach (BattleUnit au in BattleUnitsMenager.AttackerAliveUnits)
		{
			foreach (Aura a in au.Stats.auras)
			{
				a.Activate(au);
			}
		}
		foreach (BattleUnit du in BattleUnitsMenager.DefenderAliveUnits)
		{
			foreach (Aura a in du.Stats.auras)
			{
				a.Activate(du);
			}
		}
	}

	/// <summary>
	/// When the defender has a world tile, its plane's combat enchantments are cast at tile (7, 7),
	/// followed by any start spells of a city on that tile. Only without a defender tile is the
	/// attacker's plane used instead. A null plane ends the coroutine without casting.
	/// </summary>
	public IEnumerator CastStartSpells()
	{
		if (BattleUnitsMenager.defender.Tile != null)
		{
			if (BattleUnitsMenager.defender.Tile.plane != null)
			{
				foreach (PermanentCombatEnchantmentTemplate p in BattleUnitsMenager.defender.Tile.plane.CombatEnchantmentsToCast)
				{
					yield return StartCoroutine(SpellManager.tacticalSpellDictionary[p.spellID].Clone().Cast(tiles[7, 7], p.spellOwner, true));
				}
				if (BattleUnitsMenager.defender.Tile.worldFeature != null && BattleUnitsMenager.defender.Tile.worldFeature.GetType() == typeof(WFCity))
				{
					foreach (int ip in (BattleUnitsMenager.defender.Tile.worldFeature as WFCity).spellsToCastAtCombatStart)
					{
						TacticalSpell s = SpellManager.tacticalSpellDictionary[ip].Clone();
						yield return StartCoroutine(s.CityCast(Tiles[7, 7]));
					}
				}
			}
			else
			{
				yield break;
			}
		}
		else if (BattleUnitsMenager.attacker.Tile != null)
		{
			if (BattleUnitsMenager.attacker.Tile.plane != null)
			{
				foreach (PermanentCombatEnchantmentTemplate p in BattleUnitsMenager.attacker.Tile.plane.CombatEnchantmentsToCast)
				{
					yield return StartCoroutine(SpellManager.tacticalSpellDictionary[p.spellID].Clone().Cast(tiles[7, 7], p.spellOwner, true));
				}
			}
			else
			{
				yield break;
			}
		}
		yield break;
	}

	/// <summary>
	/// Gives 3 plus the city's local flag 5 in missile defence when all of these hold: the
	/// defender's tile is a city owned by the defending unit's faction, walls exist, the defender
	/// stands beyond the first wall row and the attacker before it. Example: wall row 4, defender
	/// on 6, attacker on 2, flag 2 gives 5. Otherwise, and in custom battles, it gives 0.
	/// </summary>
	public static int GetExtraMissileAC(BattleUnit attacker, BattleUnit defender)
	{
		if (isCustomBattle)
		{
			return 0;
		}
		if (attacker == null || defender == null)
			return 0;
		// defender is bonuse by walls
		if (BattleUnitsMenager.defenderTile != null && BattleUnitsMenager.defenderTile.worldFeature != null && BattleUnitsMenager.defenderTile.worldFeature.GetType() == typeof(WFCity) && (BattleUnitsMenager.defenderTile.worldFeature as WFCity).CapturedBy == defender.worldUnit.army.faction && me.wallTiles.Count > 0 && defender.position.Tile.y > me.wallTiles[0].tile.y && attacker.position.Tile.y < me.wallTiles[0].tile.y)
		{
			int extra = 3;
			extra += (BattleUnitsMenager.defenderTile.worldFeature as WFCity).localFlags[5];
			return extra;
		}
		return 0;
	}

	#endregion
}
