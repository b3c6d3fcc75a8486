// Stands in for the Unity engine: UnityEngine.GUIContent.
namespace UnityEngine
{
	/// <summary>
	/// Constructors that take no text or tooltip set them to empty strings.
	/// </summary>
	public class GUIContent
	{
		public GUIContent() { text = ""; tooltip = ""; }
		public GUIContent(string text) { this.text = text; tooltip = ""; }
		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
		public GUIContent(Texture image) { this.image = image; text = ""; tooltip = ""; }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; tooltip = ""; }

		public string text { get; set; }
		public Texture image { get; set; }
		public string tooltip { get; set; }
	}
}
