// Stands in for the Unity engine: UnityEngine.GUIStyle (values kept).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Keeps only name, normal state, alignment and font.
	/// </summary>
	[Serializable]
	public sealed class GUIStyle
	{
		public GUIStyle() { normal = new GUIStyleState(); }

		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
			alignment = other.alignment;
			font = other.font;
		}

		public string name { get; set; } = "";
		public GUIStyleState normal { get; set; }
		public TextAnchor alignment { get; set; }
		public Font font { get; set; }
	}
}
