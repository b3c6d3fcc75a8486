// Stands in for the Unity engine: UnityEngine.AsyncOperation, a load that ends at a later frame.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;
		float m_Progress;

		public bool isDone { get { return m_Done; } }

		public float progress { get { return m_Done ? 1f : m_Progress; } }

		internal void Complete() { m_Progress = 1f; m_Done = true; }
	}
}
