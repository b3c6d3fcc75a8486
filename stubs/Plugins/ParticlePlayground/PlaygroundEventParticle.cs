// Stands in for Particle Playground's PlaygroundEventParticle, the particle an event hands to its listeners; no member of it is called.
namespace ParticlePlayground {
	public class PlaygroundEventParticle {
	}
}
