// Stands in for the Unity engine: UnityEngine.RaycastHit.
namespace UnityEngine
{
	public struct RaycastHit
	{
		Collider m_Collider;
		Vector3 m_Point;
		float m_Distance;

		internal RaycastHit(Collider collider, Vector3 point, float distance)
		{
			m_Collider = collider;
			m_Point = point;
			m_Distance = distance;
		}

		public Collider collider { get { return m_Collider; } }
		public Vector3 point { get { return m_Point; } set { m_Point = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		/// <summary>
		/// Collider's transform only; Unity prefers the attached Rigidbody's transform.
		/// </summary>
		public Transform transform { get { return (object)m_Collider == null ? null : m_Collider.transform; } }
	}
}
