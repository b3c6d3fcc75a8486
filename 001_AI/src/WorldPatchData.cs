/*
 * Carries the data for one patch of the world map: its tile data grid, generated and cached
 * meshes, scene parents and the WorldPatch currently showing it. WorldPatch's Data setter links
 * itself through patchGO and sets IsVisible.
 */
using UnityEngine;

public class WorldPatchData
{
	// Generated meshes.
	public Mesh groundMesh;
	public Mesh treesISOMesh;
	public Mesh treesTDMesh;	
	public Mesh coastMesh;
	
	// Scenegraph objects.
	public WorldTileData[,] tiles;
		
	// Patch start.
	public int startX;
	public int startY;
	
	// Is the main holder visible.
	private bool isVisible;
	
	// Content parents.
	public GameObject patchContentParent;
	public GameObject patchFeaturesParent;
	public GameObject patchDetailsParent;
	public AmbientSource patchAmbient;
	
	// Held in scene.
	public WorldPatch patchGO;
	
	// Cached meshes.
	public CachedMeshHolder meshHolder = new CachedMeshHolder();    
	
	// Misc.
	public bool isHiding;
	public bool hasWater;
	
	public Mesh shoreMesh;
	
	public bool IsVisible
	{
		get
		{
			return isVisible;
		}
		set 
		{    
			// Each tile's IsShown is written even when the value is unchanged.
			isVisible = value;
			
			foreach (WorldTileData tile in tiles)
			{
				tile.IsShown = value;
			}			
		}
	}
	
	public Vector3 PatchOffset
	{
		get
		{
			Vector3 v = new Vector3();
									
			WorldPlaneData pd = tiles[0, 0].plane;
			// The patch span is plane width / patchCountX in integer division. With width 128,
			// patchCountX 4 and startX 70, the span is 32, patchX is 2 and v.x is -64.
			int patchX = startX / (pd.width / pd.patchCountX);
			int patchY = startY / (pd.height / pd.patchCountY);
			v.x = -patchX * (pd.width / pd.patchCountX);
			v.z = -patchY * (pd.height / pd.patchCountY);
				
			return v;
		}
	}
}
