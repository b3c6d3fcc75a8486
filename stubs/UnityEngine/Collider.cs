// Stands in for the Unity engine: UnityEngine.Collider, a shape that rays hit by its bounding box.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		public bool isTrigger { get; set; }

		/// <summary>The shape's box in the object's own space.</summary>
		internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }

		/// <summary>The world-space box around the shape.</summary>
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds();
				if ((object)m_GameObject == null) return local;
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 min = local.min, max = local.max;
				Bounds world = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
				for (int i = 1; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
					world.Encapsulate(m.MultiplyPoint3x4(corner));
				}
				return world;
			}
		}

		/// <summary>This collider alone, hit where the ray enters its bounds box.</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			if (!enabled || m_Destroyed || (object)m_GameObject == null || !m_GameObject.activeInHierarchy) return false;
			float distance;
			if (!bounds.IntersectRay(ray, out distance) || distance > maxDistance) return false;
			hitInfo = new RaycastHit(this, ray.GetPoint(distance), distance);
			return true;
		}
	}
}
