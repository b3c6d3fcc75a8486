// Stands in for the Unity engine: UnityEngine.TransparencySortMode.
namespace UnityEngine
{
	public enum TransparencySortMode
	{
		Default = 0,
		Perspective = 1,
		Orthographic = 2
	}
}
