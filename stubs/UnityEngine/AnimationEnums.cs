// Stands in for the Unity engine: the animation enums UnityEngine.PlayMode and QueueMode.
namespace UnityEngine
{
	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public enum QueueMode
	{
		CompleteOthers = 0,
		PlayNow = 2
	}
}
