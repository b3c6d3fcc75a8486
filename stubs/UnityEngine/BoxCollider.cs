// Stands in for the Unity engine: UnityEngine.BoxCollider.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;

		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds LocalBounds() { return new Bounds(center, size); }
	}
}
