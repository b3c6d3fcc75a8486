/*
 * Holds the scene objects for one patch of the world map and reuses them for whichever
 * WorldPatchData is assigned. Awake finds the ground, coast, foam and tiles children and creates a
 * grid of WorldTile holders sized by WorldGlobal.mapCreator. CreateTrees fills arrays of tree
 * objects indexed by plane type, tile and tree slot. Assigning Data hands each tile holder its
 * data, calls MoveTrees to enable and place trees from those arrays, and moves the patch content
 * parent. The Set* methods fill child mesh filters with meshes the global map and shore creators
 * build from the current data.
 */
using System;
using UnityEngine;

public class WorldPatch : MonoBehaviour 
{
	// Prefabs.
	public GameObject tileGOTemplate;
	
	// Data.
	public WorldPatchData data;
	
	// GameObject references.
	public Renderer groundChildRE;
	public MeshFilter groundChildMF;
	
	public Renderer treesISOChildRE;
	public MeshFilter treesISOChildMF;	
	
	public Renderer treesTDChildRE;	
	public MeshFilter treesTDChildMF;		
	
	public Renderer coastChildRE;	
	public MeshFilter coastChildMF;
	
	public MeshFilter foamChildMF;		
	public Renderer foamChildRE;	
	
	public Renderer[] fowChildRE;
	public MeshFilter[] fowChildMF;
	
	public Renderer waterRE;
	
	private GameObject tilesChild;
	/// <summary>
	/// Tile holders indexed [x, y] in patch-local coordinates; created once in Awake, then given
	/// new data on each Data assignment.
	/// </summary>
	public WorldTile[,] tilesGO;

	/// <summary>
	/// Copied from WorldGlobal.mapCreator in Awake; every tile loop in this class runs over these
	/// bounds.
	/// </summary>
	private int patchSizeX;
	private int patchSizeY;	
	
	/// <summary>
	/// Indexed [plane type, local x, local y, tree slot] and filled only by CreateTrees, so
	/// CreateTrees must run before MoveTrees, SetTreesVisible or SetTreesSolid; slots for which no
	/// tree was created stay null.
	/// </summary>
	private GameObject[,,,] trees;
	/// <summary>
	/// Parallel to trees, holding each tree's Renderer so enabling or hiding a tree needs no
	/// GetComponent call.
	/// </summary>
	private Renderer[,,,] treesRenderers;
	
	public WorldPatchData Data
	{		
		get
		{
			return data;
		}
		set 
		{
			// An old data that is no longer visible loses its link to this holder and has its
			// content hidden; an old data that is still visible keeps its content active.
			if (data != null && !data.IsVisible) // Disable old patch holder if it was hidden.
			{
				data.patchGO = null;			
				data.patchContentParent.SetActive(false);
			}
			
			data = value;
			data.patchContentParent.SetActive(true);
			
			data.isHiding = false;
			// Setting IsVisible also marks every tile of the new data as shown.
			data.IsVisible = true;
			data.patchGO = this;
			
			float swampHeight = data.tiles[0, 0].plane.generatorInfo.swampHeight;
			float swampWaterHeightOffset = data.tiles[0, 0].plane.generatorInfo.swampWaterHeightOffset;
			
			for (int y = 0; y < patchSizeY; y++)
			{
				for (int x = 0; x < patchSizeX; x++)
				{
					// The new data's tiles array must cover at least patchSizeX by patchSizeY
					// entries, or this indexing throws.
					tilesGO[x, y].Data = data.tiles[x, y];
				}
			}					
			
			// Runs after the tile holders have their data, so trees are placed from the newly
			// assigned tiles.
			MoveTrees(data);
			
			// The content parent goes to the first tile's display position with y zeroed, e.g. a
			// first tile shown at (32, 1.5, 16) puts it at (32, 0, 16).
			Vector3 patchOffset = data.tiles[0, 0].DisplayPosition;
			patchOffset.y = 0;
			data.patchContentParent.transform.position = patchOffset;
		}
	}
	
	public void SetGround()
	{
		SetGround(WorldGlobal.mapCreator.CreateGroundMesh(data));
		if (groundChildMF.sharedMesh == null)
		{
			Debug.Log("ups");
		}
	}
	
