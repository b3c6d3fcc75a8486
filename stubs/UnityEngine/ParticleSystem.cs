// Stands in for the Unity engine: UnityEngine.ParticleSystem (settings kept; plays on the game clock, no particles exist).
namespace UnityEngine
{
	/// <summary>
	/// Tracks only play, pause and stop on the game clock; unlike Unity, no particles exist, so
	/// Emit and Clear do nothing and IsAlive, ignoring withChildren, reports this system's
	/// isPlaying rather than live particles.
	/// </summary>
	public sealed class ParticleSystem : Component
	{
		bool m_Playing;
		bool m_Paused;
		float m_StartTime;

		public bool loop { get; set; } = true;
		public float duration { get; set; } = 5f;
		public bool playOnAwake { get; set; } = true;
		public bool enableEmission { get; set; } = true;
		public float startLifetime { get; set; } = 5f;
		public uint randomSeed { get; set; }
		public float time { get { return m_Playing ? Time.time - m_StartTime : 0f; } set { m_StartTime = Time.time - value; } }

		/// <summary>Playing: looping until stopped, else until its duration and the last particles' lifetime have passed.</summary>
		public bool isPlaying { get { return m_Playing && !m_Paused && (loop || Time.time < m_StartTime + duration + startLifetime); } }
		public bool isStopped { get { return !isPlaying && !m_Paused; } }
		public bool IsAlive() { return isPlaying; }
		public bool IsAlive(bool withChildren) { return isPlaying; }

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren && (object)m_GameObject != null ? m_GameObject.GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
		}

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (!ps.m_Playing || ps.m_Paused || !ps.isPlaying) ps.m_StartTime = Time.time;
				ps.m_Playing = true;
				ps.m_Paused = false;
			}
		}

		public void Stop() { Stop(true); }

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren)) { ps.m_Playing = false; ps.m_Paused = false; }
		}

		public void Pause() { Pause(true); }

		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren)) if (ps.m_Playing) ps.m_Paused = true;
		}

		public void Clear() { }

		public void Clear(bool withChildren) { }

		public void Simulate(float t) { Simulate(t, true, true); }

		public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }

		/// <summary>Moves the systems to a time (paused there, as the engine leaves them).</summary>
		public void Simulate(float t, bool withChildren, bool restart)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.m_Playing = true;
				ps.m_Paused = true;
				ps.m_StartTime = restart ? Time.time - t : ps.m_StartTime - t;
			}
		}

		public void Emit(int count) { }
	}
}
