using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Does what the engine does when it loads a scene file: the objects are made (inactive, so
/// nothing wakes early), every serialized field of their scripts gets the value a scene gives it
/// (strings "", arrays and lists empty, [Serializable] classes made, references to objects real
/// objects), then the roots are switched on, which runs Awake and OnEnable. The scene's own
/// choices (names, extra scripts on an object, what starts switched off) come from the builder.
/// </summary>
public class SceneLoader
{
	/// <summary>How far references are followed from the objects the builder placed.</summary>
	const int MaxDepth = 3;

	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	readonly List<GameObject> roots = new List<GameObject>();
	readonly List<KeyValuePair<Component, int>> placed = new List<KeyValuePair<Component, int>>();
	readonly List<Component> all = new List<Component>();
	readonly List<GameObject> startOff = new List<GameObject>();
	GameObject prefabs;

	/// <summary>Scripts that the scene puts on the object of a field, beside the field's own type ("Owner.field").</summary>
	public readonly Dictionary<string, Type[]> extras = new Dictionary<string, Type[]>();

	/// <summary>Fields ("Owner.field") whose object the scene holds switched off until the game shows it.</summary>
	public readonly HashSet<string> off = new HashSet<string>();

	/// <summary>Types of objects that the game makes as it plays (the scene holds none): such fields stay empty.</summary>
	public readonly List<Type> none = new List<Type>();

	/// <summary>Fields ("Owner.field") that the scene leaves unset (the game sets them as it plays): they stay null.</summary>
	public readonly HashSet<string> unset = new HashSet<string>();

	/// <summary>Fields ("Owner.field") that name a prefab without saying so in their name.</summary>
	public readonly HashSet<string> prefab = new HashSet<string>();

	/// <summary>A root object of the scene.</summary>
	public GameObject Root(string name, params Type[] scripts)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		roots.Add(go);
		Add(go, scripts);
		return go;
	}

	/// <summary>An object under another one.</summary>
	public GameObject Child(GameObject parent, string name, params Type[] scripts)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		Add(go, scripts);
		return go;
	}

	/// <summary>A prefab: an object outside the scene (switched off), whose copies the game makes.</summary>
	public GameObject Prefab(string name, params Type[] scripts)
	{
		return Child(Prefabs(), name, scripts);
	}

	/// <summary>The holder of the prefabs: assets, so they outlive the scene.</summary>
	GameObject Prefabs()
	{
		if (prefabs == null)
		{
			prefabs = Root("(prefabs)");
			Object.DontDestroyOnLoad(prefabs);
		}
		return prefabs;
	}

	public T Get<T>(GameObject go) where T : Component
	{
		T c = go.GetComponent<T>();
		return c != null ? c : (T)Add(go, new[] { typeof(T) })[0];
	}

	Component[] Add(GameObject go, Type[] scripts)
	{
		Component[] result = new Component[scripts.Length];
		for (int i = 0; i < scripts.Length; i++)
		{
			result[i] = go.GetComponent(scripts[i]) ?? go.AddComponent(scripts[i]);
			if (result[i] != null) Placed(result[i], 0);
		}
		return result;
	}

	void Placed(Component c, int depth)
	{
		if (all.Contains(c)) return;
		all.Add(c);
		placed.Add(new KeyValuePair<Component, int>(c, depth));
	}

	/// <summary>
	/// Scripts that the project's execution order wakes with the others but starts after them: they
	/// stay disabled while the roots switch on, so their Start is queued last.
	/// </summary>
	public readonly List<Behaviour> startLast = new List<Behaviour>();

	/// <summary>The object stays switched off when the scene starts.</summary>
	public void StartOff(GameObject go) { startOff.Add(go); }

	/// <summary>Fills the fields, switches the roots on (Awake, OnEnable); Start comes with the next frame.</summary>
	public void Load()
	{
		for (int i = 0; i < placed.Count; i++)
		{
			Component c = placed[i].Key;
			int depth = placed[i].Value;
			for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if (Serialized(f)) FillField(c, c, f, depth);
		}
		foreach (GameObject go in startOff) go.SetActive(false);
		foreach (Behaviour b in startLast) b.enabled = false;
		foreach (GameObject root in roots)
			if (root != prefabs && !startOff.Contains(root)) root.SetActive(true);
		foreach (Behaviour b in startLast) b.enabled = true;
	}

	static bool Serialized(FieldInfo f)
	{
		if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
		return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
	}

	/// <summary>Scripts of the UI kit and the other libraries: the scene leaves their references as they are.</summary>
	static bool IsLibrary(Type t)
	{
		if (t.Assembly == typeof(Object).Assembly) return true;
		string ns = t.Namespace;
		if (ns != null && ns != "AI" && !ns.StartsWith("AI.") && ns != "ZenleNo") return true;
		return t.Name.StartsWith("UI") || t.Name.StartsWith("Tween") || t.Name.StartsWith("NGUI");
	}

	void FillField(Component owner, object target, FieldInfo f, int depth)
	{
		Type type = f.FieldType;
		object value = f.GetValue(target);
		if (value != null || unset.Contains(f.DeclaringType.Name + "." + f.Name)) return;
		object made = Make(owner, f.Name, f.DeclaringType.Name + "." + f.Name, type, depth, IsLibrary(f.DeclaringType));
		if (made != null) f.SetValue(target, made);
	}

	object Make(Component owner, string name, string key, Type type, int depth, bool library)
	{
		if (type == typeof(string)) return string.Empty;
		if (type.IsArray && type.GetArrayRank() == 1 && Storable(type.GetElementType())) return Array.CreateInstance(type.GetElementType(), 0);
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && Storable(type.GetGenericArguments()[0])) return Activator.CreateInstance(type);
		if (typeof(Object).IsAssignableFrom(type))
		{
			if (library || depth >= MaxDepth) return null;
			return MakeObject(owner, name, key, type, depth);
		}
		if (type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null
			&& !typeof(Delegate).IsAssignableFrom(type) && !typeof(IEnumerable).IsAssignableFrom(type))
		{
			if (depth >= MaxDepth) return null;
			object o = Activator.CreateInstance(type);
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if (Serialized(f)) FillField(owner, o, f, depth + 1);
			return o;
		}
		return null;
	}

	static bool Storable(Type t)
	{
		return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false);
	}

	/// <summary>
	/// A reference to an object of the scene that the builder left unset: its own new object under
	/// the owner, named after the field, with the field's script (a builder sets the fields that
	/// point at another object of the scene). Fields that name a prefab or template get an object
	/// that is not in the scene (its copies are).
	/// </summary>
	object MakeObject(Component owner, string name, string key, Type type, int depth)
	{
		bool prefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("template", StringComparison.OrdinalIgnoreCase) >= 0 || this.prefab.Contains(key);
		bool component = typeof(Component).IsAssignableFrom(type);
		// Assets: a plain one of the field's kind (a material, a mesh, a texture); others stay empty.
		if (type == typeof(Material)) return new Material(Shader.Find("Standard")) { name = name };
		if (type == typeof(Mesh)) return new Mesh { name = name };
		if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(32, 32) { name = name };
		if (!component && type != typeof(GameObject)) return null;
		if (!prefab && none.Any(t => t.IsAssignableFrom(type))) return null;
		if (component && (type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour))) return null;
		GameObject go;
		if (prefab)
		{
			go = new GameObject(name);
			go.transform.parent = Prefabs().transform;
		}
		else
		{
			go = new GameObject(name);
			go.transform.parent = owner.transform;
		}
		Component made = null;
		if (component)
		{
			made = type == typeof(Transform) ? go.transform : go.AddComponent(type);
			if (made == null) return null;
			if (!(made is Transform)) Placed(made, depth + 1);
			// A renderer or a projector of a scene draws with a material.
			Renderer renderer = made as Renderer;
			if (renderer != null) renderer.sharedMaterial = new Material(Shader.Find("Standard"));
			Projector projector = made as Projector;
			if (projector != null) projector.material = new Material(Shader.Find("Standard"));
		}
		Type[] more;
		if (extras.TryGetValue(key, out more))
			foreach (Type t in more)
			{
				Component c = go.GetComponent(t) ?? go.AddComponent(t);
				if (c != null) Placed(c, depth + 1);
			}
		if (off.Contains(key) && !prefab) startOff.Add(go);
		if (!component) return go;
		return made;
	}
}
