using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The data of one map tile: where it lies, what it is made of, what stands on it and who has
/// seen it. A WorldTile shows it while its patch is on screen.
/// </summary>
public class WorldTileData
{
	/// <summary>
	/// How far the fog of war mesh floats above the ground vertices.
	/// </summary>
	public static float fowOffset = 0.05f;

	// Position on the plane.
	public int x;
	public int y;
	public WorldPlaneData plane;

	// Neighbour links. On a map edge that does not wrap a link points back at the tile itself.
	public WorldTileData left;
	public WorldTileData upLeft;
	public WorldTileData up;
	public WorldTileData upRight;
	public WorldTileData right;
	public WorldTileData downRight;
	public WorldTileData down;
	public WorldTileData downLeft;

	// Pathfinding.
	public Pathfinding.Node graphNode;

	// Heights: four corner samples, then the 5x5 ground and fog vertex grids built from them.
	public float[] groundHeight = new float[4];
	public float[] groundTileVerticesHeight = new float[25];
	public float[] fowTileVerticesHeight = new float[25];

	// View.
	public WorldTile tileGO;
	private bool isShown;

	// Terrain.
	private WorldTileType type;
	public bool modified;
	public int textureNumber;
	public int meshNumber;
	public int maskURNumber;
	public int maskDLNumber;
	public byte[] coastTypes = new byte[3];
	public MountainType mountainType;
	public Mesh mountainHillMesh;
	public Material mountainHillMaterial;
	public Vector3 mountainHillPosition;
	public Vector3 mountainHillScale = Vector3.one;
	public float mountainHillYRotation;
	public bool useSwampWater;
	public Material swampWaterMaterial;
	public Vector3[] treesPositions = new Vector3[0];
	public bool treesDisabled;
	public List<WorldDetail> details = new List<WorldDetail>();
	public bool isFreeSpaceForSpawnedDetails = true;
	public bool isRiver;
	public bool isRiverEnd;

	// Coast pieces placed on this tile, by slot.
	private Mesh[] coastMeshes = new Mesh[0];
	private Material[] coastMaterials = new Material[0];
	private Quaternion[] coastRotations = new Quaternion[0];

	// Resources.
	public WorldTileResources resource = WorldTileResources.NONE;
	public bool blockedResource;

	// Roads and corruption. A build cost of -1 means no such work is under way.
	private bool isRoad;
	public bool enchantedRoad;
	private bool corrupted;
	public int roadBuildCost = -1;
	public int corruptionBuildCost = -1;
	public int purifyBuildCost = -1;
	public int roadTextureNumber1;
	public int roadTextureNumber2;
	public int roadTextureRotate1;
	public int roadTextureRotate2;

	// What stands here.
	public WorldFeature worldFeature;
	public WorldArmyData army;
	public List<StrategicSpell> activeSpells = new List<StrategicSpell>();
	public WorkProgressFollowTarget workFollowTarget;
	/// <summary>
	/// Called with the army that enters the tile.
	/// </summary>
	public Action<WorldArmyData> ssoNotifier;

	// A fake tile is a stand-alone copy (for example the tile of a feature's guardians); it links
	// to the map tile it was copied from.
	private bool isFake;
	public WorldTileData connectedTile;

	/// <summary>
	/// One bit per faction id: set once the faction has seen the tile.
	/// </summary>
	public int isExplored;
	/// <summary>
	/// How many sight sources of each faction (by faction id) see the tile now.
	/// </summary>
	private int[] visibleCount = new int[0];

	public WorldTileData()
	{
	}

	/// <summary>
	/// A fake copy of a map tile: same place, terrain and neighbours, but nothing that stands on it
	/// registers on the map.
	/// </summary>
	public WorldTileData(WorldTileData tile)
	{
		x = tile.x;
		y = tile.y;
		plane = tile.plane;

		left = tile.left;
		upLeft = tile.upLeft;
		up = tile.up;
		upRight = tile.upRight;
		right = tile.right;
		downRight = tile.downRight;
		down = tile.down;
		downLeft = tile.downLeft;

		graphNode = tile.graphNode;
		Array.Copy(tile.groundHeight, groundHeight, groundHeight.Length);
		Array.Copy(tile.groundTileVerticesHeight, groundTileVerticesHeight, groundTileVerticesHeight.Length);
		Array.Copy(tile.fowTileVerticesHeight, fowTileVerticesHeight, fowTileVerticesHeight.Length);

		type = tile.type;
		textureNumber = tile.textureNumber;
		meshNumber = tile.meshNumber;
		mountainType = tile.mountainType;
		useSwampWater = tile.useSwampWater;
		isRiver = tile.isRiver;
		resource = tile.resource;
		blockedResource = tile.blockedResource;
		isRoad = tile.isRoad;
		enchantedRoad = tile.enchantedRoad;
		corrupted = tile.corrupted;
		worldFeature = tile.worldFeature;
		isExplored = tile.isExplored;
		visibleCount = (int[])tile.visibleCount.Clone();

		isFake = true;
		connectedTile = tile;
	}

