// Stands in for the Unity engine: UnityEngine.ParticleRenderer (the legacy particles' renderer).
namespace UnityEngine
{
	public class ParticleRenderer : Renderer
	{
	}
}
