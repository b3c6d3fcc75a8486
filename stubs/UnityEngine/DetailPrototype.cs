// Stands in for the Unity engine: UnityEngine.DetailPrototype (a kind of grass or small object on a terrain).
namespace UnityEngine
{
	public sealed class DetailPrototype
	{
		public GameObject prototype { get; set; }
	}
}
