// Stands in for the Unity engine: UnityEngine.Coroutine, a routine stepped by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Root;
		internal readonly string m_MethodName;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal bool m_Running;
		/// <summary>The routine threw (or waited on one that did): it ended, and so do the routines waiting on it.</summary>
		internal bool m_Failed;

		// what the routine waits for
		object m_Wait;
		int m_WaitFrame;
		float m_ResumeTime;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_Owner = owner;
			m_Root = routine;
			m_MethodName = methodName;
			m_Stack.Push(routine);
		}

		internal bool waitsForEndOfFrame { get { return m_Wait is WaitForEndOfFrame; } }

		internal void Stop() { m_Done = true; m_Stack.Clear(); m_Wait = null; }

		/// <summary>Whether the routine may go on now (endOfFrame: the end-of-frame phase of the loop).</summary>
		internal bool IsReady(bool endOfFrame)
		{
			if (m_Done || m_Running) return false;
			object w = m_Wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is Coroutine) return ((Coroutine)w).m_Done;
			if (Time.frameCount <= m_WaitFrame) return false;
			if (w is WaitForSeconds) return Time.time >= m_ResumeTime;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return true;
		}

		/// <summary>Runs the routine up to its next yield.</summary>
		internal void Step()
		{
			if (m_Done) return;
			Coroutine awaited = m_Wait as Coroutine;
			if (awaited != null && awaited.m_Failed)
			{
				m_Failed = true;
				Stop();
				return;
			}
			m_Running = true;
			try
			{
				while (true)
				{
					if (m_Done) return;
					if (m_Stack.Count == 0) { m_Done = true; return; }
					if (m_Owner.m_Destroyed) { Stop(); return; }
					IEnumerator top = m_Stack.Peek();
					bool moved;
					try
					{
						moved = top.MoveNext();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
						m_Failed = true;
						Stop();
						return;
					}
					if (m_Done) return;
					if (!moved)
					{
						m_Stack.Pop();
						continue;
					}
					object y = top.Current;
					IEnumerator nested = y as IEnumerator;
					if (nested != null)
					{
						m_Stack.Push(nested);
						continue;
					}
					m_Wait = y;
					m_WaitFrame = Time.frameCount;
					WaitForSeconds wfs = y as WaitForSeconds;
					if (wfs != null) m_ResumeTime = Time.time + wfs.m_Seconds;
					return;
				}
			}
			finally
			{
				m_Running = false;
			}
		}
	}
}
