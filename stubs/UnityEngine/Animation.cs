// Stands in for the Unity engine: UnityEngine.Animation, the legacy animation player; clips run for their length on the game clock, nothing moves.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		readonly List<string> m_Queue = new List<string>();
		AnimationClip m_Clip;

		/// <summary>The default clip (added as a state of its own name).</summary>
		public AnimationClip clip
		{
			get { return m_Clip; }
			set
			{
				m_Clip = value;
				if (value != null && this[value.name] == null) AddClip(value, value.name);
			}
		}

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

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s != null ? s.clip : null;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			m_States.RemoveAll(s => s.name == newName);
			m_States.Add(new AnimationState(newName, clip));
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

		/// <summary>Plays the clip from where its state stands (the start, once stopped), stopping the others.</summary>
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			m_Queue.Clear();
			foreach (AnimationState other in m_States)
				if (other != s) other.m_Playing = false;
			s.Start(wrapMode);
			return true;
		}

		public void CrossFade(string animation) { Play(animation); }

		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		/// <summary>Plays the clip once the ones playing now have run out.</summary>
		public AnimationState CrossFadeQueued(string animation) { return CrossFadeQueued(animation, 0.3f); }

		public AnimationState CrossFadeQueued(string animation, float fadeLength)
		{
			AnimationState s = this[animation];
			if (s == null) return null;
			if (!isPlaying) Play(animation);
			else m_Queue.Add(animation);
			return s;
		}

		/// <summary>Starts the queued clips whose turn has come (each when the one before ran out).</summary>
		void Advance()
		{
			while (m_Queue.Count > 0)
			{
				float end = float.NegativeInfinity;
				foreach (AnimationState s in m_States)
				{
					if (!s.m_Playing) continue;
					if (s.IsRunning(wrapMode)) return;
					if (s.EndsAt() > end) end = s.EndsAt();
				}
				AnimationState next = this[m_Queue[0]];
				m_Queue.RemoveAt(0);
				if (next == null) continue;
				foreach (AnimationState other in m_States) other.m_Playing = false;
				next.StartAt(end > float.NegativeInfinity ? end : Time.time);
			}
		}

		public void Stop()
		{
			m_Queue.Clear();
			foreach (AnimationState s in m_States) s.Stop();
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null) s.Stop();
		}

		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }
	}
}
