// Stands in for the Unity engine: UnityEngine.Cursor (the cursor set is kept; none is shown).
namespace UnityEngine
{
	public class Cursor
	{
		public static Texture2D texture { get; private set; }

		public static Vector2 hotspot { get; private set; }

		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
			Cursor.texture = texture;
			Cursor.hotspot = hotspot;
		}
	}
}
