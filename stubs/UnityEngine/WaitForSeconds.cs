// Stands in for the Unity engine: UnityEngine.WaitForSeconds, a wait on the game clock (Time.time).
namespace UnityEngine
{
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
}
