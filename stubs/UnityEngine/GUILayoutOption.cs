// Stands in for the Unity engine: UnityEngine.GUILayoutOption.
namespace UnityEngine
{
	/// <summary>
	/// Holds one layout kind and its size.
	/// </summary>
	public sealed class GUILayoutOption
	{
		internal enum Type { fixedWidth, fixedHeight, minWidth, maxWidth, minHeight, maxHeight, stretchWidth, stretchHeight }

		internal readonly Type type;
		internal readonly float value;

		internal GUILayoutOption(Type type, float value)
		{
			this.type = type;
			this.value = value;
		}
	}
}
