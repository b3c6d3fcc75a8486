// Stands in for the Unity engine: UnityEngine.MeshRenderer.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
