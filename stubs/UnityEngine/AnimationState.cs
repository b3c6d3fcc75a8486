// Stands in for the Unity engine: UnityEngine.AnimationState, one clip of an Animation and its playing state.
namespace UnityEngine
{
	public sealed class AnimationState : TrackedReference
	{
		internal float m_StartTime;
		internal bool m_Playing;

		internal AnimationState(string name, AnimationClip clip)
		{
			this.name = name;
			this.clip = clip;
		}

		public string name { get; set; }
		public AnimationClip clip { get; private set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; } = 1f;
		public bool enabled { get { return m_Playing; } set { m_Playing = value; } }
		public WrapMode wrapMode { get; set; }
		public int layer { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }

		/// <summary>Seconds into the clip, on the game clock.</summary>
		public float time
		{
			get { return m_Playing ? (Time.time - m_StartTime) * speed : 0f; }
			set { m_StartTime = Time.time - (speed != 0f ? value / speed : 0f); }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 1f; }
			set { time = value * length; }
		}

		/// <summary>Still running: a looping clip until stopped, another until its length has passed.</summary>
		internal bool IsRunning(WrapMode animationWrap)
		{
			if (!m_Playing) return false;
			WrapMode w = wrapMode != WrapMode.Default ? wrapMode : clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : animationWrap;
			if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return true;
			if (speed == 0f) return true;
			return Time.time < m_StartTime + length / System.Math.Abs(speed);
		}
	}
}
