// Stands in for the Unity engine: UnityEngine.Screen; there is no window: the size is what was set (default 1280x720).
namespace UnityEngine
{
	public static class Screen
	{
		static int s_Width = 1280;
		static int s_Height = 720;

		public static int width { get { return s_Width; } }

		public static int height { get { return s_Height; } }

		public static bool fullScreen { get; set; }

		/// <summary>The sizes offered (common display modes, smallest first).</summary>
		public static Resolution[] resolutions
		{
			get
			{
				int[,] sizes = { { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 800 }, { 1366, 768 }, { 1440, 900 }, { 1600, 900 }, { 1680, 1050 }, { 1920, 1080 }, { 1920, 1200 }, { 2560, 1440 } };
				Resolution[] result = new Resolution[sizes.GetLength(0)];
				for (int i = 0; i < result.Length; i++)
				{
					result[i].width = sizes[i, 0];
					result[i].height = sizes[i, 1];
				}
				return result;
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_Width = width;
			s_Height = height;
			fullScreen = fullscreen;
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { SetResolution(width, height, fullscreen); }
	}
}
