// Stands in for the Unity engine: UnityEngine.AudioSource (nothing is heard: a clip plays for its length on the game clock).
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		bool m_Playing;
		float m_StartTime;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }

		public bool isPlaying
		{
			get
			{
				if (!m_Playing || clip == null) return false;
				return loop || pitch == 0f || Time.time < m_StartTime + clip.length / System.Math.Abs(pitch);
			}
		}

		public float time
		{
			get { return isPlaying ? (Time.time - m_StartTime) * pitch : 0f; }
			set { m_StartTime = Time.time - (pitch != 0f ? value / pitch : 0f); }
		}

		public void Play()
		{
			m_Playing = true;
			m_StartTime = Time.time;
		}

		public void Play(ulong delay) { Play(); }

		public void Stop() { m_Playing = false; }

		public void Pause() { m_Playing = false; }
	}
}
