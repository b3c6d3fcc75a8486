// Stands in for the Unity engine: the cursor enums UnityEngine.CursorMode and CursorLockMode.
namespace UnityEngine
{
	public enum CursorMode
	{
		Auto = 0,
		ForceSoftware = 1
	}

	public enum CursorLockMode
	{
		None = 0,
		Locked = 1,
		Confined = 2
	}
}
