// Stands in for the Unity engine: UnityEngine.CapsuleCollider.
namespace UnityEngine
{
	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;

		public float radius { get; set; } = 0.5f;

		public float height { get; set; } = 2f;

		/// <summary>The axis of the capsule: 0 x, 1 y, 2 z.</summary>
		public int direction { get; set; } = 1;

		internal override Bounds LocalBounds()
		{
			Vector3 size = Vector3.one * (radius * 2f);
			size[Mathf.Clamp(direction, 0, 2)] = Mathf.Max(height, radius * 2f);
			return new Bounds(center, size);
		}
	}
}