	static readonly WorldPlaneData outsidePlane = new WorldPlaneData();

	/// <summary>
	/// A tile outside any plane's grid, at (x, y), corrupted or not (the arena's and the city
	/// tester's tiles): open plain of the one plane that such tiles share, the Prime one, until
	/// the caller says otherwise.
	/// </summary>
	public WorldTileData(int x, int y, bool corrupted)
	{
		this.x = x;
		this.y = y;
		this.corrupted = corrupted;
		plane = outsidePlane;
		type = WorldTileType.PLAIN;
	}

	#region Terrain

	public WorldTileType Type
	{
		get
		{
			return type;
		}
		set
		{
			type = value;
		}
	}

	/// <summary>
	/// Open water of any plane: sea, shore, lava, air, quicksand.
	/// </summary>
	public bool IsSea
	{
		get
		{
			switch (type)
			{
				case WorldTileType.SEA:
				case WorldTileType.SHORE:
				case WorldTileType.WATER:
				case WorldTileType.LAVA:
				case WorldTileType.AIR:
				case WorldTileType.QUICKSAND:
					return true;
				default:
					return false;
			}
		}
	}

	public bool IsLand
	{
		get
		{
			return !IsSea && type != WorldTileType.NONE && type != WorldTileType.NA;
		}
	}

	/// <summary>
	/// Water that touches land: the shore type. Setting it turns the tile into shore, or back into
	/// the plane's open sea.
	/// </summary>
	public bool IsCoast
	{
		get
		{
			return type == WorldTileType.SHORE;
		}
		set
		{
			if (value)
			{
				type = WorldTileType.SHORE;
			}
			else if (type == WorldTileType.SHORE)
			{
				type = (plane != null && plane.generatorInfo != null) ? plane.generatorInfo.seaType : WorldTileType.SEA;
			}
		}
	}

	/// <summary>
	/// Firm ground: land that is not swamp.
	/// </summary>
	public bool IsSolid
	{
		get
		{
			return IsLand && type != WorldTileType.SWAMP;
		}
	}

	public bool IsOneOfTheTypes(List<WorldTileType> types)
	{
		return types != null && types.Contains(type);
	}

	public bool HasTileTypeAsNeighbour(WorldTileType tileType, NeighbourCount count)
	{
		return GetNeighbours(count).Any(t => t.type == tileType);
	}

	public bool HasOneOfTileTypesAsNeighbour(List<WorldTileType> types, NeighbourCount count)
	{
		return GetNeighbours(count).Any(t => types.Contains(t.type));
	}

	public bool HasUseSwampWaterAsNeighbour(NeighbourCount count)
	{
		return GetNeighbours(count).Any(t => t.useSwampWater);
	}

	/// <summary>
	/// Takes the mesh, material, placement and scale of a mountain or hill prefab.
	/// </summary>
	public void SetMountainsHills(GameObject template)
	{
		if (template == null)
		{
			mountainHillMesh = null;
			mountainHillMaterial = null;
			return;
		}

		MeshFilter mf = template.GetComponent<MeshFilter>();
		if (mf == null)
		{
			mf = template.GetComponentInChildren<MeshFilter>();
		}
		Renderer re = template.GetComponent<Renderer>();
		if (re == null)
		{
			re = template.GetComponentInChildren<Renderer>();
		}

		mountainHillMesh = mf != null ? mf.sharedMesh : null;
		mountainHillMaterial = re != null ? re.sharedMaterial : null;
		mountainHillPosition = template.transform.localPosition;
		mountainHillScale = template.transform.localScale;
	}

