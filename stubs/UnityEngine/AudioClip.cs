// Stands in for the Unity engine: UnityEngine.AudioClip (its length; no sound).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; set; }
	}
}
