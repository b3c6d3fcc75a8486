// Stands in for the Unity engine: UnityEngine.TerrainData, the terrain's height, detail and splat maps held in arrays.
using System;

namespace UnityEngine
{
	public sealed class TerrainData : Object
	{
		float[,] m_Heights = new float[33, 33];
		int[][,] m_Details = new int[0][,];
		float[,,] m_Alphamaps = new float[16, 16, 0];
		DetailPrototype[] m_DetailPrototypes = new DetailPrototype[0];
		SplatPrototype[] m_SplatPrototypes = new SplatPrototype[0];
		int m_DetailResolution = 16;

		/// <summary>The terrain's extent in world units (x, height, z).</summary>
		public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);

		public int heightmapResolution
		{
			get { return m_Heights.GetLength(0); }
			// Unity rounds this value to a power of two plus one and clamps it to its allowed
			// range, but this stub uses the value as given, so any size is accepted and the new
			// map starts with every height at zero.
			set { m_Heights = new float[value, value]; }
		}

		public void SetHeights(int xBase, int yBase, float[,] heights)
		{
			for (int y = 0; y < heights.GetLength(0); y++)
				for (int x = 0; x < heights.GetLength(1); x++)
					m_Heights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
		}

		/// <summary>The height in world units at a point given as fractions (0..1) of the terrain's x and z, bilinear between samples.</summary>
		public float GetInterpolatedHeight(float x, float y)
		{
			int w = m_Heights.GetLength(1), h = m_Heights.GetLength(0);
			float fx = Mathf.Clamp01(x) * (w - 1), fy = Mathf.Clamp01(y) * (h - 1);
			int x0 = (int)fx, y0 = (int)fy;
			int x1 = Math.Min(x0 + 1, w - 1), y1 = Math.Min(y0 + 1, h - 1);
			float tx = fx - x0, ty = fy - y0;
			float a = Mathf.LerpUnclamped(m_Heights[y0, x0], m_Heights[y0, x1], tx);
			float b = Mathf.LerpUnclamped(m_Heights[y1, x0], m_Heights[y1, x1], tx);
			return Mathf.LerpUnclamped(a, b, ty) * size.y;
		}

		// ---- details ----

		public DetailPrototype[] detailPrototypes
		{
			get { return (DetailPrototype[])m_DetailPrototypes.Clone(); }
			set
			{
				m_DetailPrototypes = value == null ? new DetailPrototype[0] : (DetailPrototype[])value.Clone();
				int[][,] layers = new int[m_DetailPrototypes.Length][,];
				for (int i = 0; i < layers.Length; i++)
					layers[i] = i < m_Details.Length ? m_Details[i] : new int[m_DetailResolution, m_DetailResolution];
				m_Details = layers;
			}
		}

		public int detailWidth { get { return m_DetailResolution; } }
		public int detailHeight { get { return m_DetailResolution; } }

		/// <summary>
		/// This stub ignores resolutionPerPatch because nothing is drawn, whereas Unity uses it to
		/// split the detail map into patches; every existing layer is replaced by an empty map of
		/// the new size.
		/// </summary>
		public void SetDetailResolution(int detailResolution, int resolutionPerPatch)
		{
			m_DetailResolution = detailResolution;
			for (int i = 0; i < m_Details.Length; i++) m_Details[i] = new int[detailResolution, detailResolution];
		}

		/// <summary>The detail densities of a layer, [y, x].</summary>
		public int[,] GetDetailLayer(int xBase, int yBase, int width, int height, int layer)
		{
			int[,] r = new int[height, width];
			int[,] d = m_Details[layer];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					int sx = xBase + x, sy = yBase + y;
					if (sx >= 0 && sy >= 0 && sx < m_DetailResolution && sy < m_DetailResolution) r[y, x] = d[sy, sx];
				}
			return r;
		}

		public void SetDetailLayer(int xBase, int yBase, int layer, int[,] details)
		{
			int[,] d = m_Details[layer];
			for (int y = 0; y < details.GetLength(0); y++)
				for (int x = 0; x < details.GetLength(1); x++)
				{
					int sx = xBase + x, sy = yBase + y;
					if (sx >= 0 && sy >= 0 && sx < m_DetailResolution && sy < m_DetailResolution) d[sy, sx] = details[y, x];
				}
		}

		// ---- splat maps ----

		public SplatPrototype[] splatPrototypes
		{
			get { return (SplatPrototype[])m_SplatPrototypes.Clone(); }
			set
			{
				m_SplatPrototypes = value == null ? new SplatPrototype[0] : (SplatPrototype[])value.Clone();
				int res = alphamapResolution;
				float[,,] maps = new float[res, res, m_SplatPrototypes.Length];
				for (int y = 0; y < res; y++)
					for (int x = 0; x < res; x++)
						for (int l = 0; l < maps.GetLength(2); l++)
							maps[y, x, l] = l < m_Alphamaps.GetLength(2) ? m_Alphamaps[y, x, l] : (l == 0 ? 1f : 0f);
				m_Alphamaps = maps;
			}
		}

		public int alphamapResolution
		{
			get { return m_Alphamaps.GetLength(0); }
			set { m_Alphamaps = new float[value, value, m_Alphamaps.GetLength(2)]; }
		}

		public int alphamapWidth { get { return m_Alphamaps.GetLength(1); } }
		public int alphamapHeight { get { return m_Alphamaps.GetLength(0); } }

		/// <summary>The splat weights, [y, x, layer].</summary>
		public float[,,] GetAlphamaps(int x, int y, int width, int height)
		{
			int layers = m_Alphamaps.GetLength(2);
			float[,,] r = new float[height, width, layers];
			for (int j = 0; j < height; j++)
				for (int i = 0; i < width; i++)
				{
					int sx = x + i, sy = y + j;
					if (sx < 0 || sy < 0 || sx >= alphamapWidth || sy >= alphamapHeight) continue;
					for (int l = 0; l < layers; l++) r[j, i, l] = m_Alphamaps[sy, sx, l];
				}
			return r;
		}

		public void SetAlphamaps(int x, int y, float[,,] map)
		{
			int layers = Math.Min(map.GetLength(2), m_Alphamaps.GetLength(2));
			for (int j = 0; j < map.GetLength(0); j++)
				for (int i = 0; i < map.GetLength(1); i++)
				{
					int sx = x + i, sy = y + j;
					if (sx < 0 || sy < 0 || sx >= alphamapWidth || sy >= alphamapHeight) continue;
					for (int l = 0; l < layers; l++) m_Alphamaps[sy, sx, l] = map[j, i, l];
				}
		}

		internal override Object CloneAsset()
		{
			TerrainData copy = (TerrainData)base.CloneAsset();
			copy.m_Heights = (float[,])m_Heights.Clone();
			copy.m_Alphamaps = (float[,,])m_Alphamaps.Clone();
			copy.m_Details = new int[m_Details.Length][,];
			for (int i = 0; i < m_Details.Length; i++) copy.m_Details[i] = (int[,])m_Details[i].Clone();
			return copy;
		}
	}
}
