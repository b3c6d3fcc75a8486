// Stands in for the Unity engine: UnityEngine.ScriptableObject, a script's data object outside the scene.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public ScriptableObject()
		{
			EngineLoop.RegisterAsset(this);
		}

		internal void EngineCreated()
		{
			Messaging.CallLifecycle(this, "Awake");
			Messaging.CallLifecycle(this, "OnEnable");
		}

		internal override void OnEngineDestroy()
		{
			Messaging.CallLifecycle(this, "OnDisable");
			Messaging.CallLifecycle(this, "OnDestroy");
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) return null;
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.m_Name = "";
			so.EngineCreated();
			return so;
		}

		public static ScriptableObject CreateInstance(string className)
		{
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				foreach (Type t in a.GetTypes())
					if (t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
			}
			Debug.LogError("Instance of " + className + " couldn't be created because there is no script with that name.");
			return null;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}
}