	public void SetGround(Mesh groundMesh)
	{
		// Assigns the shared mesh, so the filter shows exactly the mesh passed in.
		groundChildMF.sharedMesh = groundMesh;
	}
	
	public void SetCoast()
	{
		SetCoast(WorldGlobal.mapCreator.CreateCoastMesh(data));
	}	
	
	public void SetCoast(Mesh coastMesh)
	{
		coastChildMF.sharedMesh = coastMesh;
	}
	
	public void SetTreesISO()
	{	
	}
	
	public void SetTreesISO(Mesh treesISOMesh)
	{
	}	
	
	public void SetFoam(Mesh foamMesh)
	{							
		foamChildMF.sharedMesh = foamMesh;
	}				
	
	public void SetFoam()
	{
		// Foam comes from the shore creator instead of the map creator.
		SetFoam(WorldGlobal.shoreCreator.GetShoreMesh(data));
	}			
	
	public void SetFOW()
	{
		SetFOW(WorldGlobal.mapCreator.CreateFOWMesh(data));
	}
	
	public void SetFOW(Mesh fowMesh)
	{		
		// The same mesh goes to each fog-of-war filter; fowChildMF is a public field not filled in
		// Awake, and with an empty array nothing is assigned.
		for (int y = 0; y < fowChildMF.Length; y++)
		{
			fowChildMF[y].sharedMesh = fowMesh;		
		}
	}
		
	void Awake ()
	{	
		// The children named ground, coast, foam and tiles must exist under this object, or
		// FindChild returns null and the following call throws.
		groundChildRE = transform.FindChild("ground").GetComponent<Renderer>();									
		groundChildMF = transform.FindChild("ground").GetComponent<MeshFilter>();
		
		coastChildRE = transform.FindChild("coast").GetComponent<Renderer>();									
		coastChildMF = transform.FindChild("coast").GetComponent<MeshFilter>();					
		
		foamChildMF = transform.FindChild("foam").GetComponent<MeshFilter>();			
		foamChildRE = transform.FindChild("foam").GetComponent<Renderer>();					
		
		
		// WorldGlobal.mapCreator must be set up before this component wakes, because its patch
		// size fixes the tile grid.
		patchSizeX = WorldGlobal.mapCreator.patchSizeX;
		patchSizeY = WorldGlobal.mapCreator.patchSizeY;		
		
		// Create tile holders:	
		tilesGO = new WorldTile[patchSizeX, patchSizeY];
		tilesChild = transform.FindChild("tiles").gameObject;
		for (int y = 0; y < patchSizeY; y++)
		{
			for (int x = 0; x < patchSizeX; x++)
			{
				// The tile is created at world position (x, 0, y) and then parented, which keeps
				// that world position. Tile [2, 3] therefore starts at (2, 0, 3).
				GameObject go = (GameObject)Instantiate(tileGOTemplate, new Vector3((float)x, 0.0f, (float)y), Quaternion.identity);
				go.name = "Tile [" + x + ", " + y + "]";
				go.transform.parent = tilesChild.transform;
				
				tilesGO[x, y] = go.GetComponent<WorldTile>();											
			}
		}
	}
	
