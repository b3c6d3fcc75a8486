// Stands in for the Unity engine: UnityEngine.MonoBehaviour, the base of the game's scripts.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_StartQueued;

		public static void print(object message) { Debug.Log(message); }

		// ---- life cycle, run by the engine ----

		internal void EngineAwake()
		{
			if (m_Awoken) return;
			m_Awoken = true;
			Messaging.CallLifecycle(this, "Awake");
		}

		internal void EngineEnable()
		{
			Messaging.CallLifecycle(this, "OnEnable");
			if (!m_Started && !m_StartQueued)
			{
				m_StartQueued = true;
				EngineLoop.QueueStart(this);
			}
		}

		internal void EngineDisable()
		{
			Messaging.CallLifecycle(this, "OnDisable");
		}

		internal void EngineStart()
		{
			m_StartQueued = false;
			if (m_Started) return;
			m_Started = true;
			MethodInfo start = Messaging.FindLifecycle(GetType(), "Start");
			if (start == null) return;
			object result = Messaging.Call(this, start, null);
			IEnumerator routine = result as IEnumerator;
			if (routine != null) StartCoroutine(routine);
		}

		// ---- coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				Debug.LogError("Coroutine continue failure: the routine is null");
				return null;
			}
			if ((object)m_GameObject == null || m_Destroyed || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine, null);
			EngineLoop.AddCoroutine(c);
			c.Step();
			return c;
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Messaging.FindMessage(GetType(), methodName, value, true);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			if ((object)m_GameObject == null || m_Destroyed || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			object[] args = m.GetParameters().Length == 1 ? new object[] { value } : null;
			IEnumerator routine = (IEnumerator)Messaging.Call(this, m, args);
			if (routine == null) return null;
			Coroutine c = new Coroutine(this, routine, methodName);
			EngineLoop.AddCoroutine(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			if (routine == null) return;
			EngineLoop.StopCoroutines(this, c => c.m_Root == routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine == null) return;
			EngineLoop.StopCoroutines(this, c => c == routine);
		}

		public void StopCoroutine(string methodName)
		{
			EngineLoop.StopCoroutines(this, c => c.m_MethodName == methodName);
		}

		public void StopAllCoroutines()
		{
			EngineLoop.StopCoroutines(this, c => true);
		}

		// ---- invokes ----

		public void Invoke(string methodName, float time)
		{
			EngineLoop.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			// repeatRate is passed on unchecked here. Unity throws when it is not above 0.00001.
			EngineLoop.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke() { EngineLoop.CancelInvokes(this, null); }

		public void CancelInvoke(string methodName) { EngineLoop.CancelInvokes(this, methodName); }

		public bool IsInvoking() { return EngineLoop.IsInvoking(this, null); }

		public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }
	}
}
