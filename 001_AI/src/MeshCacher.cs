/*
 * Groups three public arrays of UVs, vertex positions and colors.
 */
using UnityEngine;


public class MeshCacher
{
    public Vector2[] uv;
    public Vector3[] vertices;
    public Color[] colors;

    /// <summary>
    /// Leaves all three arrays null until a caller assigns them.
    /// </summary>
    public MeshCacher()
    {
    }
}
