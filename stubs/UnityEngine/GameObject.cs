// Stands in for the Unity engine: UnityEngine.GameObject, an object of the scene with its components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps a scene object's components, activation state, tag and layer in memory, and runs
	/// Awake, OnEnable and OnDisable itself as objects and components become active or inactive.
	/// Unlike Unity, it accepts any tag string and any layer number.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroyOnLoad;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			m_Name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			EngineLoop.Register(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }

		public Transform transform { get { return m_Transform; } }

		public string tag
		{
			get { return m_Tag; }
			// Any non-null string is kept as the tag. Unity throws when the tag is not defined in
			// the project's tag list.
			set { m_Tag = value ?? "Untagged"; }
		}

		/// <summary>
		/// Any int is kept here. Unity accepts only layers 0 to 31 and logs an error for any other
		/// value.
		/// </summary>
		public int layer { get; set; }

		public bool isStatic { get; set; }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return !m_Destroyed;
			}
		}

		[Obsolete("use activeSelf/activeInHierarchy")]
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			bool now = activeInHierarchy;
			if (was == now) return;
			if (now) ActivateHierarchy();
			else DeactivateHierarchy();
		}

		/// <summary>Awake and OnEnable of the scripts of this object and its active children, as it becomes active.</summary>
		internal void ActivateHierarchy()
		{
			if (m_Destroyed || !activeInHierarchy) return;
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.m_Destroyed || (object)mb.m_GameObject != this) continue;
				if (!activeInHierarchy) return;
				mb.EngineAwake();
				if (mb.m_Enabled && !mb.m_Destroyed && activeInHierarchy) mb.EngineEnable();
			}
			foreach (Transform child in m_Transform.m_Children.ToArray())
				if (child.m_GameObject.m_ActiveSelf) child.m_GameObject.ActivateHierarchy();
		}

		/// <summary>OnDisable of the enabled scripts of this object and its active children; their coroutines stop.</summary>
		internal void DeactivateHierarchy()
		{
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.m_Destroyed) continue;
				if (mb.m_Enabled && mb.m_Awoken) mb.EngineDisable();
				EngineLoop.StopCoroutines(mb, co => true);
			}
			foreach (Transform child in m_Transform.m_Children.ToArray())
				if (child.m_GameObject.m_ActiveSelf) child.m_GameObject.DeactivateHierarchy();
		}

		// ---- components ----

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + componentType);
				return null;
			}
			if (componentType == typeof(Transform)) return m_Transform;
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && (object)GetComponent(t) == null) AddComponent(t);
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			AttachComponent(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && activeInHierarchy)
			{
				mb.EngineAwake();
				if (mb.m_Enabled && !mb.m_Destroyed && activeInHierarchy) mb.EngineEnable();
			}
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal void AttachComponent(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null) EngineLoop.RegisterBehaviour(mb);
			else if (c is Collider) EngineLoop.RegisterCollider((Collider)c);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c is T) return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> result = new List<Component>();
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) result.Add(c);
			return result.ToArray();
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			GetComponents<T>(result);
			return result.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c is T) results.Add((T)(object)c);
		}

		/// <summary>This object and its descendants, depth first (inactive ones only when asked).</summary>
		internal void CollectHierarchy(List<GameObject> list, bool includeInactive)
		{
			if (m_Destroyed || (!includeInactive && !activeInHierarchy)) return;
			list.Add(this);
			foreach (Transform child in m_Transform.m_Children)
				child.m_GameObject.CollectHierarchy(list, includeInactive);
		}

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			Component[] all = GetComponentsInChildren(type, includeInactive);
			return all.Length > 0 ? all[0] : null;
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<GameObject> gos = new List<GameObject>();
			CollectHierarchy(gos, includeInactive);
			List<Component> result = new List<Component>();
			foreach (GameObject go in gos)
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) result.Add(c);
			return result.ToArray();
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			GetComponentsInChildren<T>(includeInactive, result);
			return result.ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren<T>(false, results); }

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			List<GameObject> gos = new List<GameObject>();
			CollectHierarchy(gos, includeInactive);
			foreach (GameObject go in gos)
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && c is T) results.Add((T)(object)c);
		}

		public Component GetComponentInParent(Type type)
		{
			Component[] all = GetComponentsInParent(type, false);
			return all.Length > 0 ? all[0] : null;
		}

		public T GetComponentInParent<T>()
		{
			T[] all = GetComponentsInParent<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		public Component[] GetComponentsInParent(Type type) { return GetComponentsInParent(type, false); }

		public Component[] GetComponentsInParent(Type type, bool includeInactive)
		{
			List<Component> result = new List<Component>();
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
			{
				GameObject go = t.m_GameObject;
				if (!includeInactive && !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) result.Add(c);
			}
			return result.ToArray();
		}

		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
			{
				GameObject go = t.m_GameObject;
				if (!includeInactive && !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && c is T) result.Add((T)(object)c);
			}
			return result.ToArray();
		}

		// ---- messages ----

		public void SendMessage(string methodName) { SendMessage(methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, false, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { SendMessage(methodName, value, true, options); }

		void SendMessage(string methodName, object value, bool valueGiven, SendMessageOptions options)
		{
			bool received = !m_Destroyed && activeInHierarchy && Messaging.SendTo(this, methodName, value, valueGiven);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, false, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { SendMessageUpwards(methodName, value, true, options); }

		void SendMessageUpwards(string methodName, object value, bool valueGiven, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
			{
				GameObject go = t.m_GameObject;
				if (!go.m_Destroyed && go.activeInHierarchy && Messaging.SendTo(go, methodName, value, valueGiven)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, true, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, false, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { BroadcastMessage(methodName, parameter, true, options); }

		void BroadcastMessage(string methodName, object value, bool valueGiven, SendMessageOptions options)
		{
			List<GameObject> gos = new List<GameObject>();
			CollectHierarchy(gos, false);
			bool received = false;
			foreach (GameObject go in gos)
				if (!go.m_Destroyed && Messaging.SendTo(go, methodName, value, valueGiven)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		// ---- finding ----

		/// <summary>An active object by name, or by path ("a/b/c"; a leading '/' starts at a root).</summary>
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name[0] == '/';
			string path = rooted ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			string rest = slash < 0 ? null : path.Substring(slash + 1);
			foreach (GameObject go in EngineLoop.AllGameObjects())
			{
				if (go.m_Name != first || !go.activeInHierarchy) continue;
				if (rooted && (object)go.m_Transform.m_Parent != null) continue;
				if (rest == null) return go;
				Transform found = go.m_Transform.Find(rest);
				if ((object)found != null && found.m_GameObject.activeInHierarchy) return found.m_GameObject;
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined simply matches nothing here and gives null. Unity throws for
		/// such a tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in EngineLoop.AllGameObjects())
				if (go.m_Tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives an empty array here, where Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> result = new List<GameObject>();
			foreach (GameObject go in EngineLoop.AllGameObjects())
				if (go.m_Tag == tag && go.activeInHierarchy) result.Add(go);
			return result.ToArray();
		}
	}
}
