// Stands in for the Unity engine: UnityEngine.QualitySettings, the engine's default quality levels and the values set.
namespace UnityEngine
{
	public sealed class QualitySettings : Object
	{
		static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int s_Level = 3;

		QualitySettings() { }

		public static string[] names { get { return (string[])s_Names.Clone(); } }

		public static int GetQualityLevel() { return s_Level; }

		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			s_Level = Mathf.Clamp(index, 0, s_Names.Length - 1);
		}

		public static int antiAliasing { get; set; }
		public static int vSyncCount { get; set; } = 1;
		public static float shadowDistance { get; set; } = 40f;
	}
}
