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
	}
}
