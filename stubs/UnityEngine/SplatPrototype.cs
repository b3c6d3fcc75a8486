// Stands in for the Unity engine: UnityEngine.SplatPrototype (a texture painted on a terrain).
namespace UnityEngine
{
	public sealed class SplatPrototype
	{
		public Texture2D texture { get; set; }
	}
}
