// Stands in for the Unity engine: UnityEngine.RenderTexture (sizes kept; nothing is rendered into it).
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			m_Width = width;
			m_Height = height;
			this.depth = depth;
		}

		public int depth { get; set; }

		public static RenderTexture active { get; set; }

		public bool IsCreated() { return m_Created; }

		bool m_Created;

		public bool Create() { m_Created = true; return true; }

		public void Release() { m_Created = false; }

		public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }

		public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) temp.Release(); }
	}
}
