// Stands in for the Unity engine: UnityEngine.AnimationClip (its length and settings; no curves are played).
namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; } = true;
	}
}
