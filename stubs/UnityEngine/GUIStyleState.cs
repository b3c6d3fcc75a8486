// Stands in for the Unity engine: UnityEngine.GUIStyleState.
using System;

namespace UnityEngine
{
	[Serializable]
	public sealed class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
		public Texture2D background { get; set; }
	}
}
