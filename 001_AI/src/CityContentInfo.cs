/*
 * Tags a scene object with the planes, races and tile types it suits, plus its wall, capital and
 * population conditions and a terrain material, so CityContentManager can choose whether to show
 * it.
 */
using UnityEngine;

public class CityContentInfo : MonoBehaviour {
	public bool capitalTower;
	public bool walls;
	public bool wallsInProduction;
	public bool populationRelated;
	public int populationMin = 1000;
	public int populationMax = 2000;
	public int wallLevel;
	public Material terrainMaterial;
	public PlaneType[] planes = new PlaneType[]{};
	public FactionRace[] races = new FactionRace[]{};
	public WorldTileType[] tiles = new WorldTileType[]{};

	/// <summary>
	/// Editor context-menu action that copies this object's shared renderer material into
	/// terrainMaterial.
	/// </summary>
	[ContextMenu("get")]
	public void GetFromRenderer()
	{
		terrainMaterial = GetComponent<Renderer>().sharedMaterial;
	}
}
