using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds the river meshes of a plane: a strip that follows the river's tiles, laid on the ground
/// and widening toward the river's end.
/// </summary>
public class WorldPathGenerator : MonoBehaviour
{
	/// <summary>
	/// Width of a river where it starts.
	/// </summary>
	public float startWidth = 0.3f;
	/// <summary>
	/// Points laid along each tile step.
	/// </summary>
	public int pointsPerTile = 4;

	private WorldPlaneData terrainPlane;
	private float[,] terrainHeights;

	/// <summary>
	/// Samples the plane's ground once, so every river of the plane reads the same heights.
	/// </summary>
	public void PrepareTerrainMesh(WorldPlaneData plane)
	{
		terrainPlane = plane;
		terrainHeights = new float[plane.width, plane.height];
		for (int x = 0; x < plane.width; x++)
		{
			for (int y = 0; y < plane.height; y++)
			{
				terrainHeights[x, y] = plane.tiles[x, y].GetHeightIgnoreWater(Vector3.zero, false);
			}
		}
	}

	public void ClearTerrainMesh()
	{
		terrainPlane = null;
		terrainHeights = null;
	}

	/// <summary>
	/// The river's object, with its mesh stored in river.meshes[0]; null for a river of fewer than
	/// two tiles.
	/// </summary>
	public GameObject CreateRiver(string name, WorldRiver river, Material material)
	{
		if (river.riverTiles == null || river.riverTiles.Count < 2)
		{
			return null;
		}

		// Points follow the steps between tiles; steps across a wrapping edge come from the
		// river's direction list, which already has them turned into one-tile steps.
		List<Vector3> centres = new List<Vector3>();
		Vector3 p = river.riverTiles[0].Position;
		centres.Add(p);
		for (int i = 0; i < river.riverTiles.Count - 1; i++)
		{
			Vector3 step = (river.directions != null && i < river.directions.Count) ? river.directions[i] : river.riverTiles[i + 1].Position - river.riverTiles[i].Position;
			for (int k = 1; k <= pointsPerTile; k++)
			{
				centres.Add(p + step * ((float)k / pointsPerTile));
			}
			p += step;
		}

		List<Vector3> verts = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<int> tris = new List<int>();
		float length = 0f;
		for (int i = 0; i < centres.Count; i++)
		{
			Vector3 forward = i < centres.Count - 1 ? centres[i + 1] - centres[i] : centres[i] - centres[i - 1];
			forward.y = 0f;
			Vector3 side = Vector3.Cross(Vector3.up, forward.normalized);
			float t = (float)i / (centres.Count - 1);
			float width = Mathf.Lerp(startWidth, river.endWidth, t);
			if (i > 0)
			{
				length += Vector3.Distance(centres[i], centres[i - 1]);
			}

			Vector3 c = centres[i];
			c.y = HeightAt(c) + WorldRiver.riverOffset.y;
			verts.Add(c - side * width / 2f);
			verts.Add(c + side * width / 2f);
			uvs.Add(new Vector2(0f, length));
			uvs.Add(new Vector2(1f, length));

			if (i > 0)
			{
				int v = verts.Count - 4;
				tris.Add(v);
				tris.Add(v + 2);
				tris.Add(v + 1);
				tris.Add(v + 1);
				tris.Add(v + 2);
				tris.Add(v + 3);
			}
		}

		Mesh mesh = new Mesh();
		mesh.name = name;
		mesh.vertices = verts.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.triangles = tris.ToArray();
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		river.meshes[0] = mesh;

		GameObject go = new GameObject(name);
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		go.AddComponent<MeshRenderer>().sharedMaterial = material;
		return go;
	}

	/// <summary>
	/// Ground height under a plane position, from the prepared samples (or the tile itself when
	/// none were prepared), across wrapping edges.
	/// </summary>
	private float HeightAt(Vector3 position)
	{
		WorldPlaneData plane = terrainPlane;
		if (plane == null)
		{
			return 0f;
		}
		int x = Mathf.RoundToInt(position.x);
		int y = Mathf.RoundToInt(position.z);
		x = ((x % plane.width) + plane.width) % plane.width;
		y = ((y % plane.height) + plane.height) % plane.height;
		if (terrainHeights != null)
		{
			return terrainHeights[x, y];
		}
		return plane.tiles[x, y].GetHeightIgnoreWater(Vector3.zero, false);
	}
}
