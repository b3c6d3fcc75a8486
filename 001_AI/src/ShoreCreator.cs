using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds the foam meshes of the patches: a strip on the water side of every edge where a coast
/// tile meets land.
/// </summary>
public class ShoreCreator : MonoBehaviour
{
	/// <summary>
	/// How far the foam reaches from the land into the water.
	/// </summary>
	public float foamWidth = 0.25f;
	/// <summary>
	/// Height of the foam above the water surface.
	/// </summary>
	public float foamHeight = 0.02f;

	/// <summary>
	/// The foam of one patch, in the patch's local tile coordinates (tile centres at x, 0, y). UV
	/// u runs along the shore, v from the land (0) out to the water (1).
	/// </summary>
	public Mesh GetShoreMesh(WorldPatchData patch)
	{
		List<Vector3> verts = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<int> tris = new List<int>();

		int sizeX = patch.tiles.GetLength(0);
		int sizeY = patch.tiles.GetLength(1);
		for (int x = 0; x < sizeX; x++)
		{
			for (int y = 0; y < sizeY; y++)
			{
				WorldTileData tile = patch.tiles[x, y];
				if (!tile.IsCoast)
				{
					continue;
				}
				Vector3 centre = new Vector3(x, foamHeight, y);
				// Each side: the direction to the land tile, and the direction along the edge.
				if (tile.left != null && tile.left != tile && tile.left.IsLand)
				{
					AddStrip(verts, uvs, tris, centre, Vector3.left, Vector3.forward);
				}
				if (tile.right != null && tile.right != tile && tile.right.IsLand)
				{
					AddStrip(verts, uvs, tris, centre, Vector3.right, Vector3.back);
				}
				if (tile.up != null && tile.up != tile && tile.up.IsLand)
				{
					AddStrip(verts, uvs, tris, centre, Vector3.forward, Vector3.right);
				}
				if (tile.down != null && tile.down != tile && tile.down.IsLand)
				{
					AddStrip(verts, uvs, tris, centre, Vector3.back, Vector3.left);
				}
			}
		}

		Mesh mesh = new Mesh();
		mesh.name = "Foam " + patch.startX + ", " + patch.startY;
		mesh.vertices = verts.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.triangles = tris.ToArray();
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		return mesh;
	}

	/// <summary>
	/// One quad on the tile edge that faces toLand, reaching foamWidth into the tile.
	/// </summary>
	private void AddStrip(List<Vector3> verts, List<Vector2> uvs, List<int> tris, Vector3 centre, Vector3 toLand, Vector3 along)
	{
		Vector3 edge = centre + toLand * 0.5f;
		Vector3 inner = edge - toLand * foamWidth;
		int i = verts.Count;

		verts.Add(edge - along * 0.5f);
		verts.Add(edge + along * 0.5f);
		verts.Add(inner + along * 0.5f);
		verts.Add(inner - along * 0.5f);

		uvs.Add(new Vector2(0f, 0f));
		uvs.Add(new Vector2(1f, 0f));
		uvs.Add(new Vector2(1f, 1f));
		uvs.Add(new Vector2(0f, 1f));

		tris.Add(i);
		tris.Add(i + 1);
		tris.Add(i + 2);
		tris.Add(i);
		tris.Add(i + 2);
		tris.Add(i + 3);
	}
}