	/// <summary>
	/// Puts one coast piece into the given slot of this tile.
	/// </summary>
	public void SetCoast(int index, Mesh mesh, Material material, Quaternion rotation)
	{
		if (index >= coastMeshes.Length)
		{
			Array.Resize(ref coastMeshes, index + 1);
			Array.Resize(ref coastMaterials, index + 1);
			Array.Resize(ref coastRotations, index + 1);
		}
		coastMeshes[index] = mesh;
		coastMaterials[index] = material;
		coastRotations[index] = rotation;
	}

	public float[] FowTileVerticesHeight
	{
		get
		{
			return fowTileVerticesHeight;
		}
	}

	#endregion

	#region Roads, corruption, work

	public bool IsRoad
	{
		get
		{
			return isRoad;
		}
		set
		{
			isRoad = value;
		}
	}

	public bool Corrupted
	{
		get
		{
			return corrupted;
		}
		set
		{
			corrupted = value;
		}
	}

	/// <summary>
	/// Land without a road and without a city, where no road is under way already counts too.
	/// </summary>
	public bool CanBuildRoad
	{
		get
		{
			return IsLand && !isRoad && !IsFake && (worldFeature == null || !worldFeature.IsCity);
		}
	}

	public bool CanBeCorrupted
	{
		get
		{
			return IsLand && !corrupted && !IsFake && (worldFeature == null || !worldFeature.IsCity);
		}
	}

	public bool CanBePurify
	{
		get
		{
			return IsLand && corrupted && !IsFake && (worldFeature == null || !worldFeature.IsCity);
		}
	}

	/// <summary>
	/// Work points a road needs: harder ground takes longer. A builder gives 1 point a turn (a
	/// dwarf 2).
	/// </summary>
	public static int GetRoadBuildCost(WorldTileData tile)
	{
		int cost = TerrainWorkCost(tile.Type, 3);
		if (tile.isRiver)
		{
			cost += 2;
		}
		return cost;
	}

	/// <summary>
	/// Work points corruption needs. A corrupter gives 4 points a turn, a spreading city 2.
	/// </summary>
	public static int GetCorruptionCost(WorldTileData tile)
	{
		return TerrainWorkCost(tile.Type, 6);
	}

	/// <summary>
	/// Work points purification needs; cleansing the shadow plane's own ground takes twice as long.
	/// </summary>
	public static int GetPurifyCost(WorldTileData tile)
	{
		int cost = TerrainWorkCost(tile.Type, 6);
		if (tile.plane != null && tile.plane.type == PlaneType.SHADOW)
		{
			cost *= 2;
		}
		return cost;
	}

	/// <summary>
	/// The base cost on open ground, one and a half times that in forest, hills and swamp, twice
	/// that on mountains.
	/// </summary>
	private static int TerrainWorkCost(WorldTileType tileType, int baseCost)
	{
		switch (tileType)
		{
			case WorldTileType.FOREST:
			case WorldTileType.HILL:
			case WorldTileType.SWAMP:
				return baseCost + baseCost / 2;
			case WorldTileType.MOUNTAIN:
				return baseCost * 2;
			default:
				return baseCost;
		}
	}

	/// <summary>
	/// Shows how many turns the road, corruption and purification work of the army standing here
	/// still needs, for the player's own armies; removes the markers of work that stopped.
	/// </summary>
	public void UpdateWorkFollow()
	{
		int roadPower = 0;
		int corruptPower = 0;
		int purifyPower = 0;
		bool playerWork = army != null && army.faction != null && army.faction.isControledByPlayer;

		if (army != null && army.busyUnits != null)
		{
			foreach (WorldUnitData unit in army.busyUnits)
			{
				if (unit.stats.strategicAbilities.Contains(2))
				{
					roadPower += unit.stats.race == FactionRace.DWARVES ? 2 : 1;
				}
				if (unit.stats.strategicAbilities.Contains(3))
				{
					corruptPower += 4;
				}
				if (unit.stats.strategicAbilities.Contains(4))
				{
					purifyPower += 4;
				}
			}
		}

		UpdateWorkFollow(WorkProgressEnum.ROAD, roadBuildCost, roadPower, playerWork);
		UpdateWorkFollow(WorkProgressEnum.CORRUPT, corruptionBuildCost, corruptPower, playerWork);
		UpdateWorkFollow(WorkProgressEnum.PURIFY, purifyBuildCost, purifyPower, playerWork);

		if (workFollowTarget != null && workFollowTarget.workFollowTargets.All(c => c == null))
		{
			UnityEngine.Object.Destroy(workFollowTarget.gameObject);
			workFollowTarget = null;
		}
	}

