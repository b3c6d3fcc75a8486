/*
 * Data holder for one river, with its tiles, start tile, directions, plane, game object and
 * meshes, plus an optional link to another river.
 */
using System.Collections.Generic;
using UnityEngine;


public class WorldRiver {
	public List<Vector3> randomOffsets;
	public GameObject riverGO;
	public List<WorldTileData> riverTiles = new List<WorldTileData>();
	public WorldTileData startTile;

	/// <summary>
	/// Static and not readonly, so every river shares this one offset, and changing it affects them
	/// all.
	/// </summary>
	public static Vector3 riverOffset = new Vector3(0.25f, 0.02f, 0.25f);
	public List<Vector3> directions;
	public float endWidth = 1.5f;
	public WorldPlaneData plane;
	public bool isTribute;
	public WorldRiver motherRiver;
	/// <summary>
	/// Three slots are allocated per river, and each stays null until a mesh is assigned.
	/// </summary>
	public Mesh[] meshes = new Mesh[3];
}
