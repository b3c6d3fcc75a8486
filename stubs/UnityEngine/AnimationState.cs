// Stands in for the Unity engine: UnityEngine.AnimationState, one clip of an Animation and where it is, on the game clock.
namespace UnityEngine
{
	public sealed class AnimationState : TrackedReference
	{
		internal bool m_Playing;
		float m_ClockAt;
		float m_TimeAt;

		internal AnimationState(string name, AnimationClip clip)
		{
			this.name = name;
			this.clip = clip;
		}

		public string name { get; set; }
		public AnimationClip clip { get; private set; }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }

		/// <summary>Seconds into the clip; moves with the game clock times speed while playing.</summary>
		public float time
		{
			get { return m_Playing ? m_TimeAt + (Time.time - m_ClockAt) * speed : m_TimeAt; }
			set { m_TimeAt = value; m_ClockAt = Time.time; }
		}

		WrapMode Wrap(WrapMode animationWrap)
		{
			if (wrapMode != WrapMode.Default) return wrapMode;
			if (clip != null && clip.wrapMode != WrapMode.Default) return clip.wrapMode;
			return animationWrap;
		}

		/// <summary>Still running: a looping clip until stopped, another until its time leaves the clip.</summary>
		internal bool IsRunning(WrapMode animationWrap)
		{
			if (!m_Playing) return false;
			WrapMode w = Wrap(animationWrap);
			if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return true;
			float t = time;
			if (speed > 0f) return t < length;
			if (speed < 0f) return t > 0f;
			return true;
		}

		/// <summary>The game-clock time at which the clip runs out.</summary>
		internal float EndsAt()
		{
			if (speed > 0f) return m_ClockAt + (length - m_TimeAt) / speed;
			if (speed < 0f) return m_ClockAt + m_TimeAt / -speed;
			return float.PositiveInfinity;
		}

		internal void Start(WrapMode animationWrap)
		{
			if (m_Playing && !IsRunning(animationWrap)) m_TimeAt = speed < 0f ? length : 0f;
			else if (m_Playing) m_TimeAt = time;
			m_ClockAt = Time.time;
			m_Playing = true;
		}

		internal void StartAt(float clock)
		{
			m_TimeAt = speed < 0f ? length : 0f;
			m_ClockAt = clock;
			m_Playing = true;
		}

		internal void Stop()
		{
			m_Playing = false;
			m_TimeAt = 0f;
		}
	}
}
