// Stands in for the Unity engine: UnityEngine.Animation, the legacy animation player; clips play for their length on the game clock, nothing moves.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		AnimationClip m_Clip;
		readonly List<string> m_Queue = new List<string>();

		public AnimationClip clip
		{
			get { return m_Clip; }
			set
			{
				m_Clip = value;
				if (value != null && this[value.name] == null) AddClip(value, value.name);
			}
		}

		public bool playAutomatically { get; set; } = true;

		public WrapMode wrapMode { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in m_States)
					if (s.name == name) return s;
				return null;
			}
		}

		public int GetClipCount() { return m_States.Count; }

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s != null ? s.clip : null;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			m_States.Add(new AnimationState(newName, clip));
		}

		public void RemoveClip(string clipName)
		{
			m_States.RemoveAll(s => s.name == clipName);
		}

		public bool isPlaying
		{
			get
			{
				Advance();
				foreach (AnimationState s in m_States)
					if (s.IsRunning(wrapMode)) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			Advance();
			AnimationState s = this[name];
			return s != null && s.IsRunning(wrapMode);
		}

		public bool Play() { return m_Clip != null && Play(m_Clip.name); }

		public bool Play(PlayMode mode) { return Play(); }

		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			foreach (AnimationState other in m_States)
				if (other != s && (mode == PlayMode.StopAll || other.layer == s.layer)) other.m_Playing = false;
			m_Queue.Clear();
			s.m_Playing = true;
			s.m_StartTime = Time.time;
			return true;
		}

		public void CrossFade(string animation) { Play(animation); }

		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

		/// <summary>Plays the clip once the ones playing now have ended.</summary>
		public AnimationState CrossFadeQueued(string animation) { return PlayQueued(animation); }

		public AnimationState CrossFadeQueued(string animation, float fadeLength) { return PlayQueued(animation); }

		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) { return PlayQueued(animation); }

		public AnimationState PlayQueued(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return null;
			Advance();
			bool any = false;
			foreach (AnimationState other in m_States) if (other.IsRunning(wrapMode)) any = true;
			if (!any) Play(animation);
			else m_Queue.Add(animation);
			return s;
		}

		/// <summary>Starts the next queued clip when the playing ones have ended.</summary>
		void Advance()
		{
			while (m_Queue.Count > 0)
			{
				float end = float.NegativeInfinity;
				foreach (AnimationState s in m_States)
				{
					if (!s.m_Playing) continue;
					if (s.IsRunning(wrapMode)) return;
					float e = s.m_StartTime + (s.speed != 0f ? s.length / System.Math.Abs(s.speed) : 0f);
					if (e > end) end = e;
				}
				string next = m_Queue[0];
				m_Queue.RemoveAt(0);
				AnimationState ns = this[next];
				if (ns == null) continue;
				foreach (AnimationState other in m_States) other.m_Playing = false;
				ns.m_Playing = true;
				ns.m_StartTime = end > float.NegativeInfinity ? end : Time.time;
			}
		}

		public void Stop()
		{
			m_Queue.Clear();
			foreach (AnimationState s in m_States) s.m_Playing = false;
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null) s.m_Playing = false;
		}

		public void Sample() { }

		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }
	}
}
