// Stands in for the Unity engine: UnityEngine.Event, the GUI event being handled (the frame loop sets it for OnGUI: the key pressed in the frame).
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

		public KeyCode keyCode { get; set; }
	}
}
