/*
 * Builds the visible world from plane and tile data: patch objects linked into the shared
 * WorldUniverse tile grid, per-plane info textures and material copies read by the ground, coast
 * and river shaders, combined per-patch ground, coast, fog and tree meshes, minimap and
 * exploration textures, and placed detail objects. CreatePatchesGOs links tile objects and HUD
 * icons once; CreatePlane is a coroutine that writes a plane's info textures, mountain meshes and
 * content parents, then places details, ambients, minimaps and rivers in that order. Road textures
 * are derived per tile from the road pattern of its eight neighbours, stored on the tile, and
 * baked into the ground mesh's vertex colours. Ground and coast meshes are cached in each patch's
 * meshHolder and rebuilt only when its refresh flags are set or the cached mesh has been
 * destroyed. Unity's Random is reseeded from plane.seed, so detail placement repeats for the same
 * seed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Start must run before any detail lookup, since it creates the static detailsDictionary. Most
/// other methods read and write the shared WorldUniverse, WorldGlobal and WorldTurnManager state
/// rather than fields of this component.
/// </summary>
public class WorldMapCreator : MonoBehaviour {

	//Ground-related variables
	public int texturesInRow = 8;
	public int detailsCount = 3;
	public static bool coastOnPatch = true;
	public static bool treesOnPatch = true;
	/// <summary>
	/// Texels per tile side in the info textures; each tile fills a pfot by pfot block, so with 1 a
	/// plane 64 tiles wide gives a texture 64 texels wide.
	/// </summary>
	int pfot = 1;

	//Patches-related variables
	public int patchSizeX;
	public int patchSizeY;
	public GameObject patchGOTemplate;
	/// <summary>
	/// Patch object grid size; CreatePatchesGOs sizes the global tile object grid as patchGOCountX
	/// * patchSizeX by patchGOCountY * patchSizeY.
	/// </summary>
	public int patchGOCountX;
	public int patchGOCountY;
	public Material invisibleMaterial;
	
	//Prefabs and materials
	public Material cloudMaterial;
	
	public Mesh cloudMesh;
	public Mesh plainMesh;
	public Mesh plainMesh1x1;
	
	/// <summary>
	/// Coast mesh variants picked by tile.meshNumber in CreateCoastMesh, which falls back to
	/// element 0 when the number is out of range; SetPatchCoast always uses element 0.
	/// </summary>
	public Mesh[] coastSingleLineMeshes;
	public Mesh[] coastInsideSingleCornerMeshes;
	public Mesh[] coastInsideDoubleCornerMeshes;
	public Mesh[] coastOutsideCornerMeshes;
	
	public WorldDetail[] details;
	/// <summary>
	/// Filled once in Start: for every plane type and every tile type there is a list, possibly
	/// empty, of the detail templates allowed there.
	/// </summary>
	public static Dictionary<PlaneType, Dictionary<WorldTileType, List<WorldDetail>>> detailsDictionary;
	public GameObject[] particleEffects;
	public Material[] cloudsMaterials;
	
	public Transform waterGO;
	public GameObject cloudsGO;
	
	//MiniMap variables
	public int mmtw = 512;
	public int mmth = 256;
	public float mmtwf = 512f;
	public float mmthf = 256f;

	public Color[] miniMapColors;
	
	/// <summary>
	/// Extra pixels added to both dimensions of the city icon layer, miniMap[2]. Icons are shifted
	/// by half of it, so an icon centred on an edge tile can overhang the map area by up to
	/// citiesOffset / 2 pixels and still land inside the texture.
	/// </summary>
	public int citiesOffset = 100;
	/// <summary>
	/// addFakeDetail is toggled in Update; currentFakeDetailId indexes the compacted details array,
	/// is stepped by Z and X, and is shown by OnGUI.
	/// </summary>
	public bool addFakeDetail;
	public int currentFakeDetailId;

	public Texture2D cityMiniMapIcon;
	public Texture2D featureMiniMapIcon;
	public Texture2D gateMiniMapIcon;

	public Dictionary<PlaneType, CachedMeshHolder[,]> cachedMeshes = new Dictionary<PlaneType, CachedMeshHolder[,]>();
	/// <summary>
	/// Small inset added after scaling every ground and road UV in CreateGroundMesh, moving samples
	/// slightly away from the lower-left edge of their atlas cell.
	/// </summary>
	public Vector2 myVector = new Vector2(0.006f, 0.006f);
	public Dictionary<PlaneType, CachedMeshHolder[,]> cachedCoastMeshes = new Dictionary<PlaneType, CachedMeshHolder[,]>();

	/// <summary>
	/// BuildDetailsDictionary skips null templates itself, so building it before compacting gives
	/// the same result. After the Where, details has no nulls, and every index into it
	/// (SetDetail(int), RemoveDetail(int), the Z/X selection) counts only the non-null entries.
	/// </summary>
	void Start() {
		detailsDictionary = new Dictionary<PlaneType, Dictionary<WorldTileType, List<WorldDetail>>>();
		BuildDetailsDictionary();
		
		details = details.Where (a => a != null).ToArray ();
	}

	/// <summary>
	/// S works only in devMode; Z and X then step the selected template with wraparound, e.g. with
	/// 5 templates Z at 0 selects 4 and X at 4 selects 0.
	/// </summary>
	void Update() {
		if (WorldGlobal.devMode && Input.GetKeyDown (KeyCode.S)) {
			addFakeDetail = !addFakeDetail;
		}
		if (Input.GetKeyDown (KeyCode.Z) && addFakeDetail) {
			currentFakeDetailId --;
			if (currentFakeDetailId < 0) currentFakeDetailId = details.Length - 1;
		}
		if (Input.GetKeyDown (KeyCode.X) && addFakeDetail) {
			currentFakeDetailId ++;
			if (currentFakeDetailId > details.Length - 1) currentFakeDetailId = 0;
		}
	}

	void OnGUI() {
		if (addFakeDetail) {
			GUI.Label (new Rect (20f, 20f, 200f, 20f), "Add Details");
			// Indexes details directly, so details must hold at least one template while the
			// overlay is on.
			GUI.Label (new Rect (20f, 40f, 200f, 20f), currentFakeDetailId + " " + details[currentFakeDetailId].name);
		}
	}

	/// <summary>
	/// Dictionary.Add throws on an existing key, so this has to run on the empty dictionary Start
	/// creates. The first loop pre-creates a list for every PlaneType and WorldTileType pair so
	/// later lookups never miss; the second files each template under every pair of its planes and
	/// tiles, so a template with 2 planes and 3 tiles lands in 6 lists.
	/// </summary>
	void BuildDetailsDictionary() {
		foreach (PlaneType t in System.Enum.GetValues (typeof(PlaneType))) {
			detailsDictionary.Add (t, new Dictionary<WorldTileType, List<WorldDetail>>());
			foreach (WorldTileType wtt in System.Enum.GetValues (typeof(WorldTileType))) {
				detailsDictionary[t].Add (wtt, new List<WorldDetail>());
			}
		}
		foreach (WorldDetail wd in details) {
			if (wd != null) {
				foreach (PlaneType t in wd.planes) {
					foreach (WorldTileType wtt in wd.tiles) {
						detailsDictionary[t][wtt].Add (wd);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Allocates the global patch and tile object grids, then instantiates one patch per grid cell
	/// and links each local tile into the global grid together with its HUD resource icon and turn
	/// counter. GenerateHUDIcons runs first because the loop reads resourceIcons and turnIcons at
	/// global tile coordinates. Local tile (i, j) of patch (x, y) maps to global (x * patchSizeX +
	/// i, y * patchSizeY + j); with patchSizeX 8, patch x 2 and i 3 give column 19.
	/// </summary>
	public void CreatePatchesGOs() {
		WorldUniverse.patchesGO = new WorldPatch[patchGOCountX, patchGOCountY];
		WorldUniverse.tilesGO = new WorldTile[patchGOCountX * patchSizeX, patchGOCountY * patchSizeY];

		WorldGlobal.mapControl.GenerateHUDIcons ();
		
		for (int y = 0; y < patchGOCountY; y++) {
			for (int x = 0; x < patchGOCountX; x++) {
				GameObject generatedPatchGO = (GameObject)GameObject.Instantiate (patchGOTemplate);
				// Generated root objects here, in CreatePlane and in SetPlaneRivers are all
				// registered in WorldGlobal.patchesToDeactivate.
				WorldGlobal.patchesToDeactivate.Add (generatedPatchGO);
				generatedPatchGO.name = "Patch [" + x + ", " + y + "]";
				// Patch (x, y) is placed at world (x * patchSizeX, 0, y * patchSizeY), one unit
				// per tile.
				generatedPatchGO.transform.position = new Vector3( x * patchSizeX, 0, y * patchSizeY );

				WorldPatch worldPatch = generatedPatchGO.GetComponent<WorldPatch>();
				WorldUniverse.patchesGO[x,y] = worldPatch;
				
				for (int j = 0; j < patchSizeY; j++) {
					int tj = y * patchSizeY + j;
					for (int i = 0; i < patchSizeX; i++) {
						int ti = x * patchSizeX + i;

						WorldUniverse.tilesGO[ti, tj] = worldPatch.tilesGO[i, j];
						WorldUniverse.tilesGO[ti, tj].patchGO = worldPatch;
						WorldUniverse.tilesGO[ti, tj].hudIcon = WorldGlobal.mapControl.resourceIcons[ti, tj].GetComponent<ResourceUIFollowTarget>();
						// The resource icon follows the tile's collider cast to BoxCollider, while
						// the turn counter below follows the tile's path marker transform.
						WorldUniverse.tilesGO[ti, tj].hudIcon.target = worldPatch.tilesGO[i, j].GetComponent<Collider>() as BoxCollider;
						WorldUniverse.tilesGO[ti, tj].hudIcon.gameObject.transform.localScale = Vector3.one;

						WorldUniverse.tilesGO[ti, tj].turnCounter = WorldGlobal.mapControl.turnIcons[ti, tj].GetComponent<TurnCounterUIFollowTarget>();
						WorldUniverse.tilesGO[ti, tj].turnCounter.target = worldPatch.tilesGO[i, j].pathMarker.transform;
						WorldUniverse.tilesGO[ti, tj].turnCounter.gameObject.transform.localScale = Vector3.one;

						// Lifts each tile's mountain mesh by 0.01 plus 0.0002 per tile index
						// within the patch, so no two tiles in a patch share the same offset; with
						// patchSizeX 8, tile (i 3, j 1) has index 11 and gets 0.0122.
						worldPatch.tilesGO[i, j].mountainHillMF.transform.localPosition = new Vector3(0f, 0.01f + (j * patchSizeX + i) * 2f / 10000f, 0f);
					}
				}
				
				worldPatch.CreateTrees (WorldGlobal.mapGenerator.creationInfos);
			}
		}
	}

	/// <summary>
	/// Coroutine that builds one plane's visuals. The steps must stay in this order:
	/// SetMapInfoTextures creates the plane's materials, including the riverMaterial that
	/// SetPlaneRivers uses, and the patch loop creates the Details parents that SetPlaneDetails
	/// instantiates into. It yields once per row of patches and once per river, so callers must run
	/// it with StartCoroutine and wait for it before using the plane.
	/// </summary>
	public IEnumerator CreatePlane(WorldPlaneData plane) {
		// Seeds Unity's Random from the plane so seeded calls repeat for the same plane.seed;
		// SetPlaneDetails reseeds again before placing details.
		Random.seed = plane.seed;

		PlaneCreationInfo info = plane.graphicsInfo;
		
		SetMapInfoTextures (plane);
		
		for (int patchY = 0; patchY < plane.patchCountY; patchY++) {
			yield return null;
			for (int patchX = 0; patchX < plane.patchCountX; patchX++) {
				WorldPatchData patchData = plane.patches[patchX, patchY];
				SetPatchMountains(patchData, plane.graphicsInfo);
				patchData.patchContentParent = new GameObject ("WPatch [" + patchX + ", " + patchY + "] Content");
				WorldGlobal.patchesToDeactivate.Add (patchData.patchContentParent);
				patchData.patchContentParent.transform.position = Vector3.zero;
				patchData.patchContentParent.transform.parent = plane.contentParent.transform;
				
				// Content starts hidden; the Features and Details objects created below are its
				// children, so they stay hidden with it.
				patchData.patchContentParent.SetActive (false);
				
				patchData.patchFeaturesParent = new GameObject ("Features");
				patchData.patchFeaturesParent.transform.position = Vector3.zero;
				patchData.patchFeaturesParent.transform.parent = patchData.patchContentParent.transform;
				
				patchData.patchDetailsParent = new GameObject ("Details");
				patchData.patchDetailsParent.transform.position = Vector3.zero;
				patchData.patchDetailsParent.transform.parent = patchData.patchContentParent.transform;
			}
		}
		
		yield return null;
		
		SetPlaneDetails (plane);
		SetPlaneAmbients (plane);
		
		InitMiniMapTextures (plane);
		
		// Waits for the river coroutine, so CreatePlane finishes only after every river has been
		// built.
		yield return StartCoroutine(SetPlaneRivers(plane));
	}

	/// <summary>
	/// Creates one AmbientSource per patch at the patch's start coordinates and stores it on the
	/// patch. UpdateAmbientsPositions is called only after all sources and their parent exist on
	/// the plane.
	/// </summary>
	public void SetPlaneAmbients(WorldPlaneData plane) {
		GameObject ambientParentGO = new GameObject ("WPlaneAmbients " + plane.id);
		ambientParentGO.transform.position = Vector3.zero;
		
		for (int i = 0; i < plane.patchCountY; i++) {
			for (int j = 0; j < plane.patchCountX; j++) {
				// patches is indexed [x, y], so j walks columns and i walks rows here.
				WorldPatchData patch = plane.patches[j, i];
				GameObject go = new GameObject ("RegionAmbient[" + j + "," + i + "]");
				AmbientSource aSource = go.AddComponent<AmbientSource>();
				patch.patchAmbient = aSource;
				go.transform.parent = ambientParentGO.transform;
				go.transform.position = new Vector3(patch.startX, 0f, patch.startY);
				
				aSource.DetermineAmbientType (patch);
			}
		}
		
		plane.ambientParent = ambientParentGO;
		
		plane.UpdateAmbientsPositions ();
	}

	/// <summary>
	/// Encodes every tile into two RGBA texels read by the ground, coast and river shaders.
	/// infoTex1 holds the atlas cell of textureNumber in red and green (column and row over 8),
	/// visibility in blue and the tint flag in alpha; infoTex2 holds the cells of maskURNumber and
	/// maskDLNumber the same way. Textures and material copies are created only when missing, so
	/// later calls rewrite pixels in place. Example: textureNumber 19 gives red 3/8 = 0.375 and
	/// green 2/8 = 0.25.
	/// </summary>
	public void SetMapInfoTextures(WorldPlaneData plane) {
		//Make sure infoTex has correct settings.
		if (plane.infoTex1 == null) {
			plane.infoTex1 = new Texture2D (plane.width * pfot, plane.height * pfot, TextureFormat.RGBA32, false);
			plane.infoTex1.filterMode = FilterMode.Point;
		}
		if (plane.infoTex2 == null) {
			plane.infoTex2 = new Texture2D (plane.width * pfot, plane.height * pfot, TextureFormat.RGBA32, false);
			plane.infoTex2.filterMode = FilterMode.Point;
		}
		
		Color[] pixels1 = new Color [plane.width * plane.height * pfot * pfot];
		Color[] pixels2 = new Color [plane.width * plane.height * pfot * pfot];
		
		for (int y = 0; y < plane.height; y++) {
			for (int x = 0; x < plane.width; x++) {
				WorldTileData t = plane.tiles[x, y];
				// On SHADOW planes sea and shore are never tinted and other tiles are tinted when
				// not corrupted; on any other plane the flag equals Corrupted.
				bool tinted = plane.type == PlaneType.SHADOW ? t.Type == WorldTileType.SEA || t.Type == WorldTileType.SHORE ? false : ! t.Corrupted : t.Corrupted;
				
				Color c1 = new Color (
					(t.textureNumber % 8) / 8f,
					(Mathf.Floor(t.textureNumber / 8)) / 8f,
					t.IsVisibleByCurrentPlayer ? 1f : 0f,
					(tinted) ? 1f : 0f
					);
				Color c2 = new Color (
					(t.maskURNumber % 8) / 8f,
					(Mathf.Floor(t.maskURNumber / 8)) / 8f,
					t.maskDLNumber % 8 / 8f,
					(Mathf.Floor(t.maskDLNumber / 8)) / 8f
					);
				
				for (int ry = 0; ry < pfot; ry++) {
					for (int rx = 0; rx < pfot; rx++) {
						// Row-major with rows of width * pfot texels, bottom row first as
						// Texture2D.SetPixels expects; with pfot 1, tile (x, y) is element y *
						// width + x.
						pixels1[(y * pfot + ry) * plane.width * pfot + x * pfot + rx] = c1;
						pixels2[(y * pfot + ry) * plane.width * pfot + x * pfot + rx] = c2;
					}
				}
			}
		}
		
		// Apply uploads the pixels; until it runs the shaders keep reading the previous texture
		// content.
		plane.infoTex1.SetPixels (pixels1);
		plane.infoTex1.Apply ();
		plane.infoTex2.SetPixels (pixels2);
		plane.infoTex2.Apply ();
		
		// Each plane works on its own instance of the template material, so setting its textures
		// and floats leaves the shared template asset and other planes untouched.
		if (plane.groundMaterial == null) {
			Material groundMaterial = (Material)Instantiate (plane.graphicsInfo.groundMaterial);
			groundMaterial.name = plane.type.ToString() + " GroundMaterial";
			plane.groundMaterial = groundMaterial;
		}
		plane.groundMaterial.SetTexture ("_InfoTex1", plane.infoTex1 );
		plane.groundMaterial.SetTexture ("_InfoTex2", plane.infoTex2 );
		// Size of one tile in the info texture's UV space, e.g. 1/64 = 0.015625 for a plane 64
		// tiles wide.
		plane.groundMaterial.SetFloat ("_DX", 1f / plane.width);
		plane.groundMaterial.SetFloat ("_DY", 1f / plane.height);
		
		if (plane.coastMaterial == null) {
			Material coastMaterial = (Material)Instantiate (plane.graphicsInfo.coastMaterial);
			coastMaterial.name = plane.type.ToString() + " CoastMaterial";
			plane.coastMaterial = coastMaterial;
		}
		plane.coastMaterial.SetTexture ("_InfoTex1", plane.infoTex1 );
		plane.coastMaterial.SetFloat ("_DX", 1f / plane.width);
		plane.coastMaterial.SetFloat ("_DY", 1f / plane.height);
		
		if (plane.riverMaterial == null) {
			Material riverMaterial = (Material)Instantiate (plane.graphicsInfo.riverMaterial);
			riverMaterial.name = plane.type.ToString() + " RiverMaterial";
			plane.riverMaterial = riverMaterial;
		}
		plane.riverMaterial.SetTexture ("_InfoTex1", plane.infoTex1 );
	}

	/// <summary>
	/// Rewrites one tile's texel block with the same encoding as SetMapInfoTextures, which must
	/// have created the textures first. Pass skipApply when updating many tiles and call Apply on
	/// both textures once afterwards, since each Apply uploads the texture.
	/// </summary>
	public void RefreshInfoTexturesForTile(WorldTileData tile, bool skipApply = false) {
		bool tinted = tile.plane.type == PlaneType.SHADOW ? tile.Type == WorldTileType.SEA || tile.Type == WorldTileType.SHORE ? false : ! tile.Corrupted : tile.Corrupted;
				
		Color c1 = new Color (
			(tile.textureNumber % 8) / 8f,
			(Mathf.Floor(tile.textureNumber / 8)) / 8f,
			tile.IsVisibleByCurrentPlayer ? 1f : 0f,
			(tinted) ? 1f : 0f
			);
		Color c2 = new Color (
			(tile.maskURNumber % 8) / 8f,
			(Mathf.Floor(tile.maskURNumber / 8)) / 8f,
			tile.maskDLNumber % 8 / 8f,
			(Mathf.Floor(tile.maskDLNumber / 8)) / 8f
			);

		for (int y = 0; y < pfot; y++) {
			for (int x = 0; x < pfot; x++) {
				tile.plane.infoTex1.SetPixel (tile.x * pfot + x, tile.y * pfot + y, c1);
				tile.plane.infoTex2.SetPixel (tile.x * pfot + x, tile.y * pfot + y, c2);
			}
		}

		if (!skipApply) {
			tile.plane.infoTex1.Apply ();
			tile.plane.infoTex2.Apply ();
		}
	}
	
	/// <summary>
	/// A tile's road textures depend on its eight neighbours, so a change recomputes the tile and
	/// all of them. With regen, every patch under the 3x3 block is flagged to rebuild its ground
	/// mesh, but patch objects are refreshed only when the changed tile's patch is visible; with
	/// regen false the meshes keep their old road UVs until something else flags them.
	/// </summary>
	public void RefreshTileRoad(WorldTileData tile, bool regen = true) {
		FindRoadTexture (tile);
		foreach (WorldTileData t in tile.Neighbours8) {
			FindRoadTexture (t);
		}

		if (regen) {
			foreach (WorldTileData t in tile.Neighbours8AndI) {
				t.GetTilePatch().meshHolder.refreshRequiredGround = true;
			}

			if (tile.GetTilePatch().IsVisible) {
				WorldGlobal.mapControl.RefreshPatchesGO (true);
			}
		}
	}
	
	/// <summary>
	/// Sets two road layers on the tile. Layer 1: a road tile with any road neighbour gets an ID
	/// for each of four rotations, the smallest ID after sorting is kept with the rotation that
	/// produced it, and the ID is mapped to roadTextureNumber1; a road with no road neighbours gets
	/// 64 and a non-road tile 0. Layer 2 looks only at the four orthogonal sides, whatever the tile
	/// itself is.
	/// </summary>
	private void FindRoadTexture(WorldTileData tile) {
		if (tile.IsRoad) {
			bool[] neighboursRoads = new bool[8];
			int anyRoad = 0;
			
			string[] roadIDs = new string[4];
			
			// Each rotation shifts the neighbour ring by two slots, so slots 0 and 1 across the
			// four rotations cover all eight neighbours; with at least one road neighbour some
			// rotation yields an ID and tempIDs[0] exists.
			if (tile.Neighbours8.Where (t => t.IsRoad).Count () > 0) {
				do {
					GetTileNeighboursRoads (tile, anyRoad, out neighboursRoads);
					// An ID is built only when the rotated first or second slot is a road, which
					// is what GetRoadsID needs to set its P or S prefix.
					if (neighboursRoads[0] || neighboursRoads[1]) {
						roadIDs[anyRoad] = GetRoadsID (neighboursRoads);
					} else {
						roadIDs[anyRoad] = null;
					}
					anyRoad++;
				} while (anyRoad < 4);
				List<string> tempIDs = new List<string>(roadIDs);
				
				tempIDs.RemoveAll (s => s == null);
				// Sorting picks the same canonical ID whichever rotation found it; IDs starting
				// with P sort before those starting with S.
				tempIDs.Sort();
				
				// Takes the first rotation whose ID equals the chosen one, so equal IDs resolve to
				// the lowest rotation index.
				for (int i = 0; i < 4; i++) {
					if (tempIDs[0] == roadIDs[i]) {
						tile.roadTextureRotate1 = i;
						break;
					}
				}
				
				tile.roadTextureNumber1 = GetRoadTextureNumber (tempIDs[0]);
				
			} else {
				tile.roadTextureNumber1 = 64;
			}
		} else {
			tile.roadTextureNumber1 = 0;
		}
		
		
		// q counts the corners whose two adjacent sides are both roads (left+up, up+right,
		// right+down, down+left). Two opposite road sides give 0, two adjacent sides 1, three
		// sides 2 and all four 4.
		int q = 0;
		if (tile.left.IsRoad && tile.up.IsRoad) {
			q++;
		}
		if (tile.up.IsRoad && tile.right.IsRoad) {
			q++;
		}
		if (tile.right.IsRoad && tile.down.IsRoad) {
			q++;
		}
		if (tile.down.IsRoad && tile.left.IsRoad) {
			q++;
		}
		switch (q) {
		case 0:
			tile.roadTextureNumber2 = 0;
			break;
		case 1:
			tile.roadTextureNumber2 = 1;
			if (tile.left.IsRoad && tile.up.IsRoad) {
				tile.roadTextureRotate2 = 0;
			} else if (tile.up.IsRoad && tile.right.IsRoad) {
				tile.roadTextureRotate2 = 1;
			} else if (tile.right.IsRoad && tile.down.IsRoad) {
				tile.roadTextureRotate2 = 2;
			} else if (tile.down.IsRoad && tile.left.IsRoad) {
				tile.roadTextureRotate2 = 3;
			}
			break;
		// Two corners means exactly three road sides, and the rotation is set by which side is
		// missing. Example: left, up and right are roads, down is not, so left+up and up+right
		// both hold and the rotation is 0; left, up and down give left+up without up+right, so 3.
		case 2:
			tile.roadTextureNumber2 = 2;
			if (tile.left.IsRoad && tile.up.IsRoad) {
				if (tile.up.IsRoad && tile.right.IsRoad) {
					tile.roadTextureRotate2 = 0;
				} else {
					tile.roadTextureRotate2 = 3;
				}
			} else if (tile.right.IsRoad && tile.down.IsRoad) {
				if (tile.up.IsRoad && tile.right.IsRoad) {
					tile.roadTextureRotate2 = 1;
				} else {
					tile.roadTextureRotate2 = 2;
				}
			}
			break;
		case 3:
			tile.roadTextureNumber2 = 4;
			if (!tile.left.IsRoad && !tile.down.IsRoad) {
				tile.roadTextureRotate2 = 0;
			}
			if (!tile.left.IsRoad && !tile.up.IsRoad) {
				tile.roadTextureRotate2 = 1;
			}
			if (!tile.up.IsRoad && !tile.right.IsRoad) {
				tile.roadTextureRotate2 = 2;
			}
			if (!tile.right.IsRoad && !tile.down.IsRoad) {
				tile.roadTextureRotate2 = 3;
			}
			break;
		case 4:
			tile.roadTextureNumber2 = 5;
			tile.roadTextureRotate2 = 0;
			break;
		}
	}
	
	// Sets temporary array of neighbours roads, depending on the 'direction'
	private void GetTileNeighboursRoads(WorldTileData tile, int rotateMode, out bool[] neighboursRoads) {
		// Always allocates a new array, so one rotation's values never carry into the next. In
		// every mode the slots walk the ring in the same order (up, upRight, right, and so on)
		// starting from a different side: mode 0 at up, 1 at right, 2 at down, 3 at left.
		neighboursRoads = new bool[8];
		
		switch(rotateMode) {
		case 0:
			neighboursRoads[0] = tile.up.IsRoad;
			neighboursRoads[1] = tile.upRight.IsRoad;
			neighboursRoads[2] = tile.right.IsRoad;
			neighboursRoads[3] = tile.downRight.IsRoad;
			neighboursRoads[4] = tile.down.IsRoad;
			neighboursRoads[5] = tile.downLeft.IsRoad;
			neighboursRoads[6] = tile.left.IsRoad;
			neighboursRoads[7] = tile.upLeft.IsRoad;
			break;
		case 1:
			neighboursRoads[0] = tile.right.IsRoad;
			neighboursRoads[1] = tile.downRight.IsRoad;
			neighboursRoads[2] = tile.down.IsRoad;
			neighboursRoads[3] = tile.downLeft.IsRoad;
			neighboursRoads[4] = tile.left.IsRoad;
			neighboursRoads[5] = tile.upLeft.IsRoad;
			neighboursRoads[6] = tile.up.IsRoad;
			neighboursRoads[7] = tile.upRight.IsRoad;
			break;
		case 2:
			neighboursRoads[0] = tile.down.IsRoad;
			neighboursRoads[1] = tile.downLeft.IsRoad;
			neighboursRoads[2] = tile.left.IsRoad;
			neighboursRoads[3] = tile.upLeft.IsRoad;
			neighboursRoads[4] = tile.up.IsRoad;
			neighboursRoads[5] = tile.upRight.IsRoad;
			neighboursRoads[6] = tile.right.IsRoad;
			neighboursRoads[7] = tile.downRight.IsRoad;
			break;
		case 3:
			neighboursRoads[0] = tile.left.IsRoad;
			neighboursRoads[1] = tile.upLeft.IsRoad;
			neighboursRoads[2] = tile.up.IsRoad;
			neighboursRoads[3] = tile.upRight.IsRoad;
			neighboursRoads[4] = tile.right.IsRoad;
			neighboursRoads[5] = tile.downRight.IsRoad;
			neighboursRoads[6] = tile.down.IsRoad;
			neighboursRoads[7] = tile.downLeft.IsRoad;
			break;
		}
	}
	
	/// <summary>
	/// Encodes the ring of eight road flags as a string: prefix P if slot 0 is a road, or S if slot
	/// 0 is not but slot 1 is, then for each further road the distance in slots from the previous
	/// road. Example: roads in slots 0, 2 and 6 give P, then 2, then 4, i.e. P24. The length
	/// therefore equals the number of road neighbours. If neither slot 0 nor slot 1 is a road no
	/// prefix is set, which the caller avoids.
	/// </summary>
	private string GetRoadsID(bool[] nr) {
		string id = string.Empty;
		int k = 0;
		
		for (int i = 0; i < nr.Length; i++) {
			k ++;
			
			if (nr[i] && i == 0) {
				id = "P";
				k = 0;
			} else if (nr[i] && i == 1 && ! nr[0]) {
				id = "S";
				k = 0;
			} else if (nr[i]) {
				id += k +"";
				k = 0;
			}
		}
		
		return id;
	}
	
	/// <summary>
	/// Switches on ID length, i.e. the count of road neighbours, then matches the ID against the
	/// listed patterns for that count. A matching pattern returns its texture index; a length from
	/// 1 to 7 with no matching pattern reaches return 0; length 8 always returns 69 and any other
	/// length 64.
	/// </summary>
	private int GetRoadTextureNumber(string id) {
		switch(id.Length) {
		case 1:
			if (id == "P") {
				return 65;
			} else if (id == "S") {
				return 66;
			}
			break;
		case 2:
			if (id == "P1" || id == "S7") {
				return 1;
			} else if (id == "P2" || id == "P6") {
				return 2;
			} else if (id == "P3" || id == "S5") {
				return 3;
			} else if (id == "P4") {
				return 4;
			} else if (id == "P5" || id == "S6") {
				return 5;
			} else if (id == "P7" || id == "S1") {
				return 6;
			} else if (id == "S2" || id == "S6") {
				return 7;
			} else if (id == "S4") {
				return 8;
			}
			break;
		case 3:
			if (id == "P11" || id == "S16" || id == "P61") {
				return 9;
			} else if (id == "P12" || id == "S25" || id == "S51") {
				return 10;
			} else if (id == "P13" || id == "S34" || id == "P41") {
				return 11;
			} else if (id == "P14" || id == "S43" || id == "S31") {
				return 12;
			} else if (id == "P15" || id == "S52" || id == "P21") {
				return 13;
			} else if (id == "P16" || id == "S61" || id == "S11") {
				return 14;
			} else if (id == "P22" || id == "P24" || id == "P42") {
				return 15;
			} else if (id == "P23" || id == "P33" || id == "S32") {
				return 16;
			} else if (id == "P25" || id == "P51" || id == "S12") {
				return 17;
			} else if (id == "P31" || id == "S14" || id == "P43") {
				return 18;
			} else if (id == "P32" || id == "S23" || id == "S33") {
				return 19;
			} else if (id == "P34" || id == "S41" || id == "S13") {
				return 20;
			} else if (id == "P52" || id == "S21" || id == "S15") {
				return 21;
			} else if (id == "S22" || id == "S24" || id == "S42") {
				return 22;
			}
			break;
		case 4:
			if (id == "P111" || id == "S115" || id == "P151" || id == "S511") {
				return 23;
			} else if (id == "P112" || id == "S124" || id == "P241" || id == "P411") {
				return 24;
			} else if (id == "P113" || id == "S133" || id == "P331" || id == "S311") {
				return 25;
			} else if (id == "P114" || id == "S142" || id == "P421" || id == "P211") {
				return 26;
			} else if (id == "P115" || id == "S151" || id == "P511" || id == "S111") {
				return 27;
			} else if (id == "P121" || id == "S214" || id == "S141" || id == "P412") {
				return 28;
			} else if (id == "P122" || id == "S223" || id == "S231" || id == "S312") {
				return 29;
			} else if (id == "P123" || id == "S232" || id == "S321" || id == "P213") {
				return 30;
			} else if (id == "P124" || id == "S241" || id == "S411" || id == "S112") {
				return 31;
			} else if (id == "P131" || id == "S313") {
				return 32;
			} else if (id == "P132" || id == "S322" || id == "P221" || id == "P213") {
				return 33;
			} else if (id == "P133" || id == "S331" || id == "P311" || id == "S113") {
				return 34;
			} else if (id == "P141" || id == "S412" || id == "S121" || id == "P214") {
				return 35;
			} else if (id == "P142" || id == "S421" || id == "S211" || id == "S114") {
				return 36;
			} else if (id == "P222") {
				return 37;
			} else if (id == "P223" || id == "P231" || id == "P312" || id == "S122") {
				return 38;
			} else if (id == "P232" || id == "P321" || id == "S212" || id == "S123") {
				return 39;
			} else if (id == "P313" || id == "S131" || id == "P313" || id == "S131") {
				return 40;
			} else if (id == "P322" || id == "S221" || id == "S213" || id == "S132") {
				return 41;
			} else if (id == "S222") {
				return 42;
			}
			break;
		case 5:
			if (id == "P1111" || id == "S1114" || id == "P1141" || id == "S1411" || id == "P4111") {
				return 43;
			} else if (id == "P1112" || id == "S1123" || id == "P1231" || id == "S2311" || id == "S3111") {
				return 44;
			} else if (id == "P1113" || id == "S1132" || id == "P1321" || id == "S3211" || id == "P2111") {
				return 45;
			} else if (id == "P1114" || id == "S1141" || id == "P1411" || id == "S4111" || id == "S1111") {
				return 46;
			} else if (id == "P1121" || id == "S1213" || id == "P2131" || id == "P1311" || id == "S3112") {
				return 47;
			} else if (id == "P1122" || id == "S1222" || id == "P2221" || id == "P2211" || id == "P2112") {
				return 48;
			} else if (id == "P1123" || id == "S1231" || id == "P2311" || id == "P3111" || id == "S1112") {
				return 49;
			} else if (id == "P1131" || id == "S1312" || id == "P3121" || id == "S1211" || id == "P2113") {
				return 50;
			} else if (id == "P1211" || id == "S2113" || id == "S1131" || id == "P1312" || id == "S3121") {
				return 51;
			} else if (id == "P1212" || id == "S2122" || id == "S1221" || id == "P2212" || id == "P2121") {
				return 52;
			} else if (id == "P1213" || id == "S2131" || id == "S1311" || id == "P3112" || id == "S1121") {
				return 53;
			} else if (id == "P1221" || id == "S2212" || id == "S2121" || id == "S1212" || id == "P2122") {
				return 54;
			} else if (id == "P1222" || id == "S2221" || id == "S2211" || id == "S2112" || id == "S1122") {
				return 55;
			}
			break;
		case 6:
			if (id == "P11111" || id == "S11113" || id == "P11131" || id == "S11311" || id == "P13111" || id == "S31111") {
				return 56;
			} else if (id == "P11112" || id == "S11122" || id == "P11221" || id == "S12211" || id == "P22111" || id == "P21111") {
				return 57;
			} else if (id == "P11113" || id == "S11131" || id == "P11311" || id == "S13111" || id == "P31111" || id == "S11111") {
				return 58;
			} else if (id == "P11121" || id == "S11121" || id == "P12121" || id == "S21211" || id == "S12111" || id == "P21112") {
				return 59;
			} else if (id == "P11122" || id == "S11221" || id == "P12211" || id == "S22111" || id == "S21111" || id == "S11112") {
				return 60;
			} else if (id == "P11211" || id == "S12112" || id == "P21121" || id == "S12112" || id == "P21121" || id == "P11211") {
				return 61;
			} else if (id == "P11212" || id == "S12121" || id == "P21211" || id == "P12111" || id == "S21112" || id == "S11121") {
				return 62;
			} else if (id == "P12112" || id == "S21121" || id == "S11211" || id == "P12112" || id == "S21121" || id == "S11211") {
				return 63;
			}
			break;
		case 7:
			if (id == "P111111") {
				return 67;
			} else if (id == "P111112") {
				return 68;
			}
			break;
		case 8:
			return 69;
		default:
			return 64;
		}
		
		return 0;
	}

	/// <summary>
	/// Black when the current player has not explored the tile unless ignoreExplored is set;
	/// otherwise the plane's minimapColors entry at the tile type's integer value, or black if the
	/// array is shorter than that.
	/// </summary>
	public Color GetTileColor(WorldTileData tile, bool ignoreExplored) {
		if (!tile.IsExploredByCurrentPlayer && !ignoreExplored)
			return Color.black;
		
		if (tile.plane.graphicsInfo.minimapColors.Length > (int)tile.Type) {
			return tile.plane.graphicsInfo.minimapColors[(int)tile.Type];
		} else {
			return Color.black;
		}
	}

	/// <summary>
	/// Redraws one tile's block on the plane's terrain minimap and on the lord's exploration
	/// overlay. Block offset and size are computed the same way in every minimap method so blocks
	/// line up: with a 512 by 256 texture, a 64 by 32 plane has aspect 2, offsets 0 and 8-pixel
	/// blocks filling the texture, while a 32 by 32 plane gets X offset 128, Y offset 0 and 8-pixel
	/// blocks (256 / 32) centred horizontally.
	/// </summary>
	public void RefreshMiniMap(WorldTileData tile, WorldSorcererLord lord, bool exploredOnly, bool refresh = true) {
		WorldPlaneData plane = tile.plane;
		float aspectRatio = (float)plane.width / (float)plane.height;
		
		int targetOffsetX = Mathf.Clamp (Mathf.RoundToInt(mmtwf / 2f) - Mathf.RoundToInt(mmtwf / 2f * aspectRatio / 2f), 0, mmtw / 2);
		int targetOffsetY = Mathf.Clamp (mmth - Mathf.RoundToInt(mmthf / aspectRatio * 2f), 0, mmth / 2 );
		int targetSize = targetOffsetX == 0 ? mmtw / plane.width : mmth / plane.height;

		int x = tile.x;
		int y = tile.y;

		// Edge pixels of the block average the tile's colour half and half with the neighbour
		// across that edge, using diagonal neighbours at the corners; interior pixels keep the
		// tile's own colour. exploredOnly skips this and updates only the overlay.
		Color[] cargb = new Color[targetSize * targetSize];
		Color[] ce = new Color[targetSize * targetSize];
		bool contained = tile.IsExploredBy(lord);
		for (int cY = 0; cY < targetSize; cY++) {
			for (int cX = 0; cX < targetSize; cX++) {
				if (!exploredOnly) {
					Color c1 = GetTileColor (tile, true);
					if (cX == 0) {
						c1 /= 2f;
						if (cY == 0) {
							c1 += GetTileColor (tile.downLeft, true) / 2f;
						} else if (cY == targetSize - 1) {
							c1 += GetTileColor (tile.upLeft, true) / 2f;
						} else {
							c1 += GetTileColor (tile.left, true) / 2f;
						}
					} else if (cX == targetSize - 1) {
						c1 /= 2f;
						if (cY == 0) {
							c1 += GetTileColor (tile.downRight, true) / 2f;
						} else if (cY == targetSize - 1) {
							c1 += GetTileColor (tile.upRight, true) / 2f;
						} else {
							c1 += GetTileColor (tile.right, true) / 2f;
						}
					} else {
						if (cY == 0) {
							c1 /= 2f;
							c1 += GetTileColor (tile.down, true) / 2f;
						} else if (cY == targetSize - 1) {
							c1 /= 2f;
							c1 += GetTileColor (tile.up, true) / 2f;
						}
					}

					cargb [cY * targetSize + cX] = c1;
				}
				// Overlay pixels are transparent where the lord has explored the tile and black
				// where not.
				Color c = contained ? new Color (0f, 0f, 0f, 0f) : Color.black;
				ce[cY * targetSize + cX] = c;
			}
		}

		if (!exploredOnly) {
			tile.plane.miniMap [0].SetPixels (targetOffsetX + x * targetSize, targetOffsetY + y * targetSize, targetSize, targetSize, cargb);
			if (refresh) { tile.plane.miniMap [0].Apply (); }
		}
		// The overlay is indexed by plane.id, while InitMiniMapExploredTextures fills slots in
		// WorldUniverse.planes order; both address the same texture when each plane's id equals
		// its list position. With refresh false the caller must call Apply later.
		lord.exploredMiniMap [plane.id].SetPixels (targetOffsetX + x * targetSize, targetOffsetY + y * targetSize, targetSize, targetSize, ce);
		if (refresh) { lord.exploredMiniMap [plane.id].Apply (); }
	}

	/// <summary>
	/// Gives every player-controlled sorcerer one overlay texture per plane. With checkValues each
	/// tile block is transparent if that sorcerer explored the tile and black otherwise; without it
	/// every block is black.
	/// </summary>
	public void InitMiniMapExploredTextures(bool checkValues) {
		foreach (WorldSorcererLord wsl in WorldTurnManager.Sorcerers) {
			if (!wsl.isControledByPlayer)
				continue;

			wsl.exploredMiniMap = new Texture2D[WorldUniverse.planes.Count];

			int i = 0;
			foreach (WorldPlaneData plane in WorldUniverse.planes) {
				wsl.exploredMiniMap [i] = new Texture2D (mmtw, mmth);
				float aspectRatio = (float)plane.width / (float)plane.height;
				
				int targetOffsetX = Mathf.Clamp (Mathf.RoundToInt (mmtwf / 2f) - Mathf.RoundToInt (mmtwf / 2f * aspectRatio / 2f), 0, mmtw / 2);
				int targetOffsetY = Mathf.Clamp (mmth - Mathf.RoundToInt (mmthf / aspectRatio * 2f), 0, mmth / 2);
				int targetSize = targetOffsetX == 0 ? mmtw / plane.width : mmth / plane.height;

				Color[] cols = new Color[targetSize * targetSize];

				for (int x = 0; x < plane.width; x++) {
					for (int y = 0; y < plane.height; y++) {
						for (int cX = 0; cX < targetSize; cX++) {
							for (int cY = 0; cY < targetSize; cY++) {
								Color c = checkValues ? plane.tiles[x, y].IsExploredBy (wsl) ? new Color (0f, 0f, 0f, 0f) : Color.black : Color.black;
								cols [cY * targetSize + cX] = c;
							}
						}
						// Stamps one targetSize block per tile at the same offset and block size
						// that RefreshMiniMap uses.
						wsl.exploredMiniMap [i].SetPixels (x * targetSize + targetOffsetX, y * targetSize + targetOffsetY, targetSize, targetSize, cols);
					}
				}
				
				wsl.exploredMiniMap [i].Apply ();

				i ++;
			}
		}
	}

	/// <summary>
	/// Builds the terrain minimap in slot 0 and the city icon layer in slot 2; slot 1 is left null
	/// here. The terrain pass uses the same block geometry and edge blending as RefreshMiniMap but
	/// ignores exploration. The city layer is citiesOffset larger on each axis, cleared to
	/// transparent, then stamped with one tinted icon per city.
	/// </summary>
	public void InitMiniMapTextures(WorldPlaneData plane) {
		plane.miniMap = new Texture2D[3];
		plane.miniMap[0] = new Texture2D(mmtw, mmth);

		plane.miniMap[2] = new Texture2D(mmtw + citiesOffset, mmth + citiesOffset);

		float aspectRatio = (float)plane.width / (float)plane.height;
		
		int targetOffsetX = Mathf.Clamp (Mathf.RoundToInt (mmtwf / 2f) - Mathf.RoundToInt (mmtwf / 2f * aspectRatio / 2f), 0, mmtw / 2);
		int targetOffsetY = Mathf.Clamp (mmth - Mathf.RoundToInt (mmthf / aspectRatio * 2f), 0, mmth / 2);

		int targetSize = targetOffsetX == 0 ? mmtw / plane.width : mmth / plane.height;
		Color[] cols = new Color[targetSize * targetSize];
		
		for (int x = 0; x < plane.width; x++) {
			for (int y = 0; y < plane.height; y++) {
				for (int cX = 0; cX < targetSize; cX++) {
					for (int cY = 0; cY < targetSize; cY++) {
						WorldTileData tile = plane.tiles[x, y];
						Color c = GetTileColor (tile, true);
						if (cX == 0) {
							c /= 2f;
							if (cY == 0) {
								c += GetTileColor (tile.downLeft, true) / 2f;
							} else if (cY == targetSize - 1) {
								c += GetTileColor (tile.upLeft, true) / 2f;
							} else {
								c += GetTileColor (tile.left, true) / 2f;
							}
						} else if (cX == targetSize - 1) {
							c /= 2f;
							if (cY == 0) {
								c += GetTileColor (tile.downRight, true) / 2f;
							} else if (cY == targetSize - 1) {
								c += GetTileColor (tile.upRight, true) / 2f;
							} else {
								c += GetTileColor (tile.right, true) / 2f;
							}
						} else {
							if (cY == 0) {
								c /= 2f;
								c += GetTileColor (tile.down, true) / 2f;
							} else if (cY == targetSize - 1) {
								c /= 2f;
								c += GetTileColor (tile.up, true) / 2f;
							}
						}
						
						cols [cY * targetSize + cX] = c;
					}
				}
				plane.miniMap[0].SetPixels (x * targetSize + targetOffsetX, y * targetSize + targetOffsetY, targetSize, targetSize, cols);
			}
		}
		
		for (int cX = 0; cX < targetSize; cX++) {
			for (int cY = 0; cY < targetSize; cY++) {
				cols [cY * targetSize + cX] = new Color (0f, 0f, 0f, 0f);
			}
		}
		// Clears the city layer by stamping a transparent targetSize block at every multiple of
		// targetSize on both axes.
		for (int x = 0; x < mmtw + citiesOffset; x++) {
			for (int y = 0; y < mmth + citiesOffset; y++) {
				if (x % targetSize == 0 && y % targetSize == 0) {
					plane.miniMap[2].SetPixels (x, y, targetSize, targetSize, cols);
				}
			}
		}
		foreach (WFCity c in plane.cities) {

			Texture2D tex1 = null;
			if (c.IsCity)
				tex1 = cityMiniMapIcon;
			
			cols = tex1.GetPixels ();
			
			// Centres the icon on the corner of the tile's block: with targetSize 8, tile x 10 and
			// a 16-pixel icon, xOffset is 80 - 8 = 72, and with no map offset and citiesOffset 100
			// the icon is drawn from x 122.
			int xOffset = c.tile.x * targetSize - (tex1.width / 2);
			int yOffset = c.tile.y * targetSize - (tex1.height / 2);

			for (int i = 0; i < cols.Length; i++) {
				// Multiplying by the capturer's faction colour tints each channel of the icon,
				// alpha included.
				cols [i] = cols [i] * c.CapturedBy.factionColor;
			}

			plane.miniMap[2].SetPixels ( (citiesOffset / 2) + targetOffsetX + xOffset, (citiesOffset / 2) + targetOffsetY + yOffset, tex1.width, tex1.height, cols);
		}
		
		// A single Apply after all writes uploads each texture once.
		plane.miniMap[0].Apply();
		plane.miniMap[2].Apply();

	}

	/// <summary>
	/// Redraws only the city icon layer, as in the second half of InitMiniMapTextures, for use
	/// after cities change owner; miniMap[2] must already exist.
	/// </summary>
	public void RefreshMiniMapCitiesTexture(WorldPlaneData plane) {
		float aspectRatio = (float)plane.width / (float)plane.height;
		
		int targetOffsetX = Mathf.Clamp (Mathf.RoundToInt (mmtwf / 2f) - Mathf.RoundToInt (mmtwf / 2f * aspectRatio / 2f), 0, mmtw / 2);
		int targetOffsetY = Mathf.Clamp (mmth - Mathf.RoundToInt (mmthf / aspectRatio * 2f), 0, mmth / 2);
		int targetSize = targetOffsetX == 0 ? mmtw / plane.width : mmth / plane.height;

		Color[] cols = new Color[targetSize * targetSize];
		
		for (int cX = 0; cX < targetSize; cX++) {
			for (int cY = 0; cY < targetSize; cY++) {
				cols [cY * targetSize + cX] = new Color (0f, 0f, 0f, 0f);
			}
		}
		for (int x = 0; x < mmtw + citiesOffset; x++) {
			for (int y = 0; y < mmth + citiesOffset; y++) {
				if (x % targetSize == 0 && y % targetSize == 0) {
					plane.miniMap[2].SetPixels (x, y, targetSize, targetSize, cols);
				}
			}
		}
		foreach (WFCity c in plane.cities) {
			
			Texture2D tex1 = null;
			if (c.IsCity)
				tex1 = cityMiniMapIcon;
			
			cols = tex1.GetPixels ();
			for (int i = 0; i < cols.Length; i++) {
				cols [i] = cols [i] * c.CapturedBy.factionColor;
			}
			
			int xOffset = c.tile.x * targetSize - (tex1.width / 2);
			int yOffset = c.tile.y * targetSize - (tex1.height / 2);
			
			plane.miniMap[2].SetPixels ( (citiesOffset / 2) + targetOffsetX + xOffset, (citiesOffset / 2) + targetOffsetY + yOffset, tex1.width, tex1.height, cols);
		}
		
		plane.miniMap[2].Apply();
	}

	/// <summary>
	/// Enumerable.First throws when no template has that name, so the check that follows only
	/// guards against a template that has been destroyed.
	/// </summary>
	public void SetDetail(string name, WorldTileData t) {
		
		WorldDetail detail = details.First (df => df.name == name);
		if (detail) {
			SetDetail (detail, t, true, true);
		}
	}
	
	/// <summary>
	/// Indices outside details are ignored.
	/// </summary>
	public void SetDetail(int i, WorldTileData t) {
		if (i < 0 || i >= details.Length)
			return;
		
		SetDetail (details[i], t, true, true);
	}
	
	/// <summary>
	/// Instances carry their template's name because SetDetail copies it, so this removes and
	/// destroys every instance of that template on the tile. Matches are copied to a list first so
	/// t.details can be changed while walking them.
	/// </summary>
	public void RemoveDetail(string name, WorldTileData t) {
		List<WorldDetail> detailList = t.details.Where (d => d.name == name).ToList();
		if (detailList.Count > 0) {
			for (int i = 0; i < detailList.Count; i ++) {
				t.details.Remove (detailList[i]);
				Destroy (detailList[i].gameObject);
			}
		}
	}
	
	/// <summary>
	/// Same as the name overload, using the name of the template at index i; an out-of-range index
	/// does nothing.
	/// </summary>
	public void RemoveDetail(int i, WorldTileData t) {
		WorldDetail template = null;
		if (i >= 0 && i < details.Length) {
			template = details[i];
		}
		
		if (template) {
			List<WorldDetail> detailList = t.details.Where (d => d.name == template.name).ToList();
			if (detailList.Count > 0) {
				for (int ii = 0; ii < detailList.Count; ii ++) {
					t.details.Remove (detailList[ii]);
					Destroy (detailList[ii].gameObject);
				}
			}
		}
	}
	
	/// <summary>
	/// Destroys d only if it belongs to this tile's list.
	/// </summary>
	public void RemoveDetail(WorldDetail d, WorldTileData t) {
		if (t.details.Contains (d)) {
			t.details.Remove (d);
			Destroy (d.gameObject);
		}
	}
	
	/// <summary>
	/// Instantiates template d on tile t under the patch's Details parent and returns the
	/// instance's WorldDetail. Both flatten modes set the tile's four corner heights to corner 0;
	/// makeFlatGround1 then rebuilds vertices of the tile and its 8 neighbours, which share its
	/// edges, while makeFlatGround8 also flattens the 8 neighbours to that height and rebuilds the
	/// Neighbours24 tiles so the ring beyond them meets the new edges.
	/// </summary>
	public WorldDetail SetDetail(WorldDetail d, WorldTileData t, bool addToTileList, bool refreshTile) {
		if (d.makeFlatGround1) {
			t.groundHeight[1] = t.groundHeight[0];
			t.groundHeight[2] = t.groundHeight[0];
			t.groundHeight[3] = t.groundHeight[0];
			t.plane.SetTileGroundVerticesHeight (t);
			foreach (WorldTileData tt in t.Neighbours8) {
				t.plane.SetTileGroundVerticesHeight (tt);
			}
		} else if (d.makeFlatGround8) {
			t.groundHeight[1] = t.groundHeight[0];
			t.groundHeight[2] = t.groundHeight[0];
			t.groundHeight[3] = t.groundHeight[0];
			foreach (WorldTileData tt in t.Neighbours8) {
				tt.groundHeight[0] = t.groundHeight[0];
				tt.groundHeight[1] = t.groundHeight[0];
				tt.groundHeight[2] = t.groundHeight[0];
				tt.groundHeight[3] = t.groundHeight[0];
			}
			t.plane.SetTileGroundVerticesHeight (t);

			foreach (WorldTileData tt in t.Neighbours24) {
				t.plane.SetTileGroundVerticesHeight (tt);
			}
		}
		
		if (d.newSwampMaterial) {
			t.swampWaterMaterial = d.newSwampMaterial;
		}

		GameObject parentGO = t.GetTilePatch ().patchDetailsParent;
		
		GameObject detailGo = (GameObject)Instantiate (d.gameObject);
		detailGo.transform.parent = parentGO.transform;
		// The template's local position is the offset inside the tile; optional jitter moves it by
		// up to 0.5 in X and Z.
		Vector3 realPos = d.transform.localPosition;

		if (d.randomXZPos) {
			Vector2 insideCircle = Random.insideUnitCircle * 0.5f;
			realPos.x += insideCircle.x;
			realPos.z += insideCircle.y;
		}
		
		// testHeight samples the terrain under the point and keeps the template's Y as a lift
		// above it; placeOnSwampHeight instead uses the plane's swamp height plus its water
		// offset.
		if (d.testHeight) {
			realPos = new Vector3(realPos.x, t.GetHeight (realPos, d.forceSetCollidersForHeightTests) + realPos.y, realPos.z);
		} else if (d.placeOnSwampHeight) {
			realPos = new Vector3(realPos.x, t.plane.generatorInfo.swampHeight + t.plane.generatorInfo.swampWaterHeightOffset + realPos.y, realPos.z);
		}
		if (d.randomYRot) {
			// Random.Range with int arguments returns whole degrees from 0 to 359; the template's
			// X and Z rotation are kept.
			detailGo.transform.localRotation = Quaternion.Euler (d.transform.localRotation.eulerAngles.x, Random.Range (0, 360), d.transform.localRotation.eulerAngles.z);
		}
		// The final position is the tile's local coordinates plus the offset, relative to the
		// Details parent.
		detailGo.transform.localPosition = new Vector3 (t.LocalX, 0f, t.LocalY) + realPos;
		detailGo.name = d.name;
		
		WorldDetail detailScript = detailGo.GetComponent<WorldDetail>();
		if (addToTileList)
			t.details.Add (detailScript);

		// The instance copies the template's placement lists; they are cleared here and the tile
		// coordinates recorded instead.
		detailScript.nearTiles = null;
		detailScript.planes = null;
		detailScript.tiles = null;

		detailScript.x = t.x;
		detailScript.y = t.y;

		if (refreshTile && t.tileGO != null) {
			t.tileGO.Refresh (false);
		}
		
		return detailScript;
	}
	
	/// <summary>
	/// Turns the template references stored in each tile's details list into placed instances.
	/// Reseeding first makes jitter and random rotation repeat for the same plane.seed. Null
	/// entries are dropped; addToTileList is false because the list is rebuilt here from the
	/// returned instances, and no tile refresh is requested.
	/// </summary>
	void SetPlaneDetails(WorldPlaneData plane) {
		Random.seed = plane.seed;
		
		List<WorldDetail> tempDetails = new List<WorldDetail>();

		foreach (WorldTileData tile in plane.tiles) {
			tempDetails.Clear();
			for (int i = 0; i < tile.details.Count; i ++) {
				WorldDetail currentDetail = tile.details[i];
				if (currentDetail == null) {
					continue;
				}
				tempDetails.Add (SetDetail (currentDetail, tile, false, false));
			}
			tile.details.Clear ();
			tile.details.AddRange (tempDetails);
		}
	}

	/// <summary>
	/// With river generation off an empty, inactive parent is still created, so plane.riversParent
	/// is set either way. Otherwise the terrain mesh is prepared once, each river is built with the
	/// plane's river material and parented, one frame per river, and the terrain mesh is cleared
	/// after the last one. rc counts only rivers that produced an object, so their names stay
	/// consecutive.
	/// </summary>
	IEnumerator SetPlaneRivers(WorldPlaneData plane) {
		if (!plane.generatorInfo.generateRivers) {
			plane.riversParent = new GameObject ("WPlaneRivers " + plane.id.ToString ());
			plane.riversParent.SetActive (false);
			WorldGlobal.patchesToDeactivate.Add (plane.riversParent);
			yield break;
		}
		
		WorldGlobal.pathGenerator.PrepareTerrainMesh (plane);
		
		plane.riversParent = new GameObject ("WPlaneRivers " + plane.id.ToString ());
		WorldGlobal.patchesToDeactivate.Add (plane.riversParent);

		int rc = 0;
		foreach (WorldRiver r in plane.rivers) {
			r.riverGO = WorldGlobal.pathGenerator.CreateRiver ("WRiver " + rc.ToString (), r, plane.riverMaterial);
			if (r.riverGO != null) {
				r.riverGO.transform.parent = plane.riversParent.transform;
				rc ++;
			}

			yield return null;
		}

		// The finished parent is deactivated like the patch content parents, and
		// UpdateRiversPositions runs once all rivers exist.
		plane.riversParent.SetActive (false);
		plane.UpdateRiversPositions ();
		
		WorldGlobal.pathGenerator.ClearTerrainMesh ();
	}

	/// <summary>
	/// Places per-tile coast pieces from three bit masks: coastTypes[0] bits 0 to 3 are single-line
	/// pieces, coastTypes[1] bits 0 to 3 inside single corners and bits 4 to 7 inside double
	/// corners, coastTypes[2] bits 0 to 3 outside corners. Bit c gives a Y rotation of (c + 1) * 90
	/// degrees, e.g. a single-line mask 0b0101 places pieces at 90 and 270 degrees. iter numbers
	/// the pieces within the tile across all masks.
	/// </summary>
	private void SetPatchCoast(WorldPatchData patch) {
		Material coastMaterial = patch.tiles[0, 0].plane.graphicsInfo.coastMaterial;
		for (int x = 0; x < patchSizeX; x++) {
			for (int y = 0; y < patchSizeY; y++) {
				if (patch.tiles[x, y].IsCoast) {
					WorldTileData tile = patch.tiles[x, y];
					byte singleLine = tile.coastTypes[0];
					byte insideSingleCorner = tile.coastTypes[1];
					byte outsideSingleCorner = tile.coastTypes[2];
					
					int iter = 0;
					if (singleLine != 0) {
						byte bi = 1;
						for (int c = 0; c < 4; c ++) {
							if ((singleLine & bi) != 0) {
								tile.SetCoast (iter ++, coastSingleLineMeshes[0], coastMaterial, Quaternion.Euler (-90f, (c + 1) * 90f, 0f));
							}
							bi = (byte)(bi << 1);
						}
					}
					if (insideSingleCorner != 0) {
						byte bi = 1;
						for (int c = 0; c < 4; c ++) {
							if ((insideSingleCorner & bi) != 0) {
								tile.SetCoast (iter ++, coastInsideSingleCornerMeshes[0], coastMaterial, Quaternion.Euler (-90f, (c + 1) * 90f, 0f));
							}
							bi = (byte)(bi << 1);
						}
						// bi continues at 16 from the loop above, so this loop tests the inside
						// double-corner bits 4 to 7.
						for (int c = 0; c < 4; c ++) {
							if ((insideSingleCorner & bi) != 0) {
								tile.SetCoast (iter ++, coastInsideDoubleCornerMeshes[0], coastMaterial, Quaternion.Euler (-90f, (c + 1) * 90f, 0f));
							}
							bi = (byte)(bi << 1);
						}
					}
					if (outsideSingleCorner != 0) {
						byte bi = 1;
						for (int c = 0; c < 4; c ++) {
							if ((outsideSingleCorner & bi) != 0) {
								tile.SetCoast (iter ++, coastOutsideCornerMeshes[0], coastMaterial, Quaternion.Euler (-90f, (c + 1) * 90f, 0f));
							}
							bi = (byte)(bi << 1);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Assigns a mountain mesh to each mountain tile, chosen from the array for its mountainType
	/// and indexed by meshNumber. Corrupted tiles use the SHADOW creation info; info is reset to
	/// the plane's own info for every tile so one corrupted tile does not change the tiles after
	/// it.
	/// </summary>
	private void SetPatchMountains(WorldPatchData patch, PlaneCreationInfo info) {
		PlaneCreationInfo baseInfo = info;
		for (int x = 0; x < patchSizeX; x++) {
			for (int y = 0; y < patchSizeY; y++) {
				if (patch.tiles[x, y].Type == WorldTileType.MOUNTAIN) {
					WorldTileData tile = patch.tiles[x, y];

					info = baseInfo;
					if (tile.Corrupted) {
						info = WorldGlobal.mapGenerator.GetCreationInfo (PlaneType.SHADOW);
					}
					// meshNumber -1 leaves the tile without a mountain mesh; any other value must
					// be a valid index into the chosen array.
					if (tile.meshNumber != -1) {
						switch (tile.mountainType) {
						case MountainType.L:
							tile.SetMountainsHills (info.mountainL[tile.meshNumber]);
							break;
						case MountainType.T:
							tile.SetMountainsHills (info.mountainT[tile.meshNumber]);
							break;
						case MountainType.M3x1:
							tile.SetMountainsHills (info.mountain3x1[tile.meshNumber]);
							break;
						case MountainType.M1x3:
							tile.SetMountainsHills (info.mountain1x3[tile.meshNumber]);
							break;
						case MountainType.M2x2:
							tile.SetMountainsHills (info.mountain2x2[tile.meshNumber]);
							break;
						case MountainType.M2x1:
							tile.SetMountainsHills (info.mountain2x1[tile.meshNumber]);
							break;
						case MountainType.M1x2:
							tile.SetMountainsHills (info.mountain1x2[tile.meshNumber]);
							break;
						case MountainType.M1x1:
							tile.SetMountainsHills (info.mountain1x1[tile.meshNumber]);
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds one combined ground mesh from a patch's land tiles, or returns the cached one while
	/// refreshRequiredGround is clear. Each land tile adds a copy of plainMesh, which must have
	/// exactly 25 vertices because that count is hardcoded below. uv holds the ground atlas cell,
	/// colors hold the UVs of the two road layers, and uv2 holds the tile centre in
	/// plane-normalised coordinates for info texture lookups.
	/// </summary>
	public Mesh CreateGroundMesh(WorldPatchData patch) {
		if (patch.meshHolder != null && !patch.meshHolder.refreshRequiredGround && patch.meshHolder.cachedGroundMesh != null) {
			return patch.meshHolder.cachedGroundMesh;
		}

		List<CombineInstance> ci = new List<CombineInstance>();
		int vertexNumber = 0;

		// UVs are scaled to 0.92 of an atlas cell. Example with 8 per row and textureNumber 11:
		// column 3, row 1, so U runs from 0.375 + 0.006 = 0.381 to 0.381 + 0.115 = 0.496, inside
		// the cell from 0.375 to 0.5.
		float localMult = 0.92f / texturesInRow;
		float localAdd = 1f / texturesInRow;
		
		// The first road layer uses its own atlas of errR cells per row, so roadTextureNumber1 65
		// sits at column 2, row 7.
		int errR = 9;
		float localMult1 = 0.92f / errR;
		float localAdd1 = 1f / errR;

		Mesh groundInitor = new Mesh ();
		groundInitor.name = "Ground " + patch.startX + ", " + patch.startY;
	
		int mrc = 0;
		
		WorldTileType wtt;
		for (int x = 0; x < patchSizeX; x++) {
			for (int y = 0; y < patchSizeY; y++) {
				// 25 vertices per land tile, so 10 land tiles give 250.
				if (patch.tiles[x, y].IsLand) {
						mrc += 25;
				}
			}
		}
		
		Vector2[] uvs = new Vector2[mrc];
		Vector2[] uv2 = new Vector2[mrc];
		Vector3[] verts = new Vector3[mrc];
		Color[] colors = new Color[mrc];
		// Tiles are visited y then x here, and both the CombineInstance list and vertexNumber
		// advance in this one loop, so each tile's 25-vertex block lines up with its instance in
		// the combined mesh.
		for (int y = 0; y < patchSizeY; y++) {
			for (int x = 0; x < patchSizeX; x++) {
				WorldTileData tile = patch.tiles[x, y];
				wtt = tile.Type;

				if (tile.IsLand) {
						CombineInstance combine = new CombineInstance();
						combine.mesh = plainMesh;
						combine.transform = Matrix4x4.TRS(new Vector3(x, 0, y), Quaternion.Euler(-90, 180, 0), new Vector3(1, 1, 1));
						ci.Add (combine);
						
						int textureNumber = patch.tiles[x, y].textureNumber;
						
						int roadTextureNumber1 = patch.tiles[x, y].roadTextureNumber1;
						
						int roadTextureNumber2 = patch.tiles[x, y].roadTextureNumber2;

						float uoffset = textureNumber % texturesInRow;
						float voffset = textureNumber / texturesInRow;
						
						float uoffset1 = roadTextureNumber1 % errR;
						float voffset1 = roadTextureNumber1 / errR;
						
						float uoffset2 = roadTextureNumber2 % errR;
						float voffset2 = roadTextureNumber2 / errR;
						
						Color c = new Color (
							(float)(patch.tiles[x, y].x + 0.5f) / patch.tiles[0, 0].plane.width,
							(float)(patch.tiles[x, y].y + 0.5f) / patch.tiles[0, 0].plane.height,
							0f,
							0f
							);

						Vector3 pp = new Vector3(x, 0, y);
						Vector2[] tempUVs = combine.mesh.uv;
						Vector2[] tempUVs2 = combine.mesh.uv;
						Color[] tempColors = combine.mesh.colors;
						Vector3[] tempVerts = combine.mesh.vertices;
						for (int i = 0; i < tempUVs.Length; i++) {
							Vector2 tc1 = tempUVs[i];
							
							tc1 *= localMult1;
							tc1 += new Vector2 (uoffset1 * localAdd1 + myVector.x, 
							                    voffset1 * localAdd1 + myVector.y);
							// Each road layer is rotated about the centre of its atlas cell by its
							// rotation index, so one cell serves four orientations.
							tc1 = RotateUV (tile.roadTextureRotate1, tc1, new Vector2 (uoffset1 * localAdd1,
							                                                           voffset1 * localAdd1) + ((Vector2.one / (float)errR) / 2));
							
							Vector2 tc2 = tempUVs[i];
							tc2 *= localMult;
							tc2 += new Vector2 (uoffset2 * localAdd + myVector.x, 
							                    voffset2 * localAdd + myVector.y);
							tc2 = RotateUV (tile.roadTextureRotate2, tc2, new Vector2 (uoffset2 * localAdd,
							                                                           voffset2 * localAdd) + ((Vector2.one / (float)texturesInRow) / 2));
							
							// Layer 1 UV goes into red and green, layer 2 UV into blue and alpha.
							tempColors[i] = new Color (tc1.x, tc1.y, tc2.x, tc2.y);
							
							tempUVs[i] *= localMult;
							tempUVs[i] += new Vector2 (uoffset * localAdd + myVector.x, (voffset * localAdd + myVector.y));

							// Example: tile x 10 on a plane 64 wide gives 10.5 / 64 = 0.164, the
							// centre of its info texel.
							tempUVs2[i] = new Vector2 (c.r, c.g);
							
							// Vertices are rebuilt by hand rather than taken from CombineMeshes: X
							// is negated, the mesh's Y becomes Z, the tile's per-vertex ground
							// height becomes Y, and the tile's position in the patch is added.
							tempVerts[i] = new Vector3(-tempVerts[i].x, patch.tiles[x, y].groundTileVerticesHeight[i], tempVerts[i].y) + pp;
						}
						for (int i = 0; i < 25; i++) {
							uvs[vertexNumber + i] = tempUVs[i];
							uv2[vertexNumber + i] = tempUVs2[i];
							colors[vertexNumber + i] = tempColors[i];
							verts[vertexNumber + i] = tempVerts[i];	
						}
						vertexNumber += 25;
				}
			}
		}

		// CombineMeshes supplies the triangles and a vertex count of mrc, which the arrays
		// assigned next match element for element.
		groundInitor.CombineMeshes (ci.ToArray ());
		
		groundInitor.uv = uvs;
		groundInitor.uv2 = uv2;
		groundInitor.colors = colors;
		groundInitor.vertices = verts;
		
		groundInitor.RecalculateBounds ();
		// The mesh is cached on the patch and its flag cleared, so later calls return it until
		// RefreshTileRoad or another caller sets refreshRequiredGround again.
		patch.meshHolder.cachedGroundMesh = groundInitor;
		patch.meshHolder.refreshRequiredGround = false;

		return groundInitor;
	}

	/// <summary>
	/// Rotates inVector about middle by 90, 180 or 270 degrees counter-clockwise for dir 1, 2 or 3;
	/// any other dir returns it unchanged. Example: middle (0.5, 0.5), point (1, 0.5) and dir 1
	/// give about (0.5, 1).
	/// </summary>
	private Vector2 RotateUV(int dir, Vector2 inVector, Vector2 middle) {
		Vector2 returnV = new Vector2 ();
		float angle = 0f;
		
		switch (dir) {
		case 1:
			angle = 90f;
			break;
		case 2:
			angle = 180f;
			break;
		case 3:
			angle = 270f;
			break;
		default:
			return inVector;
		}
		
		angle *= Mathf.Deg2Rad;
		returnV.x = (inVector.x - middle.x) * Mathf.Cos (angle) - (inVector.y - middle.y) * Mathf.Sin (angle) + middle.x;
		returnV.y = (inVector.x - middle.x) * Mathf.Sin (angle) + (inVector.y - middle.y) * Mathf.Cos (angle) + middle.y;
		return returnV;
	}
	
	/// <summary>
	/// Builds a fresh, uncached fog mesh with one plainMesh copy per tile the current player has
	/// not explored, lifted to the tile's fog heights, with UVs pointing at the mask chosen from
	/// its explored neighbours. A fully explored patch yields a mesh with no instances.
	/// </summary>
	public Mesh CreateFOWMesh(WorldPatchData patch) {
		int validCount = 0;
		int vertexCnt = plainMesh.vertexCount;
		
		for (int y = 0; y < patchSizeY; y++) {
			for (int x = 0; x < patchSizeX; x++) {
				if (!patch.tiles[x, y].IsExploredByCurrentPlayer) {
					validCount ++;
				}
			}
		}
		
		CombineInstance[] ci = new CombineInstance[validCount];
		
		Vector3[] verts = new Vector3[validCount * vertexCnt];
		Vector2[] uvs = new Vector2[validCount * vertexCnt];
		Mesh m = new Mesh ();
		m.name = "FOW " + patch.startX + ", " + patch.startY;
		
		WorldTileData tile;
		CombineInstance c;
		int _ci = 0;
		
		for (int y = 0; y < patchSizeY; y++) {
			for (int x = 0; x < patchSizeX; x++) {
				tile = patch.tiles[x, y];
				if (!tile.IsExploredByCurrentPlayer) {
						c = new CombineInstance();
						
						c.mesh = plainMesh;
						
						c.transform = Matrix4x4.TRS (new Vector3(x, 0, y), Quaternion.Euler(-90, 180, 0), new Vector3(1, 1, 1));
						
						ci[_ci] = c;
						Vector3[] tempVerts = c.mesh.vertices;
						Vector2[] tempUVs = c.mesh.uv;
						Vector3 pp = new Vector3(x, 0, y);
						float[] fowHeight = tile.FowTileVerticesHeight;
						// SetFOWMasks overwrites the 25 UVs of the copy taken from plainMesh.
						SetFOWMasks (tile, tempUVs);
						for (int i = 0; i < c.mesh.vertexCount; i++) {
							uvs[_ci * vertexCnt + i] = tempUVs[i];
							verts[_ci * vertexCnt + i] = new Vector3(-tempVerts[i].x, fowHeight[i], tempVerts[i].y) + pp;
						}
						_ci ++;
				}
			}
		}
		
		m.CombineMeshes (ci);
		
		m.vertices = verts;
		m.uv = uvs;
		
		m.RecalculateBounds ();
		
		return m;
	}
	
	/// <summary>
	/// Chooses a fog mask cell from which of the eight neighbours are explored. With none, cell 0;
	/// otherwise one nested test over odd indices 1, 3, 5 and 7 picks from cells 15 to 29 and a
	/// second over even indices 0, 2, 4 and 6 picks from cells 1 to 14, each writing the same uv
	/// array. Example: only neighbour 1 explored reaches cell 15 and the even test writes nothing.
	/// </summary>
	private void SetFOWMasks(WorldTileData t, Vector2[] uv2) {
		bool[] explored = new bool[8];
		WorldTileData[] neighbours = t.Neighbours8;

		bool aa = false;
		for (int i = 0; i < 8; i ++) {
			explored[i] = neighbours[i].IsExploredByCurrentPlayer;
			if (explored[i]) {
				aa = true;
			}
		}

		if (aa) {
			if (explored[1] && explored[3] && explored[7] && explored[5]) {
				SetFOWMask (29, uv2, 8f);
			} else if (explored[1] && explored[3] && explored[5]) {
				SetFOWMask (25, uv2, 8f);
			} else if (explored[3] && explored[5] && explored[7]) {
				SetFOWMask (26, uv2, 8f);
			} else if (explored[1] && explored[5] && explored[7]) {
				SetFOWMask (27, uv2, 8f);
			} else if (explored[1]) {
				if (explored[3] && explored[7]) {
					SetFOWMask (28, uv2, 8f);
				} else {
					if (explored[5]) {
						SetFOWMask (19, uv2, 8f);
					} else {
						if (explored[7]) {
							SetFOWMask (24, uv2, 8f);
						} else {
							if (explored[3]) {
								SetFOWMask (21, uv2, 8f);
							} else {
								SetFOWMask (15, uv2, 8f);
							}
						}
					}
				}
			} else if (explored[3]) {
				if (explored[1] && explored[5]) {
					SetFOWMask (25, uv2, 8f);
				} else {
					if (explored[7]) {
						SetFOWMask (20, uv2, 8f);
					} else {
						if (explored[1]) {
							SetFOWMask (21, uv2, 8f);
						} else {
							if (explored[5]) {
								SetFOWMask (22, uv2, 8f);
							} else {
								SetFOWMask (16, uv2, 8f);
							}
						}
					}
				}
			} else if (explored[5]) {
				if (explored[3] && explored[7]) {
					SetFOWMask (26, uv2, 8f);
				} else {
					if (explored[1]) {
						SetFOWMask (19, uv2, 8f);
					} else {
						if (explored[3]) {
							SetFOWMask (21, uv2, 8f);
						} else {
							if (explored[7]) {
								SetFOWMask (23, uv2, 8f);
							} else {
								SetFOWMask (17, uv2, 8f);
							}
						}
					}
				}
			} else if (explored[7]) {
				if (explored[1] && explored[5]) {
					SetFOWMask (27, uv2, 8f);
				} else {
					if (explored[3]) {
						SetFOWMask (20, uv2, 8f);
					} else {
						if (explored[1]) {
							SetFOWMask (24, uv2, 8f);
						} else {
							if (explored[5]) {
								SetFOWMask (23, uv2, 8f);
							} else {
								SetFOWMask (18, uv2, 8f);
							}
						}
					}
				}
			}

			if (explored[2]) {
				if (explored[0] && explored[4]) {
					SetFOWMask (11, uv2, 8f);
				} else {
					if (explored[0]) {
						if (explored[6]) {
							SetFOWMask (14, uv2, 8f);
						} else {
							SetFOWMask (8, uv2, 8f);
						}
					} else {
						if (explored[4]) {
							if (explored[6]) {
								SetFOWMask (12, uv2, 8f);
							} else {
								SetFOWMask (5, uv2, 8f);
							}
						} else {
							if (explored[6]) {
								SetFOWMask (9, uv2, 8f);
							} else {
								SetFOWMask (1, uv2, 8f);
							}
						}
					}
				}
			} else if (explored[4]) {
				if (explored[2] && explored[6]) {
					SetFOWMask (12, uv2, 8f);
				} else {
					if (explored[2]) {
						if (explored[0]) {
							SetFOWMask (11, uv2, 8f);
						} else {
							SetFOWMask (5, uv2, 8f);
						}
					} else {
						if (explored[6]) {
							if (explored[0]) {
								SetFOWMask (13, uv2, 8f);
							} else {
								SetFOWMask (6, uv2, 8f);
							}
						} else {
							if (explored[0]) {
								SetFOWMask (10, uv2, 8f);
							} else {
								SetFOWMask (2, uv2, 8f);
							}
						}
					}
				}
			} else if (explored[6]) {
				if (explored[0] && explored[4]) {
					SetFOWMask (13, uv2, 8f);
				} else {
					if (explored[0]) {
						if (explored[2]) {
							SetFOWMask (14, uv2, 8f);
						} else {
							SetFOWMask (7, uv2, 8f);
						}
					} else {
						if (explored[4]) {
							if (explored[2]) {
								SetFOWMask (12, uv2, 8f);
							} else {
								SetFOWMask (6, uv2, 8f);
							}
						} else {
							if (explored[2]) {
								SetFOWMask (9, uv2, 8f);
							} else {
								SetFOWMask (3, uv2, 8f);
							}
						}
					}
				}
			} else if (explored[0]) {
				if (explored[2] && explored[6]) {
					SetFOWMask (14, uv2, 8f);
				} else {
					if (explored[2]) {
						if (explored[4]) {
							SetFOWMask (11, uv2, 8f);
						} else {
							SetFOWMask (8, uv2, 8f);
						}
					} else {
						if (explored[6]) {
							if (explored[4]) {
								SetFOWMask (13, uv2, 8f);
							} else {
								SetFOWMask (7, uv2, 8f);
							}
						} else {
							if (explored[4]) {
								SetFOWMask (10, uv2, 8f);
							} else {
								SetFOWMask (4, uv2, 8f);
							}
						}
					}
				}
			}
		} else {
			SetFOWMask (0, uv2, 8f);
		}
	}

	/// <summary>
	/// Writes a 5 by 5 grid of UVs spanning cell mn of an 8-per-row mask atlas, inset by 0.01 on
	/// each side; uv must hold at least 25 entries. Example mn 19: column 3, row 2, so U runs 0.385
	/// to 0.5 and V 0.26 to 0.375. The index j * 5 + 4 - i makes U decrease along each row of the
	/// mesh's vertex order.
	/// </summary>
	private void SetFOWMask(int mn, Vector2[] uv, float maskInRow) {
		float errEps = 0.01f;

		float u = ((mn % (int)maskInRow) / maskInRow + errEps);
		float uu = u + 1f / maskInRow - errEps;
		float v = (mn / (int)(maskInRow) / maskInRow + errEps);
		float vv = v + 1f / maskInRow - errEps;

		for (int i = 0; i < 5; i ++) {
			for (int j = 0; j < 5; j ++) {
				int k = j * 5 + 4 - i;
				
				uv[k] = new Vector2 (
					Mathf.Lerp (u, uu, i / 4f),
					Mathf.Lerp (v, vv, j / 4f));
			}
		}
	}
	
	/// <summary>
	/// Combines one tree mesh per forest tile, picked from plane.treesMeshGenISO by meshNumber,
	/// standing at the tile's groundHeight[0] with a fixed 225-degree Y rotation. Each axis of the
	/// plane's tree scale is jittered by up to 0.1 with Unity's Random, so the result depends on
	/// the generator's state; the mesh is not cached.
	/// </summary>
	public Mesh CreateTreesISOMesh(WorldPatchData patch) {
		PlaneCreationInfo info = patch.tiles[0, 0].plane.graphicsInfo;
		WorldPlaneData plane = patch.tiles[0, 0].plane;

		List<CombineInstance> listCi = new List<CombineInstance>();
		Mesh m = new Mesh ();
		m.name = "TreesISO " + patch.startX + ", " + patch.startY;
		for (int y = 0; y < patchSizeY; y++) {
			for (int x = 0; x < patchSizeX; x++) {
				WorldTileData tile = patch.tiles[x, y];
				
				WorldTileType wtt = tile.Type;
				if (wtt == WorldTileType.FOREST) {
					int meshNumber = tile.meshNumber;
					CombineInstance ci = new CombineInstance();
					ci.mesh = plane.treesMeshGenISO[meshNumber];
					
					Vector3 scale = info.treesScale;
					scale.x += Random.Range (-0.1f, 0.1f);
					scale.y += Random.Range (-0.1f, 0.1f);
					scale.z += Random.Range (-0.1f, 0.1f);

					ci.transform = Matrix4x4.TRS (new Vector3 (x, tile.groundHeight[0], y), Quaternion.Euler (0, 135 + 90, 0), scale);
					listCi.Add (ci);
				}
			}
		}

		m.CombineMeshes (listCi.ToArray ());
		listCi.Clear ();
		return m;
	}

	/// <summary>
	/// Combines coast pieces for a patch, or returns the cached mesh while refreshRequiredCoast is
	/// clear. The bit layout of coastTypes matches SetPatchCoast, but here the variant comes from
	/// tile.meshNumber when in range, and single-line and inside double-corner pieces use c * 90
	/// degrees while inside single-corner and outside pieces use (c + 1) * 90. A patch with no
	/// coast caches and returns null, so callers must handle null.
	/// </summary>
	public Mesh CreateCoastMesh(WorldPatchData patch) {
		if (patch.meshHolder != null && !patch.meshHolder.refreshRequiredCoast && patch.meshHolder.cachedCoastMesh != null) {
			return patch.meshHolder.cachedCoastMesh;
		}
		List<CombineInstance> ci = new List<CombineInstance>();
		Mesh m = new Mesh ();
		m.name = "Coast " + patch.startX + ", " + patch.startY;
		List<Vector2> mo = new List<Vector2> ();
		bool hasCoast = false;
		for (int y = 0; y < patchSizeY; y++) {
			for (int x = 0; x < patchSizeX; x++) {
				
				if (patch.tiles[x, y].IsCoast) {
					hasCoast = true;
					
					WorldTileData tile = patch.tiles[x, y];
					byte singleLine = tile.coastTypes[0];
					byte insideSingleCorner = tile.coastTypes[1];
					byte outsideSingleCorner = tile.coastTypes[2];
					
					List<Vector2> hey = new List<Vector2>();

					if (singleLine != 0) {
						int meshNumber1 = 0;
						if (tile.meshNumber < coastSingleLineMeshes.Length) {
							meshNumber1 = tile.meshNumber;
							
						} else {
							meshNumber1 = 0;
						}
						byte bi = 1;
						for (int c = 0; c < 4; c ++) {
							if ((singleLine & bi) != 0) {
								CombineInstance ci1 = new CombineInstance();
								ci1.mesh = coastSingleLineMeshes[meshNumber1];
								ci1.transform = Matrix4x4.TRS (new Vector3 (x, 0, y), Quaternion.Euler (-90f, (c) * 90, 0), new Vector3 (1f, 1f, 1f));
								// One uv2 entry is reserved per uv2 element of the piece's mesh
								// and overwritten later, so each coast mesh needs a uv2 array as
								// long as its vertex list or the final uv2 will not match the
								// combined vertex count.
								foreach (Vector2 rt in ci1.mesh.uv2) {
									hey.Add (rt);
								}
								ci.Add (ci1);
							}
							bi = (byte)(bi << 1);
						}
					}
					if (insideSingleCorner != 0) {
						int meshNumber1 = 0;
						if (tile.meshNumber < coastInsideSingleCornerMeshes.Length) {
							meshNumber1 = tile.meshNumber;
							
						} else {
							meshNumber1 = 0;
						}
						byte bi = 1;
						for (int c = 0; c < 4; c ++) {
							if ((insideSingleCorner & bi) != 0) {
								CombineInstance ci1 = new CombineInstance();
								ci1.mesh = coastInsideSingleCornerMeshes[meshNumber1];
								ci1.transform = Matrix4x4.TRS (new Vector3 (x, 0, y), Quaternion.Euler (-90f, (c + 1) * 90, 0), new Vector3 (1f, 1f, 1f));
								foreach (Vector2 rt in ci1.mesh.uv2) {
									hey.Add (rt);
								}
								ci.Add (ci1);
							}
							bi = (byte)(bi << 1);
						}
						// bi continues at 16 from the loop above, so this loop tests the inside
						// double-corner bits 4 to 7.
						for (int c = 0; c < 4; c ++) {
							if ((insideSingleCorner & bi) != 0) {
								int meshNumber2;
								if (tile.meshNumber < coastInsideDoubleCornerMeshes.Length) {
									meshNumber2 = tile.meshNumber;
									
								} else {
									meshNumber2 = 0;
								}
								CombineInstance ci1 = new CombineInstance();
								ci1.mesh = coastInsideDoubleCornerMeshes[meshNumber2];
								ci1.transform = Matrix4x4.TRS (new Vector3 (x, 0, y), Quaternion.Euler (-90f, (c) * 90, 0), new Vector3 (1f, 1f, 1f));
								foreach (Vector2 rt in ci1.mesh.uv2) {
									hey.Add (rt);
								}
								ci.Add (ci1);
							}
							bi = (byte)(bi << 1);
						}
					}
					if (outsideSingleCorner != 0) {
						int meshNumber1 = 0;
						if (tile.meshNumber < coastOutsideCornerMeshes.Length) {
							meshNumber1 = tile.meshNumber;
							
						} else {
							meshNumber1 = 0;
						}
						byte bi = 1;
						for (int c = 0; c < 4; c ++) {
							if ((outsideSingleCorner & bi) != 0) {
								CombineInstance ci1 = new CombineInstance();
								ci1.mesh = coastOutsideCornerMeshes[meshNumber1];
								ci1.transform = Matrix4x4.TRS (new Vector3 (x, 0, y), Quaternion.Euler (-90f, (c + 1) * 90, 0), new Vector3 (1f, 1f, 1f));
								foreach (Vector2 rt in ci1.mesh.uv2) {
									hey.Add (rt);
								}
								ci.Add (ci1);
							}
							bi = (byte)(bi << 1);
						}
					}

					for (int i = 0; i < hey.Count; i ++) {
						// Every vertex of the tile's pieces gets the tile centre in
						// plane-normalised coordinates, the same value the ground mesh stores in
						// uv2.
						hey[i] = new Vector2((tile.x + 0.5f) / tile.plane.width, (tile.y + 0.5f) / tile.plane.height);
					}

					mo.AddRange (hey);
				}
			}
		}

		if (!hasCoast) {
			patch.meshHolder.cachedCoastMesh = null;
			patch.meshHolder.refreshRequiredCoast = false;
			return null;
		}
		m.CombineMeshes (ci.ToArray ());
		m.RecalculateBounds ();
		m.uv2 = mo.ToArray ();
		patch.meshHolder.cachedCoastMesh = m;
		patch.meshHolder.refreshRequiredCoast = false;
		return m;
	}

	/// <summary>
	/// Builds a collider object from the tile and its 8 neighbours, each offset by its grid
	/// distance from the tile: flat tile types use plainMesh and mountains their hill mesh when
	/// set, while other types leave the instance without a mesh. The new GameObject sits at the
	/// origin, so the caller positions and owns it.
	/// </summary>
	public GameObject GetTileNeighboursCollider(WorldTileData tile) {
		Debug.Log ("called");
		Mesh m = new Mesh ();
		List<CombineInstance> ci = new List<CombineInstance>();
		
		List<WorldTileData> tt = new List<WorldTileData>(tile.Neighbours8);
		tt.Add (tile);
		foreach (WorldTileData tt1 in tt) {
			CombineInstance ci1 = new CombineInstance();
			switch (tt1.Type) {
			case WorldTileType.SEA:
			case WorldTileType.PLAIN:
			case WorldTileType.DESERT:
			case WorldTileType.SWAMP:
			case WorldTileType.FOREST:
			case WorldTileType.LAVA:
			case WorldTileType.AIR:
				ci1.mesh = plainMesh;
				break;
			case WorldTileType.MOUNTAIN:
				if (tt1.mountainHillMesh != null) {
					ci1.mesh = tt1.mountainHillMesh;
				}
				break;
			}
			ci1.transform = Matrix4x4.TRS (new Vector3 (tt1.x - tile.x, 0, tt1.y - tile.y), Quaternion.Euler (-90, 180, 0), Vector3.one);
			ci.Add (ci1);
		}
		GameObject go = new GameObject ();
		m.CombineMeshes (ci.ToArray ());
		go.AddComponent<MeshFilter>().sharedMesh = m;
		go.AddComponent<MeshCollider> ();

		return go;
	}

	/// <summary>
	/// Destroys every cached coast, ground and foam mesh on all planes and sets each holder's
	/// Refresh flag. References are not cleared, but Unity's == treats destroyed objects as null,
	/// so CreateGroundMesh and CreateCoastMesh find no usable cache and rebuild.
	/// </summary>
	public void CleanAllMeshes() {
		foreach (WorldPlaneData plane in WorldUniverse.planes) {
			foreach (WorldPatchData p in plane.patches) {
				if (p.meshHolder.cachedCoastMesh != null) {
					Destroy (p.meshHolder.cachedCoastMesh);
				}
				if (p.meshHolder.cachedGroundMesh != null) {
					Destroy (p.meshHolder.cachedGroundMesh);
				}
				if (p.meshHolder.cachedFoamMesh != null) {
					Destroy (p.meshHolder.cachedFoamMesh);
				}
				p.meshHolder.Refresh = true;
			}
		}
	}

	public void CleanCoastMeshes() {
	}

	public void CleanGroundMeshes() {
	}
}
