// Stands in for the Unity engine: UnityEngine.Rigidbody (there is no physics simulation: a force moves nothing).
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }

		public void AddForce(Vector3 force) { }
	}
}
