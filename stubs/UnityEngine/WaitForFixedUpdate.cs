// Stands in for the Unity engine: UnityEngine.WaitForFixedUpdate (one frame, as the stand-in has one fixed step a frame).
namespace UnityEngine
{
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}
}
