// Stands in for the Unity engine: UnityEngine.MeshCollider (hit by the box around its mesh).
namespace UnityEngine
{
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }

		public bool convex { get; set; }

		internal override Bounds LocalBounds()
		{
			return sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
		}
	}
}
