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

		bool m_Created;

		public bool Create() { m_Created = true; return true; }

		public void Release() { m_Created = false; }
	}
}
