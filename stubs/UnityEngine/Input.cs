// Stands in for the Unity engine: UnityEngine.Input. There is no device: a host sets keys, buttons, axes and the mouse.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_PendingDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_PendingUp = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

		static string s_PendingString = "";

		/// <summary>The characters typed during this frame; a host types them with TypeString.</summary>
		public static string inputString { get; private set; } = "";

		/// <summary>For a host: characters typed; inputString holds them during the next frame.</summary>
		public static void TypeString(string text) { s_PendingString += text; }

		/// <summary>The mouse in screen pixels; a host sets it.</summary>
		public static Vector3 mousePosition { get; set; }

		/// <summary>For a host: a key goes down or up; GetKeyDown/GetKeyUp see it during the next frame.</summary>
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed)
			{
				if (s_Held.Add(key)) s_PendingDown.Add(key);
			}
			else if (s_Held.Remove(key)) s_PendingUp.Add(key);
		}

		/// <summary>For a host: a mouse button (0 left, 1 right, 2 middle) goes down or up.</summary>
		public static void SetMouseButton(int button, bool pressed) { SetKey(KeyCode.Mouse0 + button, pressed); }

		/// <summary>For a host: the value of a named axis ("Mouse ScrollWheel", ...).</summary>
		public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

		/// <summary>Start of a frame: the presses and releases since the last frame become this frame's.</summary>
		internal static void BeginFrame()
		{
			s_Down.Clear();
			s_Up.Clear();
			s_Down.UnionWith(s_PendingDown);
			s_Up.UnionWith(s_PendingUp);
			s_PendingDown.Clear();
			s_PendingUp.Clear();
			inputString = s_PendingString;
			s_PendingString = "";
		}

		/// <summary>A key (not a mouse button) that went down this frame, or None.</summary>
		internal static KeyCode KeyPressed()
		{
			foreach (KeyCode key in s_Down)
				if (key < KeyCode.Mouse0 || key > KeyCode.Mouse6) return key;
			return KeyCode.None;
		}

		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		public static float GetAxis(string axisName)
		{
			float v;
			return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
		}
	}
}
