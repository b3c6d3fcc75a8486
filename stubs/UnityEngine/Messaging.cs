// Stands in for the Unity engine: finds and calls scripts' methods by name (messages, life cycle).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messaging
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<(Type, string), MethodInfo[]> s_Methods = new Dictionary<(Type, string), MethodInfo[]>();

		/// <summary>The instance methods of that name, most derived first, private ones of base classes too.</summary>
		static MethodInfo[] Methods(Type type, string name)
		{
			MethodInfo[] found;
			if (s_Methods.TryGetValue((type, name), out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Declared))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					// an override is found on the most derived class already
					bool hidden = false;
					foreach (MethodInfo seen in list)
						if (seen.GetBaseDefinition() == m.GetBaseDefinition() && SameParameters(seen, m)) { hidden = true; break; }
					if (!hidden) list.Add(m);
				}
			}
			found = list.ToArray();
			s_Methods[(type, name)] = found;
			return found;
		}

		static bool SameParameters(MethodInfo a, MethodInfo b)
		{
			ParameterInfo[] pa = a.GetParameters(), pb = b.GetParameters();
			if (pa.Length != pb.Length) return false;
			for (int i = 0; i < pa.Length; i++) if (pa[i].ParameterType != pb[i].ParameterType) return false;
			return true;
		}

		internal static MethodInfo FindLifecycle(Type type, string name)
		{
			foreach (MethodInfo m in Methods(type, name))
				if (m.GetParameters().Length == 0) return m;
			return null;
		}

		internal static void CallLifecycle(object target, string name)
		{
			MethodInfo m = FindLifecycle(target.GetType(), name);
			if (m != null) Call(target, m, null);
		}

		/// <summary>The method that a message with that value reaches: one taking the value, else one taking nothing.</summary>
		internal static MethodInfo FindMessage(Type type, string name, object value, bool valueGiven)
		{
			MethodInfo none = null;
			foreach (MethodInfo m in Methods(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					if (none == null) none = m;
				}
				else if (ps.Length == 1 && (valueGiven || value != null))
				{
					Type pt = ps[0].ParameterType;
					if (value == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(value))
						return m;
				}
			}
			if (none != null) return none;
			if (value == null)
			{
				foreach (MethodInfo m in Methods(type, name))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && !ps[0].ParameterType.IsValueType) return m;
				}
			}
			return null;
		}

		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		/// <summary>Sends a message to the scripts of one GameObject; true when some script has the method.</summary>
		internal static bool SendTo(GameObject go, string methodName, object value, bool valueGiven)
		{
			bool received = false;
			Component[] comps = go.m_Components.ToArray();
			foreach (Component c in comps)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.m_Destroyed) continue;
				MethodInfo m = FindMessage(mb.GetType(), methodName, value, valueGiven);
				if (m == null) continue;
				received = true;
				object[] args = m.GetParameters().Length == 1 ? new object[] { value } : null;
				Call(mb, m, args);
			}
			return received;
		}
	}
}
