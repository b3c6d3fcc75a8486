// Stands in for the Unity engine: UnityEngine.Font.
namespace UnityEngine
{
	public sealed class Font : Object
	{
		public Font() { }

		public Font(string name) { m_Name = name; }

		public Material material { get; set; }
	}
}