	private void UpdateWorkFollow(WorkProgressEnum work, int cost, int power, bool playerWork)
	{
		if (playerWork && cost > 0 && power > 0)
		{
			if (workFollowTarget == null)
			{
				workFollowTarget = UnityEngine.Object.Instantiate(Singleton<WorldFeaturesManager>.Me.workFollowTemplate);
				workFollowTarget.transform.parent = WorldGlobal.gui.worldHUD.transform;
				workFollowTarget.gameObject.transform.localScale = Vector3.one;
				if (tileGO != null)
				{
					workFollowTarget.target = tileGO.gameObject.transform;
				}
				workFollowTarget.targetTile = this;
			}
			workFollowTarget.AddWorkFollowTarget(this, work, Mathf.CeilToInt((float)cost / power));
		}
		else if (workFollowTarget != null && workFollowTarget.workFollowTargets[(int)work] != null)
		{
			UnityEngine.Object.Destroy(workFollowTarget.workFollowTargets[(int)work].gameObject);
			workFollowTarget.workFollowTargets[(int)work] = null;
		}
	}

	/// <summary>
	/// The path a road between A and B would take (see WorldPlaneData.GetDefaultRoad).
	/// </summary>
	public static bool GetDefaultRoad(WorldTileData A, WorldTileData B, out List<WorldTileData> road)
	{
		if (A == null || B == null || A.plane == null)
		{
			road = null;
			return false;
		}
		return A.plane.GetDefaultRoad(A, B, out road);
	}

	public static bool IsRoadBetween(WorldTileData A, WorldTileData B)
	{
		if (A == null || B == null || A.plane == null)
		{
			return false;
		}
		return A.plane.IsRoadBetweenTiles(A, B);
	}

	#endregion

	#region Position

	public bool IsFake
	{
		get
		{
			return isFake;
		}
	}

	/// <summary>
	/// Plane coordinates: x to world x, y to world z.
	/// </summary>
	public Vector3 Position
	{
		get
		{
			return new Vector3(x, 0f, y);
		}
	}

	private int PatchSizeX
	{
		get
		{
			if (plane == null || plane.patchCountX <= 0)
			{
				return Mathf.Max(1, plane != null ? plane.width : 1);
			}
			return Mathf.Max(1, plane.width / plane.patchCountX);
		}
	}

	private int PatchSizeY
	{
		get
		{
			if (plane == null || plane.patchCountY <= 0)
			{
				return Mathf.Max(1, plane != null ? plane.height : 1);
			}
			return Mathf.Max(1, plane.height / plane.patchCountY);
		}
	}

	/// <summary>
	/// The patch the tile belongs to. Tiles past the last whole patch are given to the last one.
	/// </summary>
	public WorldPatchData GetTilePatch()
	{
		if (plane == null || plane.patches == null)
		{
			return null;
		}
		int px = Mathf.Min(x / PatchSizeX, plane.patches.GetLength(0) - 1);
		int py = Mathf.Min(y / PatchSizeY, plane.patches.GetLength(1) - 1);
		return plane.patches[px, py];
	}

	/// <summary>
	/// Column inside the tile's patch.
	/// </summary>
	public int LocalX
	{
		get
		{
			WorldPatchData patch = GetTilePatch();
			return patch != null ? x - patch.startX : x;
		}
	}

	/// <summary>
	/// Row inside the tile's patch.
	/// </summary>
	public int LocalY
	{
		get
		{
			WorldPatchData patch = GetTilePatch();
			return patch != null ? y - patch.startY : y;
		}
	}

	/// <summary>
	/// Position inside the tile's patch (row to z).
	/// </summary>
	public Vector3 LocalPosition
	{
		get
		{
			return new Vector3(LocalX, 0f, LocalY);
		}
	}

	/// <summary>
	/// Where the tile is drawn now: the window of patches on screen starts at the plane's current
	/// patch, and on a wrapping axis the patches before it follow after the last one.
	/// </summary>
	public Vector3 DisplayPosition
	{
		get
		{
			if (plane == null || plane.patchCountX <= 0 || plane.patchCountY <= 0)
			{
				return Position;
			}
			int sizeX = PatchSizeX;
			int sizeY = PatchSizeY;
			int patchX = x / sizeX - plane.CurrentPatchX;
			int patchY = y / sizeY - plane.CurrentPatchY;
			if (plane.WrapMode == PlaneWrapMode.LEFT_RIGHT || plane.WrapMode == PlaneWrapMode.BOTH)
			{
				patchX = Mod(patchX, plane.patchCountX);
			}
			if (plane.WrapMode == PlaneWrapMode.TOP_BOTTOM || plane.WrapMode == PlaneWrapMode.BOTH)
			{
				patchY = Mod(patchY, plane.patchCountY);
			}
			return new Vector3(patchX * sizeX + x % sizeX, 0f, patchY * sizeY + y % sizeY);
		}
	}

