// Stands in for the Unity engine: UnityEngine.Terrain; heights are read from its TerrainData, nothing is drawn.
namespace UnityEngine
{
	public sealed class Terrain : Behaviour
	{
		public TerrainData terrainData { get; set; }

		/// <summary>The first enabled terrain of an active object.</summary>
		public static Terrain activeTerrain
		{
			get
			{
				foreach (Object o in EngineLoop.FindObjects(typeof(Terrain), false))
					if (((Terrain)o).enabled) return (Terrain)o;
				return null;
			}
		}

		/// <summary>The terrain's height (from its own position's height) under a world point.</summary>
		public float SampleHeight(Vector3 worldPosition)
		{
			if (terrainData == null) return 0f;
			Vector3 local = worldPosition - transform.position;
			Vector3 size = terrainData.size;
			return terrainData.GetInterpolatedHeight(size.x != 0f ? local.x / size.x : 0f, size.z != 0f ? local.z / size.z : 0f);
		}

		public void Flush() { }
	}
}