	public void CreateTrees(PlaneCreationInfo[] infos)
	{		
		// A fixed seed gives every patch the same tree prefab choices, rotations and scales; the
		// earlier seed is restored at the end, so later Random users go on from where they were.
		int prevSeed = UnityEngine.Random.seed;
		UnityEngine.Random.seed = 123456;
		
		GameObject treeHolder = new GameObject("treeHolder");
		treeHolder.transform.parent = transform;
		
		// The slot dimension uses mapGenerator.treesPerTileGlobal, so each info.treesPerTile must
		// not exceed it, or the stores below go out of range.
		trees = new GameObject[Enum.GetValues(typeof(PlaneType)).Length, WorldGlobal.mapCreator.patchSizeX, WorldGlobal.mapCreator.patchSizeY, WorldGlobal.mapGenerator.treesPerTileGlobal];							
		treesRenderers = new Renderer[Enum.GetValues(typeof(PlaneType)).Length, WorldGlobal.mapCreator.patchSizeX, WorldGlobal.mapCreator.patchSizeY, WorldGlobal.mapGenerator.treesPerTileGlobal];			
		
		foreach (PlaneCreationInfo info in infos)
		{
			GameObject holder = new GameObject(info.planeType.ToString());
			holder.transform.parent = treeHolder.transform;
			
			// Entry 30 of info.infos decides whether this plane gets trees and supplies their
			// scale range.
			if (info.infos[30].generateTrees)
			{
				for (int e = 0; e < WorldGlobal.mapCreator.patchSizeX; e++)
				{
					for (int e2 = 0; e2 < WorldGlobal.mapCreator.patchSizeY; e2++)
					{
						for (int i = 0; i < info.treesPerTile; i++)
						{
							// The integer Range excludes its upper bound, so any prefab from 0 to
							// Length - 1 can be chosen.
							int index = UnityEngine.Random.Range(0, info.trees.Length);
							GameObject go = (GameObject)GameObject.Instantiate(info.trees[index]);
							go.name = "Tree " + i;
							go.transform.parent = holder.transform;									
							// Trees are parked 100 units up until MoveTrees gives them a tile
							// position.
							go.transform.position = Vector3.up * 100;
										
							
							// Keeps the prefab's x and z tilt and picks a whole-degree yaw from 0
							// to 359.
							go.transform.localRotation = Quaternion.Euler(info.trees[index].transform.localRotation.eulerAngles.x, UnityEngine.Random.Range(0, 360), info.trees[index].transform.localRotation.eulerAngles.z);
									
							// The float Range is inclusive, so a range of 0.8 to 1.2 scales the
							// prefab size by any factor within it.
							go.transform.localScale *= UnityEngine.Random.Range(info.infos[30].treesScaleMinMaxMultiX, info.infos[30].treesScaleMinMaxMultiY);
							
							// Save trees.				
							trees[(int)info.planeType, e, e2, i] = go;
							treesRenderers[(int)info.planeType, e, e2, i] = go.GetComponent<Renderer>();
						}			
					}
				}
			}
				
			// Only SHADOW and PARADISE holders stay active; the holders of other plane types stay
			// hidden until ChangeTrees activates them.
			if (!(info.planeType == PlaneType.SHADOW || info.planeType == PlaneType.PARADISE))
			{			
				holder.SetActive(false);
			}
		}
		
		UnityEngine.Random.seed = prevSeed;
	}
	
	
	public void ChangeTrees(PlaneType previous, PlaneType type)
	{					
		// SHADOW and PARADISE holders are never hidden here, matching CreateTrees, because
		// MoveTrees can show their trees on other planes.
		if (!(previous == PlaneType.SHADOW || previous == PlaneType.PARADISE))
		{			
			transform.FindChild("treeHolder").FindChild(previous.ToString()).gameObject.SetActive(false);
		}
		
		// Holders are found by the enum name, so CreateTrees must have made treeHolder and a child
		// for this type.
		transform.FindChild("treeHolder").FindChild(type.ToString()).gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Three tree sets are handled for each tile: the patch's own plane type t, read from the first
	/// tile, plus SHADOW (t2) and PARADISE (t3). On a plane other than SHADOW, a corrupted forest
	/// shows SHADOW trees instead of its own. On SHADOW, an uncorrupted forest shows PARADISE trees
	/// and a corrupted one shows its own. On a PARADISE plane t equals t3, so a corrupted forest
	/// hides its PARADISE trees and shows SHADOW ones. Shown trees sit at the tile position plus a
	/// stored offset, raised by groundHeight[0].
	/// </summary>
	public void MoveTrees(WorldPatchData data)
	{
		int t = (int)data.tiles[0, 0].plane.type;						
		PlaneCreationInfo info = data.tiles[0, 0].plane.graphicsInfo;						
		int treesPerTile = info.treesPerTile;
		// When the plane's generator has trees off, the count is zero and no slot of the own plane
		// type is touched; the SHADOW and PARADISE counts are not zeroed this way.
		treesPerTile = data.tiles[0, 0].plane.generatorInfo.generateTrees ? treesPerTile : 0;
		
		PlaneCreationInfo infoIso = WorldGlobal.mapGenerator.GetCreationInfo(PlaneType.SHADOW);
		int t2 = (int)PlaneType.SHADOW;							
		int treesPerTileIso = infoIso.treesPerTile;
		
		PlaneCreationInfo infoTd = WorldGlobal.mapGenerator.GetCreationInfo(PlaneType.PARADISE);
		int t3 = (int)PlaneType.PARADISE;							
		int treesPerTileTd = infoTd.treesPerTile;
		
		WorldTileData tile;
		foreach (WorldTileData tile2 in data.tiles)
		{
			tile = tile2;
			// Tree-disabled or unexplored tiles go to the final branch, which hides all three
			// sets.
			if (!tile.treesDisabled && tile.IsExploredByCurrentPlayer)
			{
				if (tile.Type == WorldTileType.FOREST)
				{
					// ISO
					if (tile.plane.type != PlaneType.SHADOW)
					{                                        
						// The PARADISE set is hidden first only when it is not also the own set;
						// on a PARADISE plane the branches below handle it.
						if (tile.plane.type != PlaneType.PARADISE)
						{
							for (int i = 0; i < treesPerTileTd; i++)					
							{                   				
								treesRenderers[t3, tile.LocalX, tile.LocalY, i].enabled = false;				
							}					
						}

						if (tile.Corrupted)
						{							
							for (int i = 0; i < treesPerTile; i++)					
							{                   				
								treesRenderers[t, tile.LocalX, tile.LocalY, i].enabled = false;				
							}												
							
							for (int i = 0; i < treesPerTileIso; i++)					
							{							
								treesRenderers[t2, tile.LocalX, tile.LocalY, i].enabled = true;												
								// tile.treesPositions needs at least as many entries as the
								// largest count used, because each slot reads its own offset.
								trees[t2, tile.LocalX, tile.LocalY, i].transform.position = tile.DisplayPosition + tile.treesPositions[i] + new Vector3(0.0f, tile.groundHeight[0], 0);					
							}
						}
						else
						{
							for (int i = 0; i < treesPerTileIso; i++)					
							{                   				
								treesRenderers[t2, tile.LocalX, tile.LocalY, i].enabled = false;				
							}												
							
							for (int i = 0; i < treesPerTile; i++)					
							{							
								treesRenderers[t, tile.LocalX, tile.LocalY, i].enabled = true;												
								trees[t, tile.LocalX, tile.LocalY, i].transform.position = tile.DisplayPosition + tile.treesPositions[i] + new Vector3(0.0f, tile.groundHeight[0], 0);					
							}					
						}
					}
					else // TD
					{
						if (!tile.Corrupted)
						{                                                					
							for (int i = 0; i < treesPerTile; i++)					
							{                   				
								treesRenderers[t, tile.LocalX, tile.LocalY, i].enabled = false;				
							}												
							
							for (int i = 0; i < treesPerTileTd; i++)					
							{							
								treesRenderers[t3, tile.LocalX, tile.LocalY, i].enabled = true;				
								trees[t3, tile.LocalX, tile.LocalY, i].transform.position = tile.DisplayPosition + tile.treesPositions[i] + new Vector3(0.0f, tile.groundHeight[0], 0);					
							}											
						}
						else
						{
							for (int i = 0; i < treesPerTileTd; i++)					
							{                   				
								treesRenderers[t3, tile.LocalX, tile.LocalY, i].enabled = false;				
							}												
							
							for (int i = 0; i < treesPerTile; i++)					
							{							
								treesRenderers[t, tile.LocalX, tile.LocalY, i].enabled = true;												
								trees[t, tile.LocalX, tile.LocalY, i].transform.position = tile.DisplayPosition + tile.treesPositions[i] + new Vector3(0.0f, tile.groundHeight[0], 0);					
							}										
						}						
					}                             					                    
				}
				else
				{								
					// Tiles that are not forest hide every set, whatever their corruption.
					for (int i = 0; i < treesPerTile; i++)					
					{                   				
						treesRenderers[t, tile.LocalX, tile.LocalY, i].enabled = false;				
					}				

					for (int i = 0; i < treesPerTileIso; i++)					
					{                   				
						treesRenderers[t2, tile.LocalX, tile.LocalY, i].enabled = false;				
					}	
					
					for (int i = 0; i < treesPerTileTd; i++)					
					{                   				
						treesRenderers[t3, tile.LocalX, tile.LocalY, i].enabled = false;				
					}						
				}				
			}
			else
			{                				
				// Disable all trees.
				for (int i = 0; i < treesPerTile; i++)					
				{                   				
					treesRenderers[t, tile.LocalX, tile.LocalY, i].enabled = false;				
				}

				for (int i = 0; i < treesPerTileIso; i++)					
				{                   				
					treesRenderers[t2, tile.LocalX, tile.LocalY, i].enabled = false;				
				}
				
				for (int i = 0; i < treesPerTileTd; i++)					
				{                   				
					treesRenderers[t3, tile.LocalX, tile.LocalY, i].enabled = false;				
				}													
			}
		}
	}
	
	/// <summary>
	/// Applies ShadowedMaterialsLookup.Set to the set MoveTrees would show for a forest tile, using
	/// the same plane and corruption choice. Unlike MoveTrees it ignores treesDisabled and
	/// exploration and leaves non-forest tiles alone.
	/// </summary>
	public void SetTreesVisible(WorldTileData t, bool isVisible)
	{
		int type = (int)data.tiles[0, 0].plane.type;						
		PlaneCreationInfo info = data.tiles[0, 0].plane.graphicsInfo;						
		int treesPerTile = info.treesPerTile;
		treesPerTile = data.tiles[0, 0].plane.generatorInfo.generateTrees ? treesPerTile : 0;
		
		PlaneCreationInfo infoIso = WorldGlobal.mapGenerator.GetCreationInfo(PlaneType.SHADOW);
		int typeIso = (int)PlaneType.SHADOW;							
		int treesPerTileIso = infoIso.treesPerTile;
		
		PlaneCreationInfo infoTd = WorldGlobal.mapGenerator.GetCreationInfo(PlaneType.PARADISE);
		int typeTd = (int)PlaneType.PARADISE;							
		int treesPerTileTd = infoTd.treesPerTile;
		
		if (t.Type == WorldTileType.FOREST)
		{
			// ISO
			if (t.plane.type != PlaneType.SHADOW)
			{                                        
				if (t.Corrupted)
				{							
					for (int i = 0; i < treesPerTileIso; i++)					
					{							
						ShadowedMaterialsLookup.Set(treesRenderers[typeIso, t.LocalX, t.LocalY, i], isVisible);												
					}
				}
				else
				{
					for (int i = 0; i < treesPerTile; i++)					
					{							
						ShadowedMaterialsLookup.Set(treesRenderers[type, t.LocalX, t.LocalY, i], isVisible);												
					}					
				}
			}
			else // TD
			{
				if (!t.Corrupted)
				{                                                					
					for (int i = 0; i < treesPerTileTd; i++)					
					{							
						ShadowedMaterialsLookup.Set(treesRenderers[typeTd, t.LocalX, t.LocalY, i], isVisible);												
					}					
				}
				else
				{
					for (int i = 0; i < treesPerTile; i++)					
					{							
						ShadowedMaterialsLookup.Set(treesRenderers[type, t.LocalX, t.LocalY, i], isVisible);												
					}							
				}						
			}                             					                    
		}
	}
	
	/// <summary>
	/// Single-tile version of the patch loop in MoveTrees(WorldPatchData), with the same choice of
	/// tree set. The own plane type and count come from this patch's first tile, not from t.
	/// </summary>
	public void MoveTrees(WorldTileData t)
	{		
		int treeType = (int)data.tiles[0, 0].plane.type;						
		PlaneCreationInfo infoIso = data.tiles[0, 0].plane.graphicsInfo;						
		// This is the count for the patch's own plane type, zeroed on the next line when that
		// plane's generator has trees off.
		int treesPerTileIsoIso = infoIso.treesPerTile;
		treesPerTileIsoIso = data.tiles[0, 0].plane.generatorInfo.generateTrees ? treesPerTileIsoIso : 0;
		
		PlaneCreationInfo infoTd = WorldGlobal.mapGenerator.GetCreationInfo(PlaneType.SHADOW);
		int treeTypeIso = (int)PlaneType.SHADOW;							
		int treesPerTileIso = infoTd.treesPerTile;
		
		PlaneCreationInfo infoParadise = WorldGlobal.mapGenerator.GetCreationInfo(PlaneType.PARADISE);
		int treeTypeTd = (int)PlaneType.PARADISE;							
		int treesPerTileTd = infoParadise.treesPerTile;		
		
		int x = t.LocalX;
		int y = t.LocalY;				
		// Computed once for all slots; only the first ground height entry raises the trees.
		Vector3 heightVector = new Vector3(0.0f, t.groundHeight[0], 0);
		
		if (!t.treesDisabled && t.IsExploredByCurrentPlayer)
		{
			if (t.Type == WorldTileType.FOREST)
			{
				// ISO
				if (t.plane.type != PlaneType.SHADOW)
				{                                        
					if (t.plane.type != PlaneType.PARADISE)
					{
						for (int i = 0; i < treesPerTileTd; i++)					
						{                   				
							treesRenderers[treeTypeTd, x, y, i].enabled = false;				
						}					
					}

					if (t.Corrupted)
					{							
						for (int i = 0; i < treesPerTileIsoIso; i++)					
						{                   				
							treesRenderers[treeType, x, y, i].enabled = false;				
						}												
						
						for (int i = 0; i < treesPerTileIso; i++)					
						{							
							treesRenderers[treeTypeIso, x, y, i].enabled = true;												
							trees[treeTypeIso, x, y, i].transform.position = t.DisplayPosition + t.treesPositions[i] + heightVector;					
						}
					}
					else
					{
						for (int i = 0; i < treesPerTileIso; i++)					
						{                   				
							treesRenderers[treeTypeIso, x, y, i].enabled = false;				
						}												
						
						for (int i = 0; i < treesPerTileIsoIso; i++)					
						{							
							treesRenderers[treeType, x, y, i].enabled = true;												
							trees[treeType, x, y, i].transform.position = t.DisplayPosition + t.treesPositions[i] + heightVector;					
						}					
					}
				}
				else // TD
				{
					if (!t.Corrupted)
					{                                                					
						for (int i = 0; i < treesPerTileIsoIso; i++)					
						{                   				
							treesRenderers[treeType, x, y, i].enabled = false;				
						}												
						
						for (int i = 0; i < treesPerTileTd; i++)					
						{							
							treesRenderers[treeTypeTd, x, y, i].enabled = true;				
							trees[treeTypeTd, x, y, i].transform.position = t.DisplayPosition + t.treesPositions[i] + heightVector;					
						}											
					}
					else
					{
						for (int i = 0; i < treesPerTileTd; i++)					
						{                   				
							treesRenderers[treeTypeTd, x, y, i].enabled = false;				
						}												
						
						for (int i = 0; i < treesPerTileIsoIso; i++)					
						{							
							treesRenderers[treeType, x, y, i].enabled = true;												
							trees[treeType, x, y, i].transform.position = t.DisplayPosition + t.treesPositions[i] + heightVector;					
						}										
					}						
				}                             					                    
			}
			else
			{								
				for (int i = 0; i < treesPerTileIsoIso; i++)					
				{                   				
					treesRenderers[treeType, x, y, i].enabled = false;				
				}				

				for (int i = 0; i < treesPerTileIso; i++)					
				{                   				
					treesRenderers[treeTypeIso, x, y, i].enabled = false;				
				}	
				
				for (int i = 0; i < treesPerTileTd; i++)					
				{                   				
					treesRenderers[treeTypeTd, x, y, i].enabled = false;				
				}						
			}				
		}
		else
		{                				
			// Disable all trees.
			for (int i = 0; i < treesPerTileIsoIso; i++)					
			{                   				
				treesRenderers[treeType, x, y, i].enabled = false;				
			}

			for (int i = 0; i < treesPerTileIso; i++)					
			{                   				
				treesRenderers[treeTypeIso, x, y, i].enabled = false;				
			}
			
			for (int i = 0; i < treesPerTileTd; i++)					
			{                   				
				treesRenderers[treeTypeTd, x, y, i].enabled = false;				
			}													
		}
	}
	
	public void SetTreesSolid(WorldTileData tile, bool isSolid)
	{
		if (tile.plane.generatorInfo.generateTrees)
		{
			// Uses the tile's own plane type and count rather than the patch's first tile; trees
			// without a TreeMaterialChanger are skipped.
			for (int i = 0; i <  tile.plane.graphicsInfo.treesPerTile; i++)
			{
				TreeMaterialChanger change = trees[(int)tile.plane.type, tile.LocalX, tile.LocalY, i].GetComponent<TreeMaterialChanger>();
				if (change != null)
				{
					change.Change(isSolid);
				}			
			}
		}
	}
}
