// Stands in for the Unity engine: UnityEngine.TextMesh (3D text; values kept, nothing drawn).
namespace UnityEngine
{
	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public Font font { get; set; }
		public TextAnchor anchor { get; set; }
	}
}
