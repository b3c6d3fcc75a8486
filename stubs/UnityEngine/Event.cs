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

		public KeyCode keyCode { get; set; }
	}
}
