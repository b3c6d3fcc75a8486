// Stands in for the Unity engine: UnityEngine.SphereCollider.
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;

		public float radius { get; set; } = 0.5f;

		internal override Bounds LocalBounds() { return new Bounds(center, Vector3.one * (radius * 2f)); }
	}
}
