/*
 * Generates tile planes procedurally and edits them afterwards. Init builds the per-plane-type
 * generation trees and the static resource lookup, and it must run before GeneratePlane.
 * GeneratePlane fills noise for every level of the chosen tree (SetLayer) and classifies each tile
 * by walking down that tree (SetTileType). It then runs a fixed chain of passes (point graph, open
 * sea, coasts, hills, mountains, retexturing, trees, masks, rivers, resources) and finally splits
 * the tiles into patches. Most passes reset UnityEngine.Random to plane.seed, so each pass gives
 * the same result for the same seed. Rivers and roads block nodes on the plane's A* point graph
 * while they search and reopen every node afterwards; ChangeTileType later changes one tile and
 * repairs its height, coast data, masks and info textures.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;

public class WorldMapGenerator : MonoBehaviour
{
    /// <summary>
    /// Upper bound for trees per tile. GenerateTrees reads it through WorldGlobal.mapGenerator
    /// rather than through this instance and clamps the plane's treesPerTile to it.
    /// </summary>
    public int treesPerTileGlobal = 10;
    /// <summary>
    /// Noise source copied from WorldGlobal in Init. SetLayer, GeneratePlane and GenerateResources
    /// all call it, so Init has to run first.
    /// </summary>
    private DiamondSquareNoise dSN;
    /// <summary>
    /// Static lookup from plane type to tile type to candidate resources. BuildResourcesDictionary
    /// creates a list (possibly empty) for every pair of enum values, so GenerateResources can
    /// index any plane/tile combination without a missing-key error.
    /// </summary>
    public static Dictionary<PlaneType, Dictionary<WorldTileType, List<WorldResource>>> resourcesDictionary;
    /// <summary>
    /// Source entries that BuildResourcesDictionary spreads into resourcesDictionary under every
    /// plane and tile type each entry lists.
    /// </summary>
    public WorldResource[] resources;
    /// <summary>
    /// GetCreationInfo indexes this array by the PlaneType ordinal, so each entry's position has to
    /// match its enum value. GeneratePlane instead searches by the planeType field and falls back
    /// to entry 0.
    /// </summary>
    public PlaneCreationInfo[] creationInfos;
    public TerrainTypesGenerationContainer ttgC;
    /// <summary>
    /// Threshold on the resource noise. GenerateResources overwrites it from the global amount
    /// setting at the start of every call, so the initial 0.5 only matters before the first call.
    /// </summary>
    private float resourceChance = 0.5f;
    public Mesh smallPathMarker;
    public Mesh bigPathMarker;
    /// <summary>
    /// Scratch holder for the resource currently being tested inside GenerateResources; it keeps no
    /// meaning between tiles.
    /// </summary>
    private WorldResource tmpRes;

	// Use this for initialization
	public void Init ()
    {
        // Runs before any plane is generated. It loads the generation data, builds the resource
        // lookup, and then fills each creation info's three dictionaries keyed by land coverage.
        ttgC = Singleton<XMLParser>.Me.GetTerrainTypesGenerationInfos();
        dSN = WorldGlobal.dSN;
        BuildResourcesDictionary();
        for (int i = 0; i < creationInfos.Length; i++)
        {
            // New dictionaries on every call, so calling Init again replaces the previous entries
            // instead of failing on duplicate keys at Add.
            creationInfos[i].rootLevel = new Dictionary<int, TerrainTypesGenerationLevel>();
            creationInfos[i].aroundTextures = new Dictionary<int, List<TerrainAroundTypeTexture>>();
            creationInfos[i].infos = new Dictionary<int, TerrainTypesGenerationInfo>();
            // The root level, the around-textures list and the generation info all go under the
            // same coverage key c. The values in availableLandCoverages must be distinct, because
            // Dictionary.Add throws on a repeated key.
            foreach (int c in Constants.Other.availableLandCoverages)
            {
                TerrainTypesGenerationInfo ttgi;
                // GetTTGL returns the root of the level tree and hands back the matching
                // generation info through ttgi, which the next lines store alongside it.
                creationInfos[i].rootLevel.Add(c, ttgC.GetTTGL(creationInfos[i].planeType, c, out ttgi));
                creationInfos[i].aroundTextures.Add(c, ttgC.GetTATT(creationInfos[i].planeType, c));
                creationInfos[i].infos.Add(c, ttgi);
            }
        }
    }

    /// <summary>
    /// Direct array lookup by enum ordinal. A PlaneType beyond the array length throws
    /// IndexOutOfRangeException.
    /// </summary>
    public PlaneCreationInfo GetCreationInfo(PlaneType type)
    {
        return creationInfos[(int)type];
    }

    /// <summary>
    /// Works in two phases: it first creates an empty list for every plane/tile enum pair, then
    /// adds each resource to every pair from its planes × tiles lists. A resource with 2 planes and
    /// 3 tiles lands in 6 lists. A value repeated in its arrays adds it twice to a list, which
    /// doubles its chance of being picked in GenerateResources.
    /// </summary>
    private void BuildResourcesDictionary()
    {
        resourcesDictionary = new Dictionary<PlaneType, Dictionary<WorldTileType, List<WorldResource>>>();
        foreach (PlaneType pt in System.Enum.GetValues(typeof(PlaneType)))
        {
            // The dictionary is new at this point, so the ContainsKey checks only matter when an
            // enum has two names for the same value.
            if (!resourcesDictionary.ContainsKey(pt))
            {
                resourcesDictionary.Add(pt, new Dictionary<WorldTileType, List<WorldResource>>());  
            }

            foreach (WorldTileType tt in System.Enum.GetValues(typeof(WorldTileType)))
            {
                if (!resourcesDictionary[pt].ContainsKey(tt))
                {
                    resourcesDictionary[pt].Add(tt, new List<WorldResource>());
                }
            }
        }

        // Second phase. Each resource's planes and tiles must be valid enum values, which phase
        // one guarantees have lists.
        foreach (WorldResource res in resources)
        {
            foreach (PlaneType plane in res.planes)
            {
                foreach (WorldTileType tile in res.tiles)
                {
                    resourcesDictionary[plane][tile].Add(res);
                }
            }
        }
    }

    //Генерация планетина основе фрактального шума
    public WorldPlaneData GeneratePlane(int planeWidth, int planeHeight, MapGenerationType generationType, PlaneType type, PlaneWrapMode wrapMode, int seed, int riversCount, int landC, bool addToUniverse = true)
    {
        // The plane is built in a fixed order. Later passes read the types, coast flags and
        // seaTileCount that earlier passes wrote, so reordering the calls below changes the
        // result.
        WorldPlaneData plane = new WorldPlaneData();
        // MainGlobal.planes holds a WeakReference keyed by time and type. That lets the list
        // observe the plane without keeping it alive.
        MainGlobal.planes.Add(new KeyValuePair<string, System.WeakReference>(Time.time.ToString() + " " + type.ToString(), new System.WeakReference(plane)));
        plane.type = type;
        plane.generationType = generationType;
        plane.landCoverage = landC;
        // Defaults to the first creation info and its coverage-30 generation info. infos[30]
        // throws KeyNotFoundException if 30 is not one of the land coverages Init loaded.
        plane.graphicsInfo = creationInfos[0];
        plane.generatorInfo = creationInfos[0].infos[30];
        // The first creation info whose planeType matches replaces the defaults. If landC has no
        // entry there, generatorInfo keeps the default from index 0 while graphicsInfo switches to
        // the matching info.
        for (int i = 0; i < creationInfos.Length; i++)
        {
            if (plane.type == creationInfos[i].planeType)
            {
                plane.graphicsInfo = creationInfos[i];
                if (creationInfos[i].infos.ContainsKey(landC))
                {
                    plane.generatorInfo = creationInfos[i].infos[landC];
                }
                break;
            }
        }
        plane.width = planeWidth;
        plane.height = planeHeight;
        plane.seed = seed;
        Debug.Log("Plane " + plane.type + " seed " + seed);
        // Seeds the global Unity generator. Every random draw until the next reseed, including
        // those inside SetTileType, depends on this value and on how many draws came before it.
        UnityEngine.Random.seed = seed;
        int size;
        // size is the larger side and is used as the side of the square noise arrays. The index
        // masks below use size - 1, which wraps cleanly only when size is a power of two.
        if (planeWidth > planeHeight)
        {
            size = planeWidth;
        }
        else
        {
            size = planeHeight;
        }
        // Unlike generatorInfo, this lookup has no fallback: it throws if landC is not a coverage
        // key the matching creation info received in Init.
        TerrainTypesGenerationLevel rootLevel = plane.graphicsInfo.rootLevel[landC];
        // Fills noise for every level of the tree before any tile is classified, because
        // SetTileType reads the arrays of whichever sub-levels it descends into.
        SetLayer(rootLevel, size, generationType, landC);

        // A second noise field at a fixed scale. It only adds detail to tiles whose base height is
        // above 0.2.
        double[] fastNoise = dSN.GenerateNoise(size, DiamondSquareNoise.Size.x32);

        plane.tiles = new WorldTileData[planeWidth, planeHeight];
        // Remembers the texture of the last PLAIN tile in this row-major scan. The swamp cleanup
        // after the hill and mountain passes reuses it, and it stays -1 if no tile became PLAIN.
        int previousRandomPlainTexture = -1;
        for (int y = 0; y < planeHeight; y++)
        {
            for (int x = 0; x < planeWidth; x++)
            {
                WorldTileData planedata = new WorldTileData();
                plane.tiles[x, y] = planedata;
                planedata.x = x;
                planedata.y = y;
                planedata.plane = plane;
                int index;
                // Maps a rectangular plane onto the square noise by stretching the shorter axis.
                // Example: on a 64×32 plane, size is 64 and y = 10 gives tmpY = 20, so index = x +
                // 20 * 64. The mask wraps any coordinate past size.
                if (planeWidth > planeHeight)
                {
                    int tmpY = y * planeWidth / planeHeight;
                    index = (x & (size - 1)) + (tmpY & (size - 1)) * size;
                }
                else if (planeWidth < planeHeight)
                {
                    int tmpX = x * planeHeight / planeWidth;
                    index = (tmpX & (size - 1)) + (y & (size - 1)) * size;
                }
                else
                {
                    index = (x & (size - 1)) + (y & (size - 1)) * size;
                }
                double tydata = rootLevel.layerSubLevels[index];
                double fastN = fastNoise[index];
                planedata.meshNumber = 0;
                planedata.maskURNumber = 0;
                planedata.maskDLNumber = 1;
                // Subtracting the first sub-level's ceil makes every noise value at or below it
                // height 0. Example: tydata 0.7 with ceil 0.4 gives 0.3; since 0.3 > 0.2 it is
                // scaled by 1 + fastN, so fastN 0.5 gives 0.45, and the plane's heightMult then
                // applies.
                double tempHeight = Mathf.Clamp01((float)tydata - rootLevel.subLevels[0].ceil);
                if (tempHeight > 0.2f)
                {
                    tempHeight *= 1d + fastN;
                }
                tempHeight *= plane.generatorInfo.heightMult;
                planedata.groundHeight[0] = (float)tempHeight;
                // Corner 0 keeps the exact height and the other three corners get up to +0.1 of
                // jitter. This consumes three random draws per tile.
                planedata.groundHeight[1] = (float)tempHeight + UnityEngine.Random.value * 0.1f;
                planedata.groundHeight[2] = (float)tempHeight + UnityEngine.Random.value * 0.1f;
                planedata.groundHeight[3] = (float)tempHeight + UnityEngine.Random.value * 0.1f;
                //Border
                if (y < 2 || y > planeHeight - 3)
                {
                    planedata.Type = WorldTileType.SEA;
                    planedata.textureNumber = rootLevel.subLevels[0].textureRangeMin;
                }
                else
                {
                    // Classification draws random numbers only when it has to choose among
                    // matching sub-levels, so the number of draws per tile depends on the noise.
                    SetTileType(planedata, index, rootLevel, rootLevel);
                    if (planedata.Type == WorldTileType.PLAIN)
                    {
                        previousRandomPlainTexture = planedata.textureNumber;
                    }
                }
            }
        }
        // Wrap mode is set before any neighbour-based pass, since the neighbour queries those
        // passes rely on are read from the plane.
        plane.WrapMode = wrapMode;
        // The point graph is created here, but its connections are only built later by
        // GenerateRivers or GenerateRoad.
        GeneratePlaneGraph(plane);
        // Runs before hills and mountains because their target counts subtract the seaTileCount
        // this pass sets. Coast tiles are excluded from that count.
        SetSeaTile(plane);
        GenerateCoasts(plane);
        if (plane.generatorInfo.generateHills)
        {
            GenerateHills(plane);
        }
        if (plane.generatorInfo.generateMountains)
        {
            GenerateMountains(plane);
            GenerateMountainsShapes(plane);
            if (plane.generatorInfo.setTreesAroundMountains)
            {
                SetTreesAroundMountains(plane);
            }
        }
        // Second scan, run after hills and mountains were placed, because those passes change
        // types without choosing textures. It walks the same tree with the same index mapping but
        // interpolates in the plane's hill or mountain texture range.
        for (int y = 0; y < planeHeight; y++)
        {
            for (int x = 0; x < planeWidth; x++)
            {
                if (plane.tiles[x, y].Type == WorldTileType.HILL || plane.tiles[x, y].Type == WorldTileType.MOUNTAIN)
                {
                    int index;
                    if (planeWidth > planeHeight)
                    {
                        int tmpY = y * planeWidth / planeHeight;
                        index = (x & (size - 1)) + (tmpY & (size - 1)) * size;
                    }
                    else if (planeWidth < planeHeight)
                    {
                        int tmpX = x * planeHeight / planeWidth;
                        index = (tmpX & (size - 1)) + (y & (size - 1)) * size;
                    }
                    else
                    {
                        index = (x & (size - 1)) + (y & (size - 1)) * size;
                    }
                    SetHillMountainTexture(plane.tiles[x, y], index, rootLevel, rootLevel);
                }
            }
        }
        // Swamps with SHORE anywhere in their 24 neighbours become PLAIN and take the last plain
        // texture from the first scan, or -1 if the first scan found no plain.
        foreach (WorldTileData tile in plane.tiles)
        {
            if (tile.Type == WorldTileType.SWAMP && tile.HasTileTypeAsNeighbour(WorldTileType.SHORE, NeighbourCount.N24))
            {
                tile.Type = WorldTileType.PLAIN;
                tile.textureNumber = previousRandomPlainTexture;
            }
        }
        if (plane.generatorInfo.generateTrees)
        {
            GenerateTrees(plane);
        }
        // Around-textures are applied in list order, so a later entry overwrites an earlier one on
        // a tile that matches both.
        foreach (TerrainAroundTypeTexture att in plane.graphicsInfo.aroundTextures[landC])
        {
            SetTextureAroundType(plane, att.textureNumber, att.type, att.neighbourCount, att.includeMe);
        }
        // Masks are computed after all type changes, because SetNearCoastsMasks reads IsCoast and
        // IsLand.
        SetMasks(plane);
        if (plane.generatorInfo.generateRivers)
        {
            // Builds rivers with two intermediate waypoints each. The number of rivers comes from
            // the land area inside GenerateRivers.
            GenerateRivers(plane, 2);
        }
        if (plane.generatorInfo.generateResources)
        {
            // Passes size as both the noise side and the noise scale; the scale is cast to
            // DiamondSquareNoise.Size inside.
            GenerateResources(plane, size, size);
        }

        // Every tile on a SHADOW plane is marked as corrupted.
        if (plane.type == PlaneType.SHADOW)
        {
            foreach (WorldTileData tile in plane.tiles)
            {
                tile.Corrupted = true;
            }
        }

        // id is the plane's position in WorldUniverse.planes. Without addToUniverse, id keeps
        // whatever value the plane already had, and that value goes into the content parent's name
        // below.
        if (addToUniverse)
        {
            WorldUniverse.AddPlane(plane);
            plane.id = WorldUniverse.planes.IndexOf(plane);
        }

        //generate patches
        UnityEngine.Random.seed = plane.seed;
        // Integer division: columns or rows beyond the last full patch belong to no patch.
        // Example: width 70 with patchSizeX 16 gives 4 patches covering columns 0 to 63.
        plane.patchCountX = plane.width / WorldGlobal.mapCreator.patchSizeX;
        plane.patchCountY = plane.height / WorldGlobal.mapCreator.patchSizeY;
        plane.patches = new WorldPatchData[plane.patchCountX, plane.patchCountY];

        // The content parent starts inactive and is also queued in patchesToDeactivate.
        plane.contentParent = new GameObject("WPlaneContent " + plane.id.ToString());
        WorldGlobal.patchesToDeactivate.Add(plane.contentParent);
        plane.contentParent.SetActive(false);

        for (int y = 0; y < plane.patchCountY; y++)
        {
            for (int x = 0; x < plane.patchCountX; x++)
            {
                WorldPatchData chunk = new WorldPatchData();
                plane.patches[x, y] = chunk;

                int startX = x * WorldGlobal.mapCreator.patchSizeX;
                int startY = y * WorldGlobal.mapCreator.patchSizeY;

                chunk.startX = startX;
                chunk.startY = startY;

                // A patch stores references to the plane's own tile objects, so changes to a tile
                // show up in both places.
                chunk.tiles = new WorldTileData[WorldGlobal.mapCreator.patchSizeX, WorldGlobal.mapCreator.patchSizeY];
                bool isSomeWater = false;
                for (int xChunk = 0; xChunk < WorldGlobal.mapCreator.patchSizeX; xChunk++)
                {
                    for (int yChunk = 0; yChunk < WorldGlobal.mapCreator.patchSizeY; yChunk++)
                    {
                        chunk.tiles[xChunk, yChunk] = plane.tiles[xChunk + startX, yChunk + startY];
                        // One non-land tile is enough to mark the whole patch as having water.
                        if (!chunk.tiles[xChunk, yChunk].IsLand)
                        {
                            isSomeWater = true;
                        }
                    }
                }
                chunk.hasWater = isSomeWater;
            }
        }
        return plane;
    }

    /// <summary>
    /// Counts open sea (sea that is not coast) and retypes it to the plane's seaType. Hills,
    /// mountains, rivers and details later scale their counts by (width * height - seaTileCount).
    /// Coast sea tiles keep their type and are not counted.
    /// </summary>
    void SetSeaTile(WorldPlaneData plane)
    {
        plane.seaTileCount = 0;
        foreach (WorldTileData tile in plane.tiles)
        {
            if (tile.IsSea && !tile.IsCoast)
            {
                plane.seaTileCount++;
                tile.Type = plane.generatorInfo.seaType;
            }
        }
    }

    /// <summary>
    /// Reseeds first, so calling it again on the same plane reproduces the same heights. Swamps are
    /// handled first and hills second, so a tile next to both a swamp and a hill is clamped near
    /// swamp level and then raised by the hill bump.
    /// </summary>
    public void SetTilesHeight(WorldPlaneData plane)
    {
        UnityEngine.Random.seed = plane.seed;
        float swampHeight = plane.generatorInfo.swampHeight;
        float swampHeightOffset = plane.generatorInfo.swampWaterHeightOffset;
        // The ...MinMaxX and ...MinMaxY settings serve as the minimum and maximum of the random
        // swamp offset.
        float swampHeightRandomMinX = plane.generatorInfo.swampHeightRandomMinMaxX;
        float swampHeightRandomMaxX = plane.generatorInfo.swampHeightRandomMinMaxY;
        float hillHeightAdd = plane.generatorInfo.hillHeightAdd;
        float hillHeightMult = plane.generatorInfo.hillHeightMult;
        float hillN8HeightAdd = plane.generatorInfo.hillN8HeightAdd;
        float hillN8HeightMult = plane.generatorInfo.hillN8HeightMult;
        foreach (WorldTileData tile in plane.tiles)
        {
            // Tiles flagged useSwampWater by GenerateDetails get the same low swamp heights as
            // real swamps.
            if(tile.Type == WorldTileType.SWAMP || tile.useSwampWater)
            {
                // Each corner is swampHeight plus an independent random offset, so the four
                // corners differ.
                tile.groundHeight[0] = swampHeight + UnityEngine.Random.Range(swampHeightRandomMinX, swampHeightRandomMaxX);
                tile.groundHeight[1] = swampHeight + UnityEngine.Random.Range(swampHeightRandomMinX, swampHeightRandomMaxX);
                tile.groundHeight[2] = swampHeight + UnityEngine.Random.Range(swampHeightRandomMinX, swampHeightRandomMaxX);
                tile.groundHeight[3] = swampHeight + UnityEngine.Random.Range(swampHeightRandomMinX, swampHeightRandomMaxX);
                
                // Non-swamp tiles within two rings have every corner clamped into a narrow band
                // just above swamp water. Example: swampHeight 0.2 and offset 0.05 give [0.26,
                // 0.35], which both lifts low corners and lowers high ones.
                foreach (WorldTileData ti in tile.Neighbours24.Where(tn => tn.Type != WorldTileType.SWAMP && !tn.useSwampWater))
                {
                    ti.groundHeight[0] = Mathf.Clamp(ti.groundHeight[0], swampHeight + swampHeightOffset + 0.01f, swampHeight + swampHeightOffset + 0.1f);
                    ti.groundHeight[1] = Mathf.Clamp(ti.groundHeight[1], swampHeight + swampHeightOffset + 0.01f, swampHeight + swampHeightOffset + 0.1f);
                    ti.groundHeight[2] = Mathf.Clamp(ti.groundHeight[2], swampHeight + swampHeightOffset + 0.01f, swampHeight + swampHeightOffset + 0.1f);
                    ti.groundHeight[3] = Mathf.Clamp(ti.groundHeight[3], swampHeight + swampHeightOffset + 0.01f, swampHeight + swampHeightOffset + 0.1f);
                }
            }
        }
        // Hill corners rise by hillHeightAdd plus a random share of hillHeightMult. Each non-hill
        // 8-neighbour gets the smaller N8 bump once per adjacent hill, so a plain touching three
        // hills is raised three times.
        foreach (WorldTileData tile in plane.tiles)
        {
            if (tile.Type == WorldTileType.HILL)
            {
                tile.groundHeight[0] += hillHeightAdd + UnityEngine.Random.value * hillHeightMult;
                tile.groundHeight[1] += hillHeightAdd + UnityEngine.Random.value * hillHeightMult;
                tile.groundHeight[2] += hillHeightAdd + UnityEngine.Random.value * hillHeightMult;
                tile.groundHeight[3] += hillHeightAdd + UnityEngine.Random.value * hillHeightMult;
                foreach (WorldTileData ti in tile.Neighbours8)
                {
                    if (ti.Type != WorldTileType.HILL)
                    {
                        ti.groundHeight[0] += hillN8HeightAdd + UnityEngine.Random.value * hillN8HeightMult;
                        ti.groundHeight[1] += hillN8HeightAdd + UnityEngine.Random.value * hillN8HeightMult;
                        ti.groundHeight[2] += hillN8HeightAdd + UnityEngine.Random.value * hillN8HeightMult;
                        ti.groundHeight[3] += hillN8HeightAdd + UnityEngine.Random.value * hillN8HeightMult;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gives every level of the tree two noise arrays: layerSubLevels picks the sub-level and
    /// layerTextureNumbers drives the texture. It recurses depth-first over all sub-levels, so the
    /// whole tree is filled before SetTileType reads it.
    /// </summary>
    void SetLayer(TerrainTypesGenerationLevel level, int size, MapGenerationType generationType, int landC)
    {
        if (level.useMapGenarationTypeInsteadRatio)
        {
            level.layerSubLevels = dSN.GenerateNoise(size, generationType, landC);
            level.layerTextureNumbers = dSN.GenerateNoise(size, generationType, landC);
        }
        else
        {
            // The scale comes from the level's ratio rounded to the closest power of two. Example:
            // ratio 20.4 rounds to 20, ClosestPowerOfTwo gives 16, and 16 is cast to Size.
            DiamondSquareNoise.Size tmpSz = (DiamondSquareNoise.Size)Mathf.ClosestPowerOfTwo(Mathf.RoundToInt(level.ratio));
            level.layerSubLevels = dSN.GenerateNoise(size, tmpSz);
            level.layerTextureNumbers = dSN.GenerateNoise(size, tmpSz);
        }

        if (level.subLevels.Length == 0)
        {
            return;
        }
        for (int i = 0; i < level.subLevels.Length; i++)
        {
            SetLayer(level.subLevels[i], size, generationType, landC);
        }
    }

    /// <summary>
    /// Reads this level's noise at index and collects every sub-level whose [floor, ceil) range
    /// contains it. It picks one of them uniformly and recurses until it reaches a leaf, which sets
    /// the type and texture. Example: value 0.45 with sub-levels [0, 0.4) and [0.4, 0.7) selects
    /// the second. If no range matches, the method returns and the tile keeps its previous type and
    /// texture.
    /// </summary>
    void SetTileType(WorldTileData tile, int index, TerrainTypesGenerationLevel root, TerrainTypesGenerationLevel level)
    {
        double planeDataValue = level.layerSubLevels[index];
        List<TerrainTypesGenerationLevel> properSubLevels = new List<TerrainTypesGenerationLevel>();
        for (int i = 0; i < level.subLevels.Length; i++)
        {
            if (planeDataValue >= level.subLevels[i].floor && planeDataValue < level.subLevels[i].ceil)
            {
                properSubLevels.Add(level.subLevels[i]);
            }
        }
        TerrainTypesGenerationLevel choosenLevel = null;
        if (properSubLevels.Count > 0)
        {
            // Random.Range with int arguments excludes the maximum, so the pick is an index from 0
            // to Count - 1. Overlapping ranges are allowed, and the choice between them is random.
            choosenLevel = properSubLevels[UnityEngine.Random.Range(0, properSubLevels.Count)];
        }
        if (choosenLevel != null)
        {


            if (choosenLevel.subLevels.Length == 0)//the last sublevel
            {
                tile.Type = choosenLevel.levelTileType;

                // The leaf's own texture noise is used unless the leaf asks for its parent's. A
                // parent flagged useRootLayerForTextures overrides both with the root's texture
                // noise.
                double textureValue = choosenLevel.useParentLayerForTextures ? level.layerTextureNumbers[index] : choosenLevel.layerTextureNumbers[index];

                if (level.useRootLayerForTextures)
                {
                    textureValue = root.layerTextureNumbers[index];
                }

                // Mathf.Lerp clamps t to [0, 1], so the texture stays within the leaf's range.
                // Example: min 3, max 7, value 0.6 gives 5.4, which rounds to 5.
                tile.textureNumber = Mathf.RoundToInt(Mathf.Lerp(choosenLevel.textureRangeMin, choosenLevel.textureRangeMax, (float)textureValue));
            }
            else
            {
                SetTileType(tile, index, root, choosenLevel);
            }


        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// Depth-first search for the first leaf whose levelTileType matches. Inner levels never match
    /// even if their type is equal. Once good is set, the null check stops the remaining siblings
    /// from being searched. The caller has to pass good as null, and it stays null when no leaf
    /// matches.
    /// </summary>
    void FindGenerationLevelForType(WorldPlaneData plane, WorldTileType type, TerrainTypesGenerationLevel root, ref TerrainTypesGenerationLevel good)
    {
        if (root.subLevels.Length == 0 && root.levelTileType == type)
        {
            good = root;
            return;
        }
        foreach (TerrainTypesGenerationLevel l in root.subLevels)
        {
            if(good == null)
            {
                FindGenerationLevelForType(plane, type, l, ref good);
            }
        }
    }

    /// <summary>
    /// Retypes one tile after generation and repairs everything that depends on it. That covers
    /// heights, coast flags, coastTypes in the surrounding 5×5 block, mountain mesh, trees,
    /// whole-plane masks and the info textures. It returns immediately when the type is unchanged,
    /// unless force is set.
    /// </summary>
    public void ChangeTileType(WorldTileData tile, WorldTileType type, bool checkSwamp = true, bool force = false)
    {
        if (tile.Type == type && !force)
        {
            return;
        }
        int index;
        int size;
        // Recomputes the same noise index GeneratePlane used for this tile, so texture and height
        // come from the same noise cell as at generation time.
        if (tile.plane.width > tile.plane.height)
        {
            size = tile.plane.width;
        }
        else
        {
            size = tile.plane.height;
        }
        if (tile.plane.width > tile.plane.height)
        {
            int tmpY = tile.y * tile.plane.width / tile.plane.height;
            index = (tile.x & (size - 1)) + (tmpY & (size - 1)) * size;
        }
        else if (tile.plane.width < tile.plane.height)
        {
            int tmpX = tile.x * tile.plane.height / tile.plane.width;
            index = (tmpX & (size - 1)) + (tile.y & (size - 1)) * size;
        }
        else
        {
            index = (tile.x & (size - 1)) + (tile.y & (size - 1)) * size;
        }
        TerrainTypesGenerationLevel tgl = null;
        // These four types are replaced by the plane's seaType before anything else, so the tile
        // ends up with the sea type.
        if (type == WorldTileType.AIR || type == WorldTileType.LAVA || type == WorldTileType.QUICKSAND || type == WorldTileType.NONE)
        {
            type = tile.plane.generatorInfo.seaType;
        }
        // Hills and mountains take the PLAIN leaf's texture for now; the hill and mountain
        // branches below overwrite it.
        FindGenerationLevelForType(tile.plane, type == WorldTileType.MOUNTAIN || type == WorldTileType.HILL ? WorldTileType.PLAIN : type, tile.plane.graphicsInfo.rootLevel[tile.plane.landCoverage], ref tgl);
        if (tgl != null)
        {
            // If no leaf matches the type, the tile keeps its current texture.
            tile.textureNumber = Mathf.RoundToInt(Mathf.Lerp(tgl.textureRangeMin, tgl.textureRangeMax, (float)tgl.layerTextureNumbers[index]));
        }
        // Height is rebuilt from the root noise without the fastNoise term GeneratePlane adds
        // above 0.2, so an edited tile can sit lower than its original generated height.
        double finalsubvalue = tile.plane.graphicsInfo.rootLevel[tile.plane.landCoverage].layerSubLevels[index];
        double tempHeight = Mathf.Clamp01((float)finalsubvalue - tile.plane.graphicsInfo.rootLevel[tile.plane.landCoverage].subLevels[0].ceil);
        tempHeight *= tile.plane.generatorInfo.heightMult;
        tile.groundHeight[0] = (float)tempHeight;
        tile.groundHeight[1] = (float)tempHeight + UnityEngine.Random.value * 0.1f;
        tile.groundHeight[2] = (float)tempHeight + UnityEngine.Random.value * 0.1f;
        tile.groundHeight[3] = (float)tempHeight + UnityEngine.Random.value * 0.1f;
        float swampHeight = tile.plane.generatorInfo.swampHeight;
        float swampHeightOffset = tile.plane.generatorInfo.swampWaterHeightOffset;
        float swampHeightRandomMinX = tile.plane.generatorInfo.swampHeightRandomMinMaxX;
        float swampHeightRandomMaxX = tile.plane.generatorInfo.swampHeightRandomMinMaxY;
        if (type == WorldTileType.SWAMP)
        {
           // Sea within the 24 neighbours of a new swamp becomes PLAIN. The nested call passes
           // checkSwamp = false and its new type is PLAIN, so it never reaches either recursive
           // branch and the recursion stops after one level.
           if(checkSwamp) foreach (WorldTileData t in tile.Neighbours24)
            {
                if (t.IsSea)
                {
                    ChangeTileType(t, WorldTileType.PLAIN, false);//we get sea tile - we change it to plain. It's becouse too many swamps near the sea
                }
            }
            tile.groundHeight[0] = swampHeight + UnityEngine.Random.Range(swampHeightRandomMinX, swampHeightRandomMaxX);
            tile.groundHeight[1] = swampHeight + UnityEngine.Random.Range(swampHeightRandomMinX, swampHeightRandomMaxX);
            tile.groundHeight[2] = swampHeight + UnityEngine.Random.Range(swampHeightRandomMinX, swampHeightRandomMaxX);
            tile.groundHeight[3] = swampHeight + UnityEngine.Random.Range(swampHeightRandomMinX, swampHeightRandomMaxX);
            // Same clamp as SetTilesHeight, applied only around this tile.
            foreach (WorldTileData t in tile.Neighbours24.Where(tn => tn.Type != WorldTileType.SWAMP && !tn.useSwampWater))
            {
                t.groundHeight[0] = Mathf.Clamp(t.groundHeight[0], swampHeight + swampHeightOffset + 0.01f, swampHeight + swampHeightOffset + 0.1f);
                t.groundHeight[1] = Mathf.Clamp(t.groundHeight[1], swampHeight + swampHeightOffset + 0.01f, swampHeight + swampHeightOffset + 0.1f);
                t.groundHeight[2] = Mathf.Clamp(t.groundHeight[2], swampHeight + swampHeightOffset + 0.01f, swampHeight + swampHeightOffset + 0.1f);
                t.groundHeight[3] = Mathf.Clamp(t.groundHeight[3], swampHeight + swampHeightOffset + 0.01f, swampHeight + swampHeightOffset + 0.1f);
            }
        }
        // Same height bump as SetTilesHeight, plus a random texture in the hill range. The (int)
        // cast truncates, so min 2, max 5 and a draw of 0.9 give 4.7, which becomes 4.
        if (type == WorldTileType.HILL)
        {
            float hillHeightAdd = tile.plane.generatorInfo.hillHeightAdd;
            float hillHeightMult = tile.plane.generatorInfo.hillHeightMult;
            float hillN8HeightAdd = tile.plane.generatorInfo.hillN8HeightAdd;
            float hillN8HeightMult = tile.plane.generatorInfo.hillN8HeightMult;
            tile.groundHeight[0] += hillHeightAdd + UnityEngine.Random.value * hillHeightMult;
            tile.groundHeight[1] += hillHeightAdd + UnityEngine.Random.value * hillHeightMult;
            tile.groundHeight[2] += hillHeightAdd + UnityEngine.Random.value * hillHeightMult;
            tile.groundHeight[3] += hillHeightAdd + UnityEngine.Random.value * hillHeightMult;
            tile.textureNumber = (int)Mathf.Lerp(tile.plane.generatorInfo.hillTextureMin, tile.plane.generatorInfo.hillTextureMax, UnityEngine.Random.value);
            foreach (WorldTileData ti in tile.Neighbours8)
            {
                if (ti.Type != WorldTileType.HILL)
                {
                    ti.groundHeight[0] += hillN8HeightAdd + UnityEngine.Random.value * hillN8HeightMult;
                    ti.groundHeight[1] += hillN8HeightAdd + UnityEngine.Random.value * hillN8HeightMult;
                    ti.groundHeight[2] += hillN8HeightAdd + UnityEngine.Random.value * hillN8HeightMult;
                    ti.groundHeight[3] += hillN8HeightAdd + UnityEngine.Random.value * hillN8HeightMult;
                }
            }
        }
        // The type is set after the height steps. The coast updates below read the new type
        // through IsLand and IsSea.
        tile.Type = type;
        if (tile.IsLand)
        {
            // New land turns every adjacent sea tile into coast.
            foreach (WorldTileData n in tile.Neighbours8)
            {
                if (n.IsSea)
                {
                    n.IsCoast = true;//Change all near tiles to coast
                }
            }
        }
        if (tile.IsSea)
        {
            // New sea becomes coast if any of its 8 neighbours is land.
            foreach (WorldTileData ti in tile.Neighbours8)
            {
                if (ti.IsLand)
                {
                    tile.IsCoast = true;//Change this to coast if near tiles alraed coast or land
                    break;
                }
            }
        }
        // Any coast tile in the 3×3 block that no longer touches land in its 8 neighbours is
        // turned back into plain sea.
        foreach (WorldTileData ti in tile.Neighbours8AndI)
        {
            if (ti.IsCoast)
            {
                bool noLand = true;
                foreach (WorldTileData tj in ti.Neighbours8)
                {
                    if (tj.IsLand)
                    {
                        noLand = false;
                        break;
                    }
                }
                if (noLand)
                {
                    ti.Type = ti.plane.generatorInfo.seaType;//isolated land/coast from sea tile
                }
            }
        }
        // Vertex heights are refreshed for the whole 5×5 block, because the swamp clamp can change
        // tiles two rings away.
        foreach (WorldTileData tl in tile.Neighbours24AndI)
        {
            tile.plane.SetTileGroundVerticesHeight(tl);
        }
        foreach (WorldTileData tl in tile.Neighbours24AndI)
        {
            // coastTypes is reset for the whole 5×5 block, and then rebuilt only for coast tiles.
            // Byte 0 gets one bit per orthogonal side that is the only land on its axis. Byte 1
            // gets bits for two adjacent land sides, with other bits when a third side is also
            // land. Byte 2 gets bits for diagonal land whose two adjoining sides are sea.
            tl.coastTypes = new byte[3];
            if (tl.IsCoast)
            {
                // The coast mesh depends on the plane type: 1 for AIR, 2 for FIRE, 0 for any other
                // type.
                if (tile.plane.type == PlaneType.AIR)
                {
                    tl.meshNumber = 1;
                }
                else if (tile.plane.type == PlaneType.FIRE)
                {
                    tl.meshNumber = 2;
                }
                else
                {
                    tl.meshNumber = 0;
                }
                if (tl.left.IsLand && tl.up.IsSea && tl.down.IsSea)
                {
                    tl.coastTypes[0] |= 1;
                }
                if (tl.up.IsLand && tl.left.IsSea && tl.right.IsSea)
                {
                    tl.coastTypes[0] |= 2;
                }
                if (tl.right.IsLand && tl.up.IsSea && tl.down.IsSea)
                {
                    tl.coastTypes[0] |= 4;
                }
                if (tl.down.IsLand && tl.left.IsSea && tl.right.IsSea)
                {
                    tl.coastTypes[0] |= 8;
                }
                // Example: land on left and up with sea right and down yields only bit 1 here.
                // Land on left, up and right yields 16 from this block and 16 again from the next,
                // so the result is 16.
                if (tl.left.IsLand && tl.up.IsLand)
                {
                    if (tl.right.IsLand)
                    {
                        tl.coastTypes[1] |= 16;
                    }
                    else if (tl.down.IsLand)
                    {
                        tl.coastTypes[1] |= 128;
                    }
                    else
                    {
                        tl.coastTypes[1] |= 1;
                    }
                }
                if (tl.up.IsLand && tl.right.IsLand)
                {
                    if (tl.down.IsLand)
                    {
                        tl.coastTypes[1] |= 32;
                    }
                    else if (tl.left.IsLand)
                    {
                        tl.coastTypes[1] |= 16;
                    }
                    else
                    {
                        tl.coastTypes[1] |= 2;
                    }
                }
                if (tl.right.IsLand && tl.down.IsLand)
                {
                    if (tl.left.IsLand)
                    {
                        tl.coastTypes[1] |= 64;
                    }
                    else if (tl.up.IsLand)
                    {
                        tl.coastTypes[1] |= 32;
                    }
                    else
                    {
                        tl.coastTypes[1] |= 4;
                    }
                }
                if (tl.down.IsLand && tl.left.IsLand)
                {
                    if (tl.up.IsLand)
                    {
                        tl.coastTypes[1] |= 128;
                    }
                    else if (tl.right.IsLand)
                    {
                        tl.coastTypes[1] |= 64;
                    }
                    else
                    {
                        tl.coastTypes[1] |= 8;
                    }
                }
                if (tl.upLeft.IsLand && tl.left.IsSea && tl.up.IsSea)
                {
                    tl.coastTypes[2] |= 1;
                }
                if (tl.upRight.IsLand && tl.right.IsSea && tl.up.IsSea)
                {
                    tl.coastTypes[2] |= 2;
                }
                if (tl.downRight.IsLand && tl.right.IsSea && tl.down.IsSea)
                {
                    tl.coastTypes[2] |= 4;
                }
                if (tl.downLeft.IsLand && tl.left.IsSea && tl.down.IsSea)
                {
                    tl.coastTypes[2] |= 8;
                }
            }
        }
        // Regenerates tree positions the same way GenerateTrees does, using the plane's current
        // treesPerTile without clamping it again.
        if (type == WorldTileType.FOREST)
        {
            tile.treesPositions = new UnityEngine.Vector3[tile.plane.graphicsInfo.treesPerTile];
            if (tile.plane.generatorInfo.treesRandomXY)
            {
                for (int i = 0; i < tile.plane.graphicsInfo.treesPerTile; i++)
                {
                    UnityEngine.Vector2 tmp = UnityEngine.Random.insideUnitCircle;
                    tile.treesPositions[i] = new UnityEngine.Vector3(tmp.x * tile.plane.generatorInfo.treesXYRadious, 0, tmp.y * tile.plane.generatorInfo.treesXYRadious);
                }
            }
            else
            {
                // Ring layout: n trees at angles spaced 2π/n apart, at the configured radius with
                // ±0.05 jitter. Example: n = 4 gives angles 0, π/2, π and 3π/2.
                float step = Mathf.PI * 2 / tile.plane.graphicsInfo.treesPerTile;
                float angle = 0;
                for (int i = 0; i < tile.plane.graphicsInfo.treesPerTile; i++)
                {
                    float r = tile.plane.generatorInfo.treesXYRadious + (UnityEngine.Random.value - 0.5f) * 0.1f;
                    tile.treesPositions[i] = new UnityEngine.Vector3(Mathf.Cos(angle) * r, 0, Mathf.Sin(angle) * r);
                    angle += step;
                }
            }
        }
        if (type == WorldTileType.MOUNTAIN)
        {
            // An edited mountain is always a single-tile shape with a random 1x1 mesh. Range(0, 3)
            // * 90 gives a rotation of 0, 90 or 180.
            tile.mountainType = MountainType.M1x1;
            tile.meshNumber = UnityEngine.Random.Range(0, tile.plane.graphicsInfo.mountain1x1.Length);
            tile.mountainHillYRotation = UnityEngine.Random.Range(0, 3) * 90;
            tile.textureNumber = (int)Mathf.Lerp(tile.plane.generatorInfo.mountainTextureMin, tile.plane.generatorInfo.mountainTextureMax, UnityEngine.Random.value);
            PlaneCreationInfo gi = tile.plane.graphicsInfo;
            WorldTileData ti = tile;
            if (ti.meshNumber != -1)
            {
                // mountainType was just set to M1x1, so only that case runs here; the switch
                // mirrors the full set of shapes.
                switch (ti.mountainType)
                {
                    case MountainType.L:
                        ti.SetMountainsHills(gi.mountainL[ti.meshNumber]);
                        break;
                    case MountainType.T:
                        ti.SetMountainsHills(gi.mountainT[ti.meshNumber]);
                        break;
                    case MountainType.M3x1:
                        ti.SetMountainsHills(gi.mountain3x1[ti.meshNumber]);
                        break;
                    case MountainType.M1x3:
                        ti.SetMountainsHills(gi.mountain1x3[ti.meshNumber]);
                        break;
                    case MountainType.M2x2:
                        ti.SetMountainsHills(gi.mountain2x2[ti.meshNumber]);
                        break;
                    case MountainType.M2x1:
                        ti.SetMountainsHills(gi.mountain2x1[ti.meshNumber]);
                        break;
                    case MountainType.M1x2:
                        ti.SetMountainsHills(gi.mountain1x2[ti.meshNumber]);
                        break;
                    case MountainType.M1x1:
                        ti.SetMountainsHills(gi.mountain1x1[ti.meshNumber]);
                        break;
                }
            }
        }
        else
        {
            // Any other type clears the hill/mountain mesh reference.
            tile.mountainHillMesh = null;
        }
        // When the tile becomes sea, swamps within two rings are turned into PLAIN through the
        // non-recursive variant.
        if (checkSwamp && tile.IsSea)
        {
            foreach (WorldTileData t in tile.Neighbours24)
            {
                if (t.Type == WorldTileType.SWAMP)
                {
                    ChangeTileType(t, WorldTileType.PLAIN, false);//we get sea tile - we change it to plain. It's becouse too many swamps near the sea
                }
            }
        }
        // Masks are recomputed for the whole plane. Info textures are refreshed for the 5×5 block,
        // and both textures are uploaded once with Apply after the loop.
        SetMasks(tile.plane);
        foreach (WorldTileData tl in tile.Neighbours24AndI)
        {
            WorldGlobal.mapCreator.RefreshInfoTexturesForTile(tl, true);
        }
        tile.plane.infoTex1.Apply();
        tile.plane.infoTex2.Apply();
        tile.modified = true;
    }

    /// <summary>
    /// Follows the same random descent as SetTileType, so it consumes random draws in the same way,
    /// but it only sets the texture and leaves the type alone. At the leaf it interpolates in the
    /// plane's hill or mountain texture range instead of the leaf's own range.
    /// </summary>
    void SetHillMountainTexture(WorldTileData tile, int index, TerrainTypesGenerationLevel root, TerrainTypesGenerationLevel level)
    {
        double planeDataValue = level.layerSubLevels[index];
        List<TerrainTypesGenerationLevel> properSubLevels = new List<TerrainTypesGenerationLevel>();
        for (int i = 0; i < level.subLevels.Length; i++)
        {
            if (planeDataValue >= level.subLevels[i].floor && planeDataValue < level.subLevels[i].ceil)
            {
                properSubLevels.Add(level.subLevels[i]);
            }
        }
        TerrainTypesGenerationLevel choosenLevel = null;
        if (properSubLevels.Count > 0)
        {
            choosenLevel = properSubLevels[UnityEngine.Random.Range(0, properSubLevels.Count)];
        }
        if (choosenLevel != null)
        {


            if (choosenLevel.subLevels.Length == 0)//the last sublevel
            {
                double textureValue = choosenLevel.useParentLayerForTextures ? level.layerTextureNumbers[index] : choosenLevel.layerTextureNumbers[index];

                if (level.useRootLayerForTextures)
                {
                    textureValue = root.layerTextureNumbers[index];
                }
                if (tile.Type == WorldTileType.HILL)
                {

                    tile.textureNumber = Mathf.RoundToInt(Mathf.Lerp(tile.plane.generatorInfo.hillTextureMin, tile.plane.generatorInfo.hillTextureMax, (float)textureValue));
                }
                else
                {
                    tile.textureNumber = Mathf.RoundToInt(Mathf.Lerp(tile.plane.generatorInfo.mountainTextureMin, tile.plane.generatorInfo.mountainTextureMax, (float)textureValue));
                }

            }
            else
            {
                SetHillMountainTexture(tile, index, root, choosenLevel);
            }


        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// Overload that seeds from realtimeSinceStartup truncated to an int: 12.8 seconds gives seed
    /// 12. Calls made within the same second get the same seed.
    /// </summary>
    public WorldPlaneData GeneratePlane(int planeWidth, int planeHeight, MapGenerationType generationType, PlaneType type, PlaneWrapMode wrapMode, int riversCount, int landC, bool addToUniverse = true)
    {
        return GeneratePlane(planeWidth, planeHeight, generationType, type, wrapMode, (int)Time.realtimeSinceStartup, riversCount, landC, addToUniverse);
    }

    /// <summary>
    /// Reseeds, then clamps treesPerTile into [0, treesPerTileGlobal]. The clamped value is written
    /// back into the shared creation info, so it persists for later planes and for ChangeTileType.
    /// Forest tiles get either random disc positions or a jittered ring.
    /// </summary>
    void GenerateTrees(WorldPlaneData plane)
    {
        UnityEngine.Random.seed = plane.seed;
        plane.graphicsInfo.treesPerTile = Mathf.Clamp(plane.graphicsInfo.treesPerTile, 0, WorldGlobal.mapGenerator.treesPerTileGlobal);

        foreach (WorldTileData tile in plane.tiles)
        {
            if (tile.Type == WorldTileType.FOREST)
            {
                tile.treesPositions = new UnityEngine.Vector3[plane.graphicsInfo.treesPerTile];
                if (plane.generatorInfo.treesRandomXY)
                {
                    for (int i = 0; i < plane.graphicsInfo.treesPerTile; i++)
                    {
                        // insideUnitCircle scaled by the radius spreads trees uniformly over a
                        // disc, with y left at 0 as a local offset.
                        UnityEngine.Vector2 tmp = UnityEngine.Random.insideUnitCircle;
                        tile.treesPositions[i] = new UnityEngine.Vector3(tmp.x * plane.generatorInfo.treesXYRadious, 0, tmp.y * plane.generatorInfo.treesXYRadious);
                    }
                }
                else
                {
                    float step = Mathf.PI * 2 / plane.graphicsInfo.treesPerTile;
                    float angle = 0;
                    for (int i = 0; i < plane.graphicsInfo.treesPerTile; i++)
                    {
                        float r = plane.generatorInfo.treesXYRadious + (UnityEngine.Random.value - 0.5f) * 0.1f;
                        tile.treesPositions[i] = new UnityEngine.Vector3(Mathf.Cos(angle) * r, 0, Mathf.Sin(angle) * r);
                        angle += step;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every non-mountain 8-neighbour of a mountain becomes FOREST whatever its previous type, with
    /// a random mesh number from 0 to 9. Mountains are never changed here, so the scan order does
    /// not affect the result.
    /// </summary>
    void SetTreesAroundMountains(WorldPlaneData plane)
    {
        foreach (WorldTileData tile in plane.tiles)
        {
            if(tile.Type == WorldTileType.MOUNTAIN)
            {
                foreach (WorldTileData ti in tile.Neighbours8)
                {
                    if (ti.Type != WorldTileType.MOUNTAIN)
                    {
                        ti.Type = WorldTileType.FOREST;
                        ti.meshNumber = UnityEngine.Random.Range(0, 10);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reseeds and takes the threshold from the global amount setting. A tile whose resource noise
    /// is below the threshold picks one candidate from its plane/tile list, and the candidate is
    /// placed if a rarity roll and its neighbour rule both pass. Each tile is visited once, so it
    /// gets at most one resource here.
    /// </summary>
    void GenerateResources(WorldPlaneData plane, int size, int ratio)
    {
        UnityEngine.Random.seed = plane.seed;
        switch (WorldFeaturesManager.resourcesAmountSetting)
        {
            case FeaturesAmountSetting.Few:
                resourceChance = 0.35f;
                break;
            case FeaturesAmountSetting.Many:
                resourceChance = 0.6f;
                break;
            case FeaturesAmountSetting.Enormous:
                resourceChance = 0.75f;
                break;
            default://Normal
                resourceChance = 0.5f;
                break;
        }
        double[] resourceGen = dSN.GenerateNoise(size, (DiamondSquareNoise.Size)ratio);
        for (int y = 0; y < plane.height; y++)
        {
            for (int x = 0; x < plane.width; x++)
            {
                int index;
                // The row stride is the larger side. Example: on a 64×32 plane, index = (x & 63) +
                // (y & 31) * 64.
                if (plane.width > plane.height)
                {
                    index = (x & (plane.width - 1)) + (y & (plane.height - 1)) * plane.width;
                }
                else
                {
                    index = (x & (plane.height - 1)) + (y & (plane.width - 1)) * plane.height;
                }
                double tmpResGen = resourceGen[index];
                WorldTileData data = plane.tiles[x, y];
                if (tmpResGen < resourceChance)
                {
                    // The range starts at -1, so "no resource" is one extra outcome. With 3
                    // candidates the draw is -1 to 2, leaving a 1-in-4 chance of nothing. An empty
                    // list always draws -1.
                    int tmpRnd2 = UnityEngine.Random.Range(-1, resourcesDictionary[plane.type][data.Type].Count);
                    if (tmpRnd2 > -1)
                    {
                        // The resource is placed only when this roll is below its rarity, so
                        // rarity 30 passes about 30% of the time and a higher value means more
                        // common.
                        int rarityValue = UnityEngine.Random.Range(0, 100);//0 is best
                        int rarityBorder = resourcesDictionary[plane.type][data.Type][tmpRnd2].rarity;// 0 - top, 100 - down
                        tmpRes = resourcesDictionary[plane.type][data.Type][tmpRnd2];
                        bool coolNearCheck = false;
                        // Only the first neighbour flag that is set counts, checked in the order
                        // near8, near24, notNear8, notNear24. The near rules need at least one
                        // listed type among the neighbours; the notNear rules need none of them.
                        // With no flag set, the check passes.
                        if (tmpRes.near8)
                        {
                            WorldTileData[] nears = data.Neighbours8;
                            for (int i = 0; i < 8; i++)
                            {
                                if (tmpRes.nearTiles.Contains(nears[i].Type))
                                {
                                    coolNearCheck = true;
                                    break;
                                }
                            }
                        }
                        else if (tmpRes.near24)
                        {
                            WorldTileData[] nears = data.Neighbours24;
                            for (int i = 0; i < 24; i++)
                            {
                                if (tmpRes.nearTiles.Contains(nears[i].Type))
                                {
                                    coolNearCheck = true;
                                    break;
                                }
                            }
                        }
                        else if (tmpRes.notNear8)
                        {
                            WorldTileData[] nears = data.Neighbours8;
                            coolNearCheck = true;
                            for (int i = 0; i < 8; i++)
                            {
                                if (tmpRes.nearTiles.Contains(nears[i].Type))
                                {
                                    coolNearCheck = false;
                                    break;
                                }
                            }
                        }
                        else if (tmpRes.notNear24)
                        {
                            WorldTileData[] nears = data.Neighbours24;
                            coolNearCheck = true;
                            for (int i = 0; i < 24; i++)
                            {
                                if (tmpRes.nearTiles.Contains(nears[i].Type))
                                {
                                    coolNearCheck = false;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            coolNearCheck = true;
                        }
                        if (rarityValue < rarityBorder && coolNearCheck)
                        {
                            data.details.Add(resourcesDictionary[plane.type][data.Type][tmpRnd2]);
                            data.resource = resourcesDictionary[plane.type][data.Type][tmpRnd2].resource;
                        }

                    }
                }

            }
        }
    }

    /// <summary>
    /// Target count = (tiles - open sea) × mountainsDensity. Example: 64×64 with 1096 open-sea
    /// tiles and density 0.02 gives 3000 × 0.02 = 60. Each seed grows a blob, and the whole blob is
    /// counted, so the final count can overshoot the target.
    /// </summary>
    void GenerateMountains(WorldPlaneData plane)
    {
        UnityEngine.Random.seed = plane.seed;
        int mCount = Mathf.RoundToInt(((float)plane.width * (float)plane.height - plane.seaTileCount) * plane.generatorInfo.mountainsDensity);
        int currentMCount = 0;
        // Tiles with any of these types within two rings cannot be grown into.
        List<WorldTileType> noNeedTiles = new List<WorldTileType>{ WorldTileType.HILL, WorldTileType.DESERT, WorldTileType.SWAMP };
        int iters = 0;
        while (currentMCount < mCount)
        {
            int x = UnityEngine.Random.Range(0, plane.width);
            int y = UnityEngine.Random.Range(0, plane.height);
            // Seeds must be PLAIN, not coast, and have no SHORE in their 8 neighbours. iters is
            // never reset, so all seeds together share a budget of 5000 rejected picks; once it is
            // exceeded, the pass ends with fewer mountains than the target.
            while (plane.tiles[x, y].Type != WorldTileType.PLAIN || plane.tiles[x, y].HasTileTypeAsNeighbour(WorldTileType.SHORE, NeighbourCount.N8) || plane.tiles[x, y].IsCoast)
            {
                x = UnityEngine.Random.Range(0, plane.width);
                y = UnityEngine.Random.Range(0, plane.height);
                iters++;
                if (iters > 5000)
                {
                    return;
                }
            }

            Queue<WorldTileData> queue = new Queue<WorldTileData>();
            queue.Enqueue(plane.tiles[x, y]);
            plane.tiles[x, y].Type = WorldTileType.MOUNTAIN;
            currentMCount++;
            float chanceMod = 0.5f;
            do
            {
                WorldTileData data = queue.Dequeue();
                foreach (WorldTileData d in data.Neighbours8)
                {
                    // The random value plus a ±0.15 jitter must fall below chanceMod. A neighbour
                    // also has to be PLAIN, not coast, and free of SHORE and of hills, deserts and
                    // swamps within two rings.
                    if (UnityEngine.Random.value + UnityEngine.Random.Range(-0.15f, 0.15f) < chanceMod && d.Type == WorldTileType.PLAIN && !d.HasTileTypeAsNeighbour(WorldTileType.SHORE, NeighbourCount.N24) && !d.IsCoast && !d.HasOneOfTileTypesAsNeighbour(noNeedTiles, NeighbourCount.N24))
                    {
                        d.Type = WorldTileType.MOUNTAIN;
                        currentMCount++;
                        queue.Enqueue(d);
                    }
                }
                // chanceMod drops by 0.1 to 0.2 after each dequeued tile, not after each ring, so
                // blobs stay small. Once it is below -0.15 no neighbour can pass.
                chanceMod -= UnityEngine.Random.Range(0.1f, 0.2f);
            } while (queue.Count > 0);
        }
    }

    /// <summary>
    /// Scans column by column for single mountains. A mountain whose up, upRight and right
    /// neighbours are also single mountains becomes the anchor of a 2x2 block. The three partners
    /// get meshNumber -1 and are skipped when the scan reaches them. Other single mountains get a
    /// random 1x1 mesh and rotation, or -1 when no 1x1 meshes exist.
    /// </summary>
    void GenerateMountainsShapes(WorldPlaneData plane)
    {
        for (int x = 0; x < plane.width; x++)
        {
            for (int y = 0; y < plane.height; y++)
            {
                WorldTileData data = plane.tiles[x, y];
                if (data.Type == WorldTileType.MOUNTAIN && data.mountainType == MountainType.M1x1)
                {
                    if (plane.graphicsInfo.mountain2x2.Length > 0 && data.up.Type == WorldTileType.MOUNTAIN && data.up.mountainType == MountainType.M1x1
                        && data.upRight.Type == WorldTileType.MOUNTAIN && data.upRight.mountainType == MountainType.M1x1 && data.right.Type == WorldTileType.MOUNTAIN && data.right.mountainType == MountainType.M1x1)
                    {
                        data.mountainType = MountainType.M2x2;
                        data.up.mountainType = MountainType.M2x2;
                        data.upRight.mountainType = MountainType.M2x2;
                        data.right.mountainType = MountainType.M2x2;

                        // The partners' -1 marks them as drawn by the anchor. ChangeTileType's
                        // switch skips tiles with meshNumber -1.
                        data.up.meshNumber = -1;
                        data.upRight.meshNumber = -1;
                        data.right.meshNumber = -1;
                        data.meshNumber = UnityEngine.Random.Range(0, plane.graphicsInfo.mountain2x2.Length);
                    }

                    else if (data.mountainType == MountainType.M1x1)
                    {
                        if (plane.graphicsInfo.mountain1x1.Length == 0)
                        {
                            data.meshNumber = -1;
                        }
                        else
                        {
                            data.meshNumber = UnityEngine.Random.Range(0, plane.graphicsInfo.mountain1x1.Length);
                            data.mountainHillYRotation = UnityEngine.Random.Range(0, 3) * 90;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Works like GenerateMountains, with three differences: a 500-pick budget for rejected seeds,
    /// an exclusion of tiles with SEA, AIR or LAVA within two rings, and no coast or shore checks.
    /// The seed tile itself is not added to currentMCount; only grown tiles count toward the
    /// target.
    /// </summary>
    void GenerateHills(WorldPlaneData plane)
    {
        UnityEngine.Random.seed = plane.seed;
        int mCount = Mathf.RoundToInt(((float)plane.width * (float)plane.height - plane.seaTileCount) * plane.generatorInfo.hillsDensity);
        int currentMCount = 0;
        List<WorldTileType> okTiles = new List<WorldTileType> { WorldTileType.SEA, WorldTileType.AIR, WorldTileType.LAVA };
        int iters = 0;
        while (currentMCount < mCount)
        {
            int x = UnityEngine.Random.Range(0, plane.width);
            int y = UnityEngine.Random.Range(0, plane.height);
            while (plane.tiles[x, y].Type != WorldTileType.PLAIN || plane.tiles[x, y].HasOneOfTileTypesAsNeighbour(okTiles, NeighbourCount.N24))
            {
                x = UnityEngine.Random.Range(0, plane.width);
                y = UnityEngine.Random.Range(0, plane.height);
                iters++;
                if (iters > 500)
                {
                    return;
                }
            }
            Queue<WorldTileData> queue = new Queue<WorldTileData>();
            queue.Enqueue(plane.tiles[x, y]);
            plane.tiles[x, y].Type = WorldTileType.HILL;
            float chanceMod = 0.5f;
            do
            {
                WorldTileData data = queue.Dequeue();
                foreach (WorldTileData d in data.Neighbours8)
                {
                    if (UnityEngine.Random.value + UnityEngine.Random.Range(-0.15f, 0.15f) < chanceMod && d.Type == WorldTileType.PLAIN && !d.HasOneOfTileTypesAsNeighbour(okTiles, NeighbourCount.N24))
                    {
                        d.Type = WorldTileType.HILL;
                        currentMCount++;
                        queue.Enqueue(d);
                    }
                }
                chanceMod -= UnityEngine.Random.Range(0.1f, 0.2f);
            } while (queue.Count > 0);
        }
    }


    /// <summary>
    /// Overwrites the texture of every tile that has the given type among its neighbours (8 or 24,
    /// according to nc). With includeMe set, tiles of that type are overwritten too.
    /// </summary>
    void SetTextureAroundType(WorldPlaneData plane, int textureNumber, WorldTileType type, NeighbourCount nc, bool includeMe = false)
    {
        foreach (WorldTileData t in plane.tiles)
        {
            if (t.HasTileTypeAsNeighbour(type, nc) || (includeMe && t.Type == type))
            {
                t.textureNumber = textureNumber;
            }
        }
    }

    /// <summary>
    /// Clears both masks on every tile. Each tile with even x and even y then ORs fixed bits into
    /// its neighbours, and bits from several even tiles accumulate. Its upRight neighbour ends with
    /// both masks at 15. Coast adjustments follow, and bit 16 is set last on every DL mask.
    /// </summary>
    void SetMasks(WorldPlaneData plane)
    {
        for (int x = 0; x < plane.width; x++)
        {
            for (int y = 0; y < plane.height; y++)
            {
                plane.tiles[x, y].maskURNumber = 0;
                plane.tiles[x, y].maskDLNumber = 0;
            }
        }
        for (int x = 0; x < plane.width; x++)
        {
            for (int y = 0; y < plane.height; y++)
            {
                if (y % 2 == 0 && x % 2 == 0)
                {
                    WorldTileData tile = plane.tiles[x, y];
                    tile.upLeft.maskURNumber |= 1;
                    tile.left.maskURNumber |= 2;
                    tile.downLeft.maskURNumber |= 4;
                    tile.down.maskURNumber |= 8;
                    tile.downRight.maskDLNumber |= 1;
                    tile.right.maskDLNumber |= 2;
                    tile.up.maskDLNumber |= 8;
                    tile.upRight.maskDLNumber |= 1;
                    tile.upRight.maskDLNumber |= 2;
                    tile.upRight.maskDLNumber |= 4;
                    tile.upRight.maskDLNumber |= 8;
                    tile.upRight.maskURNumber |= 1;
                    tile.upRight.maskURNumber |= 2;
                    tile.upRight.maskURNumber |= 4;
                    tile.upRight.maskURNumber |= 8;
                }
            }
        }

        // Coast adjustments run after the even-grid bits, so their AND steps can clear bits that
        // the grid pass set.
        SetNearCoastsMasks(plane);
        for (int x = 0; x < plane.width; x++)
        {
            for (int y = 0; y < plane.height; y++)
            {
                // Bit 16 is ORed in after all other steps, so every tile leaves this method with
                // it set in maskDLNumber.
                plane.tiles[x, y].maskDLNumber |= 16;
            }
        }
    }

    /// <summary>
    /// For each coast tile, ORs bits into the masks of its land neighbours. Where two orthogonal
    /// land neighbours meet at a corner, it clears one bit: AND 27 keeps 1, 2, 8 and 16 and clears
    /// 4, while AND 30 keeps 2, 4, 8 and 16 and clears 1. Example: a left mask of 7 becomes 3 after
    /// &amp; 27.
    /// </summary>
    void SetNearCoastsMasks(WorldPlaneData plane)
    {
        for (int y = 0; y < plane.height; y++)
        {
            for (int x = 0; x < plane.width; x++)
            {
                if (plane.tiles[x, y].IsCoast)
                {
                    WorldTileData tile = plane.tiles[x, y];
                    if (tile.upLeft.IsLand)
                    {
                        tile.upLeft.maskURNumber |= 1;
                    }
                    if (tile.left.IsLand)
                    {
                        tile.left.maskURNumber |= 2;
                        if (tile.up.IsLand)
                        {
                            tile.left.maskURNumber &= 27;
                        }
                        if (tile.down.IsLand)
                        {
                            tile.left.maskURNumber &= 30;
                        }
                    }
                    if (tile.upRight.IsLand)
                    {
                        tile.upRight.maskDLNumber |= 4;
                    }
                    if (tile.up.IsLand)
                    {
                        tile.up.maskDLNumber |= 8;
                        if (tile.right.IsLand)
                        {
                            tile.up.maskURNumber &= 30;
                        }
                        if (tile.left.IsLand)
                        {
                            tile.up.maskDLNumber &= 27;
                        }
                    }
                    if (tile.downRight.IsLand)
                    {
                        tile.downRight.maskDLNumber |= 1;
                    }
                    if (tile.right.IsLand)
                    {
                        tile.right.maskDLNumber |= 2;
                        if (tile.up.IsLand)
                        {
                            tile.right.maskDLNumber &= 30;
                        }
                        if (tile.down.IsLand)
                        {
                            tile.right.maskDLNumber &= 27;
                        }
                    }
                    if (tile.downLeft.IsLand)
                    {
                        tile.downLeft.maskURNumber |= 4;
                    }
                    if (tile.down.IsLand)
                    {
                        tile.down.maskURNumber |= 8;
                        if (tile.left.IsLand)
                        {
                            tile.down.maskDLNumber &= 30;
                        }
                        if (tile.right.IsLand)
                        {
                            tile.down.maskURNumber &= 27;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Works in four steps: it sinks single land tiles whose four orthogonal sides are all sea,
    /// fills two-tile sea inlets three times over, computes coast meshes and coastTypes, and
    /// finally turns coast tiles that no longer touch land back into open sea. coastTypes bits are
    /// ORed into the existing arrays here rather than reset.
    /// </summary>
    void GenerateCoasts(WorldPlaneData plane)
    {
        foreach (WorldTileData tile in plane.tiles)
        {
            if (tile.IsLand && tile.left.IsSea && tile.up.IsSea && tile.right.IsSea && tile.down.IsSea)//Splash
            {
                tile.Type = plane.generatorInfo.seaType;
                foreach (WorldTileData t in tile.Neighbours8)
                {
                    if (t.IsLand)
                    {
                        // After sinking, the tile's four orthogonal neighbours are sea, so only
                        // diagonal land can make it coast.
                        tile.IsCoast = true;
                        break;
                    }
                }
            }
        }

        // A sea tile with land on three sides whose open side leads to another sea tile enclosed
        // on its remaining three sides becomes PLAIN, together with that partner. Repeating three
        // times lets a fill made in one pass enable fills in the next.
        for (int i = 0; i < 3; i++)
        {
            for (int y = 0; y < plane.height; y++)
            {
                for (int x = 0; x < plane.width; x++)
                {
                    if (plane.tiles[x, y].IsSea)
                    {
                        WorldTileData tile = plane.tiles[x, y];

                        if (tile.left.IsLand && tile.up.IsLand && tile.right.IsLand && tile.down.IsSea && tile.down.left.IsLand && tile.down.down.IsLand && tile.down.right.IsLand)
                        {
                            tile.Type = WorldTileType.PLAIN;
                            tile.down.Type = WorldTileType.PLAIN;
                        }

                        if (tile.left.IsLand && tile.up.IsLand && tile.down.IsLand && tile.right.IsSea && tile.right.up.IsLand && tile.right.right.IsLand && tile.right.down.IsLand)
                        {
                            tile.Type = WorldTileType.PLAIN;
                            tile.right.Type = WorldTileType.PLAIN;
                        }

                        if (tile.left.IsLand && tile.up.IsSea && tile.right.IsLand && tile.down.IsLand && tile.up.left.IsLand && tile.up.up.IsLand && tile.up.right.IsLand)
                        {
                            tile.Type = WorldTileType.PLAIN;
                            tile.up.Type = WorldTileType.PLAIN;
                        }

                        if (tile.left.IsSea && tile.up.IsLand && tile.right.IsLand && tile.down.IsLand && tile.left.left.IsLand && tile.left.down.IsLand && tile.left.up.IsLand)
                        {
                            tile.Type = WorldTileType.PLAIN;
                            tile.left.Type = WorldTileType.PLAIN;
                        }
                    }

                }
            }
        }

        for (int y = 0; y < plane.height; y++)
        {
            for (int x = 0; x < plane.width; x++)
            {
                if (plane.tiles[x, y].IsCoast)
                {
                    WorldTileData tile = plane.tiles[x, y];
                    // A coast tile surrounded by land on all four orthogonal sides takes its left
                    // neighbour's type instead of getting coast data.
                    if (tile.left.IsLand && tile.up.IsLand && tile.right.IsLand && tile.down.IsLand)
                    {
                        tile.Type = tile.left.Type;//dome
                    }
                    else
                    {
                        if (plane.type == PlaneType.AIR)
                        {
                            tile.meshNumber = 1;
                        }
                        else if (plane.type == PlaneType.FIRE)
                        {
                            tile.meshNumber = 2;
                        }
                        else
                        {
                            tile.meshNumber = 0;
                        }

                        if (tile.left.IsLand && tile.up.IsSea && tile.down.IsSea)
                        {
                            tile.coastTypes[0] |= 1;
                        }
                        if (tile.up.IsLand && tile.left.IsSea && tile.right.IsSea)
                        {
                            tile.coastTypes[0] |= 2;
                        }
                        if (tile.right.IsLand && tile.up.IsSea && tile.down.IsSea)
                        {
                            tile.coastTypes[0] |= 4;
                        }
                        if (tile.down.IsLand && tile.left.IsSea && tile.right.IsSea)
                        {
                            tile.coastTypes[0] |= 8;
                        }
                        if (tile.left.IsLand && tile.up.IsLand)
                        {
                            if (tile.right.IsLand)
                            {
                                tile.coastTypes[1] |= 16;
                            }
                            else if (tile.down.IsLand)
                            {
                                tile.coastTypes[1] |= 128;
                            }
                            else
                            {
                                tile.coastTypes[1] |= 1;
                            }
                        }
                        if (tile.up.IsLand && tile.right.IsLand)
                        {
                            if (tile.down.IsLand)
                            {
                                tile.coastTypes[1] |= 32;
                            }
                            else if (tile.left.IsLand)
                            {
                                tile.coastTypes[1] |= 16;
                            }
                            else
                            {
                                tile.coastTypes[1] |= 2;
                            }
                        }
                        if (tile.right.IsLand && tile.down.IsLand)
                        {
                            if (tile.left.IsLand)
                            {
                                tile.coastTypes[1] |= 64;
                            }
                            else if (tile.up.IsLand)
                            {
                                tile.coastTypes[1] |= 32;
                            }
                            else
                            {
                                tile.coastTypes[1] |= 4;
                            }
                        }
                        if (tile.down.IsLand && tile.left.IsLand)
                        {
                            if (tile.up.IsLand)
                            {
                                tile.coastTypes[1] |= 128;
                            }
                            else if (tile.right.IsLand)
                            {
                                tile.coastTypes[1] |= 64;
                            }
                            else
                            {
                                tile.coastTypes[1] |= 8;
                            }
                        }

                        if (tile.upLeft.IsLand && tile.left.IsSea && tile.up.IsSea)
                        {
                            tile.coastTypes[2] |= 1;
                        }
                        if (tile.upRight.IsLand && tile.right.IsSea && tile.up.IsSea)
                        {
                            tile.coastTypes[2] |= 2;
                        }
                        if (tile.downRight.IsLand && tile.right.IsSea && tile.down.IsSea)
                        {
                            tile.coastTypes[2] |= 4;
                        }
                        if (tile.downLeft.IsLand && tile.left.IsSea && tile.down.IsSea)
                        {
                            tile.coastTypes[2] |= 8;
                        }
                    }
                }
            }
        }
        bool noLand;
        // Runs after the inlet fills and sinkings, which can leave coast tiles without any land in
        // their 8 neighbours.
        foreach (WorldTileData tile in plane.tiles)
        {
            noLand = true;
            if (tile.IsCoast)
            {
                foreach (WorldTileData t in tile.Neighbours8)
                {
                    if (t.IsLand)
                    {
                        noLand = false;
                        break;
                    }
                }
                if (noLand)
                {
                    tile.Type = plane.generatorInfo.seaType;//isolated land/coast from sea tile
                }
            }
        }
    }

    /// <summary>
    /// Blocks sea, hill and mountain nodes on a 4-connected graph with random penalties, then
    /// repeats an attempt riversCount times. Each attempt finds the nearest mountain to a random
    /// point, the closest open sea beside SHORE that is far enough away, and optional waypoints,
    /// then runs A* and marks the path tiles as river. Tributaries branch off each new river. At
    /// the end it restores the wrap mode, rebuilds 8-connections and reopens every node.
    /// </summary>
    void GenerateRivers(WorldPlaneData plane, int maxMiddlePoints, bool isEightConnection = false)
    {
        UnityEngine.Random.seed = plane.seed;
        bool logs = false;
        // Wrap mode is switched off while the connections are built and restored at the end.
        PlaneWrapMode planeWrapMode = plane.WrapMode;
        plane.WrapMode = PlaneWrapMode.NONE;
        plane.RemoveGraphConnections();
        if (isEightConnection)
        {
            plane.CreateGraphConnections8();
        }
        else
        {
            plane.CreateGraphConnections4();
        }
        // Slot 0 of the active A* data is replaced with this plane's graph, so the ABPath searches
        // below run on it.
        AstarPath.active.astarData.graphs[0] = plane.Graph;
        foreach (WorldTileData tile in plane.tiles)
        {
            // Random penalties from 0 to 3999 make equally short routes differ in cost, so paths
            // bend instead of running straight.
            tile.graphNode.penalty = (uint)UnityEngine.Random.Range(0, 4000);
            if (tile.IsSea || tile.Type == WorldTileType.HILL || tile.Type == WorldTileType.MOUNTAIN)
            {
                tile.graphNode.walkable = false;
                tile.graphNode.UpdateConnections();
                tile.graphNode.UpdateNeighbourConnections();
            }
        }
        // Integer division. Example: 64×64 with 1096 open-sea tiles gives 30 rivers, and fewer
        // than 100 such tiles give 0, in which case the loop never runs.
        int riversCount = (plane.width * plane.height - plane.seaTileCount) / 100;
        int howManyTimes = 0;
        // Every branch of an attempt increments howManyTimes, so the loop makes exactly
        // riversCount attempts whether or not they succeed.
        while (howManyTimes < riversCount)
        {
            bool mega = true;
            int x = UnityEngine.Random.Range(0, plane.width);
            int y = UnityEngine.Random.Range(0, plane.height);
            int iterations = 0;
            // The new point has to lie at least width / riversCount / 2 from the previous river's
            // start. Example: 64 / 30 / 2 = 1. riversCount is at least 1 inside the loop, so the
            // division is defined. After 50 failed retries the attempt is skipped.
            if(plane.rivers.Count != 0)
            {
                while (plane.Distance(plane.rivers[plane.rivers.Count - 1].startTile, plane.tiles[x, y], false) < plane.width / riversCount / 2)
                {
                    x = UnityEngine.Random.Range(0, plane.width);
                    y = UnityEngine.Random.Range(0, plane.height);
                    iterations++;
                    if (iterations > 50)
                    {
                        break;
                    }
                }
            }
            
            if (iterations > 50)
            {
                howManyTimes++;
                if (logs)
                    UnityEngine.Debug.Log("Can't find river start");
                continue;
            }
            WorldTileData endTile = null;
            int ringRadius = 1;
            // Grows radius r from the random point until it finds a MOUNTAIN, which becomes the
            // river source. For each r it scans columns x - r to x + r - 1 at row y - r, then rows
            // y - r to y + r - 1 at column x - r. Coordinates wrap around: with width 64, -3
            // becomes 61 and 66 becomes 2.
            while (ringRadius < Mathf.Max(plane.width / 2, plane.height / 2))
            {
                bool found = false;
                for (int tempX = x - ringRadius; tempX < x + ringRadius; tempX++)
                {
                    int s = tempX, y1 = y - ringRadius, y2 = y - ringRadius;
                    if (tempX < 0)
                    {
                        s = plane.width + tempX;
                    }
                    if (tempX > plane.width - 1)
                    {
                        s = tempX % plane.width;
                    }
                    if (y1 < 0)
                    {
                        y1 = plane.height + y1;
                    }
                    if (y1 > plane.height - 1)
                    {
                        y1 %= plane.height;
                    }
                    if (y2 < 0)
                    {
                        y2 = plane.height + y2;
                    }
                    if (y2 > plane.height - 1)
                    {
                        y2 %= plane.height;
                    }
                    if (plane.tiles[s, y1].Type == WorldTileType.MOUNTAIN)
                    {
                        endTile = plane.tiles[s, y1];
                        found = true;
                        break;
                    }
                    if (plane.tiles[s, y2].Type == WorldTileType.MOUNTAIN)
                    {
                        endTile = plane.tiles[s, y2];
                        found = true;
                        break;
                    }
                }
                for (int tempY = y - ringRadius; tempY < y + ringRadius; tempY++)
                {
                    int s = tempY, x1 = x - ringRadius, x2 = x - ringRadius;
                    if (tempY < 0)
                    {
                        s = plane.height + tempY;
                    }
                    if (tempY > plane.height - 1)
                    {
                        s = tempY % plane.height;
                    }
                    if (x1 < 0)
                    {
                        x1 = plane.width + x1;
                    }
                    if (x1 > plane.width - 1)
                    {
                        x1 %= plane.width;
                    }
                    if (x2 < 0)
                    {
                        x2 = plane.width + x2;
                    }
                    if (x2 > plane.width - 1)
                    {
                        x2 %= plane.width;
                    }
                    if (plane.tiles[x1, s].Type == WorldTileType.MOUNTAIN)
                    {
                        endTile = plane.tiles[x1, s];
                        found = true;
                        break;
                    }
                    if (plane.tiles[x2, s].Type == WorldTileType.MOUNTAIN)
                    {
                        endTile = plane.tiles[x2, s];
                        found = true;
                        break;
                    }
                }
                if (found)
                    break;
                ringRadius++;
            }
            if (endTile == null)
            {
                howManyTimes++;
                if (logs)
                    UnityEngine.Debug.Log("Can't find proper river start");
                continue;
            }
            // Picks the nearest open-sea tile beside SHORE that is farther than width / 6 from the
            // source. Example: width 64 needs a distance above 10. maxDit holds the smallest
            // distance found so far.
            float maxDit = float.MaxValue;
            WorldTileData riverEnd = null;
            for (int riX = 0; riX < plane.width; riX++)
            {
                for (int riY = 0; riY < plane.height; riY++)
                {
                    WorldTileData data = plane.tiles[riX, riY];
                    if (data.IsSea && !data.IsCoast && data.HasTileTypeAsNeighbour(WorldTileType.SHORE, NeighbourCount.N8))
                    {
                        float dist = plane.Distance(endTile, data);
                        if (dist < maxDit && dist > plane.width / 6)
                        {
                            maxDit = dist;
                            riverEnd = data;
                        }
                    }
                }
            }
            if (riverEnd == null)
            {
                howManyTimes++;
                if (logs)
                    UnityEngine.Debug.Log("Can't find river end");
                continue;
            }
            // The end tile is flagged even if no path is found later.
            riverEnd.isRiverEnd = true;
            WorldTileData[] middles = new WorldTileData[maxMiddlePoints];
            bool gg1 = true;
            // Waypoint i must be within d * (i + 1) + 0.75d of the source and d * (n - i) + 0.75d
            // of the end, where d = distance / (n + 1). Example: distance 30 and n = 2 give d =
            // 10, so waypoint 0 must be within 17.5 of the source and 27.5 of the end. The pick is
            // also redrawn while its node is walkable.
            float mySuperMaxDistance = plane.Distance(endTile, riverEnd) / (maxMiddlePoints + 1);
            for (int i = 0; i < maxMiddlePoints; i++)
            {
                WorldTileData info = plane.tiles[UnityEngine.Random.Range(0, plane.width), UnityEngine.Random.Range(0, plane.height)];
                int iter = 0;
                while (info.graphNode.walkable || plane.Distance(info, endTile, false) > mySuperMaxDistance * (i + 1) + mySuperMaxDistance * 0.75f || plane.Distance(info, riverEnd, false) > mySuperMaxDistance * (maxMiddlePoints - i) + mySuperMaxDistance * 0.75f)
                {
                    info = plane.tiles[UnityEngine.Random.Range(0, plane.width), UnityEngine.Random.Range(0, plane.height)];
                    iter++;
                    if (iter > 200)
                    {
                        break;
                    }
                }
                // After 200 redraws the waypoints are dropped and the direct path is used instead.
                if (iter > 200)
                {
                    gg1 = false;
                    if (logs)
                        UnityEngine.Debug.Log("Can't find river middle points");
                    break;
                }
                middles[i] = info;
            }
            WorldRiver river = new WorldRiver();
            List<WorldTileData> allTiles = new List<WorldTileData>();
            // The source mountain, the sea end and the end's 8 neighbours are blocked, so they are
            // opened here to let A* reach them. They are closed again if no river is built.
            endTile.graphNode.walkable = true;
            endTile.graphNode.UpdateConnections();
            endTile.graphNode.UpdateNeighbourConnections();
            riverEnd.graphNode.walkable = true;
            riverEnd.graphNode.UpdateConnections();
            riverEnd.graphNode.UpdateNeighbourConnections();
            foreach (WorldTileData n in riverEnd.Neighbours8)
            {
                n.graphNode.walkable = true;
                n.graphNode.UpdateConnections();
                n.graphNode.UpdateNeighbourConnections();
            }
            if (endTile != null && riverEnd != null)
            {
                if (maxMiddlePoints <= 0 || !gg1)
                {
                    ABPath p = new ABPath(endTile.Position, riverEnd.Position, null);
                    AstarPath.StartPath(p);
                    AstarPath.WaitForPath(p);
                    // A path counts only when A* reports no error and returns more than one node.
                    if (!p.error && p.path.Count > 1)
                    {
                        river.plane = plane;
                        allTiles = ABPathUtils.GetTilePath(p, plane, true, true);
                        river.riverTiles.AddRange(allTiles);
                        river.directions = ABPathUtils.GetRiverDirectionPath(allTiles);
                        river.startTile = plane.GetTileAtPosition(p.path[0].position);
                        if (river.riverTiles.Count > 1)
                        {
                            plane.rivers.Add(river);
                        }
                    }
                    else
                    {
                        if (logs)
                            UnityEngine.Debug.Log("Can't find river path " + p.errorLog);
                        mega = false;
                    }
                    howManyTimes++;
                }
                else
                {
                    bool gg2 = true;//All part find
                    ABPath tmpPath = null;
                    // Searches source to waypoint 0, then between consecutive waypoints, then from
                    // the last waypoint to the end, concatenating the tiles. If any segment fails,
                    // the attempt falls back to one direct path.
                    for (int i = 0; i < maxMiddlePoints + 1; i++)
                    {
                        if (i == 0)
                        {
                            tmpPath = new ABPath(endTile.Position, middles[0].Position, null);
                            AstarPath.StartPath(tmpPath);
                            AstarPath.WaitForPath(tmpPath);
                            if (!tmpPath.error && tmpPath.path.Count > 1)
                            {
                                List<WorldTileData> c = ABPathUtils.GetTilePath(tmpPath, plane, false, false);
                                allTiles.AddRange(c);
                            }
                            else
                            {
                                gg2 = false;
                            }
                        }
                        else if (i == maxMiddlePoints)
                        {
                            ABPath p = new ABPath(middles[maxMiddlePoints - 1].Position, riverEnd.Position, null);
                            AstarPath.StartPath(p);
                            AstarPath.WaitForPath(p);
                            if (!p.error && p.path.Count > 1)
                            {
                                List<WorldTileData> c = ABPathUtils.GetTilePath(p, plane, false, false);
                                allTiles.AddRange(c);
                            }
                            else
                            {
                                gg2 = false;
                            }
                        }
                        else
                        {
                            ABPath p = new ABPath(middles[i - 1].Position, middles[i].Position, null);
                            AstarPath.StartPath(p);
                            AstarPath.WaitForPath(p);
                            if (!p.error && p.path.Count > 1)
                            {
                                List<WorldTileData> c = ABPathUtils.GetTilePath(p, plane, false, false);
                                allTiles.AddRange(c);
                            }
                            else
                            {
                                gg2 = false;
                            }
                        }
                    }
                    if (gg2)
                    {
                        ABPathUtils.ClampWhenCoastEnds(allTiles);
                        ABPathUtils.RemoveLoops(allTiles);
                        river.directions = ABPathUtils.GetDirectionPath(allTiles);
                        // The start tile comes from the first node of the first segment.
                        river.startTile = plane.GetTileAtPosition(tmpPath.path[0].position);
                        river.plane = plane;
                        river.riverTiles.AddRange(allTiles);
                        if (river.riverTiles.Count > 1)
                        {
                            plane.rivers.Add(river);
                        }
                    }
                    else
                    {
                        if (logs)
                            UnityEngine.Debug.Log("Can't find river path (with middle points). Maybe without them?");
                        ABPath p = new ABPath(endTile.Position, riverEnd.Position, null);
                        AstarPath.StartPath(p);
                        AstarPath.WaitForPath(p);
                        if (!p.error && p.path.Count > 1)
                        {
                            river.plane = plane;
                            allTiles = ABPathUtils.GetTilePath(p, plane, true, true);
                            river.riverTiles.AddRange(allTiles);
                            river.directions = ABPathUtils.GetRiverDirectionPath(allTiles);
                            river.startTile = plane.GetTileAtPosition(p.path[0].position);
                            if (river.riverTiles.Count > 1)
                            {
                                plane.rivers.Add(river);
                                if (logs)
                                    UnityEngine.Debug.Log("Done");
                            }
                        }
                        else
                        {
                            if (logs)
                                UnityEngine.Debug.Log("Can't find river path " + p.errorLog);
                            mega = false;
                        }
                    }
                    howManyTimes++;
                }
            }
            // mega is cleared only when a path search failed. Otherwise every path tile becomes
            // river and is blocked, so later rivers and tributaries route around it, and it is
            // reserved against spawned details.
            if (mega)
            {
                foreach (WorldTileData rt in allTiles)
                {
                    rt.isRiver = true;
                    rt.graphNode.walkable = false;
                    rt.graphNode.UpdateConnections();
                    rt.graphNode.UpdateNeighbourConnections();
                    rt.isFreeSpaceForSpawnedDetails = false;
                }
            }
            else
            {
                endTile.graphNode.walkable = false;
                endTile.graphNode.UpdateConnections();
                endTile.graphNode.UpdateNeighbourConnections();
                riverEnd.graphNode.walkable = false;
                riverEnd.graphNode.UpdateConnections();
                riverEnd.graphNode.UpdateNeighbourConnections();
                foreach (WorldTileData n in riverEnd.Neighbours8)
                {
                    n.graphNode.walkable = false;
                    n.graphNode.UpdateConnections();
                    n.graphNode.UpdateNeighbourConnections();
                }

            }
            // One tributary candidate per 5 river tiles, each kept with a 35% chance. Example: 23
            // tiles give 4 candidates, about 1.4 kept on average. A river that was not built has
            // no tiles and gets no tributaries.
            int tributeCount = Mathf.FloorToInt(river.riverTiles.Count / 5f);
            int realTributeCount = 0;
            for (int i = 0; i < tributeCount; i++)
            {
                if (UnityEngine.Random.value < 0.35f)
                {
                    realTributeCount++;
                }
            }
            if (logs)
                UnityEngine.Debug.Log("Tributes: " + realTributeCount + "/" + tributeCount);
            tributeCount = realTributeCount;
            for (int i = 0; i < tributeCount; i++)
            {
                // Joins are spaced evenly along the river with a jitter of -5 to 4, clamped to the
                // valid range. Example: 40 tiles and 2 tributaries put the joins near tiles 13 and
                // 26.
                WorldTileData tributeEnd = river.riverTiles[Mathf.Clamp(river.riverTiles.Count / (tributeCount + 1) * (i + 1) + UnityEngine.Random.Range(-5, 5), 0, river.riverTiles.Count - 1)];
                // Starts are hill or forest tiles on square rings around the join. Example: 40
                // tiles, 2 tributaries, i = 0 gives rings 40/8 = 5 through 40/4 = 10.
                List<WorldTileData> square = GetTilesInSquareRadious(tributeEnd, river.riverTiles.Count / (6 + tributeCount - i), river.riverTiles.Count / (2 + tributeCount - i)).Where(t => t.Type == WorldTileType.HILL || t.Type == WorldTileType.FOREST).ToList();
                if (square.Count == 0)
                {
                    if (logs)
                        UnityEngine.Debug.Log("Can't find river tribute start point");
                    continue;
                }
                WorldTileData tributeStart = square[UnityEngine.Random.Range(0, square.Count)];
                int iter = 0;
                // Sea tiles and tiles whose node is blocked (such as the hills blocked above) are
                // redrawn, up to 50 times.
                while (tributeStart.IsSea || !tributeStart.graphNode.walkable)
                {
                    tributeStart = square[UnityEngine.Random.Range(0, square.Count)];
                    iter++;
                    if (iter > 50)
                    {
                        break;
                    }
                }
                if (iter > 50)
                {
                    if (logs)
                        UnityEngine.Debug.Log("Can't find river tribute start point");
                }
                else
                {
                    // The join is a blocked river tile, so it is opened for this search and closed
                    // again if the search fails.
                    tributeEnd.graphNode.walkable = true;
                    tributeEnd.graphNode.UpdateConnections();
                    tributeEnd.graphNode.UpdateNeighbourConnections();
                    ABPath p = new ABPath(tributeStart.Position, tributeEnd.Position, null);
                    AstarPath.StartPath(p);
                    AstarPath.WaitForPath(p);
                    if (!p.error && p.path.Count > 1)
                    {
                        WorldRiver tribute = new WorldRiver();
                        tribute.plane = plane;
                        List<WorldTileData> tributeTiles = ABPathUtils.GetTilePath(p, plane, true, true);
                        ABPathUtils.ClampWhenIsRiverBegins(tributeTiles);
                        tribute.riverTiles.AddRange(tributeTiles);
                        tribute.directions = ABPathUtils.GetRiverDirectionPath(tributeTiles);
                        tribute.startTile = plane.GetTileAtPosition(p.path[0].position);
                        if (tribute.riverTiles.Count > 1)
                        {
                            // The tributary is kept only if its last tile is the join or adjacent
                            // to it, which keeps it connected to its mother river.
                            if (tributeTiles[tributeTiles.Count - 1].IsNeighbour(tributeEnd) || tributeTiles[tributeTiles.Count - 1] == tributeEnd)
                            {
                                plane.rivers.Add(tribute);
                                tribute.isTribute = true;
                                tribute.motherRiver = river;
                                foreach (WorldTileData rt in tributeTiles)
                                {
                                    rt.graphNode.walkable = false;
                                    rt.graphNode.UpdateConnections();
                                    rt.graphNode.UpdateNeighbourConnections();
                                    rt.isFreeSpaceForSpawnedDetails = false;
                                    rt.isRiver = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        tributeEnd.graphNode.walkable = false;
                        tributeEnd.graphNode.UpdateConnections();
                        tributeEnd.graphNode.UpdateNeighbourConnections();
                        if (logs)
                            UnityEngine.Debug.Log("Can't find river tribute path");
                    }
                }

            }
            // Cleared so the next attempt starts with an empty tile list.
            allTiles.Clear();
        }
        // Restores the saved wrap mode, rebuilds 8-connections and reopens every node, so later
        // searches such as GenerateRoad start from a fully walkable graph.
        plane.WrapMode = planeWrapMode;
        plane.RemoveGraphConnections();
        plane.CreateGraphConnections8();
        for (int x = 0; x < plane.width; x++)
        {
            for (int y = 0; y < plane.height; y++)
            {
                plane.tiles[x, y].graphNode.walkable = true;
            }
        }
        AstarPath.active.FlushGraphUpdates();
    }

    /// <summary>
    /// Collects tiles on square rings at radii rMin through rMax around a tile, wrapping
    /// coordinates once across the edges. rMax is capped at the smaller plane side, and rMin is
    /// pulled below rMax. y1 and y2 (and x1 and x2) are the same value, so the list can hold a tile
    /// more than once, which gives it more weight in a uniform pick.
    /// </summary>
    static List<WorldTileData> GetTilesInSquareRadious(WorldTileData tile, int rMin, int rMax)
    {
        int x = tile.x;
        int y = tile.y;
        List<WorldTileData> returnData = new List<WorldTileData>();
        WorldPlaneData plane = tile.plane;
        if (rMax >= tile.plane.width || rMax >= tile.plane.height)
        {
            rMax = tile.plane.width < tile.plane.height ? tile.plane.width : tile.plane.height;
        }
        if (rMin > rMax)
        {
            rMin = rMax - 1;
        }
        for (int r = rMin; r <= rMax; r++)
        {
            for (int i = x - r; i < x + r; i++)
            {
                int s = i, y1 = y - r, y2 = y - r;
                if (i < 0)
                {
                    // One wrap step: with width 64, -3 becomes 61 and 70 becomes 6. Since r never
                    // exceeds the smaller side, one step is enough for in-range centres.
                    s = plane.width + i;
                }
                if (i > plane.width - 1)
                {
                    s = i % plane.width;
                }
                if (y1 < 0)
                {
                    y1 = plane.height + y1;
                }
                if (y1 > plane.height - 1)
                {
                    y1 %= plane.height;
                }
                if (y2 < 0)
                {
                    y2 = plane.height + y2;
                }
                if (y2 > plane.height - 1)
                {
                    y2 %= plane.height;
                }
                if (s < 0 || y1 < 0 || y2 < 0)
                {
                    UnityEngine.Debug.Log("oore");
                }
                // An index error is logged and that tile is skipped, so the method still returns
                // everything it collected.
                try
                {
                    returnData.Add(tile.plane.tiles[s, y1]);
                    returnData.Add(tile.plane.tiles[s, y2]);
                }
                catch (System.Exception e)
                {
                    UnityEngine.Debug.Log(e);
                }
            }
            for (int j = y - r; j < y + r; j++)
            {
                int s = j, x1 = x - r, x2 = x - r;
                if (j < 0)
                {
                    s = plane.height + j;
                }
                if (j > plane.height - 1)
                {
                    s = j % plane.height;
                }
                if (x1 < 0)
                {
                    x1 = plane.width + x1;
                }
                if (x1 > plane.width - 1)
                {
                    x1 %= plane.width;
                }
                if (x2 < 0)
                {
                    x2 = plane.width + x2;
                }
                if (x2 > plane.width - 1)
                {
                    x2 %= plane.width;
                }
                try
                {
                    returnData.Add(tile.plane.tiles[x1, s]);
                    returnData.Add(tile.plane.tiles[x2, s]);
                }
                catch (System.Exception e)
                {
                    UnityEngine.Debug.Log(e.ToString());
                }
            }
        }
        return returnData;
    }

    /// <summary>
    /// Rebuilds 8-connections, blocks sea and mountain nodes, runs one A* path from start to end
    /// and marks every path tile as road. It then rebuilds the connections and reopens every node,
    /// so the graph is left walkable for later searches.
    /// </summary>
    public WorldRoad GenerateRoad(WorldPlaneData plane, WorldTileData startTile, WorldTileData endTile)
    {
        WorldRoad road = new WorldRoad();
        plane.RemoveGraphConnections();
        plane.CreateGraphConnections8();
        // Points slot 0 of the active A* data at this plane's graph, as GenerateRivers does.
        AstarPath.active.astarData.graphs[0] = plane.Graph;
        for (int x = 0; x < plane.width; x++)
        {
            for (int y = 0; y < plane.height; y++)
            {
                WorldTileData tile = plane.tiles[x, y];
                if (tile.IsSea || tile.Type == WorldTileType.MOUNTAIN)
                {
                    tile.graphNode.walkable = false;
                }
            }
        }
        // Flushes so the walkability changes are applied before the search starts.
        AstarPath.active.FlushGraphUpdates();
        ABPath p = new ABPath(startTile.Position, endTile.Position, null);
        AstarPath.StartPath(p);
        // Blocks until the path is computed, so the road is complete when the method returns.
        AstarPath.WaitForPath(p);
        road.directions = ABPathUtils.GetDirectionPath(p);
        road.startTile = startTile;
        road.plane = plane;
        road.roadTiles.AddRange(ABPathUtils.GetTilePath(p, plane, false, false));
        foreach (WorldTileData r in road.roadTiles)
        {
            r.IsRoad = true;
        }
        plane.RemoveGraphConnections();
        plane.CreateGraphConnections8();
        for (int x = 0; x < plane.width; x++)
        {
            for (int y = 0; y < plane.height; y++)
            {
                plane.tiles[x, y].graphNode.walkable = true;
            }
        }
        AstarPath.active.FlushGraphUpdates();
        return road;
    }



    /// <summary>
    /// Adds a new point graph to the active A* data with one node per tile and assigns each node to
    /// its tile. Connections are not created here; GenerateRivers and GenerateRoad build them
    /// later.
    /// </summary>
    void GeneratePlaneGraph(WorldPlaneData plane)
    {
        Pathfinding.PointGraph pg = AstarPath.active.astarData.CreateGraph(typeof(Pathfinding.PointGraph)) as Pathfinding.PointGraph;
        pg.name = plane.type.ToString() + " Graph";
        pg.drawGizmos = false;
        Pathfinding.Node[] nodes = pg.CreateNodes(plane.width * plane.height);
        for (int x = 0; x < plane.width; x++)
        {
            for (int y = 0; y < plane.height; y++)
            {
                // Nodes are stored by column: node x * height + y. Example: with height 32, tile
                // (2, 5) uses node 69. Int3 stores positions scaled by 1000, so tiles are one
                // world unit apart.
                nodes[x * plane.height + y].position = new Pathfinding.Int3(x * 1000, 0, y * 1000);
                nodes[x * plane.height + y].walkable = true;
                nodes[x * plane.height + y].penalty = 1000;
                plane.tiles[x, y].graphNode = nodes[x * plane.height + y];
            }
        }
        pg.nodes = nodes;
        plane.Graph = pg;
        AstarPath.active.FlushGraphUpdates();
    }

    /// <summary>
    /// Reseeds, then places details until (tiles - open sea) × detailsDensity are placed, or until
    /// 100 attempts in a row fail. Only tiles with no world feature and no resource are eligible. A
    /// random rarity draw narrows the candidate details, one is chosen, and it goes on a random
    /// tile from its cached list of allowed tiles.
    /// </summary>
    public void GenerateDetails(WorldPlaneData plane)
    {
        UnityEngine.Random.seed = plane.seed;
        int detailsCount = Mathf.RoundToInt(((float)plane.width * (float)plane.height - plane.seaTileCount) * plane.generatorInfo.detailsDensity);
        int currentDetailsCount = 0;
        List<WorldDetail> tmpDetails = new List<WorldDetail>();
        // Maps each detail to its list of allowed tiles, computed the first time that detail is
        // chosen.
        Dictionary<WorldDetail, List<WorldTileData>> detailsDictionaryTmp = new Dictionary<WorldDetail, List<WorldTileData>>();
        foreach (WorldTileType tile in System.Enum.GetValues(typeof(WorldTileType)))
        {
            tmpDetails.AddRange(WorldMapCreator.detailsDictionary[plane.type][tile]);
        }
        int maxRarity = 0;
        foreach (WorldDetail det in tmpDetails)
        {
            if (det.rarity > maxRarity)
            {
                maxRarity = det.rarity;
            }
        }

        // Pool of free tiles. Removing a tile from it does not update lists already cached for
        // other details, so one tile can still receive several different details.
        List<WorldTileData> tilesTmp = plane.tiles.Cast<WorldTileData>().Where(a => a.worldFeature == null && (a.resource == WorldTileResources.NONE)).ToList();
        int iters = 0;
        List<WorldTileData> workTiles = new List<WorldTileData>();
        List<WorldTileData> tilesTmp2 = new List<WorldTileData>();
        List<WorldDetail> theChosenOnes = new List<WorldDetail>();
        while (currentDetailsCount < detailsCount)
        {
            // Details with rarity at or above the draw stay eligible, so higher rarity means more
            // frequent. Example: with maxRarity 100, rarity 80 qualifies for about 81% of draws
            // and rarity 10 for about 11%. The detail with the highest rarity qualifies on every
            // draw.
            int rarity = UnityEngine.Random.Range(0, maxRarity);
            theChosenOnes = tmpDetails.Where(d => d.rarity >= rarity).ToList();
            if (theChosenOnes.Count > 0)
            {
                WorldDetail theChoosenOne = theChosenOnes[UnityEngine.Random.Range(0, theChosenOnes.Count)];
                if (!detailsDictionaryTmp.ContainsKey(theChoosenOne))
                {
                    tilesTmp2 = tilesTmp.Where(t => theChoosenOne.tiles.Contains(t.Type)).ToList();
                    // The same first-flag-wins neighbour rules as GenerateResources, applied as
                    // filters on the detail's candidate tiles.
                    if (theChoosenOne.near8)
                    {
                        tilesTmp2 = tilesTmp2.Where(t => t.HasOneOfTileTypesAsNeighbour(new List<WorldTileType>(theChoosenOne.nearTiles), NeighbourCount.N8)).ToList();
                    }
                    else if (theChoosenOne.near24)
                    {
                        tilesTmp2 = tilesTmp2.Where(t => t.HasOneOfTileTypesAsNeighbour(new List<WorldTileType>(theChoosenOne.nearTiles), NeighbourCount.N24)).ToList();
                    }
                    else if (theChoosenOne.notNear8)
                    {
                        tilesTmp2 = tilesTmp2.Where(t => !t.HasOneOfTileTypesAsNeighbour(new List<WorldTileType>(theChoosenOne.nearTiles), NeighbourCount.N8)).ToList();
                    }
                    else if (theChoosenOne.notNear24)
                    {
                        tilesTmp2 = tilesTmp2.Where(t => !t.HasOneOfTileTypesAsNeighbour(new List<WorldTileType>(theChoosenOne.nearTiles), NeighbourCount.N24)).ToList();
                    }
                    detailsDictionaryTmp.Add(theChoosenOne, new List<WorldTileData>(tilesTmp2));
                }
                workTiles = detailsDictionaryTmp[theChoosenOne];
                if (workTiles.Count > 0)
                {
                    WorldTileData theChoosenTile = workTiles[UnityEngine.Random.Range(0, workTiles.Count)];
                    theChoosenTile.isFreeSpaceForSpawnedDetails = false;

                    theChoosenTile.details.Add(theChoosenOne);
                    // The detail's swamp-water flag is copied onto the tile, and SetTilesHeight
                    // then gives that tile swamp heights.
                    theChoosenTile.useSwampWater = theChoosenOne.useSwampWater;
                    tilesTmp.Remove(theChoosenTile);
                    workTiles.Remove(theChoosenTile);
                    currentDetailsCount++;
                    // iters counts consecutive failures only, so one success resets the limit of
                    // 100.
                    iters = 0;
                }
                else
                {
                    iters++;
                }
            }
            else
            {
                iters++;
            }
            if (iters > 100)
            {
                break;
            }
        }
    }
}
