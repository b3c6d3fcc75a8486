// Stands in for the Unity engine: Object.Instantiate, a deep copy of a GameObject tree or of an asset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		const int MaxDepth = 7;

		internal static Object Instantiate(Object original, Transform parent, bool worldSpace, bool setPose, Vector3 position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject;
			if ((object)srcRoot == null && original is Component) srcRoot = ((Component)original).m_GameObject;
			if ((object)srcRoot == null)
			{
				Object asset = CloneAsset(original);
				asset.m_Name = original.m_Name + "(Clone)";
				return asset;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyTree(srcRoot, null, map, pairs);
			root.m_Name = srcRoot.m_Name + "(Clone)";
			foreach (KeyValuePair<Component, Component> pair in pairs)
				CopyFields(pair.Key, pair.Value, map, true);

			Transform t = root.m_Transform;
			if ((object)parent != null)
			{
				t.SetParent(parent, false);
				if (setPose)
				{
					t.position = position;
					t.rotation = rotation;
				}
				else if (worldSpace)
				{
					t.position = srcRoot.m_Transform.position;
					t.rotation = srcRoot.m_Transform.rotation;
				}
			}
			else if (setPose)
			{
				t.localPosition = position;
				t.localRotation = rotation;
			}
			root.m_ActiveSelf = srcRoot.m_ActiveSelf;
			if (root.activeInHierarchy) root.ActivateHierarchy();

			if (original is Component) return map[original];
			return root;
		}

		/// <summary>Makes the objects and components of the tree (inactive at the top while it is built).</summary>
		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.m_Name);
			dst.m_ActiveSelf = (object)parent == null ? false : src.m_ActiveSelf;
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.isStatic = src.isStatic;
			dst.hideFlags = src.hideFlags;
			map[src] = dst;
			map[src.m_Transform] = dst.m_Transform;
			Transform st = src.m_Transform, dt = dst.m_Transform;
			if ((object)parent != null)
			{
				dt.m_Parent = parent;
				parent.m_Children.Add(dt);
			}
			dt.localPosition = st.localPosition;
			dt.localRotation = st.localRotation;
			dt.localScale = st.localScale;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				Behaviour b = copy as Behaviour;
				if ((object)b != null) b.m_Enabled = ((Behaviour)c).m_Enabled;
				dst.AttachComponent(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in st.m_Children)
				if (!child.m_Destroyed) CopyTree(child.m_GameObject, dt, map, pairs);
			return dst;
		}

		static Object CloneAsset(Object original)
		{
			Type type = original.GetType();
			if (type.Assembly == typeof(Object).Assembly) return original.CloneAsset();
			// a script's asset (ScriptableObject): its serialized fields, as the engine copies them
			Object copy = (Object)Activator.CreateInstance(type, true);
			copy.hideFlags = original.hideFlags;
			CopyFields(original, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance), false);
			if (copy is ScriptableObject) ((ScriptableObject)copy).EngineCreated();
			return copy;
		}

		/// <summary>Field values from one object to its copy: the engine's own components wholly, scripts' serialized fields.</summary>
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, bool engineComponents)
		{
			Type type = src.GetType();
			bool engineType = type.Assembly == typeof(Object).Assembly;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
				&& t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
			{
				bool engineLevel = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(Declared))
				{
					if (f.IsLiteral || f.IsStatic) continue;
					if (engineLevel)
					{
						if (f.IsInitOnly) continue;
						f.SetValue(dst, CopyValue(f.GetValue(src), map, 0, true));
						continue;
					}
					if (!IsSerializedField(f)) continue;
					object value = f.GetValue(src);
					if (!IsSerializableType(f.FieldType)) continue;
					f.SetValue(dst, CopyValue(value, map, 0, false));
				}
			}
		}

		static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsNotSerialized) return false;
			if (f.IsPublic) return true;
			return f.IsDefined(typeof(SerializeField), true);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth, bool whole)
		{
			// A null field stays null in the copy, while Unity's serializer gives a null array,
			// List or serializable-class field a new empty instance; null object references stay
			// null in both.
			if (value == null) return null;
			Object obj = value as Object;
			if ((object)obj != null)
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || value is decimal) return value;
			if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return value;
			if (depth >= MaxDepth) return null;
			Array array = value as Array;
			if (array != null)
			{
				if (array.Rank != 1) return whole ? array.Clone() : null;
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1, whole), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value) list.Add(CopyValue(item, map, depth + 1, whole));
				return list;
			}
			if (whole) return value;
			if (!IsSerializableType(t)) return null;
			// The copy takes the value's runtime type, so a derived instance stays derived;
			// Unity's serializer copies such a field by its declared type.
			object result = t.IsValueType ? Activator.CreateInstance(t) : CreateInstance(t);
			for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
			{
				foreach (FieldInfo f in bt.GetFields(Declared))
				{
					if (f.IsLiteral || f.IsStatic || !IsSerializedField(f) || !IsSerializableType(f.FieldType)) continue;
					f.SetValue(result, CopyValue(f.GetValue(value), map, depth + 1, false));
				}
			}
			return result;
		}

		static object CreateInstance(Type t)
		{
			ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
		}
	}
}
