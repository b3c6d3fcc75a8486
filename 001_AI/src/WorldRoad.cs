/*
 * Data holder for one road, with its game object, start tile, tiles, directions and plane.
 */
using System.Collections.Generic;
using UnityEngine;


public class WorldRoad {
	public GameObject roadGO;
	public WorldTileData startTile;
	public List<WorldTileData> roadTiles = new List<WorldTileData>();
	/// <summary>
	/// Static, so all roads share one offset, which lifts only along y.
	/// </summary>
	public static Vector3 roadOffset = new Vector3(0, 0.01f, 0);
	public List<Vector3> directions;
	public WorldPlaneData plane;
}
