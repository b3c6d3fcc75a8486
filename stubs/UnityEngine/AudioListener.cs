// Stands in for the Unity engine: UnityEngine.AudioListener (the master volume and pause kept; no sound).
namespace UnityEngine
{
	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;

		public static bool pause { get; set; }
	}
}
