// Stands in for the Unity engine: UnityEngine.MovieTexture (no film is shown: it plays for its duration on the game clock).
namespace UnityEngine
{
	public sealed class MovieTexture : Texture
	{
		float m_StartTime;
		bool m_Playing;

		public bool loop { get; set; }

		/// <summary>Seconds of the film (0: unknown).</summary>
		public float duration { get; set; }

		public bool isPlaying
		{
			get { return m_Playing && (loop || Time.time < m_StartTime + duration); }
		}

		public void Play()
		{
			m_StartTime = Time.time;
			m_Playing = true;
		}

		public void Stop() { m_Playing = false; }

		public void Pause() { m_Playing = false; }
	}
}