	/// <summary>
	/// Distance on the plane, across wrapping edges (see WorldPlaneData.Distance).
	/// </summary>
	public static float Distance(WorldTileData A, WorldTileData B, bool forceUseSamePlanes = false)
	{
		if (A.plane == null)
		{
			return Vector3.Distance(A.Position, B.Position);
		}
		return A.plane.Distance(A, B, forceUseSamePlanes);
	}

	/// <summary>
	/// Ground height at Position + offset: the highest of the ground mesh, the water surface and
	/// the hill and shore colliders under that point.
	/// </summary>
	public float GetHeight(Vector3 offset, bool forceSetColliders)
	{
		float height = Mathf.Max(GetGroundHeight(offset), GetWaterLevel());
		return Mathf.Max(height, GetColliderHeight(offset, forceSetColliders, true));
	}

	/// <summary>
	/// As GetHeight, but water surfaces and shore colliders are looked through.
	/// </summary>
	public float GetHeightIgnoreWater(Vector3 offset, bool forceSetColliders)
	{
		return Mathf.Max(GetGroundHeight(offset), GetColliderHeight(offset, forceSetColliders, false));
	}

	/// <summary>
	/// Bilinear height on the 5x5 ground grid. Grid columns run from +x to -x, rows from -z to +z,
	/// 0.25 apart, as the ground mesh lays them out.
	/// </summary>
	private float GetGroundHeight(Vector3 offset)
	{
		float col = Mathf.Clamp((0.5f - offset.x) * 4f, 0f, 4f);
		float row = Mathf.Clamp((offset.z + 0.5f) * 4f, 0f, 4f);
		int c0 = Mathf.Min(Mathf.FloorToInt(col), 3);
		int r0 = Mathf.Min(Mathf.FloorToInt(row), 3);
		float fc = col - c0;
		float fr = row - r0;

		float h00 = groundTileVerticesHeight[r0 * 5 + c0];
		float h01 = groundTileVerticesHeight[r0 * 5 + c0 + 1];
		float h10 = groundTileVerticesHeight[(r0 + 1) * 5 + c0];
		float h11 = groundTileVerticesHeight[(r0 + 1) * 5 + c0 + 1];

		return Mathf.Lerp(Mathf.Lerp(h00, h01, fc), Mathf.Lerp(h10, h11, fc), fr);
	}

	private float GetWaterLevel()
	{
		if (IsSea)
		{
			return 0f;
		}
		if ((type == WorldTileType.SWAMP || useSwampWater) && plane != null && plane.generatorInfo != null)
		{
			return plane.generatorInfo.swampHeight + plane.generatorInfo.swampWaterHeightOffset;
		}
		return float.MinValue;
	}

