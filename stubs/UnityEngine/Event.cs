// Stands in for the Unity engine: UnityEngine.Event, the GUI event being handled (a blank one unless a host sets it).
namespace UnityEngine
{
	public sealed class Event
	{
		static Event s_Current = new Event();

		public static Event current
		{
			get { return s_Current; }
			set { s_Current = value ?? new Event(); }
		}

		public EventType type { get; set; } = EventType.Layout;
		public KeyCode keyCode { get; set; }
		public char character { get; set; }
		public Vector2 mousePosition { get; set; }
		public int button { get; set; }
		public bool shift { get; set; }
		public bool control { get; set; }
		public bool alt { get; set; }
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseDrag || type == EventType.MouseMove; } }

		public void Use() { type = EventType.Used; }
	}
}
