/*
 * Owns every placed world feature, cities included, through the static features list, and drives
 * that list's lifecycle from map generation through each turn. At map creation GenerateFeatures
 * samples candidate tiles in each patch and places single features by rarity-weighted draws. It
 * then links planes with gateway and node pairs and places double features. GenerateCities and
 * GenerateNeutralCities then put cities on tiles ranked by GetTileUsabilityForRace. During play,
 * OnTurnEnd and OnTurnStart forward turn events to every feature and spawn roaming armies from a
 * growing experience budget, while the city methods handle ownership changes, removal, race
 * conversion, spell cleanup and the city screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Singleton that generates and then manages features. InitBuildingsTemplates, called from Start,
/// reads the buildings table that Init loads, so Init has to have run first or no prerequisite
/// counts are computed.
/// </summary>
public class WorldFeaturesManager : Singleton<WorldFeaturesManager>, IManager
{
    public WorkProgressFollowTargetComponent workProgressComponentTemplate;
    public WorkProgressFollowTarget workFollowTemplate;

    /// <summary>
    /// Inspector entry that pairs a guardian pool with unit template ids. CreateRoamings treats
    /// poolUnits as keys into the army manager's unitsTemplate table and skips any id missing
    /// there.
    /// </summary>
    [Serializable]
    public class GuardiansGenerations
    {
        public GuardiansGenerationPool generationPool;
        public int[] poolUnits;
    }

    /// <summary>
    /// Raw inspector list. InitGuardianPools copies it into cachedGuardianPools by enum value, so
    /// each pool must appear exactly once here; a pool listed zero times or twice gets a null slot.
    /// </summary>
    public GuardiansGenerations[] guardianPools;

    /// <summary>
    /// One-shot queue. Every feature in it gets AdditionalChecks at the next OnTurnStart or
    /// OnTurnEnd, and the list is cleared right after, so a feature has to add itself again to be
    /// checked on a later turn.
    /// </summary>
    public List<WorldFeature> featuresForAdditionalChecks = new List<WorldFeature>();

    public Vector2[] _LvlExpBrackets;
    public int[] _CircleEXPTreshold;
    public Vector2[] _SpellTiersRange;
    /// <summary>
    /// Master template list. CreateFeature(int) indexes it directly, GetFeatureTemplate searches it
    /// by exact runtime type, and Init derives every filtered list and dictionary below from it.
    /// </summary>
    public List<WorldFeature> featuresTemplates;
    public WFNode nodeGeneralPrefab;
    public WFGateway gatewayGeneralPrefab;
    public WFGateway[] gatewayTemplates;
    public WFNode[] nodeTemplates;
    public List<CityLevelsContainer> cityObjects = new List<CityLevelsContainer>();

    /// <summary>
    /// Templates split by generation type and sorted by descending rarity, after DLC filtering in
    /// Init. FeatureGeneratorParameters builds each plane's draw lists from featuresOO and
    /// featuresTO.
    /// </summary>
    public List<WorldFeature> featuresOO;
    private List<WorldFeature> featuresOT;
    private List<WorldFeature> featuresTO;
    private List<WorldFeature> featuresTT;

    /// <summary>
    /// Lookups from plane type to tile type to templates of one generation type with rarity above
    /// zero, sorted ascending by rarity. Init adds an entry for every combination of the two enums,
    /// so a lookup never misses, though the list may be empty.
    /// </summary>
    private Dictionary<PlaneType, Dictionary<WorldTileType, List<WorldFeature>>> _SingleFeaturesSinglePlane;
    private Dictionary<PlaneType, Dictionary<WorldTileType, List<WorldFeature>>> _DoubleFeaturesSinglePlane;
    private Dictionary<PlaneType, Dictionary<WorldTileType, List<WorldFeature>>> _SingleFeaturesDoublePlane;
    private Dictionary<PlaneType, Dictionary<WorldTileType, List<WorldFeature>>> _DoubleFeaturesDoublePlane;

	/// <summary>
	/// Static registry of every live feature, cities included. The create methods append to it,
	/// RemoveFeature and RemoveCity take entries out, and turn handling, range queries and
	/// placement all iterate it. A feature that is not in this list gets no turn callbacks and is
	/// invisible to distance searches.
	/// </summary>
	public static List<WorldFeature> features = new List<WorldFeature>();
    [HideInInspector]
    public GuardiansGenerations[] cachedGuardianPools;
    /// <summary>
    /// Race to building type to template. Init replaces it wholesale from the XML parser. It is
    /// static, so every GetBuildingTemplate overload reads the same table.
    /// </summary>
    public static Dictionary<FactionRace, Dictionary<WFCityBuildingType, WFCityBuildingTemplate>> buildings =
        new Dictionary<FactionRace, Dictionary<WFCityBuildingType, WFCityBuildingTemplate>>();

    public int distanceBetween;
    public GameObject[] buildingsSpawns;
    public GameObject[] defaultBuildingSpawn;
    public GameObject[] underConstructionSpawn;
    public GameObject[] buildingsGUISpawns;
    public static int citiesIdCounter = 0;
    public int buildingIDCounter = 0;
    public static int buildingsIdCounter = 0;

    /// <summary>
    /// Static generation settings, so they can be chosen before the map is built.
    /// featuresAmountSetting selects the per-patch amount and spacing and the node/gateway bracket,
    /// and neutralsAmountSetting scales the neutral city count in GenerateNeutralCities.
    /// </summary>
    public static FeaturesAmountSetting featuresAmountSetting = FeaturesAmountSetting.Average;
    public static FeaturesAmountSetting resourcesAmountSetting = FeaturesAmountSetting.Average;
    public static FeaturesAmountSetting neutralsAmountSetting = FeaturesAmountSetting.Average;

    [Serializable]
    public class FeaturesManagerSettings
    {
        [Tooltip("Amount of features per patch for each setting.")]
        [Range(2, 7)]
        public byte fewAmount = 2;
        [Range(1, 6)]
        [Tooltip("Distance between features in patch for each setting.")]
        public byte fewDistance = 4;

        [Tooltip("Amount of features per patch for each setting.")]
        [Range(2, 7)]
        public byte averageAmount = 3;
        [Tooltip("Distance between features in patch for each setting.")]
        [Range(1, 6)]
        public byte averageDistance = 3;

        [Tooltip("Amount of features per patch for each setting.")]
        [Range(2, 7)]
        public byte manyAmount = 5;
        [Range(1, 6)]
        [Tooltip("Distance between features in patch for each setting.")]
        public byte manyDistance = 2;

        [Tooltip("Amount of features per patch for each setting.")]
        [Range(2, 7)]
        public byte enormousAmount = 7;
        [Tooltip("Distance between features in patch for each setting.")]
        [Range(1, 6)]
        public byte enormousDistance = 1;

        /// <summary>
        /// Each array holds six entries chosen by the first plane's patch count: up to 32, 64, 128,
        /// 256, 512 and more than 512 patches select indexes 0 to 5. The chosen value is the quota
        /// of node tiles and, separately, gateway tiles reserved on each plane.
        /// </summary>
        [Tooltip("Amount of nodes & gateways each to be created on each plane per world size for Few setting: Small, Medium, Large, Huge, Colossal, Insane.")]
        public byte[] nodesGatewaysPerPlaneFew = new byte[] { 2, 4, 6, 8, 16, 32 };
        [Tooltip("Amount of nodes & gateways each to be created on each plane per world size for Average setting: Small, Medium, Large, Huge, Colossal, Insane.")]
        public byte[] nodesGatewaysPerPlaneAverage = new byte[] { 4, 6, 8, 16, 32, 64 };
        [Tooltip("Amount of nodes & gateways each to be created on each plane per world size for Many setting: Small, Medium, Large, Huge, Colossal, Insane.")]
        public byte[] nodesGatewaysPerPlaneMany = new byte[] { 6, 8, 12, 24, 48, 96 };
        [Tooltip("Amount of nodes & gateways each to be created on each plane per world size for Enormous setting: Small, Medium, Large, Huge, Colossal, Insane.")]
        public byte[] nodesGatewaysPerPlaneEnormous = new byte[] { 8, 12, 18, 32, 64, 128 };
    }

    public FeaturesManagerSettings mySettings;

    /// <summary>
    /// Experience budget and pacing for roaming armies, fixed by AI level. heldExp is the base
    /// budget CreateRoamings randomises around. stepExp is added for each ten-turn block past turn
    /// 40, up to maxExp + 1. turnsTreshold sets the gap between successive spawns.
    /// </summary>
    public class RoamingsStats
    {
        /// <summary>
        /// Base gap in turns between roaming spawns. After each spawn OnTurnStart adds a random 80%
        /// to 120% of this value to totalTurns.
        /// </summary>
        public int turnsTreshold = -1;
        public int heldExp;
        public int maxExp;
        public int stepExp;
        public int turnsAmount;
        /// <summary>
        /// Turns past turn 40 at which the next spawn is allowed; OnTurnStart compares it with
        /// turnCounter - 40.
        /// </summary>
        public int totalTurns;

        /// <summary>
        /// AI levels 0 to 4 get rising budgets and shorter gaps, and any other level uses the same
        /// numbers as level 2.
        /// </summary>
        public RoamingsStats(int aiLevel)
        {
            switch (aiLevel)
            {
                case 0:
                    turnsTreshold = 50;
                    heldExp = 400;
                    maxExp = 3000;
                    stepExp = 50;
                    break;
                case 1:
                    turnsTreshold = 33;
                    heldExp = 500;
                    maxExp = 4000;
                    stepExp = 75;
                    break;
                case 2:
                    turnsTreshold = 25;
                    heldExp = 600;
                    maxExp = 5000;
                    stepExp = 100;
                    break;
                case 3:
                    turnsTreshold = 20;
                    heldExp = 800;
                    maxExp = 7000;
                    stepExp = 125;
                    break;
                case 4:
                    turnsTreshold = 17;
                    heldExp = 1000;
                    maxExp = 9000;
                    stepExp = 150;
                    break;
                default:
                    turnsTreshold = 25;
                    heldExp = 600;
                    maxExp = 5000;
                    stepExp = 100;
                    break;
            }

            // Nothing builds up before turn 40. Example for level 2 at turn 100: 60 turns past
            // gives totalTurns = 60 and turnsAmount = 6, so heldExp = 600 + 6 * 100 =
            // 1200.
            if (WorldTurnManager.turnCounter > 40)
            {
                turnsAmount = WorldTurnManager.turnCounter - 40;
                // The next roaming spawn is allowed from the current turn offset onward.
                totalTurns = turnsAmount;
                // turnsAmount now counts whole ten-turn blocks. OnTurnStart compares its own block
                // count with this value, so stepExp is added once per new block rather than twice
                // for blocks already counted here.
                turnsAmount = Mathf.FloorToInt(turnsAmount / 10f);
                
                heldExp += turnsAmount * stepExp;
            }
        }
    }

    /// <summary>
    /// Created lazily by the first OnTurnStart after SingletonClean nulls it, so the AI level in
    /// force on that turn fixes the roaming curve for the rest of the game.
    /// </summary>
    private RoamingsStats rStats;

    /// <summary>
    /// Candidates for spawning roamings. OnTurnEnd adds at most one per turn, OnTurnStart consumes
    /// them, and RemoveFeature drops destroyed features so a dead feature is never chosen.
    /// </summary>
    private List<WorldFeature> roamingFeatures = new List<WorldFeature>();
    private List<WorldTileData> tilesForPatch = new List<WorldTileData>(8);
    private List<WorldFeature> featuresForPatch = new List<WorldFeature>(8);
    private List<WorldFeature> _toPickFrom;
    private WorldTileData tile;

    /// <summary>
    /// Resets per-game state so the next map starts empty: the static feature registry, the roaming
    /// pool and stats, the shown city, the city id counter and the static template scratch fields.
    /// It only clears references; no feature GameObject is destroyed here.
    /// </summary>
    public void SingletonClean()
    {
        featuresForAdditionalChecks = new List<WorldFeature>();
        features.Clear();
        roamingFeatures.Clear();
        rStats = null;
        showedCity = null;
        citiesIdCounter = 0;
        tilesForPatch.Clear();
        featuresForPatch.Clear();
        _toPickFrom = null;
        tile = null;

        tempTemplate = null;
        tempDictionary = null;
    }

    /// <summary>
    /// Builds the filtered template views and the two outline materials. Every view is filtered
    /// through DLCManager.IsAvailable, so templates of unavailable DLC never reach generation.
    /// </summary>
    public override void Init()
    {
        // Descending rarity here becomes the starting order of the weighted draw lists in
        // FeatureGeneratorParameters.
        featuresOO = featuresTemplates.Where(c => DLCManager.IsAvailable(c) && c.generationType == FeatureGenerationType.OneFeatureOnePlane).OrderByDescending(c => c.rarity).ToList();
        featuresOT = featuresTemplates.Where(c => DLCManager.IsAvailable(c) && c.generationType == FeatureGenerationType.OneFeatureTwoPlanes).OrderByDescending(c => c.rarity).ToList();
        featuresTO = featuresTemplates.Where(c => DLCManager.IsAvailable(c) && c.generationType == FeatureGenerationType.TwoFeaturesOnePlane).OrderByDescending(c => c.rarity).ToList();
        featuresTT = featuresTemplates.Where(c => DLCManager.IsAvailable(c) && c.generationType == FeatureGenerationType.TwoFeaturesTwoPlanes).OrderByDescending(c => c.rarity).ToList();

        _SingleFeaturesSinglePlane = new Dictionary<PlaneType, Dictionary<WorldTileType, List<WorldFeature>>>();
        foreach (PlaneType planeT in Enum.GetValues(typeof(PlaneType)))
        {
            var dict = new Dictionary<WorldTileType, List<WorldFeature>>();
            foreach (WorldTileType tileT in Enum.GetValues(typeof(WorldTileType)))
            {
                // A template qualifies only if its rarity is above zero and it lists both this
                // plane and this tile type. Ascending rarity puts the lowest weights first.
                var list = featuresTemplates
                    .Where(f => DLCManager.IsAvailable(f) &&
                        f.rarity > 0 && f.planes.Contains(planeT) &&
                        f.tiles.Contains(tileT) && f.generationType == FeatureGenerationType.OneFeatureOnePlane)
                    .OrderBy(f => f.rarity)
                    .ToList();
                dict.Add(tileT, list);
            }
            _SingleFeaturesSinglePlane.Add(planeT, dict);
        }

        _DoubleFeaturesSinglePlane = new Dictionary<PlaneType, Dictionary<WorldTileType, List<WorldFeature>>>();
        foreach (PlaneType planeT in Enum.GetValues(typeof(PlaneType)))
        {
            var dict = new Dictionary<WorldTileType, List<WorldFeature>>();
            foreach (WorldTileType tileT in Enum.GetValues(typeof(WorldTileType)))
            {
                var list = featuresTemplates
                    .Where(f => DLCManager.IsAvailable(f) &&
                        f.rarity > 0 && f.planes.Contains(planeT) &&
                        f.tiles.Contains(tileT) && f.generationType == FeatureGenerationType.TwoFeaturesOnePlane)
                    .OrderBy(f => f.rarity)
                    .ToList();
                dict.Add(tileT, list);
            }
            _DoubleFeaturesSinglePlane.Add(planeT, dict);
        }

        _SingleFeaturesDoublePlane = new Dictionary<PlaneType, Dictionary<WorldTileType, List<WorldFeature>>>();
        foreach (PlaneType planeT in Enum.GetValues(typeof(PlaneType)))
        {
            var dict = new Dictionary<WorldTileType, List<WorldFeature>>();
            foreach (WorldTileType tileT in Enum.GetValues(typeof(WorldTileType)))
            {
                var list = featuresTemplates
                    .Where(f => DLCManager.IsAvailable(f) &&
                        f.rarity > 0 && f.planes.Contains(planeT) &&
                        f.tiles.Contains(tileT) && f.generationType == FeatureGenerationType.OneFeatureTwoPlanes)
                    .OrderBy(f => f.rarity)
                    .ToList();
                dict.Add(tileT, list);
            }
            _SingleFeaturesDoublePlane.Add(planeT, dict);
        }

        _DoubleFeaturesDoublePlane = new Dictionary<PlaneType, Dictionary<WorldTileType, List<WorldFeature>>>();
        foreach (PlaneType planeT in Enum.GetValues(typeof(PlaneType)))
        {
            var dict = new Dictionary<WorldTileType, List<WorldFeature>>();
            foreach (WorldTileType tileT in Enum.GetValues(typeof(WorldTileType)))
            {
                var list = featuresTemplates
                    .Where(f => DLCManager.IsAvailable(f) &&
                        f.rarity > 0 && f.planes.Contains(planeT) &&
                        f.tiles.Contains(tileT) && f.generationType == FeatureGenerationType.TwoFeaturesTwoPlanes)
                    .OrderBy(f => f.rarity)
                    .ToList();
                dict.Add(tileT, list);
            }
            _DoubleFeaturesDoublePlane.Add(planeT, dict);
        }

        // Replaces the static buildings table. InitBuildingsTemplates and every
        // GetBuildingTemplate call read the table loaded here.
        buildings = XMLParser.Me.GetBuildingsTemplates();

        // Both materials use the same silhouette shader with outline width 0.001. One is a
        // near-black constant outline (25/255 per channel, fully opaque), and the other is a gray
        // hover outline.
        constOutline = new Material(Shader.Find("Outlined/Silhouette Only"));
        constOutline.SetFloat("_Outline", 0.001f);
        constOutline.color = new Color(25 / 255f, 25 / 255f, 25 / 255f, 255 / 255f);
        constOutline.name = "OutlineConst";

        hoverOutline = new Material(Shader.Find("Outlined/Silhouette Only"));
        hoverOutline.SetFloat("_Outline", 0.001f);
        hoverOutline.color = Color.gray;
        hoverOutline.name = "OutlineHover";
    }

    /// <summary>
    /// Builds the two caches: the prerequisite count of every building template, and the guardian
    /// pool index used by CreateRoamings.
    /// </summary>
    private void Start()
    {
        InitBuildingsTemplates();
        InitGuardianPools();
    }

    /// <summary>
    /// Developer shortcuts that work only in dev mode. F10 toggles the OnGUI city panel, and D
    /// drops a test city with its race's default buildings on the hovered tile.
    /// </summary>
    private void Update()
    {
        if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.F10))
        {
            showGUI = !showGUI;
        }
        if (WorldGlobal.devMode && Input.GetKeyDown(KeyCode.D))
        {
            // The fake race counter is wrapped modulo the number of FactionRace values, so any
            // counter maps to a valid race; with eight values, for instance, a counter of 10 would
            // give race 2.
            FactionRace race = (FactionRace)(Singleton<WorldArmyManager>.Me.currentFakeRace % Enum.GetValues(typeof(FactionRace)).Length);
            // The test city gets view distance 5, population 3000 and a random name. Because
            // startCity is false, CreateCity refreshes the minimap for it the way it does for a
            // captured city.
            WFCity city = CreateCity(WorldGlobal.mouseInput.lastHoverTile, Singleton<WorldArmyManager>.Me.currentFakeFaction, race, 5, 3000f, "City " + UnityEngine.Random.Range(0, 1000).ToString(), false);
            city.SpawnCityGOS(true);
            RaceParams rp = Constants.GetRaceParam(race);
            // Same default-building step as GenerateCities: every building listed for the race
            // that has a template is added at that template's parcel.
            foreach (WFCityBuildingType type in rp.buildings)
            {
                WFCityBuildingTemplate template = GetBuildingTemplate(race, type);
                if (template != null)
                {
                    city.AddBuilding(template, template.parcelNumber, true, true);
                }
            }
            AdjustPlacement(WorldGlobal.mouseInput.lastHoverTile, city);
        }
    }

    [HideInInspector]
    public Material constOutline;
    [HideInInspector]
    public Material hoverOutline;

    /// <summary>
    /// Applies a feature's random offset, height and rotation, then reparents it under its tile's
    /// patch. pos starts from the prefab's own local position, so a template offset survives and
    /// the tile's local position is added at the end.
    /// </summary>
    public void AdjustPlacement(WorldTileData tile, WorldFeature feature)
    {
        var pos = feature.transform.localPosition;
        if (feature.randomXZPos)
        {
            // insideUnitCircle scaled by 0.5 moves the feature up to half a unit in any XZ
            // direction.
            var randomInUnit = UnityEngine.Random.insideUnitCircle * 0.5f;
            pos.x += randomInUnit.x;
            pos.z += randomInUnit.y;
        }
        if (feature.testHeight)
        {
            // The sampled tile height is added to the prefab's own Y rather than replacing it.
            pos.y += tile.GetHeight(pos, feature.forceSetCollidersForHeightTests);
        }
        if (feature.randomYRot)
        {
            // Only the Y angle is randomised within randomYRange; X and Z keep the prefab's tilt.
            feature.transform.localRotation = Quaternion.Euler(feature.transform.localRotation.eulerAngles.x,
                UnityEngine.Random.Range(feature.randomYRange.x, feature.randomYRange.y),
                feature.transform.localRotation.eulerAngles.z);
        }
        // The parent is set before localPosition, so the final coordinates are read in the patch's
        // space. Reparenting after the assignment would keep the old world position and give a
        // different local one.
        feature.transform.parent = tile.GetTilePatch().patchFeaturesParent.transform;
        feature.transform.localPosition = pos + tile.LocalPosition;

        // If there is a forest, move the trees of the tile out of the way
        if (tile.Type == WorldTileType.FOREST)
        {
            for (int i = 0; i < tile.treesPositions.Length; i++)
            {
                // Every tree of the tile is parked at (-100, -100, -100) instead of being removed,
                // so the tree array keeps its length.
                tile.treesPositions[i] = -Vector3.one * 100;
            }
        }

        // Details on the tile are hidden and locked, so exploring the tile later can't reveal them
        // under the feature.
        foreach (var detail in tile.details)
        {
            detail.SetExplored(false);
            detail.canBeExplored = false;
        }
    }

    #region FeatureMethods
    /// <summary>
    /// The index points into featuresTemplates itself, not into any of the filtered lists.
    /// </summary>
    public void CreateFeature(WorldTileData tile, int featureID, bool withGuardians = true)
    {
        CreateFeature(tile, featuresTemplates[featureID], withGuardians);
    }

    /// <summary>
    /// The type must match a template's exact runtime type; a subclass type won't find its base
    /// template.
    /// </summary>
    public void CreateFeature(WorldTileData tile, System.Type featureType, bool withGuardians = true)
    {
        CreateFeature(tile, GetFeatureTemplate(featureType), withGuardians);
    }

    /// <summary>
    /// Core single-tile creation: clone the template, link tile and feature both ways, optionally
    /// generate guardians, register the feature, then run its OnGenerate hook.
    /// </summary>
    public void CreateFeature(WorldTileData tile, WorldFeature f, bool withGuardians = true)
    {
        // Instantiate clones the template, so changes below affect only the new instance and never
        // the entry in featuresTemplates.
        WorldFeature newFeature = UnityEngine.Object.Instantiate(f);
        tile.worldFeature = newFeature;
        newFeature.tile = tile;
        if (withGuardians)
        {
            newFeature.GenerateGuardians();
        }

        // Clean Everything
        newFeature.tiles = null;
        newFeature.planes = null;
        newFeature.nearTiles = null;
        // Registered before OnGenerate, so the feature is already in the registry while its own
        // generation hook runs.
        WorldFeaturesManager.features.Add(newFeature);
        newFeature.OnGenerate();
    }

    /// <summary>
    /// Links two features to each other. For a pair of nodes it also sets each node's type from its
    /// partner's plane.
    /// </summary>
    public void ConnectFeatures(WorldFeature featureA, WorldFeature featureB)
    {
        featureA.connectedWorldFeature = featureB;
        featureB.connectedWorldFeature = featureA;

        // Exact type test, so node subclasses are left alone. Each node takes its partner's plane
        // type: a FIRE node linked to a PRIME node gets nodeType PRIME, and the PRIME node gets
        // FIRE.
        if (featureA.GetType() == typeof(WFNode) && featureB.GetType() == typeof(WFNode))
        {
            (featureA as WFNode).nodeType = featureB.tile.plane.type;
            (featureB as WFNode).nodeType = featureA.tile.plane.type;
        }
    }

    public void CreateFeature(WorldTileData tileA, WorldTileData tileB, int featureID, bool withGuardians = true)
    {
        CreateFeature(tileA, tileB, featuresTemplates[featureID], withGuardians);
    }

    public void CreateFeature(WorldTileData tileA, WorldTileData tileB, System.Type featureType, bool withGuardians = true)
    {
        CreateFeature(tileA, tileB, GetFeatureTemplate(featureType), withGuardians);
    }

    /// <summary>
    /// Two-tile version: both tiles get clones of the same template and are linked before
    /// guardians, cleanup, registration and OnGenerate run for each side.
    /// </summary>
    public void CreateFeature(WorldTileData tileA, WorldTileData tileB, WorldFeature f, bool withGuardians = true)
    {
        WorldFeature newFeatureA = UnityEngine.Object.Instantiate(f);
        tileA.worldFeature = newFeatureA;
        newFeatureA.tile = tileA;

        WorldFeature newFeatureB = UnityEngine.Object.Instantiate(f);
        tileB.worldFeature = newFeatureB;
        newFeatureB.tile = tileB;

        // Linking happens before GenerateGuardians and OnGenerate, so both hooks can already see
        // the partner feature.
        ConnectFeatures(newFeatureA, newFeatureB);

        if (withGuardians)
        {
            newFeatureA.GenerateGuardians();
            newFeatureB.GenerateGuardians();
        }

        // Clean Everything
        newFeatureA.tiles = null;
        newFeatureA.planes = null;
        newFeatureA.nearTiles = null;

        newFeatureB.tiles = null;
        newFeatureB.planes = null;
        newFeatureB.nearTiles = null;

        WorldFeaturesManager.features.Add(newFeatureA);
        WorldFeaturesManager.features.Add(newFeatureB);

        newFeatureA.OnGenerate();
        newFeatureB.OnGenerate();
    }
    /// <summary>
    /// Creates a linked gateway on each tile, each cloned from the template for the other tile's
    /// plane (FIRE 1, WATER 2, PARADISE 3, SHADOW 4, EARTH 5, AIR 6, anything else 0), so each
    /// gateway's look follows its destination. Unlike CreateFeature, the clones' tile and plane
    /// lists are left as they are.
    /// </summary>
    public void CreateGateways(WorldTileData tileA, WorldTileData tileB, bool withGuardians = true)
    {
        // Gateways between two tiles of the same plane type are refused during generation but
        // allowed while a saved game is being loaded.
        if (tileA.plane.type == tileB.plane.type && !WorldGlobal.isLoadGame)
        {
            return;
        }

        WorldFeature newFeatureA;
        if (tileB.plane.type == PlaneType.FIRE)
        {
            newFeatureA = (WFGateway)UnityEngine.Object.Instantiate(gatewayTemplates[1]);
        }
        else if (tileB.plane.type == PlaneType.WATER)
        {
            newFeatureA = (WFGateway)UnityEngine.Object.Instantiate(gatewayTemplates[2]);
        }
        else if (tileB.plane.type == PlaneType.PARADISE)
        {
            newFeatureA = (WFGateway)UnityEngine.Object.Instantiate(gatewayTemplates[3]);
        }
        else if (tileB.plane.type == PlaneType.SHADOW)
        {
            newFeatureA = (WFGateway)UnityEngine.Object.Instantiate(gatewayTemplates[4]);
        }
        else if (tileB.plane.type == PlaneType.EARTH)
        {
            newFeatureA = (WFGateway)UnityEngine.Object.Instantiate(gatewayTemplates[5]);
        }
        else if (tileB.plane.type == PlaneType.AIR)
        {
            newFeatureA = (WFGateway)UnityEngine.Object.Instantiate(gatewayTemplates[6]);
        }
        else
        {
            newFeatureA = (WFGateway)UnityEngine.Object.Instantiate(gatewayTemplates[0]);
        }

        tileA.worldFeature = newFeatureA;
        newFeatureA.tile = tileA;

        // Mirror of the step above: B's template is chosen by tile A's plane type.
        WorldFeature newFeatureB;
        if (tileA.plane.type == PlaneType.FIRE)
        {
            newFeatureB = (WFGateway)UnityEngine.Object.Instantiate(gatewayTemplates[1]);
        }
        else if (tileA.plane.type == PlaneType.WATER)
        {
            newFeatureB = (WFGateway)UnityEngine.Object.Instantiate(gatewayTemplates[2]);
        }
        else if (tileA.plane.type == PlaneType.PARADISE)
        {
            newFeatureB = (WFGateway)UnityEngine.Object.Instantiate(gatewayTemplates[3]);
        }
        else if (tileA.plane.type == PlaneType.SHADOW)
        {
            newFeatureB = (WFGateway)UnityEngine.Object.Instantiate(gatewayTemplates[4]);
        }
        else if (tileA.plane.type == PlaneType.EARTH)
        {
            newFeatureB = (WFGateway)UnityEngine.Object.Instantiate(gatewayTemplates[5]);
        }
        else if (tileA.plane.type == PlaneType.AIR)
        {
            newFeatureB = (WFGateway)UnityEngine.Object.Instantiate(gatewayTemplates[6]);
        }
        else
        {
            newFeatureB = (WFGateway)UnityEngine.Object.Instantiate(gatewayTemplates[0]);
        }

        tileB.worldFeature = newFeatureB;
        newFeatureB.tile = tileB;

        ConnectFeatures(newFeatureA, newFeatureB);

        if (withGuardians)
        {
            newFeatureA.GenerateGuardians();
            newFeatureB.GenerateGuardians();
        }

        features.Add(newFeatureA);
        features.Add(newFeatureB);

        newFeatureA.OnGenerate();
        newFeatureB.OnGenerate();
    }

    /// <summary>
    /// Creates a linked node pair with powers, following three cases: one side on PRIME, neither
    /// side on PRIME, or both on PRIME, which creates nothing.
    /// </summary>
    public void CreateNodes(WorldTileData tileA, WorldTileData tileB, bool withGuardians = true)
    {
        WFNode newFeatureA;
        WFNode newFeatureB;

        // One side on PRIME. The non-PRIME tile gets template 0, and the PRIME tile gets the
        // template of the other tile's plane, so each end shows its partner's plane, as gateways
        // do.
        if (tileA.plane.type == PlaneType.PRIME && tileB.plane.type != PlaneType.PRIME)
        {
            newFeatureB = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[0]);
            tileB.worldFeature = newFeatureB;
            newFeatureB.tile = tileB;
            if (tileB.plane.type == PlaneType.FIRE)
            {
                newFeatureA = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[1]);
            }
            else if (tileB.plane.type == PlaneType.WATER)
            {
                newFeatureA = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[2]);
            }
            else if (tileB.plane.type == PlaneType.PARADISE)
            {
                newFeatureA = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[3]);
            }
            else if (tileB.plane.type == PlaneType.SHADOW)
            {
                newFeatureA = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[4]);
            }
            else if (tileB.plane.type == PlaneType.EARTH)
            {
                newFeatureA = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[5]);
            }
            else if (tileB.plane.type == PlaneType.AIR)
            {
                newFeatureA = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[6]);
            }
            else
            {
                return;
            }

            tileA.worldFeature = newFeatureA;
            newFeatureA.tile = tileA;

            // Random.Range's int upper bound is exclusive, so the PRIME-side power is 2 to 10 and
            // the partner's is from that roll up to 10; the non-PRIME node is never weaker. For
            // example, if PRIME rolls 7, the partner gets 7, 8, 9 or 10.
            newFeatureA.power = UnityEngine.Random.Range(2, 11);
            newFeatureB.power = UnityEngine.Random.Range(newFeatureA.power, 11);
        }
        else if (tileB.plane.type == PlaneType.PRIME && tileA.plane.type != PlaneType.PRIME)
        {
            newFeatureA = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[0]);
            tileA.worldFeature = newFeatureA;
            newFeatureA.tile = tileA;
            if (tileA.plane.type == PlaneType.FIRE)
            {
                newFeatureB = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[1]);
            }
            else if (tileA.plane.type == PlaneType.WATER)
            {
                newFeatureB = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[2]);
            }
            else if (tileA.plane.type == PlaneType.PARADISE)
            {
                newFeatureB = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[3]);
            }
            else if (tileA.plane.type == PlaneType.SHADOW)
            {
                newFeatureB = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[4]);
            }
            else if (tileA.plane.type == PlaneType.EARTH)
            {
                newFeatureB = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[5]);
            }
            else if (tileA.plane.type == PlaneType.AIR)
            {
                newFeatureB = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[6]);
            }
            else
            {
                return;
            }

            tileB.worldFeature = newFeatureB;
            newFeatureB.tile = tileB;

            newFeatureB.power = UnityEngine.Random.Range(2, 11);
            newFeatureA.power = UnityEngine.Random.Range(newFeatureB.power, 11);
        }
        else if (tileA.plane.type != PlaneType.PRIME && tileB.plane.type != PlaneType.PRIME)
        {
            if (tileA.plane.type == tileB.plane.type ||
                (tileA.plane.type == PlaneType.AIR && tileB.plane.type == PlaneType.EARTH) ||
                (tileA.plane.type == PlaneType.FIRE && tileB.plane.type == PlaneType.WATER) ||
                (tileA.plane.type == PlaneType.PARADISE && tileB.plane.type == PlaneType.SHADOW))
            {
                return;
            }

            if (tileB.plane.type == PlaneType.FIRE)
            {
                newFeatureA = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[1]);
            }
            else if (tileB.plane.type == PlaneType.WATER)
            {
                newFeatureA = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[2]);
            }
            else if (tileB.plane.type == PlaneType.PARADISE)
            {
                newFeatureA = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[3]);
            }
            else if (tileB.plane.type == PlaneType.SHADOW)
            {
                newFeatureA = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[4]);
            }
            else if (tileB.plane.type == PlaneType.EARTH)
            {
                newFeatureA = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[5]);
            }
            else if (tileB.plane.type == PlaneType.AIR)
            {
                newFeatureA = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[6]);
            }
            else
            {
                return;
            }

            tileA.worldFeature = newFeatureA;
            newFeatureA.tile = tileA;

            if (tileA.plane.type == PlaneType.FIRE)
            {
                newFeatureB = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[1]);
            }
            else if (tileA.plane.type == PlaneType.WATER)
            {
                newFeatureB = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[2]);
            }
            else if (tileA.plane.type == PlaneType.PARADISE)
            {
                newFeatureB = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[3]);
            }
            else if (tileA.plane.type == PlaneType.SHADOW)
            {
                newFeatureB = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[4]);
            }
            else if (tileA.plane.type == PlaneType.EARTH)
            {
                newFeatureB = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[5]);
            }
            else if (tileA.plane.type == PlaneType.AIR)
            {
                newFeatureB = (WFNode)UnityEngine.Object.Instantiate(nodeTemplates[6]);
            }
            else
            {
                return;
            }

            tileB.worldFeature = newFeatureB;
            newFeatureB.tile = tileB;

            // Off-PRIME pairs roll both powers independently from 2 to 9.
            newFeatureA.power = UnityEngine.Random.Range(2, 10);
            newFeatureB.power = UnityEngine.Random.Range(2, 10);
        }
        else
        {
            return;
        }



        // Shared tail for the two created cases: link, optional guardians, register, then
        // OnGenerate, in the same order as CreateFeature.
        ConnectFeatures(newFeatureA, newFeatureB);

        if (withGuardians)
        {
            newFeatureA.GenerateGuardians();
            newFeatureB.GenerateGuardians();
        }

        features.Add(newFeatureA);
        features.Add(newFeatureB);

        newFeatureA.OnGenerate();
        newFeatureB.OnGenerate();
    }

    /// <summary>
    /// Plane name, in any letter case, to template index, using the same order as the gateway
    /// table; unknown names fall back to template 0.
    /// </summary>
    public void CreateNodes(WorldTileData tile, string nodeType, bool withGuardians = true)
    {
        nodeType = nodeType.ToLower();
        switch (nodeType)
        {
            case "prime":
                CreateNodes(tile, nodeTemplates[0], withGuardians);
                break;
            case "fire":
                CreateNodes(tile, nodeTemplates[1], withGuardians);
                break;
            case "water":
                CreateNodes(tile, nodeTemplates[2], withGuardians);
                break;
            case "paradise":
                CreateNodes(tile, nodeTemplates[3], withGuardians);
                break;
            case "shadow":
                CreateNodes(tile, nodeTemplates[4], withGuardians);
                break;
            case "earth":
                CreateNodes(tile, nodeTemplates[5], withGuardians);
                break;
            case "air":
                CreateNodes(tile, nodeTemplates[6], withGuardians);
                break;
            default:
                CreateNodes(tile, nodeTemplates[0], withGuardians);
                break;
        }
    }


    /// <summary>
    /// Unlinked node with power 2 to 10, used when only one plane exists. connectedWorldFeature is
    /// cleared on the clone so it starts without a partner.
    /// </summary>
    public void CreateNodes(WorldTileData tile, WFNode nodeType, bool withGuardians = true)
    {
        WFNode newFeature = (WFNode)UnityEngine.Object.Instantiate(nodeType);
        newFeature.power = UnityEngine.Random.Range(2, 11);
        newFeature.connectedWorldFeature = null;
        tile.worldFeature = newFeature;
        newFeature.tile = tile;

        if (withGuardians)
        {
            newFeature.GenerateGuardians();
        }

        features.Add(newFeature);
        newFeature.OnGenerate();
    }

    /// <summary>
    /// Places a rift on the entrance tile whose exit is another tile, possibly on another plane,
    /// and which lasts lifespan turns. The rift gets guardians and is registered before OnGenerate.
    /// </summary>
    public void CreateRift(WorldTileData entrance, WorldTileData exit, int lifespan = 5, bool withGuardians = true)
    {
        // The template is found by exact type WFRift, and the clone replaces the local reference
        // before any field is set.
        WFRift rift = GetFeatureTemplate(typeof(WFRift)) as WFRift;
        rift = UnityEngine.Object.Instantiate(rift);

        entrance.worldFeature = rift;
        rift.tile = entrance;
        rift.riftExit = exit;
        rift.lifeSpan = lifespan;

        rift.GenerateGuardians();

        features.Add(rift);
        rift.OnGenerate();
    }

    /// <summary>
    /// Linear search by exact runtime type. The first match wins, and null comes back when no
    /// template has that type.
    /// </summary>
    public WorldFeature GetFeatureTemplate(Type type)
    {
        return featuresTemplates.Find(f => f.GetType() == type);
    }

    /// <summary>
    /// Coroutine that runs AdjustPlacement over every registered feature. It yields a frame after
    /// each 200 so large maps don't stall a single frame.
    /// </summary>
    public IEnumerator AdjustPlacementForFeatures()
    {
        int counter = 0;
        // Reseeding from the first plane's seed repeats the same offsets and rotations for the
        // same world, as long as the registry holds the same features in the same order.
        UnityEngine.Random.seed = WorldUniverse.planes[0].seed;
        foreach (WorldFeature f in features)
        {
            AdjustPlacement(f.tile, f);
            counter++;
            if (counter >= 200)
            {
                yield return null;
                counter = 0;
            }
        }
    }

    /// <summary>
    /// Removes a feature, its guardians and, optionally, the guardian army standing on it, then
    /// destroys its GameObject and drops it from both the roaming pool and the registry.
    /// </summary>
    public void RemoveFeature(WorldFeature feature, bool withArmy = false, bool immediate = false)
    {
        if (feature.guardians != null)
        {
            Singleton<WorldArmyManager>.Me.RemoveArmy(feature.guardians);
        }
        // withArmy decides what happens to an army on the tile: armies of the guardians faction
        // are removed, and any other army is only made visible.
        if (feature.tile.army != null && withArmy)
        {
            if (feature.tile.army.faction == WorldGlobal.guardiansFaction)
            {
                Singleton<WorldArmyManager>.Me.RemoveArmy(feature.tile.army);
            }
            else
            {
                feature.tile.army.isVisible = true;
            }
        }
        roamingFeatures.Remove(feature);
        // The index is taken before OnFeatureDestroy runs, and the entry is removed by that index
        // afterwards, so the hook still finds the feature in the registry.
        int idx = features.IndexOf(feature);
        // DestroyImmediate removes the object at once. Destroy defers removal to the end of the
        // frame, so the object can still be read until then.
        if (immediate)
        {
            feature.OnFeatureDestroy();
            DestroyImmediate(feature.gameObject);
        }
        else
        {
            feature.OnFeatureDestroy();
            Destroy(feature.gameObject);
        }
        features.RemoveAt(idx);
    }
    #endregion

    #region Turn Management
    /// <summary>
    /// End-of-turn pass: every feature's OnTurnEnd, then the queued AdditionalChecks, then one new
    /// roaming candidate.
    /// </summary>
    public void OnTurnEnd()
    {
        foreach (WorldFeature f in features)
        {
            f.OnTurnEnd();
        }

        foreach (WorldFeature f in featuresForAdditionalChecks)
        {
            f.AdditionalChecks();
        }
        // Cleared after the loop, so a feature that queues itself again inside AdditionalChecks is
        // dropped as well.
        featuresForAdditionalChecks.Clear();

        // One random land feature is offered each turn end. It joins the roaming pool only with
        // Level above 0 and if not already present, so the pool grows by at most one per turn.
        WorldFeature roamingCandidate = MyTools.GetRandom(features.Where(f => f.tile.IsLand).ToList());
        if (roamingCandidate.tile.IsLand && roamingCandidate.Level > 0 && !roamingFeatures.Contains(roamingCandidate))
        {
            roamingFeatures.Add(roamingCandidate);
        }
    }

    /// <summary>
    /// Start-of-turn pass: feature callbacks and queued checks, then the experience step and a
    /// possible roaming spawn on each plane.
    /// </summary>
    public void OnTurnStart()
    {
        if (rStats == null)
        {
            rStats = new RoamingsStats(AIConstants.currentAILevel);
        }

        foreach (WorldFeature f in features)
        {
            f.OnTurnStart();
        }

        foreach (WorldFeature f in featuresForAdditionalChecks)
        {
            f.AdditionalChecks();
        }
        featuresForAdditionalChecks.Clear();

        // Adds stepExp once per new ten-turn block past turn 40, capped at maxExp + 1. For a
        // level-2 game whose stats were built at turn 100 (turnsAmount 6), turn 110 gives block 7,
        // so heldExp goes from 1200 to 1300 and turnsAmount becomes 7.
        if (Mathf.FloorToInt((WorldTurnManager.turnCounter - 40) / 10f) > rStats.turnsAmount)
        {
            rStats.heldExp += rStats.stepExp;
            rStats.heldExp = Mathf.Clamp(rStats.heldExp, 0, rStats.maxExp + 1);
            rStats.turnsAmount++;
        }

        // A spawn is due once turnCounter reaches 40 + totalTurns. Each plane then gets its own
        // attempt, using only candidates standing on that plane.
        if (WorldTurnManager.turnCounter >= 40 + rStats.totalTurns && roamingFeatures.Count > 0)
        {
            foreach (WorldPlaneData plane in WorldUniverse.planes)
            {
                bool roamingIsCreated = false;
                WorldFeature roamingCandidate = MyTools.GetRandom(roamingFeatures.Where(f => f.tile.plane == plane).ToList());
                if (roamingCandidate != null)
                {
                    WorldTileData tile;
                    var tiles = roamingCandidate.tile.plane.tiles;

                    // The pathing graph of the whole plane is reset: land is walkable and every
                    // other tile is not, so the reachability test below counts only land routes.
                    for (int i = 0; i < tiles.GetLength(0); i++)
                    {
                        for (int j = 0; j < tiles.GetLength(1); j++)
                        {
                            tile = tiles[i, j];
                            if (tile.IsLand)
                            {
                                tile.graphNode.walkable = true;
                            }
                            else
                            {
                                tile.graphNode.walkable = false;
                            }
                        }
                    }


                    // Searches until any sorcerer city can be reached from the candidate.
                    // WaitForPath completes the search synchronously, so path.error is final when
                    // it is read.
                    foreach (WorldSorcererLord sorc in WorldTurnManager.Sorcerers)
                    {
                        foreach (WFCity city in sorc.cities)
                        {
                            Pathfinding.ABPath path = new Pathfinding.ABPath(roamingCandidate.tile.Position, city.tile.Position);
                            AstarPath.StartPath(path);
                            AstarPath.WaitForPath(path);
                            if (!path.error)
                            {
                                roamingIsCreated = true;
                                break;
                            }
                        }
                        if (roamingIsCreated)
                        {
                            break;
                        }
                    }
                    // Only a candidate that can reach a city spawns and leaves the pool.
                    // totalTurns then grows by a random amount from floor(0.8T) up to, but not
                    // including, ceil(1.2T); at level 2 (T = 25) that is 20 to 29 more turns.
                    // Several planes spawning in one turn each add a gap.
                    if (roamingIsCreated)
                    {
                        CreateRoamings(roamingCandidate);
                        roamingFeatures.Remove(roamingCandidate);
                        rStats.totalTurns += UnityEngine.Random.Range(Mathf.FloorToInt(rStats.turnsTreshold * 0.8f),
                            Mathf.CeilToInt(rStats.turnsTreshold * 1.2f));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds one roaming army on the feature's tile by spending a randomised experience budget on
    /// random units from one of the feature's guardian pools.
    /// </summary>
    private void CreateRoamings(WorldFeature feature)
    {
        Debug.LogError("Now will create Roamings!!!!11oneone On" + feature.tile.ToString());
        // Nothing spawns on an occupied tile or for a feature without guardian pools.
        if (feature.tile.army != null)
        {
            return;
        }

        if (feature.guardiansGenPool.Count == 0)
        {
            return;
        }

        // A random pool id from the feature's list, looked up in cachedGuardianPools. A pool
        // without exactly one inspector entry is null and aborts the spawn.
        GuardiansGenerations pool = cachedGuardianPools[(int)feature.guardiansGenPool[UnityEngine.Random.Range(0, feature.guardiansGenPool.Count)]];
        if (pool == null)
        {
            return;
        }

        WorldArmyData data = null;
        var aManager = Singleton<WorldArmyManager>.Me;

        // The budget is heldExp plus or minus 20%, upper bound exclusive; 1200 gives 960 to 1439.
        int armyExp = UnityEngine.Random.Range(Mathf.FloorToInt(rStats.heldExp * 0.8f), Mathf.CeilToInt(rStats.heldExp * 1.2f));
        bool addedAllUnits = true;
        var units = new List<WorldUnitTemplate>();
        // Only ids that exist in the army manager's templates and belong to the DEFAULT DLC can be
        // drawn.
        foreach (int templateId in pool.poolUnits)
        {
            if (aManager.unitsTemplate.ContainsKey(templateId) && aManager.unitsTemplate[templateId].dlc == DLCEnum.DEFAULT)
            {
                units.Add(aManager.unitsTemplate[templateId]);
            }
        }
        if (units.Count == 0)
        {
            return;
        }
        // A unit's cost is experienceYield × default level. Sorting descending makes Last() the
        // cheapest unit, so if even that exceeds the budget nothing is spawned.
        units = units.OrderByDescending(u => u.experienceYield * u.battleStats.defaultLevel).ToList();
        if (units.Last().experienceYield * units.Last().battleStats.defaultLevel > armyExp)
        {
            return;
        }
        // Draws random units and pays for each one that fits, until the cheapest no longer fits or
        // the army holds 16 units. With budget 1000 and costs 600, 300 and 150: 600 fits (400
        // left), a second 600 is skipped, 300 fits (100 left), and 150 > 100 ends the loop.
        while (addedAllUnits)
        {
            WorldUnitTemplate randomUnitTemplate = units[UnityEngine.Random.Range(0, units.Count)];
            if (randomUnitTemplate.experienceYield * randomUnitTemplate.battleStats.defaultLevel <= armyExp)
            {
                armyExp -= randomUnitTemplate.experienceYield * randomUnitTemplate.battleStats.defaultLevel;
                // Every unit goes to the same tile under the roamings faction. data receives the
                // army that CreateUnit reports, which feeds the 16-unit check.
                aManager.CreateUnit(randomUnitTemplate.id, feature.tile, WorldGlobal.roamingsFaction, out data, false, -1, AIArmyType.EMPTY, true);
            }

            if (units.Last().experienceYield * units.Last().battleStats.defaultLevel > armyExp || (data != null && data.units.Count == 16))
            {
                addedAllUnits = false;
            }
        }
    }
    #endregion

    #region TileChecking
    /// <summary>
    /// Picks a random tile on the plane that suits the template's tile types and holds no feature.
    /// </summary>
    public WorldTileData FindTileForFeature(WorldPlaneData plane, Type featureType)
    {
        WorldFeature template = GetFeatureTemplate(featureType);
        int randomX = UnityEngine.Random.Range(0, plane.width);
        int randomY = UnityEngine.Random.Range(0, plane.height);
        bool hasSpot = false;
        int pityTimer = 0;

        // The candidate list holds every tile of the template's allowed types, and tiles are
        // removed from it as they are rejected.
        var landTiles = new List<WorldTileData>(plane.tiles.Length);
        for (int i = 0; i < plane.tiles.GetLength(0); i++)
        {
            for (int j = 0; j < plane.tiles.GetLength(1); j++)
            {
                if (plane.tiles[i, j].IsOneOfTheTypes(template.tileTypesList))
                {
                    landTiles.Add(plane.tiles[i, j]);
                }
            }
        }
        WorldTileData currentlyPickedTile = landTiles.GetRandom();

        while (!hasSpot)
        {
            WorldTileData foundFeature;
            // A candidate is accepted when the nearest feature on the plane is more than 0 away;
            // otherwise it is dropped and another one drawn, and null comes back after more than
            // 200 rejections. If the plane has no feature at all, the random coordinate picked at
            // the start is returned without a tile-type check.
            if (FindNearestFeature(currentlyPickedTile, out foundFeature))
            {
                if (WorldTileData.Distance(currentlyPickedTile, foundFeature) > 0)
                {
                    return currentlyPickedTile;
                }
                else
                {
                    landTiles.Remove(currentlyPickedTile);
                    currentlyPickedTile = landTiles.GetRandom();
                    pityTimer++;
                }
            }
            else
            {
                return plane.tiles[randomX, randomY];
            }

            if (pityTimer > 200)
            {
                return null;
            }
        }
        return null;
    }

    /// <summary>
    /// Row-major scan that returns the first tile whose type suits the template and that passes
    /// AllowPlacement against the template's own generation type. Each tile passes the random gate
    /// only 16 times in 100, so the result is spread out rather than always the first matching
    /// corner. minDistance is truncated to int.
    /// </summary>
    private bool FindTileForFeature(WorldPlaneData plane, Type featureType, float minDistance, out WorldTileData tile)
    {
        tile = null;
        WorldFeature template = GetFeatureTemplate(featureType);
        for (int i = 0; i < plane.width; i++)
        {
            for (int j = 0; j < plane.height; j++)
            {
                if (template.tileTypesList.Contains(plane.tiles[i, j].Type)
                    && AllowPlacement(plane.tiles[i, j], (int)minDistance, template.generationType, 15))
                {
                    tile = plane.tiles[i, j];
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Counts only features strictly closer than range, measured with Distance's third argument set
    /// to false.
    /// </summary>
    public List<WorldFeature> GetFeaturesInRange(WorldTileData target, float range)
    {
        var inRange = new List<WorldFeature>();
        for (int i = 0; i < features.Count; i++)
        {
            if (WorldTileData.Distance(features[i].tile, target, false) < range)
            {
                inRange.Add(features[i]);
            }
        }
        return inRange;
    }

    /// <summary>
    /// Exact type match, so features of a subclass of T are not returned.
    /// </summary>
    public List<T> GetFeaturesInRangeOfType<T>(WorldTileData target, float range) where T : WorldFeature
    {
        var inRange = new List<T>();
        for (int i = 0; i < features.Count; i++)
        {
            if (features[i].GetType() == typeof(T) && WorldTileData.Distance(features[i].tile, target, false) < range)
            {
                inRange.Add((T)features[i]);
            }
        }
        return inRange;
    }

    /// <summary>
    /// LINQ form of the range query; a feature matches only if its exact runtime type is in types.
    /// </summary>
    public List<WorldFeature> GetFeaturesInRangeOfTypes(WorldTileData target, float range, List<Type> types)
    {
        return features.Where(f => WorldTileData.Distance(target, f.tile, false) < range && types.Contains(f.GetType())).ToList();
    }

    /// <summary>
    /// Single-faction convenience wrapper around the list overload.
    /// </summary>
    public WFCity GetNearestCity(WorldTileData tile, WorldFaction faction)
    {
        return GetNearestCity(tile, new List<WorldFaction>() { faction });
    }

    /// <summary>
    /// Nearest city of the given factions, searching the tile's own plane first.
    /// </summary>
    public WFCity GetNearestCity(WorldTileData tile, List<WorldFaction> factions)
    {
        WFCity res = null;
        float min = float.MaxValue;
        List<WFCity> cities = GetFactionsCities(factions).Where(c => c.tile.plane == tile.plane).ToList();
        foreach (WFCity c in cities)
        {
            float d = WorldTileData.Distance(tile, c.tile);
            if (d < min)
            {
                res = c;
                min = d;
            }
        }
        //if there are no cities on the same plane, search through all the cities
        if (res == null)
        {
            cities = GetFactionsCities(factions);
            foreach (WFCity c in cities)
            {
                // The cross-plane pass calls Distance with its third argument true, unlike the
                // same-plane pass, and min is still float.MaxValue here because the first pass
                // found nothing.
                float d = WorldTileData.Distance(tile, c.tile, true);
                if (d < min)
                {
                    res = c;
                    min = d;
                }
            }
        }
        return res;
    }

    /// <summary>
    /// Nearest feature of the exact given type on the tile's own plane. target receives that
    /// feature's tile, and the method returns false when none exists.
    /// </summary>
    public static bool FindNearestFeature(WorldTileData tile, out WorldTileData target, Type featureType)
    {
        float minDistance = float.MaxValue;
        bool res = false;
        target = null;

        foreach (WorldFeature f in features.Where(ff => featureType == ff.GetType()))
        {
            if (f.tile.plane == tile.plane)
            {
                float d = WorldTileData.Distance(f.tile, tile);
                if (d < minDistance)
                {
                    target = f.tile;
                    minDistance = d;
                    res = true;
                }
            }
        }
        return res;
    }

    /// <summary>
    /// Same search over every feature type. A feature standing on the tile itself counts, at
    /// whatever distance Distance gives for a tile to itself.
    /// </summary>
    public static bool FindNearestFeature(WorldTileData tile, out WorldTileData target)
    {
        float minDistance = float.MaxValue;
        bool res = false;
        target = null;

        foreach (WorldFeature f in features)
        {
            if (f.tile.plane == tile.plane)
            {
                float d = WorldTileData.Distance(f.tile, tile);
                if (d < minDistance)
                {
                    target = f.tile;
                    minDistance = d;
                    res = true;
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Returns false, with distance left at float.MaxValue, when the tile's plane has no feature.
    /// </summary>
    public bool DistanceToNearestFeature(WorldTileData tile, out float distance)
    {
        distance = float.MaxValue;
        bool res = false;
        float tempD = 0f;

        for (int i = 0; i < features.Count; i++)
        {
            if (features[i].tile.plane == tile.plane)
            {
                tempD = WorldTileData.Distance(features[i].tile, tile, false);
                if (tempD < distance)
                {
                    distance = tempD;
                    res = true;
                }
            }
        }
        return res;
    }

    /// <summary>
    /// Same nearest-distance search restricted to the given list, still limited to the tile's
    /// plane.
    /// </summary>
    public bool DistanceToNearestFeature(WorldTileData tile, List<WorldFeature> featuresList, out float distance)
    {
        distance = float.MaxValue;
        bool res = false;
        float tempD = 0f;

        for (int i = 0; i < featuresList.Count; i++)
        {
            if (featuresList[i].tile.plane == tile.plane)
            {
                tempD = WorldTileData.Distance(featuresList[i].tile, tile, false);
                if (tempD < distance)
                {
                    distance = tempD;
                    res = true;
                }
            }
        }
        return res;
    }

    /// <summary>
    /// Nearest-distance search over plain tiles, limited to the tile's plane.
    /// </summary>
    public bool DistanceToTilesSet(WorldTileData tile, List<WorldTileData> set, out float distance)
    {
        distance = float.MaxValue;
        bool res = false;
        float tempD = 0f;

        for (int i = 0; i < set.Count; i++)
        {
            if (set[i].plane == tile.plane)
            {
                tempD = WorldTileData.Distance(set[i], tile, false);
                if (tempD < distance)
                {
                    distance = tempD;
                    res = true;
                }
            }
        }
        return res;
    }

    

    /// <summary>
    /// Three gates in order. First a random pass that succeeds when Range(0, 100) is at most
    /// randomChance (100 always passes, 15 passes 16 times in 100). Then a sea tile passes only 6
    /// times in 100. Finally the tile must hold no resource and no feature, with no feature in
    /// NeighboursRadiusXSquare(-1, _distance).
    /// </summary>
    private bool AllowPlacement(WorldTileData _tileToCheck, int _distance, int randomChance = 100)
    {
        // dirty as hell (but works)
        if (UnityEngine.Random.Range(0, 100) > randomChance)
        {
            return false;
        }

        if (_tileToCheck.IsSea && UnityEngine.Random.Range(0, 100) > 5)
        {
            return false;
        }

        if (_tileToCheck.resource == ResourceType.NONE && _tileToCheck.worldFeature == null)
        {
            foreach (WorldTileData t in _tileToCheck.NeighboursRadiusXSquare(-1, _distance))
            {
                if (t.worldFeature != null)
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same gates, except a neighbouring feature blocks only when its generationType equals
    /// checkOnlyWith, so features of other generation types may sit closer.
    /// </summary>
    private bool AllowPlacement(WorldTileData _tileToCheck, int _distance, FeatureGenerationType checkOnlyWith, int randomChance = 100)
    {
        // dirty as hell (but works)
        if (UnityEngine.Random.Range(0, 100) > randomChance)
        {
            return false;
        }

        if (_tileToCheck.IsSea && UnityEngine.Random.Range(0, 100) > 5)
        {
            return false;
        }

        if (_tileToCheck.resource == ResourceType.NONE && _tileToCheck.worldFeature == null)
        {
            foreach (WorldTileData t in _tileToCheck.NeighboursRadiusXSquare(-1, _distance))
            {
                if (t.worldFeature != null && t.worldFeature.generationType == checkOnlyWith)
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Spacing test used by generation. The tile must be free, have no resource and be at least
    /// distance from every tile in tileToCompare. With optionalAdditional (the second tile of a
    /// double feature), that tile must also be at least distance from the first tile and from every
    /// listed tile. For distance 8, a listed tile 7 away fails and one 8 away passes.
    /// </summary>
    private bool VerifySmall(WorldTileData tile, int distance = 1, List<WorldTileData> tileToCompare = null, WorldTileData optionalAdditional = null)
    {
        if (tile == null)
        {
            Debug.LogError("Tried to verify a null tile.");
            return false;
        }
        if (tile.worldFeature != null || tile.resource != ResourceType.NONE)
        {
            return false;
        }
        foreach (WorldTileData t in tileToCompare)
        {
            if (WorldTileData.Distance(tile, t) < distance)
            {
                return false;
            }
        }

        if (optionalAdditional != null)
        {
            if (WorldTileData.Distance(tile, optionalAdditional) < distance)
            {
                return false;
            }
            foreach (WorldTileData t in tileToCompare)
            {
                if (WorldTileData.Distance(optionalAdditional, t) < distance)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Candidate test for patch sampling. The tile must be free, have no resource, be at least
    /// distance from the tiles already picked and have no feature around it. Distance 0 is treated
    /// as 1, 1 checks the eight neighbours, and larger values check the square radius.
    /// </summary>
    private bool VerifyTile(WorldTileData tile, int distance = 1, List<WorldTileData> additionalTiles = null)
    {
        if (tile.worldFeature != null || tile.resource != ResourceType.NONE)
        {
            return false;
        }
        if (distance == 0)
        {
            distance = 1;
        }
        if (additionalTiles != null)
        {
            foreach (WorldTileData t in additionalTiles)
            {
                if (WorldTileData.Distance(tile, t) < distance)
                {
                    return false;
                }
            }
        }
        if (distance == 1)
        {
            foreach (WorldTileData t in tile.Neighbours8)
            {
                if (t.worldFeature != null)
                {
                    return false;
                }
            }
        }
        else
        {
            foreach (WorldTileData t in tile.NeighboursRadiusXSquare(-1, distance))
            {
                if (t.worldFeature != null)
                {
                    return false;
                }
            }
        }
        return true;
    }

    #endregion

    #region GenerateFeatures
    /// <summary>
    /// Per-plane scratch state for one GenerateFeatures run, holding candidate pools, reserves for
    /// later stages and the tiles already used by each template.
    /// </summary>
    private class FeatureGeneratorParameters
    {
        public WorldPlaneData plane;
        /// <summary>
        /// Patch candidates still open for single features, both by tile type and as a flat list. A
        /// tile is removed from both once it is used or set aside.
        /// </summary>
        public Dictionary<WorldTileType, List<WorldTileData>> tilesByType = new Dictionary<WorldTileType, List<WorldTileData>>();
        public List<WorldTileData> completeTileList = new List<WorldTileData>();
        /// <summary>
        /// Each pair holds a template and a counter that starts at 0 and drops by one per placed
        /// instance; that counter breaks rarity ties when the list is re-sorted.
        /// </summary>
        public List<Pair<WorldFeature, int>> featuresSingleForPlane = new List<Pair<WorldFeature, int>>();
        public List<Pair<WorldFeature, int>> featuresDoubleForPlane = new List<Pair<WorldFeature, int>>();

        public List<WorldTileData> nodeTiles = new List<WorldTileData>();
        public List<WorldTileData> gatewayTiles = new List<WorldTileData>();

        /// <summary>
        /// Candidates set aside from single placement. The per-type dictionary feeds double
        /// features and may hold sea tiles; the flat list feeds nodes and gateways and receives
        /// land tiles only. storedForLaterCount counts additions to the flat list.
        /// </summary>
        public int storedForLaterCount = 0;
        public Dictionary<WorldTileType, List<WorldTileData>> tilesStoredForLater = new Dictionary<WorldTileType, List<WorldTileData>>();
        public List<WorldTileData> tilesStoredForLaterList = new  List<WorldTileData>();

        /// <summary>
        /// Tiles already holding each template type on this plane; VerifySmall keeps new instances
        /// at least 8 tiles from these.
        /// </summary>
        public Dictionary<Type, List<WorldTileData>> createdFeatures = new Dictionary<Type, List<WorldTileData>>();

        public FeatureGeneratorParameters(WorldPlaneData myPlane)
        {
            plane = myPlane;
            foreach (WorldTileType t in Enum.GetValues(typeof(WorldTileType)))
            {
                tilesByType.Add(t, new List<WorldTileData>());
                tilesStoredForLater.Add(t, new List<WorldTileData>());
            }

            // Only single-plane templates that list this plane and have rarity above zero are
            // drawn. Dictionary.Add throws on a repeated key, so a template type must not appear
            // twice across the two lists.
            foreach (WorldFeature f in Singleton<WorldFeaturesManager>.Me.featuresOO.Where(feat => feat.planes.Any(p => p == plane.type) && feat.rarity > 0))
            {
                featuresSingleForPlane.Add(new Pair<WorldFeature, int>(f, 0));
                createdFeatures.Add(f.GetType(), new List<WorldTileData>());
            }
            foreach (WorldFeature f in Singleton<WorldFeaturesManager>.Me.featuresTO.Where(feat => feat.planes.Any(p => p == plane.type) && feat.rarity > 0))
            {
                featuresDoubleForPlane.Add(new Pair<WorldFeature, int>(f, 0));
                createdFeatures.Add(f.GetType(), new List<WorldTileData>());
            }
        }
    }

    /// <summary>
    /// Generates every non-city feature in five stages: sample candidate tiles per patch, place
    /// single features by weighted draw, reserve node and gateway tiles, link planes with gateways
    /// and nodes, then place double features from the reserve. Stages share state through one
    /// FeatureGeneratorParameters per plane, and each stage consumes tiles from the pools the
    /// previous one left.
    /// </summary>
    public IEnumerator GenerateFeatures()
    {
        var sw = System.Diagnostics.Stopwatch.StartNew();

        // Create Feature managers for each plane
        Dictionary<WorldPlaneData, FeatureGeneratorParameters> planeManagers = new Dictionary<WorldPlaneData, FeatureGeneratorParameters>();
        List<WorldPlaneData> planesList = new List<WorldPlaneData>(WorldUniverse.planes.Count);
        foreach (WorldPlaneData p in WorldUniverse.planes)
        {
            // Planes whose generator info disables features get no parameters and take no part in
            // any stage, the linking stage included.
            if (p.generatorInfo.generateFeatures)
            {
                planesList.Add(p);
                planeManagers.Add(p, new FeatureGeneratorParameters(p));
            }
        }

        byte amount = 0;
        byte distance = 0;

        // Per-patch candidate count and spacing from the global setting; unknown values fall back
        // to Average.
        switch (featuresAmountSetting)
        {
            case FeaturesAmountSetting.Few:
                amount = mySettings.fewAmount;
                distance = mySettings.fewDistance;
                break;
            case FeaturesAmountSetting.Many:
                amount = mySettings.manyAmount;
                distance = mySettings.manyDistance;
                break;
            case FeaturesAmountSetting.Enormous:
                amount = mySettings.enormousAmount;
                distance = mySettings.enormousDistance;
                break;
            case FeaturesAmountSetting.Average:
            default:
                amount = mySettings.averageAmount;
                distance = mySettings.averageDistance;
                break;
        }

        int allTiles = 0;
        byte tries = 0;
        WorldTileData testedTile = null;

        // Store landTiles in WorldPlaneData.patches in Generator Managers
        foreach (WorldPlaneData p in planesList)
        {
            var fgp = planeManagers[p];

            // Each patch tries to collect amount candidates from inner coordinates 1 to 6 on both
            // axes. A draw that fails VerifyTile counts as a try, and after 25 failed tries the
            // patch stops, so crowded patches can end with fewer candidates.
            for (int patchX = 0; patchX < p.patchCountX; patchX++)
            {
                for (int patchY = 0; patchY < p.patchCountY; patchY++)
                {
                    List<WorldTileData> patchTiles = new List<WorldTileData>(6);

                    tries = 0;
                    do
                    {
                        int pickedX = UnityEngine.Random.Range(1, 7);
                        int pickedY = UnityEngine.Random.Range(1, 7);
                        testedTile = p.patches[patchX, patchY].tiles[pickedX, pickedY];
                        if (VerifyTile(testedTile, distance, patchTiles))
                        {
                            patchTiles.Add(testedTile);
                            fgp.completeTileList.Add(testedTile);
                            fgp.tilesByType[testedTile.Type].Add(testedTile);
                        }
                        else
                        {
                            tries++;
                        }
                    } while (patchTiles.Count < amount && tries < 25);
                    allTiles += patchTiles.Count;
                }
            }
        }

        // The size bracket comes from the first plane's patch count and applies to every plane.
        // For example, 100 patches falls in the bracket up to 128 (index 2), so Average reserves 8
        // node tiles and 8 gateway tiles per plane.
        WorldPlaneData earth = WorldUniverse.planes[0];
        byte worldParameter = 0;
        if (earth.patches.Length <= 32)
        {
            switch (featuresAmountSetting)
            {
                case FeaturesAmountSetting.Few:
                    worldParameter = mySettings.nodesGatewaysPerPlaneFew[0];
                    break;
                case FeaturesAmountSetting.Many:
                    worldParameter = mySettings.nodesGatewaysPerPlaneMany[0];
                    break;
                case FeaturesAmountSetting.Enormous:
                    worldParameter = mySettings.nodesGatewaysPerPlaneEnormous[0];
                    break;
                case FeaturesAmountSetting.Average:
                default:
                    worldParameter = mySettings.nodesGatewaysPerPlaneAverage[0];
                    break;
            }            
        }
        else if (earth.patches.Length <= 64)
        {
            switch (featuresAmountSetting)
            {
                case FeaturesAmountSetting.Few:
                    worldParameter = mySettings.nodesGatewaysPerPlaneFew[1];
                    break;
                case FeaturesAmountSetting.Many:
                    worldParameter = mySettings.nodesGatewaysPerPlaneMany[1];
                    break;
                case FeaturesAmountSetting.Enormous:
                    worldParameter = mySettings.nodesGatewaysPerPlaneEnormous[1];
                    break;
                case FeaturesAmountSetting.Average:
                default:
                    worldParameter = mySettings.nodesGatewaysPerPlaneAverage[1];
                    break;
            }
        }
        else if (earth.patches.Length <= 128)
        {
            switch (featuresAmountSetting)
            {
                case FeaturesAmountSetting.Few:
                    worldParameter = mySettings.nodesGatewaysPerPlaneFew[2];
                    break;
                case FeaturesAmountSetting.Many:
                    worldParameter = mySettings.nodesGatewaysPerPlaneMany[2];
                    break;
                case FeaturesAmountSetting.Enormous:
                    worldParameter = mySettings.nodesGatewaysPerPlaneEnormous[2];
                    break;
                case FeaturesAmountSetting.Average:
                default:
                    worldParameter = mySettings.nodesGatewaysPerPlaneAverage[2];
                    break;
            }
        }
        else if (earth.patches.Length <= 256)
        {
            switch (featuresAmountSetting)
            {
                case FeaturesAmountSetting.Few:
                    worldParameter = mySettings.nodesGatewaysPerPlaneFew[3];
                    break;
                case FeaturesAmountSetting.Many:
                    worldParameter = mySettings.nodesGatewaysPerPlaneMany[3];
                    break;
                case FeaturesAmountSetting.Enormous:
                    worldParameter = mySettings.nodesGatewaysPerPlaneEnormous[3];
                    break;
                case FeaturesAmountSetting.Average:
                default:
                    worldParameter = mySettings.nodesGatewaysPerPlaneAverage[3];
                    break;
            }
        }
        else if (earth.patches.Length <= 512)
        {
            switch (featuresAmountSetting)
            {
                case FeaturesAmountSetting.Few:
                    worldParameter = mySettings.nodesGatewaysPerPlaneFew[4];
                    break;
                case FeaturesAmountSetting.Many:
                    worldParameter = mySettings.nodesGatewaysPerPlaneMany[4];
                    break;
                case FeaturesAmountSetting.Enormous:
                    worldParameter = mySettings.nodesGatewaysPerPlaneEnormous[4];
                    break;
                case FeaturesAmountSetting.Average:
                default:
                    worldParameter = mySettings.nodesGatewaysPerPlaneAverage[4];
                    break;
            }
        }
        else if (earth.patches.Length > 512)
        {
            switch (featuresAmountSetting)
            {
                case FeaturesAmountSetting.Few:
                    worldParameter = mySettings.nodesGatewaysPerPlaneFew[5];
                    break;
                case FeaturesAmountSetting.Many:
                    worldParameter = mySettings.nodesGatewaysPerPlaneMany[5];
                    break;
                case FeaturesAmountSetting.Enormous:
                    worldParameter = mySettings.nodesGatewaysPerPlaneEnormous[5];
                    break;
                case FeaturesAmountSetting.Average:
                default:
                    worldParameter = mySettings.nodesGatewaysPerPlaneAverage[5];
                    break;
            }
        }

        // We are creating single features
        int featuresSingleCount;
        foreach (WorldPlaneData p in planesList)
        {
            var fgp = planeManagers[p];
            // Total weight for the draw: the sum of rarities of the templates still in the plane's
            // list.
            featuresSingleCount = fgp.featuresSingleForPlane.Sum(f => f.First.rarity);

            Pair<WorldFeature, int> result;
            do
            {
                result = null;
                // Weighted draw over cumulative rarity. With rarities 5, 3 and 2 (total 10), a
                // pick of 6 passes the first bound 5, falls under the second bound 8 and selects
                // the second template, so each template wins in proportion to its rarity.
                int myPick = UnityEngine.Random.Range(0, featuresSingleCount);
                int myPickC = 0;
                foreach (Pair<WorldFeature, int> currentPair in fgp.featuresSingleForPlane)
                {
                    myPickC += currentPair.First.rarity;
                    if (myPick < myPickC)
                    {
                        result = currentPair;
                        break;
                    }
                }

                if (result != null && result.First != null)
                {
                    // A working copy of the template's tile types, so types that run dry can be
                    // struck out for this draw only.
                    List<WorldTileType> availableTilesTypes = new List<WorldTileType>(result.First.tiles);
                    WorldTileType featureTileType = MyTools.GetRandom(availableTilesTypes);
                    WorldTileData storedTile = null;

                    byte pityTimer = 0;
                    do
                    {
                        // Keeps drawing candidates of the chosen type. More than 10 spacing
                        // failures strike that type, an empty pool strikes it too, and once no
                        // type is left the template leaves the plane's list together with its
                        // weight.
                        if (fgp.tilesByType[featureTileType].Count > 0)
                        {
                            storedTile = MyTools.GetRandom(fgp.tilesByType[featureTileType]);
                            // A new instance must be at least 8 tiles from every earlier instance
                            // of the same template on this plane.
                            if (!VerifySmall(storedTile, 8, fgp.createdFeatures[result.First.GetType()]))
                            {
                                pityTimer++;
                                storedTile = null;
                                if (pityTimer > 10)
                                {
                                    availableTilesTypes.Remove(featureTileType);
                                    if (availableTilesTypes.Count > 0)
                                    {
                                        featureTileType = MyTools.GetRandom(availableTilesTypes);
                                    }
                                    else
                                    {
                                        fgp.featuresSingleForPlane.Remove(result);
                                        featuresSingleCount -= result.First.rarity;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                pityTimer = 0;
                                // An accepted sea tile is set aside 80% of the time, a land tile
                                // 30%. A set-aside tile leaves the single-feature pools and
                                // storedTile is nulled, so the loop keeps searching for a tile to
                                // use now. Sea tiles are set aside only in the per-type
                                // dictionary, never in the flat list.
                                if (storedTile.IsSea)
                                {
                                    // Sea is storedForLater only partially, since we have a lot of sea on land maps
                                    if (UnityEngine.Random.value < 0.8)
                                    {
                                        fgp.tilesStoredForLater[featureTileType].Add(storedTile);
                                        fgp.tilesByType[featureTileType].Remove(storedTile);
                                        fgp.completeTileList.Remove(storedTile);
                                        storedTile = null;
                                    }
                                    else
                                    {
                                        fgp.completeTileList.Remove(storedTile);
                                        fgp.tilesByType[featureTileType].Remove(storedTile);
                                    }
                                }
                                else if (UnityEngine.Random.value < 0.3f)
                                {
                                    fgp.tilesStoredForLater[featureTileType].Add(storedTile);
                                    fgp.tilesStoredForLaterList.Add(storedTile);
                                    fgp.storedForLaterCount++;
                                    fgp.tilesByType[featureTileType].Remove(storedTile);
                                    fgp.completeTileList.Remove(storedTile);
                                    storedTile = null;
                                }
                                else
                                {
                                    // The tile is used now and leaves both open pools, so no later
                                    // draw can pick it.
                                    fgp.completeTileList.Remove(storedTile);
                                    fgp.tilesByType[featureTileType].Remove(storedTile);
                                }
                            }
                        }
                        else
                        {
                            availableTilesTypes.Remove(featureTileType);
                            if (availableTilesTypes.Count > 0)
                            {
                                featureTileType = MyTools.GetRandom(availableTilesTypes);
                            }
                            else
                            {
                                fgp.featuresSingleForPlane.Remove(result);
                                featuresSingleCount -= result.First.rarity;
                                break;
                            }
                        }
                    } while (storedTile == null);

                    if (storedTile != null)
                    {
                        // The placed tile joins the template's spacing list, and the pair counter
                        // drops, which ranks the template lower among equal rarities.
                        CreateFeature(storedTile, result.First);
                        fgp.createdFeatures[result.First.GetType()].Add(storedTile);
                        result.Second--;
                    }
                }

                // Re-sorted each round by rarity, then by the pair counter, so among equal
                // rarities the least-placed template comes first. The order changes which slice of
                // the weight range a template owns, not its odds of winning.
                fgp.featuresSingleForPlane = fgp.featuresSingleForPlane.OrderByDescending(f => f.First.rarity).ThenByDescending(f => f.Second).ToList();
            } while (fgp.completeTileList.Count > 0 && fgp.featuresSingleForPlane.Count > 0);

            // put everything left to storedTiles for Nodes & Gateways
            if (fgp.completeTileList.Count > 0)
            {
                foreach (WorldTileData t in fgp.completeTileList)
                {
                    fgp.tilesStoredForLater[t.Type].Add(t);
                    if (!t.IsSea)
                    {
                        fgp.tilesStoredForLaterList.Add(t);
                        fgp.storedForLaterCount++;
                    }
                }
                fgp.completeTileList.Clear();
            }

            // Get nodeTiles
            testedTile = null;
            byte nodesPityTimer = 0;
            do
            {
                testedTile = MyTools.GetRandom(fgp.tilesStoredForLaterList);
                // Each drawn reserve tile becomes a node tile if nodes are under quota and it is
                // at least 16 - nodesPityTimer from the other node tiles, or otherwise a gateway
                // tile under the same rule when more than one plane exists. Each miss shrinks the
                // spacing by one, so after 5 misses it is 11, and 15 misses end the search.
                if (fgp.nodeTiles.Count < worldParameter && VerifySmall(testedTile, 16 - nodesPityTimer, fgp.nodeTiles))
                {
                    fgp.nodeTiles.Add(testedTile);
                    fgp.tilesStoredForLater[testedTile.Type].Remove(testedTile);
                    fgp.tilesByType[testedTile.Type].Remove(testedTile);
                    fgp.tilesStoredForLaterList.Remove(testedTile);
                }
                else if (WorldUniverse.planes.Count > 1 && fgp.gatewayTiles.Count < worldParameter && VerifySmall(testedTile, 16 - nodesPityTimer, fgp.gatewayTiles))
                {
                    fgp.gatewayTiles.Add(testedTile);
                    fgp.tilesByType[testedTile.Type].Remove(testedTile);
                    fgp.tilesStoredForLater[testedTile.Type].Remove(testedTile);
                    fgp.tilesStoredForLaterList.Remove(testedTile);
                }
                else
                {
                    nodesPityTimer++;
                }

                // Both quotas full means this plane needs no more reserve tiles.
                if (fgp.nodeTiles.Count >= worldParameter && fgp.gatewayTiles.Count >= worldParameter)
                {
                    break;
                }
            } while (fgp.tilesStoredForLaterList.Count > 0 && nodesPityTimer < 15);
        }

        // We are creating nodes and gateways here
        int nodesCount = 0;
        int gatewaysCount = 0;
        int doubleFeaturesCount = 0;
        if (WorldUniverse.planes.Count > 1)
        {
            var planeHelperList = new List<FeatureGeneratorParameters>();
            foreach (var item in planeManagers)
            {
                planeHelperList.Add(item.Value);
            }

            // The shuffled planes form a ring: each plane gets a gateway pair to the next one, and
            // the last wraps to the first. Planes A, B and C give A–B, B–C and C–A; two planes
            // give two pairs between the same planes. A plane with no reserved gateway tile left
            // falls back to FindTileForFeature.
            planeHelperList.Shuffle();

            for (int i = 0; i < planeHelperList.Count; i++)
            {
                var pA = planeHelperList[i];
                FeatureGeneratorParameters pB;
                if (i == planeHelperList.Count - 1)
                {
                    pB = planeHelperList[0];
                }
                else
                {
                    pB = planeHelperList[i + 1];
                }

                WorldTileData gA;
                WorldTileData gB;
                if (pA.gatewayTiles.Count == 0)
                {
                    gA = FindTileForFeature(pA.plane, typeof(WFGateway));
                }
                else
                {
                    gA = pA.gatewayTiles.GetRandom();
                }

                if (pB.gatewayTiles.Count == 0)
                {
                    gB = FindTileForFeature(pB.plane, typeof(WFGateway));
                }
                else
                {
                    gB = pB.gatewayTiles.GetRandom();
                }

                CreateGateways(gA, gB, true);
                gatewaysCount += 2;

                // Used gateway tiles leave the reserve so the later pairing pass can't reuse them.
                pA.gatewayTiles.Remove(gA);
                pB.gatewayTiles.Remove(gB);
            }

            // Every unordered pair of generating planes. In this SelectMany overload the first
            // lambda argument is the entry and the second its position, so each entry is paired
            // with all entries after it; four planes give six pairs.
            var planePairs = planeManagers.SelectMany((index, v) => planeManagers.Skip(v + 1), (p1, p2) => new KeyValuePair<FeatureGeneratorParameters, FeatureGeneratorParameters>(p1.Value, p2.Value)).ToList();
            List<KeyValuePair<FeatureGeneratorParameters, FeatureGeneratorParameters>> nodePlanePairs =
                new List<KeyValuePair<FeatureGeneratorParameters, FeatureGeneratorParameters>>(planePairs);

            bool complete = true;
            WorldTileData nodeA = null;
            WorldTileData nodeB = null;  
            // Leave pairs of opposite planes out of node linking
            KeyValuePair<FeatureGeneratorParameters, FeatureGeneratorParameters> toRemove = new KeyValuePair<FeatureGeneratorParameters, FeatureGeneratorParameters>(null, null);
            // Removes one opposite pair per pass and repeats until a pass finds none. Both orders
            // of AIR/EARTH, FIRE/WATER and PARADISE/SHADOW are matched.
            do
            {
                complete = true;
                foreach (KeyValuePair<FeatureGeneratorParameters, FeatureGeneratorParameters> pair in nodePlanePairs)
                {
                    if (
                        (pair.Key.plane.type == PlaneType.AIR && pair.Value.plane.type == PlaneType.EARTH) ||
                        (pair.Key.plane.type == PlaneType.EARTH && pair.Value.plane.type == PlaneType.AIR) ||
                        (pair.Key.plane.type == PlaneType.FIRE && pair.Value.plane.type == PlaneType.WATER) ||
                        (pair.Key.plane.type == PlaneType.WATER && pair.Value.plane.type == PlaneType.FIRE) ||
                        (pair.Key.plane.type == PlaneType.PARADISE && pair.Value.plane.type == PlaneType.SHADOW) ||
                        (pair.Key.plane.type == PlaneType.SHADOW && pair.Value.plane.type == PlaneType.PARADISE)
                        )
                    {
                        toRemove = pair;
                        complete = false;
                        break;
                    }
                }
                if (toRemove.Key != null)
                {
                    nodePlanePairs.Remove(toRemove);
                }
            } while (!complete);

            // Link the remaining plane pairs with nodes at random
            do
            {
                toRemove = new KeyValuePair<FeatureGeneratorParameters, FeatureGeneratorParameters>(null, null);

                // For each pair with node tiles on both sides, the first plane's node tiles are
                // tried in order, and the first to win a roll of 0.35 + 0.65 / (pairs left) is
                // matched with a random node tile of the second plane. With 4 pairs the roll is
                // 0.5125, and with 1 pair it always wins. A pair is dropped once either side runs
                // out, at most one pair per pass, and the loop ends when none remain.
                foreach (KeyValuePair<FeatureGeneratorParameters, FeatureGeneratorParameters> pair in nodePlanePairs)
                {
                    nodeA = null;
                    nodeB = null;
                    
                    if (pair.Key.nodeTiles.Count > 0 && pair.Value.nodeTiles.Count > 0)
                    {
                        foreach (WorldTileData t in pair.Key.nodeTiles)
                        {
                            if (UnityEngine.Random.value < 0.35f + 0.65f / nodePlanePairs.Count)
                            {
                                nodeB = MyTools.GetRandom(pair.Value.nodeTiles);
                                nodeA = t;
                                break;
                            }
                        }
                        if (nodeA != null && nodeB != null)
                        {
                            pair.Key.nodeTiles.Remove(nodeA);
                            pair.Value.nodeTiles.Remove(nodeB);
                            CreateNodes(nodeA, nodeB);
                            nodesCount += 2;
                        }
                    }
                    else
                    {
                        toRemove = pair;
                        break;
                    }
                }
                if (toRemove.Key != null)
                {
                    nodePlanePairs.Remove(toRemove);
                }
            } while (nodePlanePairs.Count > 0);

            // The remaining reserved gateway tiles are paired over all plane pairs, opposite
            // planes included, and a pair is dropped once either side is empty.
            do
            {
                toRemove = new KeyValuePair<FeatureGeneratorParameters, FeatureGeneratorParameters>(null, null);

                foreach (KeyValuePair<FeatureGeneratorParameters, FeatureGeneratorParameters> pair in planePairs)
                {
                    nodeA = null;
                    nodeB = null;
                    
                    if (pair.Key.gatewayTiles.Count > 0 && pair.Value.gatewayTiles.Count > 0)
                    {
                        foreach (WorldTileData t in pair.Key.gatewayTiles)
                        {
                            if (UnityEngine.Random.value < 1f / nodePlanePairs.Count)
                            {
                                nodeB = MyTools.GetRandom(pair.Value.gatewayTiles);
                                nodeA = t;
                                break;
                            }
                        }
                        if (nodeA != null && nodeB != null)
                        {
                            pair.Key.gatewayTiles.Remove(nodeA);
                            pair.Value.gatewayTiles.Remove(nodeB);
                            CreateGateways(nodeA, nodeB);
                            gatewaysCount += 2;
                        }
                    }
                    else
                    {
                        toRemove = pair;
                        break;
                    }
                }
                if (toRemove.Key != null)
                {
                    planePairs.Remove(toRemove);
                }
            } while (planePairs.Count > 0);
        }
        else
        {
            // With a single plane, nodes stand alone with random templates. They come from
            // reserved node tiles first, then from FindTileForFeature, until nodesCount reaches
            // worldParameter.
            var pm = planeManagers[WorldUniverse.planes[0]];
            testedTile = null;
            do
            {
                if (pm.nodeTiles.Count < 1)
                {
                    testedTile = FindTileForFeature(pm.plane, typeof(WFNode));
                }
                else
                {
                    testedTile = MyTools.GetRandom(pm.nodeTiles);
                    pm.nodeTiles.Remove(testedTile);
                }
                if (testedTile != null)
                {
                    CreateNodes(testedTile, nodeTemplates[UnityEngine.Random.Range(0, nodeTemplates.Length)]);
                    nodesCount++;
                }
            } while (nodesCount < worldParameter);
        }

        // Create double features
        int featuresDoubleCount;
        foreach (WorldPlaneData p in planesList)
        {
            var fgp = planeManagers[p];
            featuresDoubleCount = fgp.featuresDoubleForPlane.Sum(f => f.First.rarity);

            // At least two land tiles must be left in the flat reserve for this stage to run,
            // although the tiles themselves are drawn from the per-type dictionary.
            if (fgp.tilesStoredForLaterList.Count > 1)
            {
                do
                {
                    // Recomputed every round because templates can be dropped inside the loop.
                    featuresDoubleCount = fgp.featuresDoubleForPlane.Sum(f => f.First.rarity);

                    Pair<WorldFeature, int> result;

                    result = null;
                    int myPick = UnityEngine.Random.Range(0, featuresDoubleCount);
                    int myPickC = 0;
                    foreach (Pair<WorldFeature, int> currentPair in fgp.featuresDoubleForPlane)
                    {
                        myPickC += currentPair.First.rarity;
                        if (myPick < myPickC)
                        {
                            result = currentPair;
                            break;
                        }
                    }

                    if (result != null && result.First != null)
                    {
                        List<WorldTileType> availableTilesTypes = new List<WorldTileType>(result.First.tiles);
                        // The two tile types are drawn independently and can match; matching types
                        // take the same-type path below.
                        WorldTileType featureTileTypeA = MyTools.GetRandom(availableTilesTypes);
                        WorldTileType featureTileTypeB = MyTools.GetRandom(availableTilesTypes);

                        WorldTileData storedTileA = null;
                        WorldTileData storedTileB = null;

                        byte pityTimer = 0;
                        do
                        {
                            // Different types: one tile is drawn from each type's pool and checked
                            // as a pair, and more than 10 failures strike type A and redraw both
                            // types.
                            if (featureTileTypeA != featureTileTypeB)
                            {
                                if (fgp.tilesStoredForLater[featureTileTypeA].Count > 0 && fgp.tilesStoredForLater[featureTileTypeB].Count > 0)
                                {
                                    storedTileA = MyTools.GetRandom(fgp.tilesStoredForLater[featureTileTypeA]);
                                    storedTileB = MyTools.GetRandom(fgp.tilesStoredForLater[featureTileTypeB]);
                                    // Checks A against earlier instances, A against B, and B
                                    // against earlier instances, all with spacing 8.
                                    if (!VerifySmall(storedTileA, 8, fgp.createdFeatures[result.First.GetType()], storedTileB))
                                    {
                                        pityTimer++;
                                        storedTileA = null;
                                        storedTileB = null;
                                        if (pityTimer > 10)
                                        {
                                            availableTilesTypes.Remove(featureTileTypeA);
                                            if (availableTilesTypes.Count > 0)
                                            {
                                                featureTileTypeA = MyTools.GetRandom(availableTilesTypes);
                                                featureTileTypeB = MyTools.GetRandom(availableTilesTypes);
                                            }
                                            else
                                            {
                                                fgp.featuresDoubleForPlane.Remove(result);
                                                featuresDoubleCount -= result.First.rarity;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        pityTimer = 0;
                                    }
                                }
                                else
                                {
                                    // An empty pool strikes only that type and redraws it, and the
                                    // template is dropped once no type is left.
                                    if (fgp.tilesStoredForLater[featureTileTypeA].Count == 0)
                                    {
                                        availableTilesTypes.Remove(featureTileTypeA);
                                        if (availableTilesTypes.Count > 0)
                                        {
                                            featureTileTypeA = MyTools.GetRandom(availableTilesTypes);
                                        }
                                        else
                                        {
                                            fgp.featuresDoubleForPlane.Remove(result);
                                            featuresDoubleCount -= result.First.rarity;
                                            break;
                                        }
                                    }

                                    if (fgp.tilesStoredForLater[featureTileTypeB].Count == 0)
                                    {
                                        availableTilesTypes.Remove(featureTileTypeB);
                                        if (availableTilesTypes.Count > 0)
                                        {
                                            featureTileTypeB = MyTools.GetRandom(availableTilesTypes);
                                        }
                                        else
                                        {
                                            fgp.featuresDoubleForPlane.Remove(result);
                                            featuresDoubleCount -= result.First.rarity;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Same type: at least two tiles of it are needed. A is taken out
                                // of the pool before B is drawn, so the two are never the same
                                // tile, and on failure A is put back.
                                if (fgp.tilesStoredForLater[featureTileTypeA].Count > 1)
                                {
                                    storedTileA = MyTools.GetRandom(fgp.tilesStoredForLater[featureTileTypeA]);

                                    fgp.tilesStoredForLater[featureTileTypeA].Remove(storedTileA);

                                    storedTileB = MyTools.GetRandom(fgp.tilesStoredForLater[featureTileTypeA]);
                                    if (!VerifySmall(storedTileA, 8, fgp.createdFeatures[result.First.GetType()], storedTileB))
                                    {
                                        fgp.tilesStoredForLater[featureTileTypeA].Add(storedTileA);
                                        pityTimer++;
                                        storedTileA = null;
                                        storedTileB = null;
                                        if (pityTimer > 10)
                                        {
                                            availableTilesTypes.Remove(featureTileTypeA);
                                            if (availableTilesTypes.Count > 0)
                                            {
                                                featureTileTypeA = MyTools.GetRandom(availableTilesTypes);
                                                featureTileTypeB = MyTools.GetRandom(availableTilesTypes);
                                            }
                                            else
                                            {
                                                fgp.featuresDoubleForPlane.Remove(result);
                                                featuresDoubleCount -= result.First.rarity;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        pityTimer = 0;
                                    }
                                }
                                else
                                {
                                    // With a single tile left in this type's pool, A's type is
                                    // redrawn from the remaining types, and the template is
                                    // dropped when there is no other type to try.
                                    if (availableTilesTypes.Count > 1)
                                    {
                                        featureTileTypeA = MyTools.GetRandom(availableTilesTypes);
                                    }
                                    else
                                    {
                                        storedTileA = null;
                                        storedTileB = null;

                                        fgp.featuresDoubleForPlane.Remove(result);
                                        featuresDoubleCount -= result.First.rarity;
                                        break;
                                    }
                                }
                            }
                        } while (storedTileA == null || storedTileB == null);

                        // On success both tiles join the template's spacing list and leave the
                        // per-type reserve; on the same-type path A is already out, so its removal
                        // does nothing. CreateFeature receives the template's type and resolves
                        // the template again through GetFeatureTemplate.
                        if (storedTileA != null && storedTileB != null)
                        {
                            CreateFeature(storedTileA, storedTileB, result.First.GetType());
                            doubleFeaturesCount++;
                            fgp.createdFeatures[result.First.GetType()].Add(storedTileA);
                            fgp.createdFeatures[result.First.GetType()].Add(storedTileB);
                            fgp.tilesStoredForLater[storedTileA.Type].Remove(storedTileA);
                            fgp.tilesStoredForLater[storedTileB.Type].Remove(storedTileB);
                            result.Second--;
                        }
                    }

                    // Same rarity-then-counter sort as the single stage. The enclosing loop ends
                    // only after every double template has run out of tile types and been dropped.
                    fgp.featuresDoubleForPlane = fgp.featuresDoubleForPlane.OrderByDescending(f => f.First.rarity).ThenByDescending(f => f.Second).ToList();
                } while (fgp.featuresDoubleForPlane.Count > 0);
            }
        }

        sw.Stop();
        Debug.Log("Features generator time is " + sw.Elapsed.TotalMilliseconds + " ms with " + allTiles + " all tiles. "
            + worldParameter + " nodes & gateways per plane should be created totaling in: "
            + (worldParameter * WorldUniverse.planes.Count) + ". Actual nodes: " + nodesCount + ". Actual gateways: " + gatewaysCount
            + ". Double features: " + doubleFeaturesCount);

        // There is no yield before this point, so the whole generator runs within a single frame.
        yield break;
    }
    #endregion

    #region CreateCity
    /// <summary>
    /// Each end is the first tile on its plane to pass the scan in the private FindTileForFeature
    /// with spacing 2. The method returns false without creating anything when either plane gives
    /// no tile.
    /// </summary>
    public bool GenerateRift(WorldPlaneData planeA, WorldPlaneData planeB)
    {
        Debug.Log("Rift Generation Executed!");
        WorldTileData entrance;
        FindTileForFeature(planeA, typeof(WFRift), 2f, out entrance);
        WorldTileData exit;
        FindTileForFeature(planeB, typeof(WFRift), 2f, out exit);

        if (entrance != null && exit != null)
        {
            CreateRift(entrance, exit);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Creates a city feature on the tile, registers it with the faction, the plane and the feature
    /// registry, applies existing global enchantments and random events, and refreshes ground and
    /// minimap. startCity marks cities placed during world setup, which skip the minimap refresh.
    /// </summary>
    public WFCity CreateCity(WorldTileData tile, WorldFaction faction, FactionRace race, int viewDistance, float startPopulation, string name = null, bool startCity = false)
    {
        WFCity city = (WFCity)Instantiate(cityFeatureTemplate);
        // One bonus entry per WorldTileType, each typed by its index, so the array can be indexed
        // by (int)tile type.
        city.additionalTileBonuses = new WorldTileDefaultInfo[Enum.GetValues(typeof(WorldTileType)).Length];
        for (int i = 0; i < city.additionalTileBonuses.Length; i++)
        {
            city.additionalTileBonuses[i] = new WorldTileDefaultInfo();
            city.additionalTileBonuses[i].type = (WorldTileType)i;
        }
        city.tile = tile;
        tile.worldFeature = city;
        // Adjacent tiles must be loaded first, because the corruption step and the shared-resource
        // step below both read them.
        city.LoadAdjacentTiles();

        if (startCity)
        {
            // Every adjacent tile's Corrupted is set to whether the race is UNHALLOWED, so start
            // cities of other races clear corruption around them.
            city.AdjacentTileList.ForEach(t => t.Corrupted = race == FactionRace.UNHALLOWED);
        }

        // The race-specific base progression is preferred, and the generic base progression is the
        // fallback.
        if (AIConstants.GetCityProgression(WFCityProgressionType.BASE,race) != null)
        {
            city.cityProgression = AIConstants.GetCityProgression(WFCityProgressionType.BASE,race);
        }
        else
        {
            city.cityProgression = AIConstants.GetCityProgression(WFCityProgressionType.BASE);
        }

        // The city's adjacent resources are merged into the sorcerer's shared list, and Distinct
        // then drops duplicates from overlapping cities.
        if (faction.IsSorcerer)
        {
            (faction as WorldSorcererLord).sharedResources.AddRange(city.AdjacentResources);
            (faction as WorldSorcererLord).sharedResources = (faction as WorldSorcererLord).sharedResources.Distinct().ToList();
        }

        faction.cities.Add(city);
        tile.plane.cities.Add(city);
        features.Add(city);
        city.CapturedBy = faction;

        // A sorcerer's first city outside save loading becomes both capital and summoning circle,
        // and it fixes the starting plane if none is set.
        if (faction.IsSorcerer && !WorldGlobal.isLoadGame && ((WorldSorcererLord)faction).capital == null)
        {
            (faction as WorldSorcererLord).capital = city;
            (faction as WorldSorcererLord).summmoningCircle = city;
            if ((faction as WorldSorcererLord).startingPlaneID == -1)
            {
                (faction as WorldSorcererLord).startingPlaneID = city.tile.plane.id;
            }
        }
        city.race = race;
        city.raceParams = Constants.GetRaceParam(race);
        if (name != null)
        {
            city.name = name;
        }
        else
        {
            city.name = WorldGlobal.cityNameManager.GetRandomName(race);
        }
        city.ViewDistance = viewDistance;
        city.currentPopulation = startPopulation;
        // Every inhabitant who is not a rebel starts as a farmer.
        city.farmerCount = city.MenCount - city.RebelsCount;
        city.UpdateVisibleTiles(tile, tile, false, true, !startCity);

        city.cityHUD.name.text = city.name;
        city.cityHUD.SetColors(city.CapturedBy);
        city.cityHUD.Init();

        // The loop breaks at once while WorldGlobal.isInitialized is false, so cities created
        // during world setup get no global recasts here.
        foreach (WorldFaction f in WorldTurnManager.ActiveFactions)
        {
            if (!WorldGlobal.isInitialized)
            {
                break;
            }
            if (!f.IsSorcerer)
            {
                continue;
            }
            foreach (GlobalCityEnchantmentContainer globContainer in (f as WorldSorcererLord).globalCityEnchantments)
            {
                if (globContainer.spell.isGlobal && globContainer.spell.CanTarget(city, globContainer.owner))
                {
                    globContainer.Recast(city);
                }
            }
        }

        if (!WorldGlobal.isLoadGame)
        {
            foreach (WorldSorcererLord sorc in WorldTurnManager.Sorcerers)
            {
                foreach (var rEvent in sorc.activeEvents)
                {
                    // Only events that target all cities apply. The city joins affectedCities
                    // before the race and build-queue filters run, and those filters only decide
                    // whether effects are applied.
                    if (rEvent.targets == EventTargetsEnum.AllCities)
                    {
                        rEvent.affectedCities.Add(city);
                    }
                    else
                    {
                        continue;
                    }

                    if (rEvent.affectOnlyCitiesOfRace && !rEvent.affectedRace.Contains(city.race))
                    {
                        continue;
                    }
                    if (rEvent.onlyTargetCitiesWhereBuildingIsBeingBuilt)
                    {
                        if (city.buildQueue.Where(a => a.building != null).ToList().Count == 0)
                        {
                            continue;
                        }
                    }
                    if (rEvent.onlyTargetCitiesWhereUnitIsBeingRecruited)
                    {
                        if (city.buildQueue.Where(a => a.unit != null).ToList().Count == 0)
                        {
                            continue;
                        }
                    }
                    // Effects come from the event's first action only, and each runs as a
                    // coroutine on the event manager.
                    foreach (var action in rEvent.eventAction[0].actionEffects.Items)
                    {
                        WorldGlobal.eventManager.StartCoroutine((action as BaseEventEffect).Apply(city));
                    }
                }
            }

            // The eight neighbours' patches are flagged so their ground meshes are rebuilt around
            // the new city.
            foreach (var t in tile.Neighbours8)
            {
                t.GetTilePatch().meshHolder.refreshRequiredGround = true;
            }
        }

        // A city whose race differs from its faction's race marks the faction as multi-race.
        if (faction.race != city.race)
        {
            faction.multiRace = true;
        }

        if (!startCity && !WorldGlobal.isLoadGame)
        {
            WorldGlobal.mapCreator.RefreshMiniMapCitiesTexture(tile.plane);
            if (WorldTurnManager.currentFaction == WorldGlobal.currentPlayerFaction)
            {
                WorldGUI.main.SetMiniMap(city.tile.plane, WorldGlobal.currentPlayerFaction);
            }
        }
        
        city.RefreshBuildingAbilities();
        
        return city;
    }

    /// <summary>
    /// Deletes a city for good: clears its spells and events, unlinks it everywhere, destroys its
    /// objects, then restores terrain, trees and resource visuals on the tiles it covered.
    /// </summary>
    public void RemoveCity(WFCity city)
    {
        WorldFaction fac = city.CapturedBy;
        ClearAllSpellsOnCity(city);

        if (fac.IsSorcerer)
        {
            if ((fac as WorldSorcererLord).capital == city)
            {
                (fac as WorldSorcererLord).capital = null;
            }
            // If the city was also the capital, the capital was just set to null, so the summoning
            // circle becomes null too.
            if ((fac as WorldSorcererLord).summmoningCircle == city)
            {
                (fac as WorldSorcererLord).summmoningCircle = (fac as WorldSorcererLord).capital;
            }
        }
        WorldGlobal.eventManager.ClearEventsFromCity(city);
        fac.cities.Remove(city);
        city.tile.plane.cities.Remove(city);
        city.UpdateVisibleTiles(city.tile, city.tile, true, false, true);
        features.Remove(city);
        // Destroy is deferred to the end of the frame, so city.tile and its neighbours can still
        // be read by the loops below.
        Destroy(city.cityHUD.gameObject);
        Destroy(city.gameObject);

        // Each tile of the 3×3 block is re-applied with its own type, gets its trees disabled and
        // repositioned, and has its resource visual spawned again.
        foreach (WorldTileData t in city.tile.Neighbours8AndI)
        {
            WorldGlobal.mapGenerator.ChangeTileType(t, t.Type, true, true);
            t.treesDisabled = true;
            var patch = t.GetTilePatch();
            if (patch != null && patch.patchGO != null)
            {
                patch.patchGO.MoveTrees(patch);
            }
            if (t.resource == ResourceType.NONE)
            {
                continue;
            }
            // The resource prefab is found by matching resource type; the loop continues to the
            // next tile early when the tile holds no resource.
            WorldResource resource = WorldGlobal.mapGenerator.resources.ToList().Find(a => a.resource == t.resource);

            GameObject resourceInstance = (GameObject)Instantiate(resource.gameObject);
            resourceInstance.transform.parent = t.GetTilePatch().patchDetailsParent.transform;
            Vector3 position = Vector3.zero;
            if (resource.randomXZPos)
            {
                Vector2 random = UnityEngine.Random.insideUnitCircle * 0.5f;
                position.x += random.x;
                position.z += random.y;
            }

            // Height comes from a surface sample, or from the plane's swamp height plus water
            // offset for swamp-placed resources, and otherwise stays 0.
            if (resource.testHeight)
            {
                position = new Vector3(position.x, t.GetHeight(position, resource.forceSetCollidersForHeightTests) + position.y, position.z);
            }
            else if (resource.placeOnSwampHeight)
            {
                position = new Vector3(position.x, t.plane.generatorInfo.swampHeight + t.plane.generatorInfo.swampWaterHeightOffset + position.y, position.z);
            }

            if (resource.randomYRot)
            {
                // The random Y rotation is 0 to 359 with the prefab's own X and Z angles.
                resourceInstance.transform.localRotation = Quaternion.Euler(resource.transform.localRotation.eulerAngles.x,
                    UnityEngine.Random.Range(0, 360),
                    resource.transform.localRotation.eulerAngles.z);
            }
            // The position is relative to the patch details parent: tile X and Y on the ground
            // plane plus the random offset.
            resourceInstance.transform.localPosition = new Vector3(t.LocalX, 0, t.LocalY) + position;
            resourceInstance.name = resource.name;
        }

        // A wider 5×5 block of patches is flagged for refresh before the patch objects and the
        // minimap are rebuilt.
        foreach (WorldTileData t in city.tile.Neighbours24AndI)
        {
            t.GetTilePatch().meshHolder.Refresh = true;
        }

        WorldGlobal.mapControl.RefreshPatchesGO(true);
        WorldGlobal.mapCreator.RefreshMiniMapCitiesTexture(city.tile.plane);
    }

    /// <summary>
    /// Transfers a city to a new owner. Queued work and invalid spells are dropped, and vision,
    /// enchantments, race and visuals move to the new owner.
    /// </summary>
    public void GiveCity(WFCity city, WorldFaction newOwner)
    {
        // Decided before anything changes, because TransformToUnhallowed later rewrites city.race.
        bool transformToUnhallowed = newOwner.race == FactionRace.UNHALLOWED && city.race != FactionRace.UNHALLOWED;

        if (newOwner.race != city.race)
        {
            newOwner.multiRace = true;
        }

        city.buildQueue.Clear();
        // Called right after the queue is emptied, so the city's current-build state matches the
        // empty queue.
        city.HandleFirstBuildQueueEntry();
        WorldFaction oldOwner = city.CapturedBy;
        // Spells that can't target the city under the new owner are removed while CapturedBy still
        // names the old one.
        ClearSpellsOnCity(city, newOwner);

        if (oldOwner.IsSorcerer)
        {
            if ((oldOwner as WorldSorcererLord).capital == city)
            {
                (oldOwner as WorldSorcererLord).capital = null;
            }
            if ((oldOwner as WorldSorcererLord).summmoningCircle == city)
            {
                (oldOwner as WorldSorcererLord).summmoningCircle = (oldOwner as WorldSorcererLord).capital;
            }
        }
        oldOwner.cities.Remove(city);
        newOwner.cities.Add(city);
        city.cityHUD.SetColors(newOwner);
        // The first visibility update runs while CapturedBy is still the old owner and the second
        // after the switch, with the middle flags swapped between the two calls.
        city.UpdateVisibleTiles(city.tile, city.tile, true, false, true);
        city.CapturedBy = newOwner;
        // Global enchantments are recast after CapturedBy changes, so CanTarget sees the new
        // owner.
        RecastGlobalEnchantmentsOnCity(city);
        city.UpdateVisibleTiles(city.tile, city.tile, false, true, true);
        if (city.towerGO != null)
        {
            Destroy(city.towerGO);
        }

        if (transformToUnhallowed)
        {
            TransformToUnhallowed(city);
            // Race params are refreshed only after conversion, and SpawnCityGOS below then
            // rebuilds visuals from the updated buildings.
            city.raceParams = Constants.GetRaceParam(newOwner.race);
        }

        city.SpawnCityGOS(true);

        if (newOwner.isControledByPlayer)
        {
            StatsAndAchievements.UnlockAchievement("CAPTURE_CITY");

            // Fires only when the count is exactly 20 right after a capture.
            if (newOwner.cities.Count == 20)
            {
                StatsAndAchievements.UnlockAchievement("CITIES_20");
            }
        }

        WorldGlobal.mapCreator.RefreshMiniMapCitiesTexture(city.tile.plane);
    }

    /// <summary>
    /// Creates a new gray neutral faction of the city's race for each call, then hands the city
    /// over through GiveCity.
    /// </summary>
    public void MakeCityNeutral(WFCity city)
    {
        WorldFaction newOwner = WorldGlobal.turnMenager.CreateNeutralCityFaction(Color.gray, city.race);
        GiveCity(city, newOwner);
    }

    /// <summary>
    /// Converts a city to UNHALLOWED in three phases: drop buildings that can't exist for that
    /// race, rebuild the rest from UNHALLOWED templates, then remove buildings whose requirements
    /// went missing.
    /// </summary>
    private void TransformToUnhallowed(WFCity city)
    {
        city.race = FactionRace.UNHALLOWED;
        // A fixed population loss of 80, and every adjacent tile becomes corrupted.
        city.CurrentPopulation -= 80;
        city.AdjacentTileList.ForEach(t => t.Corrupted = true);

        city.buildQueue.Clear();

        bool cantRemove = false;

        List<WFCityBuilding> bToRemove = new List<WFCityBuilding>();
        // Unfinished buildings and buildings without an UNHALLOWED template are collected first
        // and removed after the loop, because removing inside foreach would change the collection
        // being iterated.
        foreach (WFCityBuilding building in city.buildings)
        {
            if (building.underConstruction)
            {
                bToRemove.Add(building);
                continue;
            }
            WFCityBuildingTemplate buildingTemplate = GetBuildingTemplate(FactionRace.UNHALLOWED, building.type);
            if (buildingTemplate == null)
            {
                bToRemove.Add(building);                
            }
        }
        foreach (WFCityBuilding b in bToRemove)
        {
            city.RemoveBuilding(b, true);
        }
        
        // Types are captured before every remaining building is removed, then re-added from
        // UNHALLOWED templates at those templates' parcels.
        List<WFCityBuildingType> newTypes = city.buildings.Select(b => b.type).ToList();
        bToRemove = new List<WFCityBuilding>(city.buildings);

        foreach (WFCityBuilding b in bToRemove)
        {
            city.RemoveBuilding(b, true);
        }

        foreach (WFCityBuildingType t in newTypes)
        {
            WFCityBuildingTemplate newTemplate = GetBuildingTemplate(FactionRace.UNHALLOWED, t);
            city.AddBuilding(newTemplate, newTemplate.parcelNumber, false, true);
        }

        // Each pass removes at most one building whose requirements are missing, then rescans,
        // because one removal can break another building's requirement. If C requires B and B
        // requires A, and A is gone, one pass removes B and the next removes C.
        bToRemove.Clear();
        do
        {
            cantRemove = false;
            foreach (WFCityBuilding b in bToRemove)
            {
                city.RemoveBuilding(b, true);
            }
            bToRemove.Clear();
            foreach (WFCityBuilding b in city.buildings)
            {
                if (b.requiredBuildings.Count > 0)
                {
                    foreach (WFCityBuildingType reqType in b.requiredBuildings)
                    {
                        if (!city.buildings.Select(cb => cb.type).Contains(reqType))
                        {
                            bToRemove.Add(b);
                            cantRemove = true;
                            break;
                        }
                    }
                }
                if (cantRemove)
                {
                    break;
                }
            }
        } while (cantRemove);
    }

    /// <summary>
    /// Walks the spells backwards so RemoveAt never shifts an entry still to be visited. Each spell
    /// invalid for the new owner loses its effects and its link to this city, and its container is
    /// removed once it manages no city.
    /// </summary>
    public void ClearSpellsOnCity(WFCity city, WorldFaction newOwner)
    {
        for (int i = city.activeSpells.Count; i > 0; i--)
        {
            StrategicSpell s = city.activeSpells[i - 1];
            if (!s.CanTarget(city, newOwner))
            {
                foreach (SpellEffect spellEffect in s.effects)
                {
                    spellEffect.Remove(city);
                }
                (s.container as GlobalCityEnchantmentContainer).managedSpells.Remove(city);
                city.activeSpells.RemoveAt(i - 1);
                if ((s.container as GlobalCityEnchantmentContainer).managedSpells.Count == 0)
                {
                    (s.container as GlobalCityEnchantmentContainer).Remove();
                }
            }
        }
    }

    /// <summary>
    /// Unit version of the same backward removal, without removing the container.
    /// </summary>
    public void ClearSpellsOnUnit(WorldUnitData unit, WorldFaction newOwner)
    {
        for (int i = unit.defaultStrategicSpells.Count; i > 0; i--)
        {
            StrategicSpell s = unit.defaultStrategicSpells[i - 1];
            if (!s.CanTarget(unit, newOwner))
            {
                foreach (SpellEffect spellEffect in s.effects)
                {
                    spellEffect.Remove(unit);
                }
                (s.container as GlobalUnitEnchantmentContainer).managedSpells.Remove(unit);
                unit.defaultStrategicSpells.RemoveAt(i - 1);
            }
        }
    }

    /// <summary>
    /// Removes every spell unconditionally and detaches the city from each container; the list is
    /// cleared once after the loop.
    /// </summary>
    public void ClearAllSpellsOnCity(WFCity city)
    {
        for (int i = city.activeSpells.Count; i > 0; i--)
        {
            StrategicSpell s = city.activeSpells[i - 1];
            foreach (SpellEffect spellEffect in s.effects)
            {
                spellEffect.Remove(city);
            }
            (s.container as GlobalCityEnchantmentContainer).managedSpells.Remove(city);
        }
        city.activeSpells.Clear();
    }

    /// <summary>
    /// Same recast loop as CreateCity, again skipped entirely before WorldGlobal.isInitialized.
    /// </summary>
    public void RecastGlobalEnchantmentsOnCity(WFCity city)
    {
        foreach (WorldFaction f in WorldTurnManager.ActiveFactions)
        {
            if (!WorldGlobal.isInitialized)
            {
                break;
            }
            if (!f.IsSorcerer)
            {
                continue;
            }
            foreach (GlobalCityEnchantmentContainer globContainer in (f as WorldSorcererLord).globalCityEnchantments)
            {
                if (globContainer.spell.isGlobal && globContainer.spell.CanTarget(city, globContainer.owner))
                {
                    globContainer.Recast(city);
                }
            }
        }
    }

    /// <summary>
    /// Respawns the city's visuals with false, the opposite flag to the generation path.
    /// </summary>
    public void SafeRespawnCity(WFCity city)
    {
        city.SpawnCityGOS(false);
    }

    /// <summary>
    /// Coroutine that spawns city visuals for all active factions and yields a frame after every 26
    /// cities.
    /// </summary>
    public IEnumerator SpawnCitiesGO()
    {
        byte counter = 0;
        foreach (WorldFaction fac in WorldTurnManager.ActiveFactions)
        {
            foreach (WFCity city in fac.cities)
            {
                city.SpawnCityGOS(true);
                counter++;
                if (counter > 25)
                {
                    counter = 0;
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// Checks resources for each city, and for an UNHALLOWED sorcerer adds each shrine's negative
    /// energy to NegativeEnergyATS.
    /// </summary>
    public void CheckResources(WorldFaction f)
    {
        foreach (WFCity city in f.cities)
        {
            city.CheckResources();
        }

        if (f.IsSorcerer && f.race == FactionRace.UNHALLOWED)
        {
            foreach (WFShrine shrine in (f as WorldSorcererLord).shrines)
            {
                (f as WorldSorcererLord).NegativeEnergyATS += shrine.negativeEnergy;
            }
        }
    }

    /// <summary>
    /// Collection for the current faction only; an UNHALLOWED sorcerer's shrines add to
    /// NegativeEnergy here, not to NegativeEnergyATS.
    /// </summary>
    public void CollectResources()
    {
        foreach (WFCity city in WorldTurnManager.currentFaction.cities)
        {
            city.CollectResources();
        }

        if (WorldTurnManager.currentFaction.IsSorcerer && WorldTurnManager.currentFaction.race == FactionRace.UNHALLOWED)
        {
            foreach (WFShrine shrine in (WorldTurnManager.currentFaction as WorldSorcererLord).shrines)
            {
                (WorldTurnManager.currentFaction as WorldSorcererLord).NegativeEnergy += shrine.negativeEnergy;
            }
        }
    }

    public bool CheckMaintainCities(WorldFaction f)
    {
        bool res = false;

        foreach (WFCity city in f.cities)
        {
            // |= does not short-circuit, so every city runs its check and the result is true if
            // any one of them was.
            res |= city.CheckMaintainBuildings();
        }

        return res;
    }

    public void CheckMaintainQueuedCities(WorldFaction f)
    {
        foreach (WFCity city in f.cities)
        {
            city.CheckMaintainQueuedBuildings();
        }
    }

    /// <summary>
    /// Pays upkeep for the current faction's cities, smallest population first. In dev mode a
    /// sorcerer flagged not to pay upkeep skips it.
    /// </summary>
    public void MaintainCities()
    {
        if (WorldGlobal.devMode && !((WorldSorcererLord)WorldTurnManager.currentFaction).payUpkeep)
        {
            return;
        }
        foreach (WFCity city in WorldTurnManager.currentFaction.cities.OrderBy(c => c.currentPopulation))
        {
            city.MaintainBuildings();
        }
    }

    /// <summary>
    /// Advances the build queue of every city of the current faction.
    /// </summary>
    public void HandleBuildQueue()
    {
        foreach (WFCity city in WorldTurnManager.currentFaction.cities)
        {
            city.HandleBuildQueue();
        }
    }
    #endregion

    #region CityScene
    /// <summary>
    /// City shown in the city scene; set by ShowCityScreen and cleared by HideCityScreen and
    /// SingletonClean.
    /// </summary>
    public static WFCity showedCity;
    public WFCity cityFeatureTemplate;
    public GameObject cityHUDObject;
    public CityRangeAnimation rangeRegular;
    public CityRangeAnimation rangeExtended;
    public FeatureCaptureRange fCaptureRange;

    /// <summary>
    /// Opens the city scene additively over the world. The screen is read-only when the city
    /// doesn't belong to the faction whose turn it is.
    /// </summary>
    public void ShowCityScreen(WFCity city)
    {
        CityGlobal.readOnly = city.CapturedBy != WorldTurnManager.currentFaction;
        showedCity = city;
        WorldGlobal.HideWorldMap();
        TutorialManager.CloseAllTutorials(true);

        Application.LoadLevelAdditive("cityScreen_HM_0");
    }

    /// <summary>
    /// Destroys the city scene's objects, shows the map, respawns the city's visuals and refreshes
    /// plane visibility before clearing showedCity.
    /// </summary>
    public void HideCityScreen()
    {
        foreach (GameObject g in CityGlobal.cityObjectsToDeactivate)
        {
            Destroy(g);
        }
        WorldGlobal.ShowWorldMap(false);
        SafeRespawnCity(showedCity);
        WorldGlobal.mapControl.RefreshVisibilityPlanes();
        showedCity = null;
    }



    /// <summary>
    /// Finds the first GUI prefab whose name starts with the id padded to three digits; id 7
    /// matches names starting with 007.
    /// </summary>
    public GameObject GetBuildingGUISpawn(int spawnID)
    {
        return buildingsGUISpawns.ToList().Find(g => g.name.StartsWith(spawnID.ToString("D3")));
    }

    /// <summary>
    /// The city prefab is found by the same three-digit prefix, and the race's default spawn
    /// indexed by (int)race is the fallback.
    /// </summary>
    public GameObject GetBuildingCitySpawn(int spawnID, FactionRace race)
    {
        List<GameObject> buildingsSpawnsList = new List<GameObject>(buildingsSpawns);
        GameObject res = buildingsSpawnsList.Find(g => g.name.StartsWith(spawnID.ToString("D3")));
        if (res != null)
        {
            return res;
        }
        return defaultBuildingSpawn[(int)race];
    }

    /// <summary>
    /// One under-construction prefab per race, indexed by (int)race.
    /// </summary>
    public GameObject GetBuildingCityUnfinishedSpawn(FactionRace race)
    {
        return underConstructionSpawn[(int)race];
    }

    /// <summary>
    /// Creates a new GameObject named after the type and adds the matching building component to
    /// it.
    /// </summary>
    public WFCityBuilding GetBuildingScriptInstance(WFCityBuildingType type)
    {
        GameObject temp = new GameObject(type.ToString());
        return temp.AddComponent(GetBuildingScriptType(type)) as WFCityBuilding;
    }

    /// <summary>
    /// Building type to component class. All four wall levels share CityWalls, and any unlisted
    /// type gets the base WFCityBuilding.
    /// </summary>
    public static Type GetBuildingScriptType(WFCityBuildingType type)
    {
        switch (type)
        {
            case WFCityBuildingType.ALCHEMISTS_GUILD:
                return typeof(AlchemistsGuild);
            case WFCityBuildingType.ARMORERS_GUILD:
                return typeof(ArmorersGuild);
            case WFCityBuildingType.ARMORY:
                return typeof(Armory);
            case WFCityBuildingType.BANK:
                return typeof(Bank);
            case WFCityBuildingType.BARRACKS:
                return typeof(Barracks);
            case WFCityBuildingType.BUILDERS_HALL:
                return typeof(BuildersHall);
            case WFCityBuildingType.CATHEDRAL:
                return typeof(Cathedral);
            case WFCityBuildingType.CITY_WALLS0:
                return typeof(CityWalls);
            case WFCityBuildingType.CITY_WALLS1:
                return typeof(CityWalls);
            case WFCityBuildingType.CITY_WALLS2:
                return typeof(CityWalls);
            case WFCityBuildingType.CITY_WALLS3:
                return typeof(CityWalls);
            case WFCityBuildingType.ENGINEERS_GUILD:
                return typeof(EngineersGuild);
            case WFCityBuildingType.FARMERS_MARKET:
                return typeof(FarmersMarket);
            case WFCityBuildingType.FIGHTERS_GUILD:
                return typeof(FightersGuild);
            case WFCityBuildingType.GRANARY:
                return typeof(Granary);
            case WFCityBuildingType.LIBRARY:
                return typeof(Library);
            case WFCityBuildingType.MARITIME_GUILD:
                return typeof(MaritimeGuild);
            case WFCityBuildingType.MARKETPLACE:
                return typeof(Marketplace);
            case WFCityBuildingType.MERCHANTS_GUILD:
                return typeof(MerchantsGuild);
            case WFCityBuildingType.MINERS_GUILD:
                return typeof(MinersGuild);
            case WFCityBuildingType.ORACLE:
                return typeof(Oracle);
            case WFCityBuildingType.PANTHEON:
                return typeof(Pantheon);
            case WFCityBuildingType.SAGES_GUILD:
                return typeof(SagesGuild);
            case WFCityBuildingType.SAWMILL:
                return typeof(Sawmill);
            case WFCityBuildingType.SHIPWRIGHTS_GUILD:
                return typeof(ShipwrightsGuild);
            case WFCityBuildingType.SHIPYARD:
                return typeof(Shipyard);
            case WFCityBuildingType.SHRINE:
                return typeof(Shrine);
            case WFCityBuildingType.SMITHY:
                return typeof(Smithy);
            case WFCityBuildingType.STABLE:
                return typeof(Stable);
            case WFCityBuildingType.TEMPLE:
                return typeof(Temple);
            case WFCityBuildingType.UNIVERSITY:
                return typeof(University);
            case WFCityBuildingType.WAR_COLLEGE:
                return typeof(WarCollege);
            case WFCityBuildingType.WIZARDS_GUILD:
                return typeof(WizardsGuild);
            case WFCityBuildingType.FISHERY:
                return typeof(Fishery);
            case WFCityBuildingType.NONE:
                return typeof(WFCityBuilding);
            case WFCityBuildingType.ALTAR:
                return typeof(AltarOfAscension);
            case WFCityBuildingType.ANIMISTS_GUILD:
                return typeof(AnimistsGuild);
            case WFCityBuildingType.ARACHNARIUM:
                return typeof(Arachnarium);
            case WFCityBuildingType.BLIGHT_MONOLITH:
                return typeof(BlightMonolith);
            case WFCityBuildingType.BROOD_CHAMBER:
                return typeof(BroodChamber);
            case WFCityBuildingType.CORRUPTED_SANCTUM:
                return typeof(CorruptedSanctum);
            case WFCityBuildingType.ENGRAVED_WALL:
                return typeof(EngravedWall);
            case WFCityBuildingType.FANTASTIC_STABLE:
                return typeof(FantasticStable);
            case WFCityBuildingType.FUNGUS_GARDEN:
                return typeof(FungusGarden);
            case WFCityBuildingType.FORESTERS_GUILD:
                return typeof(ForestersGuild);
            case WFCityBuildingType.HALL_OF_HEROES:
                return typeof(HallOfHeroes);
            case WFCityBuildingType.HALL_OF_HUNTERS:
                return typeof(HallOfHunters);
            case WFCityBuildingType.HALL_OF_STORIES:
                return typeof(HallOfStories);
            case WFCityBuildingType.MAUSOLEUM:
                return typeof(Mausoleum);
            case WFCityBuildingType.MONUMENT:
                return typeof(Monument);
            case WFCityBuildingType.NECROMANTIC_CEMETERY:
                return typeof(NecromanticCemetery);
            case WFCityBuildingType.PALACE_OF_PESTILENCE:
                return typeof(PalaceOfPestilence);
            case WFCityBuildingType.ROYAL_LARDER:
                return typeof(RoyalLarder);
            case WFCityBuildingType.RUNE_ETCHERS_GUILD:
                return typeof(RuneEtchersGuild);
            case WFCityBuildingType.RUNE_FORGE:
                return typeof(RuneForge);
            case WFCityBuildingType.SMOKEHOUSE:
                return typeof(Smokehouse);
            case WFCityBuildingType.THRALL_PENS:
                return typeof(ThrallPens);
            case WFCityBuildingType.TOURNEY_OF_THE_DAMNED:
                return typeof(TourneyOfTheDamned);
            case WFCityBuildingType.VAULT:
                return typeof(Vault);
            case WFCityBuildingType.LIGHTHOUSE:
                return typeof(Lighthouse);
        }
        return typeof(WFCityBuilding);
    }
    #endregion

    #region CityCreation
    /// <summary>
    /// Makes sure each sorcerer's race has ranked start points on its assigned plane, without
    /// rebuilding existing lists.
    /// </summary>
    public void SetGoodStartPointsForPlanes(Dictionary<WorldSorcererLord, WorldPlaneData> SLPlane)
    {
        foreach (KeyValuePair<WorldSorcererLord, WorldPlaneData> pair in SLPlane)
        {
            SetGoodStartPoints(pair.Key.race, pair.Value, false);
        }
    }

    /// <summary>
    /// Caches, per race, every tile of an allowed city type, sorted by descending usability.
    /// Without recreate, only tiles with at least one resource in their 20-neighbourhood count
    /// unless that leaves none; recreate drops the old list and skips the resource filter.
    /// </summary>
    private void SetGoodStartPoints(FactionRace race, WorldPlaneData plane, bool recreate)
    {
        if (plane.goodStartPoints == null)
        {
            plane.goodStartPoints = new Dictionary<FactionRace, List<WorldTileData>>();
        }

        if (!plane.goodStartPoints.ContainsKey(race) || recreate)
        {
            if (recreate)
            {
                plane.goodStartPoints.Remove(race);
            }

            RaceParams rsp = Constants.GetRaceParam(race);
            var allPlaneTiles = plane.tiles.Cast<WorldTileData>();
            List<WorldTileData> startPoints = null;
            if (recreate)
            {
                startPoints = allPlaneTiles.Where(t => rsp.possibleCityTileTypes.Contains(t.Type))
                        .OrderByDescending(t => GetTileUsabilityForRace(t, race)).ToList();
            }
            else
            {
                startPoints = allPlaneTiles.Where(t => rsp.possibleCityTileTypes.Contains(t.Type) && t.ResourcesCountNeighbours20AndI > 0)
                        .OrderByDescending(t => GetTileUsabilityForRace(t, race)).ToList();

                if (startPoints.Count == 0)
                {
                    startPoints = allPlaneTiles.Where(t => rsp.possibleCityTileTypes.Contains(t.Type))
                        .OrderByDescending(t => GetTileUsabilityForRace(t, race)).ToList();
                }
            }
            
            plane.goodStartPoints.Add(race, startPoints);
        }
    }

    /// <summary>
    /// Half the summed tile usability plus the full resource usability over the tile and its 20
    /// neighbours. Distinct counts each tile once. Race- and plane-specific values beat defaults,
    /// so 21 tiles worth 2 each plus two resources worth 5 give 21 + 10 = 31.
    /// </summary>
    public static float GetTileUsabilityForRace(WorldTileData t, FactionRace race)
    {
        List<WorldTileData> neighs = t.Neighbours20AndI.Distinct().ToList();
        float tileUsability = 0;
        WorldTileCustomInfo info;
        foreach (WorldTileData neigh in neighs)
        {
            if (Constants.GetTileCustomInfo(neigh.Type, race, neigh.plane.type, out info))
            {
                tileUsability += info.usability;
            }
            else
            {
                tileUsability += Constants.GetTileDefaultInfo(neigh.Type).usability;
            }
        }
        float resUsability = 0;
        foreach (WorldTileData neigh in neighs)
        {
            if (neigh.resource != ResourceType.NONE)
            {
                WorldResourceCustomInfo resInfo;
                if (Constants.GetResourceCustomInfo(neigh.resource, race, neigh.plane.type, out resInfo))
                {
                    resUsability += resInfo.usability;
                }
                else
                {
                    resUsability += Constants.GetResourceDefaultInfo(neigh.resource).usability;
                }
            }
        }
        return tileUsability * 0.5f + resUsability;
    }

    /// <summary>
    /// Best-ranked free start tile within nearDistance of nearThis, preferring tiles outside the
    /// NeighboursXbyX(7) area of existing cities. The fallbacks are any nearby free tile, then the
    /// best free tile anywhere on the plane, and null only when none is free.
    /// </summary>
    public WorldTileData FindTileForCity(FactionRace race, WorldPlaneData plane, WorldTileData nearThis, float nearDistance)
    {
        SetGoodStartPoints(race, plane, false);
        List<WorldTileData> validTiles = plane.goodStartPoints[race]
                                    .Where(t => t.worldFeature == null && WorldTileData.Distance(t, nearThis) < nearDistance)
                                    .ToList();

        List<WorldTileData> citiesTiles = new List<WorldTileData>();
        plane.cities.ForEach(c => citiesTiles.AddRange(c.tile.NeighboursXbyX(7)));
        citiesTiles = citiesTiles.Distinct().ToList();

        List<WorldTileData> filteredValidTiles = validTiles.Except(citiesTiles).ToList();
        if (filteredValidTiles.Count > 0)
        {
            return filteredValidTiles[0];
        }
        if (validTiles.Count > 0)
        {
            return validTiles[0];
        }

        List<WorldTileData> best = plane.goodStartPoints[race].Where(t => t.worldFeature == null).ToList();
        if (best.Count > 0)
        {
            return best[0];
        }
        return null; 
    }

    /// <summary>
    /// First free start tile, in usability order, that lies outside every city's NeighboursXbyX(7)
    /// area and, on the first pass, at least netDistance from every city.
    /// </summary>
    public WorldTileData FindTileForCity(RaceParams rsp, WorldPlaneData plane, int citiesCountOnThisPlane, bool secondPass)
    {
        List<WorldTileData> availableStartingPoints = plane.goodStartPoints[rsp.race].Where(t => t.worldFeature == null).ToList();

        // A plane without cities takes the best free start point with no spacing checks.
        if (plane.cities.Count == 0)
        {
            return availableStartingPoints[0];
        }

        // netDistance is the radius of a circle whose area is one city's share of land. 3000 land
        // tiles and 6 cities give sqrt(500 / π) ≈ 12.6.
        float netDistance = Mathf.Sqrt((float)plane.LandTileCount / citiesCountOnThisPlane / Mathf.PI);
        WorldTileData bestTile = null;
        List<WorldTileData> availableCitiesTiles = plane.cities.Select(c => c.tile).ToList();
        List<WorldTileData> noActualCities = new List<WorldTileData>();
        plane.cities.ForEach(c => noActualCities.AddRange(c.tile.NeighboursXbyX(7)));

        foreach (WorldTileData evaluatedTile in availableStartingPoints.Except(noActualCities))
        {
            bool ok = true;
            if (!secondPass)
            {
                foreach (WorldTileData cityTile in availableCitiesTiles)
                {
                    if (WorldTileData.Distance(evaluatedTile, cityTile) < netDistance)
                    {
                        ok = false;
                        break;
                    }
                }
            }

            if (ok)
            {
                bestTile = evaluatedTile;
                break;
            }
        }
        
        // When the first pass finds nothing, start points are rebuilt without the resource filter
        // and searched again with the distance rule off.
        if (bestTile == null && !secondPass)
        {
            SetGoodStartPoints(rsp.race, plane, true);
            bestTile = FindTileForCity(rsp, plane, citiesCountOnThisPlane, true);
        }

        return bestTile;
    }
    #endregion

    #region CitiesBuildings
    // Cache for use in cycles...
    private static WFCityBuildingTemplate tempTemplate;
    /// <summary>
    /// Shared scratch fields. GetBuildingTemplate(race, type) overwrites both, and
    /// CalculatePrerequisites reads tempDictionary as the race table set by InitBuildingsTemplates,
    /// so no other template lookup may run between those two.
    /// </summary>
    private static Dictionary<WFCityBuildingType, WFCityBuildingTemplate> tempDictionary;
    /// <summary>
    /// Stores in each template how many other buildings it unlocks, directly or through chains.
    /// </summary>
    private void InitBuildingsTemplates()
    {
        foreach (FactionRace race in Enum.GetValues(typeof(FactionRace)))
        {
            if (buildings.TryGetValue(race, out tempDictionary))
            {
                foreach (WFCityBuildingType type in cachedTypes)
                {
                    WFCityBuildingTemplate template;
                    if (tempDictionary.TryGetValue(type, out template))
                    {
                        template.unlockOtherBuildings = CalculatePrerequisites(template);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps each pool enum value to its single inspector entry, or to null when the value has no
    /// entry or more than one.
    /// </summary>
    private void InitGuardianPools()
    {
        cachedGuardianPools = new GuardiansGenerations[Enum.GetValues(typeof(GuardiansGenerationPool)).Length];
        foreach (GuardiansGenerationPool gPool in Enum.GetValues(typeof(GuardiansGenerationPool)))
        {
            GuardiansGenerations[] found = guardianPools.Where(c => c.generationPool == gPool).ToArray();
            if (found.Length == 1)
            {
                cachedGuardianPools[(int)gPool] = found[0];
            }
            else
            {
                cachedGuardianPools[(int)gPool] = null;
            }
        }
    }

    /// <summary>
    /// Counts buildings reachable through requirement chains from this one, over up to 10
    /// propagation passes. If B requires A and C requires B, starting from A gives {A, B, C}, and
    /// subtracting the template itself returns 2; duplicates added on later passes are removed by
    /// Distinct.
    /// </summary>
    private int CalculatePrerequisites(WFCityBuildingTemplate template)
    {
        var unlockedBuildings = new List<WFCityBuildingType>();
        unlockedBuildings.Add(template.type);
        for (int i = 0; i < 10; i++)
        {
            // Building template is the reason we have O( n^3 )
            // However, it is called once per race & building and is quite fast anyway
            foreach (WFCityBuildingType type in cachedTypes)
            {
                // Cached for use in cycles...
                WFCityBuildingTemplate toCheck;
                if (type != template.type && tempDictionary.TryGetValue(type, out toCheck) && 
                    toCheck.requiredBuildings != null && toCheck.requiredBuildings.Intersect(unlockedBuildings).Any())
                {
                    unlockedBuildings.Add(toCheck.type);
                }
            }
        }
        return unlockedBuildings.Distinct().Count() - 1;
    }

    /// <summary>
    /// The building type values, cached once per instance for the loops above.
    /// </summary>
    private Array cachedTypes = Enum.GetValues(typeof(WFCityBuildingType));

    /// <summary>
    /// Searches every race's templates by building id, returning the first match or null.
    /// </summary>
    public static WFCityBuildingTemplate GetBuildingTemplate(int id)
    {
        foreach (KeyValuePair<FactionRace, Dictionary<WFCityBuildingType, WFCityBuildingTemplate>> racial in buildings)
        {
            foreach (WFCityBuildingTemplate template in racial.Value.Values)
            {
                if (template.buildingID == id)
                {
                    return template;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null when either the race or the type is missing, and overwrites the shared scratch
    /// fields as a side effect.
    /// </summary>
    public static WFCityBuildingTemplate GetBuildingTemplate(FactionRace race, WFCityBuildingType type)
    {
        if (buildings.TryGetValue(race, out tempDictionary) && tempDictionary.TryGetValue(type, out tempTemplate))
        {
            return tempTemplate;
        }
        return null;
    }

    /// <summary>
    /// Places every sorcerer's starting cities, with default buildings and garrison, after
    /// assigning each sorcerer a plane. Reseeding from the first plane's seed keeps placement the
    /// same for the same world.
    /// </summary>
    public void GenerateCities()
    {
        UnityEngine.Random.seed = WorldUniverse.planes[0].seed;
        Dictionary<WorldSorcererLord, WorldPlaneData> SLPlane = new Dictionary<WorldSorcererLord, WorldPlaneData>();
        // Planned city counts per plane type, indexed by (int)PlaneType.
        int[] citiesCountOnPlaneType = new int[7];
        WorldPlaneData freePlane = null;
        RaceParams rpForAssigning;
        int citiesPerPlaneBakery = 0;
        foreach (WorldFaction f in WorldTurnManager.ActiveFactions)
        {
            if (f is WorldSorcererLord && f != WorldGlobal.guardiansFaction)
            {
                rpForAssigning = Constants.GetRaceParam(f.race);
                freePlane = null;
                foreach (WorldPlaneData plane in WorldUniverse.planes)
                {
                    if (plane.type == rpForAssigning.startPlane)
                    {
                        freePlane = plane;
                        break;
                    }
                }

                // Without the race's start plane, the plane with the fewest planned cities is
                // used; the strict < keeps the first plane on ties.
                if (freePlane == null)
                {
                    citiesPerPlaneBakery = int.MaxValue;
                    foreach (WorldPlaneData p in WorldUniverse.planes)
                    {
                        if (citiesCountOnPlaneType[(int)p.type] < citiesPerPlaneBakery)
                        {
                            freePlane = p;
                            citiesPerPlaneBakery = citiesCountOnPlaneType[(int)p.type];
                        }
                    }
                }

                if (freePlane == null)
                {
                    freePlane = WorldUniverse.planes[UnityEngine.Random.Range(0, WorldUniverse.planes.Count)];
                }

                // The race's full city count is booked at once, so later sorcerers see this plane
                // as busier.
                citiesCountOnPlaneType[(int)freePlane.type] += rpForAssigning.citiesCount;
                SLPlane.Add(f as WorldSorcererLord, freePlane);
            }
        }

        SetGoodStartPointsForPlanes(SLPlane);

        foreach (WorldFaction f in WorldTurnManager.ActiveFactions)
        {
            if (f is WorldSorcererLord && f != WorldGlobal.guardiansFaction)
            {
                WorldSorcererLord sl = f as WorldSorcererLord;
                RaceParams rp = Constants.GetRaceParam(f.race);
                for (int i = 0; i < rp.citiesCount; i++)
                {
                    // The plane's planned total feeds FindTileForCity's spacing, so spacing stays
                    // fixed while this plane's cities are placed one after another.
                    WFCity city = CreateCity(FindTileForCity(rp, SLPlane[sl], citiesCountOnPlaneType[(int)SLPlane[sl].type], false), sl, sl.race, 5, rp.startPopulation, null, true);

                    city.housing = true;
                    foreach (WFCityBuildingType type in rp.buildings)
                    {
                        WFCityBuildingTemplate template = GetBuildingTemplate(f.race, type);
                        if (template != null)
                        {
                            city.AddBuilding(template, template.parcelNumber, true, true);
                        }
                    }

                    city.RefreshAvaliableUnits();

                    WorldArmyData newArmy = null;

                    // A group id is reserved by post-increment and handed back if no army was
                    // created.
                    int groupAIID = WorldAI.groupID++;
                    foreach (int unitID in rp.units)
                    {
                        WorldUnitData unit = WorldArmyManager.Me.CreateUnit(unitID, city.tile, city.CapturedBy, out newArmy, false, -1, AIArmyType.EMPTY, true);
                        if (unit != null)
                        {
                            unit.AIArmyDest = city.tile;
                        }
                    }
                    if (newArmy != null)
                    {
                        if (!sl.isControledByPlayer)
                        {
                            // Only AI-controlled sorcerers get their starting army marked as a
                            // garrison with the group id.
                            newArmy.AIStats.Type = AIArmyType.GARRISON;
                            newArmy.AIStats.AIID = groupAIID;
                        }
                        city.EnterArmy(newArmy);
                        city.armyFlag = WorldArmyManager.Me.SpawnFlag(newArmy, city.transform);
                        // The army flag is shown only when the tile is visible to the current
                        // player.
                        if (newArmy.Tile.IsVisibleByCurrentPlayer)
                        {
                            city.armyFlag.SetActive(true);
                        }
                        else
                        {
                            city.armyFlag.SetActive(false);
                        }
                    }
                    else
                    {
                        WorldAI.groupID--;
                    }
                    // Leftover tile details are cleared under the new city.
                    city.tile.details.Clear();
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Concatenates the cities of each faction in list order.
    /// </summary>
    public List<WFCity> GetFactionsCities(List<WorldFaction> factions)
    {
        List<WFCity> cities = new List<WFCity>();
        foreach (WorldFaction f in factions)
        {
            cities.AddRange(f.cities);
        }
        return cities;
    }

    // cities Pointer
    public int currentCityIndex = 0;
    /// <summary>
    /// Cities are excluded; every other feature opens the feature info window.
    /// </summary>
    public void SelectFeature(WorldFeature feature)
    {
        if (!feature.IsCity)
        {
            WorldGUI.featureInfo.Show(feature);
        }        
    }

    public void DeselectFeature()
    {
        WorldGUI.featureInfo.CloseWindow();
    }

    /// <summary>
    /// Cycles the camera forward through the player's cities, using currentCityIndex as a cursor.
    /// </summary>
    public void SelectNextCity()
    {
        bool found = false;

        // A cursor past the end is clamped to the last city.
        if (currentCityIndex >= WorldGlobal.currentPlayerFaction.cities.Count)
        {
            currentCityIndex = WorldGlobal.currentPlayerFaction.cities.Count - 1;
        }

        // At the cursor, a city that isn't selected is selected and the cursor advances, wrapping
        // to 0; if it is the selected city, the camera re-centers on it and the cursor stays. With
        // cities [A, B, C], cursor 1 and A selected, B is selected and the cursor moves to 2.
        for (int i = currentCityIndex; i < WorldGlobal.currentPlayerFaction.cities.Count; i++)
        {
            if (WorldGlobal.currentPlayerFaction.cities[i] != WorldGlobal.selectedFeature)
            {
                found = true;
                WorldArmyManager.Me.DeselectArmy();
                WorldGlobal.mapControl.CenterAt(WorldGlobal.currentPlayerFaction.cities[i].tile, false);
                WorldGlobal.selectedFeature = WorldGlobal.currentPlayerFaction.cities[i];
                currentCityIndex++;
                if (currentCityIndex >= WorldGlobal.currentPlayerFaction.cities.Count)
                {
                    currentCityIndex = 0;
                }
                break;
            }
            else if (WorldGlobal.currentPlayerFaction.cities[i] == WorldGlobal.selectedFeature)
            {
                found = true;
                WorldArmyManager.Me.DeselectArmy();
                WorldGlobal.mapControl.CenterAt(WorldGlobal.currentPlayerFaction.cities[i].tile, false);
                WorldGlobal.selectedFeature = WorldGlobal.currentPlayerFaction.cities[i];
                if (currentCityIndex >= WorldGlobal.currentPlayerFaction.cities.Count)
                {
                    currentCityIndex = 0;
                }
                break;
            }
        }

        // The wrap-around search from index 0 runs only when the first scan found no city.
        if (!found)
        {
            for (int i = 0; i < currentCityIndex; i++)
            {
                if (WorldGlobal.currentPlayerFaction.cities[i] != WorldGlobal.selectedFeature)
                {
                    found = true;
                    WorldArmyManager.Me.DeselectArmy();
                    WorldGlobal.mapControl.CenterAt(WorldGlobal.currentPlayerFaction.cities[i].tile, false);
                    WorldGlobal.selectedFeature = WorldGlobal.currentPlayerFaction.cities[i];
                    currentCityIndex++;
                    if (currentCityIndex >= WorldGlobal.currentPlayerFaction.cities.Count)
                    {
                        currentCityIndex = 0;
                    }
                    break;
                }
                else if (WorldGlobal.currentPlayerFaction.cities[i] == WorldGlobal.selectedFeature)
                {
                    found = true;
                    WorldArmyManager.Me.DeselectArmy();
                    WorldGlobal.mapControl.CenterAt(WorldGlobal.currentPlayerFaction.cities[i].tile, false);
                    WorldGlobal.selectedFeature = WorldGlobal.currentPlayerFaction.cities[i];
                    if (currentCityIndex >= WorldGlobal.currentPlayerFaction.cities.Count)
                    {
                        currentCityIndex = 0;
                    }
                    break;
                }
            }
        }        
    }

    /// <summary>
    /// Cycles backwards with the same cursor. Selecting a different city moves the cursor down and
    /// wraps to the last index; with cities [A, B, C], cursor 2 and A selected, C is selected and
    /// the cursor becomes 1.
    /// </summary>
    public void SelectPreviousCity()
    {
        bool found = false;

        if (currentCityIndex >= WorldGlobal.currentPlayerFaction.cities.Count)
        {
            currentCityIndex = WorldGlobal.currentPlayerFaction.cities.Count - 1;
        }

        // This loop runs down to index 0 inclusive.
        for (int i = currentCityIndex; i >= 0; i--)
        {
            if (WorldGlobal.currentPlayerFaction.cities[i] != WorldGlobal.selectedFeature)
            {
                found = true;
                WorldArmyManager.Me.DeselectArmy();
                WorldGlobal.mapControl.CenterAt(WorldGlobal.currentPlayerFaction.cities[i].tile, false);
                WorldGlobal.selectedFeature = WorldGlobal.currentPlayerFaction.cities[i];
                currentCityIndex--;
                if (currentCityIndex < 0)
                {
                    currentCityIndex = WorldGlobal.currentPlayerFaction.cities.Count - 1;
                }
                else if (currentCityIndex >= WorldGlobal.currentPlayerFaction.cities.Count)
                {
                    currentCityIndex = 0;
                }
                break;
            }
            else if (WorldGlobal.currentPlayerFaction.cities[i] == WorldGlobal.selectedFeature)
            {
                found = true;
                WorldArmyManager.Me.DeselectArmy();
                WorldGlobal.mapControl.CenterAt(WorldGlobal.currentPlayerFaction.cities[i].tile, false);
                WorldGlobal.selectedFeature = WorldGlobal.currentPlayerFaction.cities[i];
                if (currentCityIndex < 0)
                {
                    currentCityIndex = WorldGlobal.currentPlayerFaction.cities.Count - 1;
                }
                else if (currentCityIndex >= WorldGlobal.currentPlayerFaction.cities.Count)
                {
                    currentCityIndex = 0;
                }
                break;
            }
        }

        // The wrap-around search from the last index runs only when the first scan found no city.
        if (!found)
        {
            for (int i = WorldGlobal.currentPlayerFaction.cities.Count - 1; i > currentCityIndex; i--)
            {
                if (WorldGlobal.currentPlayerFaction.cities[i] != WorldGlobal.selectedFeature)
                {
                    found = true;
                    WorldArmyManager.Me.DeselectArmy();
                    WorldGlobal.mapControl.CenterAt(WorldGlobal.currentPlayerFaction.cities[i].tile, false);
                    WorldGlobal.selectedFeature = WorldGlobal.currentPlayerFaction.cities[i];
                    currentCityIndex--;
                    if (currentCityIndex < 0)
                    {
                        currentCityIndex = WorldGlobal.currentPlayerFaction.cities.Count - 1;
                    }
                    else if (currentCityIndex >= WorldGlobal.currentPlayerFaction.cities.Count)
                    {
                        currentCityIndex = 0;
                    }
                    break;
                }
                else if (WorldGlobal.currentPlayerFaction.cities[i] == WorldGlobal.selectedFeature)
                {
                    found = true;
                    WorldArmyManager.Me.DeselectArmy();
                    WorldGlobal.mapControl.CenterAt(WorldGlobal.currentPlayerFaction.cities[i].tile, false);
                    WorldGlobal.selectedFeature = WorldGlobal.currentPlayerFaction.cities[i];
                    if (currentCityIndex < 0)
                    {
                        currentCityIndex = WorldGlobal.currentPlayerFaction.cities.Count - 1;
                    }
                    else if (currentCityIndex >= WorldGlobal.currentPlayerFaction.cities.Count)
                    {
                        currentCityIndex = 0;
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Runs the per-plane neutral generator with each plane's own density.
    /// </summary>
    public void GenerateNeutralCities()
    {
        foreach (WorldPlaneData plane in WorldUniverse.planes)
        {
            GenerateNeutralCities(plane, plane.generatorInfo.neutralCitiesDensity);
        }
    }

    /// <summary>
    /// Places neutral cities of random races on one plane, with buildings matching their starting
    /// population. Reseeding from the plane's seed keeps placement the same per world.
    /// </summary>
    public void GenerateNeutralCities(WorldPlaneData plane, float density)
    {
        UnityEngine.Random.seed = plane.seed;
        List<FactionRace> availRaces = new List<FactionRace>();

        // SHADOW planes get only UNHALLOWED neutrals; other planes draw from five races.
        if (plane.type == PlaneType.SHADOW)
        {
            availRaces.Add(FactionRace.UNHALLOWED);
        }
        else
        {
            availRaces.Add(FactionRace.HIGH_MEN);
            availRaces.Add(FactionRace.GRAY_ELVES);
            availRaces.Add(FactionRace.DRACONIANS);
            availRaces.Add(FactionRace.DWARVES);
            availRaces.Add(FactionRace.ORCS);
        }

        // Land tile count × density, rounded, then scaled by the setting. 2000 tiles at 0.005 give
        // 10, which becomes 6 for Few, 12 for Many, 18 for Enormous and ceil(8.5) = 9 for Average.
        int citiesNumber = Mathf.RoundToInt(plane.LandTileCount * density);
        int spawned = 0;

        switch (neutralsAmountSetting)
        {
            case FeaturesAmountSetting.Few:
                citiesNumber = Mathf.CeilToInt(citiesNumber * 0.6f);
                break;
            case FeaturesAmountSetting.Many:
                citiesNumber = Mathf.CeilToInt(citiesNumber * 1.2f);
                break;
            case FeaturesAmountSetting.Enormous:
                citiesNumber = Mathf.CeilToInt(citiesNumber * 1.8f);
                break;
            case FeaturesAmountSetting.Average:
            default:
                citiesNumber = Mathf.CeilToInt(citiesNumber * 0.85f);
                break;
        }

        if (availRaces.Count == 0)
        {
            return;
        }

        // Every race that may be drawn gets start points before the loop, so FindTileForCity never
        // reads a missing entry.
        foreach (FactionRace race in availRaces)
        {
            if (plane.goodStartPoints == null)
            {
                plane.goodStartPoints = new Dictionary<FactionRace, List<WorldTileData>>();
            }

            if (!plane.goodStartPoints.ContainsKey(race))
            {
                SetGoodStartPoints(race, plane, false);
            }
        }

        // A failed tile search still counts as one city spawned, so the loop always ends after
        // citiesNumber rounds.
        while (spawned < citiesNumber)
        {
            WFCity city;
            FactionRace pickedRace = availRaces[UnityEngine.Random.Range(0, availRaces.Count)];
            // Passing plane.cities.Count is safe because FindTileForCity returns before dividing
            // when the plane has no cities.
            WorldTileData tile = FindTileForCity(Constants.GetRaceParam(pickedRace), plane, plane.cities.Count, false);
            if (tile == null)
            {
                spawned++;
                continue;
            }
            WorldFaction neutralFaction = WorldGlobal.turnMenager.CreateNeutralCityFaction(Color.gray, pickedRace);
            // Random.Range(3, 5) over ints gives 3 or 4, so each neutral city starts with 3000 or
            // 4000 people.
            city = CreateCity(tile, neutralFaction, pickedRace, 5, UnityEngine.Random.Range(3, 5) * 1000, null, true);
            // Every progression node below the starting population adds its buildings, looked up
            // by id across all races.
            foreach (WFCityProgressionNode node in city.cityProgression.nodes.Where(n => n.population < city.currentPopulation))
            {
                foreach (int buildingID in node.buildings)
                {
                    WFCityBuildingTemplate template = GetBuildingTemplate(buildingID);
                    city.AddBuilding(template, template.parcelNumber, false, true);
                }
            }
            spawned++;
        }
    }

    private bool showGUI;
    /// <summary>
    /// Dev-only panel listing each sorcerer's cities, with delete and refresh-info buttons.
    /// </summary>
    void OnGUI()
    {
        if (showGUI)
        {
            if (WorldArmyManager.Me.currentFakeFaction == null)
            {
                WorldArmyManager.Me.currentFakeFaction = WorldGlobal.currentPlayerFaction;
            }
            GUILayout.Label("New city race: " + (FactionRace)(WorldArmyManager.Me.currentFakeRace % Enum.GetValues(typeof(FactionRace)).Length));
            GUILayout.Label("New city faction: " + WorldArmyManager.Me.currentFakeFaction.ToString());
            GUILayout.BeginHorizontal();
            foreach (WorldSorcererLord sorc in WorldTurnManager.Sorcerers)
            {
                sorc.scrollPos = GUILayout.BeginScrollView(sorc.scrollPos, GUILayout.Height(500), GUILayout.MinWidth(300));

                if (GUILayout.Button("Sorcerers features: " + sorc.Name + " " + ((sorc.showStats) ? "Hide" : "Show")))
                {
                    sorc.showStats = !sorc.showStats;
                }

                if (sorc.showStats)
                {
                    // Deletions are collected first and applied after the loop, because RemoveCity
                    // removes the city from sorc.cities, which foreach is still iterating.
                    List<WFCity> delete = new List<WFCity>();
                    foreach (WFCity city in sorc.cities)
                    {
                        GUILayout.Label("City: " + city.name + " " + city.tile.ToString());
                        if (GUILayout.Button("Del"))
                        {
                            delete.Add(city);
                        }

                        if (GUILayout.Button("Refresh city info: "))
                        {
                            city.GetCityInfo();
                        }
                        GUILayout.TextArea(city.debugInfo);
                    }
                    foreach (WFCity city in delete)
                    {
                        Singleton<WorldFeaturesManager>.Me.RemoveCity(city);
                    }
                }
                GUILayout.EndScrollView();
            }
            GUILayout.EndHorizontal();
        }
    }

    /// <summary>
    /// End-of-turn hook for every finished building in the current faction's cities; buildings
    /// still under construction are skipped.
    /// </summary>
    public void BuildingsOnTurnEnd()
    {
        foreach (WFCity city in WorldTurnManager.currentFaction.cities)
        {
            foreach (WFCityBuilding b in city.buildings)
            {
                if (!b.underConstruction)
                {
                    b.OnTurnEnd();
                }
            }
        }
    }
}
