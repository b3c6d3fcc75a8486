// Stands in for the Unity engine: UnityEngine.TrackedReference, a reference that tests true while it exists.
namespace UnityEngine
{
	public class TrackedReference
	{
		public static implicit operator bool(TrackedReference exists) { return (object)exists != null; }
	}
}
