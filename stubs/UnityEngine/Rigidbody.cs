// Stands in for the Unity engine: UnityEngine.Rigidbody (keeps its values; forces are summed, nothing moves).
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }

		/// <summary>The forces added since they were last read by a host.</summary>
		public Vector3 accumulatedForce { get; set; }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

		public void AddForce(Vector3 force, ForceMode mode) { accumulatedForce += force; }

		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }
	}
}