	private float GetColliderHeight(Vector3 offset, bool forceSetColliders, bool withShores)
	{
		if (plane == null)
		{
			return float.MinValue;
		}
		if (forceSetColliders && WorldGlobal.mapControl != null)
		{
			WorldGlobal.mapControl.CreateCollidersForHeightTests(this, withShores);
		}

		int mask = 0;
		int hillLayer = LayerMask.NameToLayer("WorldMapHeightTests");
		int shoreLayer = LayerMask.NameToLayer("WorldMapHeightTestsShore");
		if (hillLayer >= 0)
		{
			mask |= 1 << hillLayer;
		}
		if (withShores && shoreLayer >= 0)
		{
			mask |= 1 << shoreLayer;
		}
		if (mask == 0)
		{
			return float.MinValue;
		}

		Ray ray = new Ray(Position + new Vector3(offset.x, 100f, offset.z), Vector3.down);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 200f, mask))
		{
			return hit.point.y;
		}
		return float.MinValue;
	}

	#endregion

	#region Neighbours

	public void ClearNeighbours()
	{
		left = null;
		upLeft = null;
		up = null;
		upRight = null;
		right = null;
		downRight = null;
		down = null;
		downLeft = null;
	}

	/// <summary>
	/// Adds a tile reached through the links, unless it is missing, this tile, or already in.
	/// </summary>
	private void AddLinked(List<WorldTileData> list, WorldTileData t)
	{
		if (t != null && t != this && !list.Contains(t))
		{
			list.Add(t);
		}
	}

	private static WorldTileData Step(WorldTileData t, Func<WorldTileData, WorldTileData> link)
	{
		return t == null ? null : link(t);
	}

	/// <summary>
	/// The eight links in a fixed order: left, upLeft, up, upRight, right, downRight, down,
	/// downLeft. Where the map does not wrap, a link that would leave it is the tile itself, so there
	/// are always eight and callers read them by position.
	/// </summary>
	public WorldTileData[] Neighbours8
	{
		get
		{
			return new WorldTileData[] { left, upLeft, up, upRight, right, downRight, down, downLeft };
		}
	}

	/// <summary>
	/// The 5x5 block around the tile without the tile, in a fixed order: the eight links, the outer
	/// ring clockwise from upLeft.up without its corners, then the four corners. Always 24 entries:
	/// near an edge that does not wrap some are the tile itself or repeat a nearer tile.
	/// </summary>
	public WorldTileData[] Neighbours24
	{
		get
		{
			return new WorldTileData[]
			{
				left, upLeft, up, upRight, right, downRight, down, downLeft,
				Step(upLeft, t => t.up),
				Step(up, t => t.up),
				Step(upRight, t => t.up),
				Step(right, t => t.upRight),
				Step(right, t => t.right),
				Step(right, t => t.downRight),
				Step(downRight, t => t.down),
				Step(down, t => t.down),
				Step(down, t => t.downLeft),
				Step(left, t => t.downLeft),
				Step(left, t => t.left),
				Step(left, t => t.upLeft),
				Step(upLeft, t => t.upLeft),
				Step(upRight, t => t.upRight),
				Step(downRight, t => t.downRight),
				Step(downLeft, t => t.downLeft)
			};
		}
	}

	/// <summary>
	/// The tiles among the first count links, without this tile, missing links and repeats.
	/// </summary>
	private List<WorldTileData> DistinctNeighbours(WorldTileData[] links, int count)
	{
		List<WorldTileData> list = new List<WorldTileData>(count + 1);
		for (int i = 0; i < count; i++)
		{
			AddLinked(list, links[i]);
		}
		return list;
	}

	public List<WorldTileData> Neighbours8AndI
	{
		get
		{
			List<WorldTileData> list = DistinctNeighbours(Neighbours8, 8);
			list.Add(this);
			return list;
		}
	}

	/// <summary>
	/// The 5x5 block around the tile without its four far corners and without the tile, each tile
	/// once: the first 20 entries of Neighbours24.
	/// </summary>
	public List<WorldTileData> Neighbours20
	{
		get
		{
			return DistinctNeighbours(Neighbours24, 20);
		}
	}

	/// <summary>
	/// The city range: the 5x5 block without its far corners, the tile itself included.
	/// </summary>
	public List<WorldTileData> Neighbours20AndI
	{
		get
		{
			List<WorldTileData> list = Neighbours20;
			list.Add(this);
			return list;
		}
	}

	public List<WorldTileData> Neighbours24AndI
	{
		get
		{
			List<WorldTileData> list = DistinctNeighbours(Neighbours24, 24);
			list.Add(this);
			return list;
		}
	}

	private List<WorldTileData> GetNeighbours(NeighbourCount count)
	{
		return count == NeighbourCount.N24 ? DistinctNeighbours(Neighbours24, 24) : DistinctNeighbours(Neighbours8, 8);
	}

	public bool IsNeighbour(WorldTileData tile)
	{
		return tile != null && tile != this && Neighbours8.Contains(tile);
	}

	/// <summary>
	/// How many tiles of the city range (tile included) hold a resource.
	/// </summary>
	public int ResourcesCountNeighbours20AndI
	{
		get
		{
			return Neighbours20AndI.Count(t => t.resource != WorldTileResources.NONE);
		}
	}

	/// <summary>
	/// The tile at (x + dx, y + dy), across the plane's wrapping edges; null off a non-wrapping
	/// edge.
	/// </summary>
	private WorldTileData GetTileAtOffset(int dx, int dy)
	{
		if (plane == null || plane.tiles == null)
		{
			return null;
		}
		int tx = x + dx;
		int ty = y + dy;
		bool wrapX = plane.WrapMode == PlaneWrapMode.LEFT_RIGHT || plane.WrapMode == PlaneWrapMode.BOTH;
		bool wrapY = plane.WrapMode == PlaneWrapMode.TOP_BOTTOM || plane.WrapMode == PlaneWrapMode.BOTH;
		if (wrapX)
		{
			tx = Mod(tx, plane.width);
		}
		else if (tx < 0 || tx >= plane.width)
		{
			return null;
		}
		if (wrapY)
		{
			ty = Mod(ty, plane.height);
		}
		else if (ty < 0 || ty >= plane.height)
		{
			return null;
		}
		return plane.tiles[tx, ty];
	}

	/// <summary>
	/// The square of size by size tiles centred on this one, the tile included (7 gives the 7x7
	/// block).
	/// </summary>
	public List<WorldTileData> NeighboursXbyX(int size)
	{
		return NeighboursRadiusXSquare(-1, size / 2);
	}

	/// <summary>
	/// Tiles whose square (king-move) distance d satisfies minRadius &lt; d &lt;= maxRadius; a
	/// minRadius of -1 includes the tile itself.
	/// </summary>
	public List<WorldTileData> NeighboursRadiusXSquare(int minRadius, int maxRadius)
	{
		List<WorldTileData> list = new List<WorldTileData>();
		HashSet<WorldTileData> seen = new HashSet<WorldTileData>();
		for (int dy = -maxRadius; dy <= maxRadius; dy++)
		{
			for (int dx = -maxRadius; dx <= maxRadius; dx++)
			{
				int d = Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dy));
				if (d <= minRadius)
				{
					continue;
				}
				WorldTileData t = GetTileAtOffset(dx, dy);
				if (t != null && seen.Add(t))
				{
					list.Add(t);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Tiles within plane distance radius, the tile itself left out.
	/// </summary>
	public List<WorldTileData> NeighboursRadiusX(int radius)
	{
		return NeighboursRadiusX(0, radius);
	}

	/// <summary>
	/// The ring of tiles whose plane distance d satisfies minRadius &lt; d &lt;= maxRadius.
	/// </summary>
	public List<WorldTileData> NeighboursRadiusX(int minRadius, int maxRadius)
	{
		List<WorldTileData> list = new List<WorldTileData>();
		HashSet<WorldTileData> seen = new HashSet<WorldTileData>();
		for (int dy = -maxRadius; dy <= maxRadius; dy++)
		{
			for (int dx = -maxRadius; dx <= maxRadius; dx++)
			{
				WorldTileData t = GetTileAtOffset(dx, dy);
				if (t == null || !seen.Add(t))
				{
					continue;
				}
				float d = Distance(this, t);
				if (d > minRadius && d <= maxRadius)
				{
					list.Add(t);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// The closest tile of the plane (in steps) that matches, or null. Ties go to the first found.
	/// </summary>
	public WorldTileData GetNearest(Func<WorldTileData, bool> match)
	{
		HashSet<WorldTileData> visited = new HashSet<WorldTileData>();
		Queue<WorldTileData> queue = new Queue<WorldTileData>();
		visited.Add(this);
		queue.Enqueue(this);
		while (queue.Count > 0)
		{
			WorldTileData t = queue.Dequeue();
			if (match(t))
			{
				return t;
			}
			foreach (WorldTileData n in t.Neighbours8)
			{
				if (visited.Add(n))
				{
					queue.Enqueue(n);
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Whether the army may step on the tile: its units can stand on the terrain, and no foreign
	/// city or volcano (for walkers) blocks it.
	/// </summary>
	public static bool IsWalkableByArmy(WorldTileData tile, WorldArmyData army)
	{
		if (tile == null || army == null)
		{
			return false;
		}
		bool flying = false;
		if (!tile.IsFake && tile.plane != null)
		{
			if (!D20Utils.GetArmyTileWalkability(army.units, tile.plane.type, out flying)[(int)tile.Type])
			{
				return false;
			}
		}
		if (tile.worldFeature != null)
		{
			if (tile.worldFeature.IsCity && tile.worldFeature.CapturedBy != army.faction)
			{
				return false;
			}
			if (tile.worldFeature is WFVolcano && !flying)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// a modulo n in 0..n-1, also for negative a.
	/// </summary>
	private static int Mod(int a, int n)
	{
		int r = a % n;
		return r < 0 ? r + n : r;
	}

	#endregion

	#region Visibility

	/// <summary>
	/// Whether the tile's patch is on screen now.
	/// </summary>
	public bool IsShown
	{
		get
		{
			return isShown;
		}
		set
		{
			if (isShown == value)
			{
				return;
			}
			isShown = value;
			if (army != null && army.units != null)
			{
				// The selected army stays selected while its tile is hidden (a centring hides every
				// patch before it shows the new window, another plane shown hides this one): only its
				// object goes, as UpdateArmySpawn removes it.
				if (!value && army == WorldGlobal.selectedArmy && army.isVisible)
				{
					Singleton<WorldArmyManager>.Me.RemoveArmyGO(army, false, false);
					army.isVisible = false;
					army.movementSpeed = 20f;
				}
				else
				{
					army.UpdateArmySpawn();
				}
			}
		}
	}

	public bool IsVisibleBy(WorldFaction faction)
	{
		if (faction == null)
		{
			return false;
		}
		int id = faction.factionID;
		return id >= 0 && id < visibleCount.Length && visibleCount[id] > 0;
	}

	public bool IsExploredBy(WorldFaction faction)
	{
		if (faction == null || faction.factionID < 0 || faction.factionID > 31)
		{
			return false;
		}
		return (isExplored & (1 << faction.factionID)) != 0;
	}

	public bool IsVisibleByCurrentPlayer
	{
		get
		{
			return IsVisibleBy(WorldGlobal.currentPlayerFaction);
		}
	}

	/// <summary>
	/// Setting it to true reveals the tile to the player for good (and draws it on the player's
	/// explored minimap).
	/// </summary>
	public bool IsExploredByCurrentPlayer
	{
		get
		{
			return IsExploredBy(WorldGlobal.currentPlayerFaction);
		}
		set
		{
			SetExploredBy(WorldGlobal.currentPlayerFaction, value, true);
		}
	}

	/// <summary>
	/// Adds (visible true) or takes back (false) one sight source of the faction on this tile. A
	/// tile that is seen is explored for good. refresh uploads the lord's explored minimap at
	/// once; callers that change many tiles pass false and upload it themselves.
	/// </summary>
	public void SetVisibleBy(WorldFaction faction, bool visible, bool refresh)
	{
		if (faction == null || faction.factionID < 0)
		{
			return;
		}
		int id = faction.factionID;
		if (id >= visibleCount.Length)
		{
			Array.Resize(ref visibleCount, id + 1);
		}

		if (visible)
		{
			visibleCount[id]++;
			if (!IsExploredBy(faction))
			{
				SetExploredBy(faction, true, refresh);
			}
		}
		else if (visibleCount[id] > 0)
		{
			visibleCount[id]--;
		}
	}

	private void SetExploredBy(WorldFaction faction, bool explored, bool refresh)
	{
		if (faction == null || faction.factionID < 0 || faction.factionID > 31)
		{
			return;
		}
		int bit = 1 << faction.factionID;
		bool was = (isExplored & bit) != 0;
		if (explored)
		{
			isExplored |= bit;
		}
		else
		{
			isExplored &= ~bit;
		}

		WorldSorcererLord lord = faction as WorldSorcererLord;
		if (was != explored && !isFake && plane != null && lord != null && lord.isControledByPlayer
		    && lord.exploredMiniMap != null && plane.id >= 0 && plane.id < lord.exploredMiniMap.Length
		    && WorldGlobal.mapCreator != null)
		{
			WorldGlobal.mapCreator.RefreshMiniMap(this, lord, true, refresh);
		}
	}

	/// <summary>
	/// Tells the tile something happened on it. With visibilityChanged only the army standing here
	/// updates whether it is drawn; otherwise the feature hears of the army (armyEntered true when
	/// one arrived) and, when one arrived, so do the objects listening on ssoNotifier; when it left,
	/// the tile no longer holds it once the feature has heard.
	/// </summary>
	public void Inform(bool armyEntered = false, bool visibilityChanged = false)
	{
		if (visibilityChanged)
		{
			if (army != null && army.units != null && !isFake)
			{
				army.UpdateArmySpawn();
			}
			return;
		}

		if (worldFeature != null)
		{
			worldFeature.Inform(armyEntered);
		}

		if (armyEntered && army != null && ssoNotifier != null)
		{
			ssoNotifier(army);
		}

		if (!armyEntered)
		{
			army = null;
		}
	}

	#endregion
}
