// Stands in for the Unity engine: UnityEngine.ParticleEmitter, the legacy particles' emitter (values kept, no particles).
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
		public bool enabled { get; set; } = true;

		public void Emit() { }

		public void Emit(int count) { }
	}
}
