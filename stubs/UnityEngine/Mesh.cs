// Stands in for the Unity engine: UnityEngine.Mesh, vertex data kept as set (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		/// <summary>
		/// Normals live only in this field; this stub has no normals property, unlike Unity's Mesh,
		/// which lets scripts read and set them.
		/// </summary>
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_UV = new Vector2[0];
		Vector2[] m_UV2 = new Vector2[0];
		Color[] m_Colors = new Color[0];
		int[] m_Triangles = new int[0];

		public Mesh() { }

		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
		public Vector2[] uv2 { get { return (Vector2[])m_UV2.Clone(); } set { m_UV2 = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = value == null ? new Color[0] : (Color[])value.Clone(); } }
		/// <summary>
		/// Triangles are stored as given. Unity rejects indices outside the vertex array with an
		/// error and recalculates bounds when triangles are assigned. This stub does neither, so
		/// bounds stay as they were until RecalculateBounds or CombineMeshes runs.
		/// </summary>
		public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = value == null ? new int[0] : (int[])value.Clone(); } }

		public int vertexCount { get { return m_Vertices.Length; } }

		public Bounds bounds { get; set; }

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_UV = new Vector2[0];
			m_UV2 = new Vector2[0];
			m_Colors = new Color[0];
			m_Triangles = new int[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
			bounds = b;
		}

		/// <summary>Face normals averaged at each vertex.</summary>
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_Vertices.Length];
			for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
			{
				int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
				Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
				n[a] += face; n[b] += face; n[c] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_Normals = n;
		}

		public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }

		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }

		/// <summary>The meshes' vertices (moved by their matrices when asked) and triangles, one after the other.</summary>
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			// mergeSubMeshes is ignored here, and every instance goes into one triangle list.
			// Unity keeps one submesh per instance when it is false.
			List<Vector3> verts = new List<Vector3>();
			List<Vector3> norms = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<Vector2> uvs2 = new List<Vector2>();
			List<Color> cols = new List<Color>();
			List<int> tris = new List<int>();
			foreach (CombineInstance ci in combine)
			{
				Mesh m = ci.mesh;
				if (m == null) continue;
				int offset = verts.Count;
				foreach (Vector3 v in m.m_Vertices) verts.Add(useMatrices ? ci.transform.MultiplyPoint3x4(v) : v);
				for (int i = 0; i < m.m_Vertices.Length; i++)
				{
					norms.Add(i < m.m_Normals.Length ? (useMatrices ? ci.transform.MultiplyVector(m.m_Normals[i]).normalized : m.m_Normals[i]) : Vector3.zero);
					uvs.Add(i < m.m_UV.Length ? m.m_UV[i] : Vector2.zero);
					uvs2.Add(i < m.m_UV2.Length ? m.m_UV2[i] : Vector2.zero);
					cols.Add(i < m.m_Colors.Length ? m.m_Colors[i] : Color.white);
				}
				foreach (int t in m.m_Triangles) tris.Add(t + offset);
			}
			m_Vertices = verts.ToArray();
			m_Normals = norms.ToArray();
			m_UV = uvs.ToArray();
			m_UV2 = uvs2.ToArray();
			m_Colors = cols.ToArray();
			m_Triangles = tris.ToArray();
			RecalculateBounds();
		}

		internal override Object CloneAsset()
		{
			Mesh copy = (Mesh)base.CloneAsset();
			copy.m_Vertices = (Vector3[])m_Vertices.Clone();
			copy.m_Normals = (Vector3[])m_Normals.Clone();
			copy.m_UV = (Vector2[])m_UV.Clone();
			copy.m_UV2 = (Vector2[])m_UV2.Clone();
			copy.m_Colors = (Color[])m_Colors.Clone();
			copy.m_Triangles = (int[])m_Triangles.Clone();
			return copy;
		}
	}
}
