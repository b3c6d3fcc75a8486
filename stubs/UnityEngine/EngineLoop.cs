// Stands in for the Unity engine: the frame loop that a host calls, and the engine's lists of live objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// The engine's player loop. A host calls <see cref="RunFrame"/> once a frame: Start for the scripts that
	/// have not started, FixedUpdate, Update, coroutines and invokes, LateUpdate, OnGUI, coroutines waiting
	/// for the end of the frame, then the destroys and a level load asked for during the frame; and
	/// <see cref="Quit"/> at the end of the run.
	/// </summary>
	public static class EngineLoop
	{
		/// <summary>Seconds that one frame moves the game clock (before Time.timeScale).</summary>
		public static float frameStep = 1f / 30f;

		/// <summary>Raised at the end of the frame in which Application.LoadLevel* asked for a scene: (name, additive).</summary>
		public static event Action<string, bool> levelRequested;

		static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Collider> s_Colliders = new List<Collider>();
		static readonly List<Object> s_Assets = new List<Object>();
		static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
		static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();
		static readonly List<PendingLevel> s_Levels = new List<PendingLevel>();
		static bool s_RemovedBehaviours;

		class PendingInvoke
		{
			public MonoBehaviour owner;
			public string methodName;
			public float due;
			public float rate;
			public bool cancelled;
		}

		struct PendingDestroy
		{
			public Object target;
			public float due;
		}

		struct PendingLevel
		{
			public string name;
			public bool additive;
			public AsyncOperation operation;
		}

		// ---- the frame ----

		/// <summary>Runs one frame.</summary>
		public static void RunFrame()
		{
			// The clock moves by the fixed frameStep each frame, not by the real time elapsed as
			// in Unity, so at the default step every frame is 1/30 s however long it took to run.
			Time.Advance(frameStep);
			Input.BeginFrame();

			RunStarts();

			// FixedUpdate runs exactly once per frame here, whereas Unity runs it zero or more
			// times a frame to keep pace with Time.fixedDeltaTime.
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (Runs(mb)) CallIfPresent(mb, "FixedUpdate");

			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (Runs(mb)) CallIfPresent(mb, "Update");

			StepCoroutines(false);
			RunInvokes();

			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (Runs(mb)) CallIfPresent(mb, "LateUpdate");

			// The GUI pass: one event a frame, holding the key pressed in it (None when there is none).
			Event.current = new Event { keyCode = Input.KeyPressed() };
			// Unity calls OnGUI several times a frame, once for each GUI event such as layout,
			// repaint and every input; here each running script gets a single call.
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (Runs(mb)) CallIfPresent(mb, "OnGUI");
			Event.current = null;

			StepCoroutines(true);
			ProcessDestroys();
			ProcessLevels();
		}

		/// <summary>The end of the run, as the engine ends it: OnApplicationQuit on the scripts of the active objects, then every object destroyed.</summary>
		public static void Quit()
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken && mb.m_GameObject.activeInHierarchy) CallIfPresent(mb, "OnApplicationQuit");
			foreach (GameObject go in s_GameObjects.ToArray())
				if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null) DestroyNow(go);
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.m_Destroyed && mb.m_Started && mb.m_Enabled && mb.m_GameObject.activeInHierarchy;
		}

		static void CallIfPresent(MonoBehaviour mb, string name)
		{
			System.Reflection.MethodInfo m = Messaging.FindLifecycle(mb.GetType(), name);
			if (m != null) Messaging.Call(mb, m, null);
		}

		static void RunStarts()
		{
			while (s_PendingStart.Count > 0)
			{
				MonoBehaviour[] batch = s_PendingStart.ToArray();
				s_PendingStart.Clear();
				foreach (MonoBehaviour mb in batch)
				{
					if (mb.m_Destroyed || mb.m_Started) { mb.m_StartQueued = false; continue; }
					if (!mb.isActiveAndEnabled) { mb.m_StartQueued = false; continue; }
					mb.EngineStart();
				}
			}
		}

		internal static void QueueStart(MonoBehaviour mb) { s_PendingStart.Add(mb); }

		// ---- registries ----

		internal static void Register(GameObject go) { s_GameObjects.Add(go); }

		internal static void RegisterBehaviour(MonoBehaviour mb) { s_Behaviours.Add(mb); }

		internal static void RegisterCollider(Collider c) { s_Colliders.Add(c); }

		internal static void RegisterAsset(Object o) { s_Assets.Add(o); }

		internal static List<GameObject> AllGameObjects() { return s_GameObjects; }

		internal static List<Collider> AllColliders()
		{
			s_Colliders.RemoveAll(c => c.m_Destroyed);
			return s_Colliders;
		}

		/// <summary>The live objects of a type: components and GameObjects of active objects (all when includeInactive), and loaded assets.</summary>
		internal static Object[] FindObjects(Type type, bool includeInactive)
		{
			List<Object> result = new List<Object>();
			if (type == null) return result.ToArray();
			bool wantsGameObjects = type.IsAssignableFrom(typeof(GameObject));
			bool wantsComponents = typeof(Component).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(Component)) || type.IsInterface;
			if (wantsGameObjects || wantsComponents)
			{
				foreach (GameObject go in s_GameObjects)
				{
					if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
					if (wantsGameObjects) result.Add(go);
					if (!wantsComponents) continue;
					foreach (Component c in go.m_Components)
						if (!c.m_Destroyed && type.IsInstanceOfType(c)) result.Add(c);
				}
			}
			s_Assets.RemoveAll(o => o.m_Destroyed);
			foreach (Object o in s_Assets)
				if (type.IsInstanceOfType(o)) result.Add(o);
			return result.ToArray();
		}

		// ---- coroutines ----

		internal static void AddCoroutine(Coroutine c) { s_Coroutines.Add(c); }

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_Coroutines)
				if ((object)c.m_Owner == owner && !c.m_Done && match(c)) c.Stop();
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done) continue;
				if (c.m_Owner.m_Destroyed) { c.Stop(); continue; }
				if (c.IsReady(endOfFrame)) c.Step();
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		// ---- invokes ----

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float rate)
		{
			s_Invokes.Add(new PendingInvoke { owner = owner, methodName = methodName, due = Time.time + time, rate = rate });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string methodName)
		{
			foreach (PendingInvoke p in s_Invokes)
				if ((object)p.owner == owner && (methodName == null || p.methodName == methodName)) p.cancelled = true;
			s_Invokes.RemoveAll(p => p.cancelled);
		}

		internal static bool IsInvoking(MonoBehaviour owner, string methodName)
		{
			foreach (PendingInvoke p in s_Invokes)
				if (!p.cancelled && (object)p.owner == owner && (methodName == null || p.methodName == methodName)) return true;
			return false;
		}

		static void RunInvokes()
		{
			foreach (PendingInvoke p in s_Invokes.ToArray())
			{
				if (p.cancelled) continue;
				if (p.owner.m_Destroyed) { p.cancelled = true; continue; }
				if (Time.time < p.due) continue;
				if (p.rate > 0f) p.due += p.rate;
				else p.cancelled = true;
				System.Reflection.MethodInfo m = Messaging.FindLifecycle(p.owner.GetType(), p.methodName);
				if (m == null)
				{
					Debug.LogError("Trying to Invoke method: " + p.owner.GetType().Name + "." + p.methodName + " couldn't be called.");
					p.cancelled = true;
					continue;
				}
				Messaging.Call(p.owner, m, null);
			}
			s_Invokes.RemoveAll(p => p.cancelled);
		}

		// ---- destroying ----

		internal static void ScheduleDestroy(Object obj, float t)
		{
			obj.m_DestroyPending = true;
			s_Destroys.Add(new PendingDestroy { target = obj, due = t > 0f ? Time.time + t : float.NegativeInfinity });
		}

		static void ProcessDestroys()
		{
			if (s_Destroys.Count == 0) return;
			PendingDestroy[] due = s_Destroys.FindAll(d => d.due <= Time.time).ToArray();
			s_Destroys.RemoveAll(d => d.due <= Time.time);
			foreach (PendingDestroy d in due) DestroyNow(d.target);
		}

		/// <summary>Destroys at once: OnDisable and OnDestroy of the scripts, out of the tree and the lists.</summary>
		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			obj.m_DestroyPending = true;
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				DestroyGameObject(go);
				return;
			}
			Component comp = obj as Component;
			if ((object)comp != null && (object)comp.m_GameObject != null)
			{
				GameObject owner = comp.m_GameObject;
				MonoBehaviour mb = comp as MonoBehaviour;
				if ((object)mb != null)
				{
					if (mb.m_Enabled && mb.m_Awoken && owner.activeInHierarchy) mb.EngineDisable();
					StopCoroutines(mb, c => true);
					CancelInvokes(mb, null);
					if (mb.m_Awoken) Messaging.CallLifecycle(mb, "OnDestroy");
					s_RemovedBehaviours = true;
				}
				comp.OnEngineDestroy();
				owner.m_Components.Remove(comp);
				comp.m_Destroyed = true;
				CompactBehaviours();
				return;
			}
			obj.OnEngineDestroy();
			obj.m_Destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.activeInHierarchy) go.DeactivateHierarchy();
			List<GameObject> all = new List<GameObject>();
			go.CollectHierarchy(all, true);
			foreach (GameObject g in all)
			{
				g.m_DestroyPending = true;
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb == null || mb.m_Destroyed) continue;
					StopCoroutines(mb, co => true);
					CancelInvokes(mb, null);
					if (mb.m_Awoken) Messaging.CallLifecycle(mb, "OnDestroy");
				}
			}
			Transform parent = go.m_Transform.m_Parent;
			if ((object)parent != null)
			{
				parent.m_Children.Remove(go.m_Transform);
				go.m_Transform.m_Parent = null;
			}
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_Components)
				{
					c.OnEngineDestroy();
					c.m_Destroyed = true;
					c.m_DestroyPending = true;
				}
				g.m_Destroyed = true;
			}
			HashSet<GameObject> gone = new HashSet<GameObject>(all);
			s_GameObjects.RemoveAll(g => gone.Contains(g));
			s_RemovedBehaviours = true;
			CompactBehaviours();
		}

		static void CompactBehaviours()
		{
			if (!s_RemovedBehaviours) return;
			s_RemovedBehaviours = false;
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
		}

		// ---- levels ----

		internal static AsyncOperation RequestLevel(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			s_Levels.Add(new PendingLevel { name = name, additive = additive, operation = op });
			return op;
		}

		/// <summary>
		/// No scene content is loaded here: a non-additive load only destroys the root objects not
		/// kept by DontDestroyOnLoad and records the name, the levelRequested handler must build
		/// the scene, and the operation completes in this same frame.
		/// </summary>
		static void ProcessLevels()
		{
			if (s_Levels.Count == 0) return;
			PendingLevel[] levels = s_Levels.ToArray();
			s_Levels.Clear();
			foreach (PendingLevel level in levels)
			{
				if (!level.additive)
				{
					foreach (GameObject go in s_GameObjects.ToArray())
						if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
					Application.SetLoadedLevel(level.name);
				}
				Action<string, bool> handler = levelRequested;
				if (handler != null) handler(level.name, level.additive);
				level.operation.Complete();
			}
		}
	}
}
