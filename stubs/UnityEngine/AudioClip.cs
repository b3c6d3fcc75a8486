// Stands in for the Unity engine: UnityEngine.AudioClip (its length; no sound).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; set; }
		public int samples { get; set; }
		public int channels { get; set; } = 2;
		public int frequency { get; set; } = 44100;
	}
}
