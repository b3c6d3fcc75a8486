// Stands in for the Unity engine: UnityEngine.SpriteRenderer.
namespace UnityEngine
{
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }

		public Color color { get; set; } = Color.white;
	}
}
