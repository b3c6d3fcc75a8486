// Stands in for the Unity engine: UnityEngine.Debug, the log (written to the console: messages to stdout, warnings and errors to stderr).
using System;

namespace UnityEngine
{
	/// <summary>
	/// The context object is ignored and DrawLine draws nothing, unlike Unity, which highlights the
	/// context and draws the line in the Scene view.
	/// </summary>
	public static class Debug
	{
		public static void Log(object message) { Write(null, message, null); }
		public static void Log(object message, Object context) { Write(null, message, context); }
		public static void LogWarning(object message) { Write("Warning", message, null); }
		public static void LogWarning(object message, Object context) { Write("Warning", message, context); }
		public static void LogError(object message) { Write("Error", message, null); }
		public static void LogError(object message, Object context) { Write("Error", message, context); }
		public static void LogException(Exception exception) { Write("Exception", exception, null); }
		public static void LogException(Exception exception, Object context) { Write("Exception", exception, context); }

		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }

		static void Write(string kind, object message, Object context)
		{
			string text = message == null ? "Null" : message.ToString();
			if (kind == null) Console.Out.WriteLine(text);
			else Console.Error.WriteLine(kind + ": " + text);
		}
	}
}
