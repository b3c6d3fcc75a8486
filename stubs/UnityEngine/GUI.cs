// Stands in for the Unity engine: UnityEngine.GUI, the immediate-mode GUI; nothing is drawn and no control is ever clicked.
namespace UnityEngine
{
	/// <summary>
	/// Draws nothing, unlike Unity: Label and DrawTexture are empty, and Window never calls func,
	/// which Unity calls to fill the window.
	/// </summary>
	public class GUI
	{
		static GUISkin s_Skin;

		public delegate void WindowFunction(int id);

		public static GUISkin skin
		{
			get { if (s_Skin == null) s_Skin = new GUISkin(); return s_Skin; }
			set { s_Skin = value; }
		}

		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static string tooltip { get; set; } = "";

		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, GUIContent content) { }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { }
		public static void Label(Rect position, Texture image) { }

		public static void DrawTexture(Rect position, Texture image) { }

		/// <summary>The window's place (its contents are drawn by nobody).</summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return clientRect; }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) { return clientRect; }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content) { return clientRect; }

		public static void DragWindow() { }
		public static void DragWindow(Rect position) { }
	}
}
