// Stands in for the Unity engine: UnityEngine.Time, the game clock moved by EngineLoop.RunFrame.
namespace UnityEngine
{
	public static class Time
	{
		static float s_Time;
		static float s_DeltaTime;
		static float s_Unscaled;
		static float s_UnscaledDelta;
		static int s_FrameCount;
		static float s_LevelLoadTime;

		public static float time { get { return s_Time; } }
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float unscaledTime { get { return s_Unscaled; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDelta; } }
		public static float smoothDeltaTime { get { return s_DeltaTime; } }
		public static float fixedTime { get { return s_Time; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get { return s_FrameCount; } }
		public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoadTime; } }

		/// <summary>Seconds since start on the unscaled frame clock (the stand-in has no other clock, so runs repeat).</summary>
		public static float realtimeSinceStartup { get { return s_Unscaled; } }

		internal static void Advance(float step)
		{
			s_FrameCount++;
			s_UnscaledDelta = step;
			s_Unscaled += step;
			s_DeltaTime = step * timeScale;
			s_Time += s_DeltaTime;
		}

		internal static void LevelLoaded() { s_LevelLoadTime = s_Time; }
	}
}
