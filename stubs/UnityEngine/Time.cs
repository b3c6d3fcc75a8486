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

		public static float time { get { return s_Time; } }
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get { return s_FrameCount; } }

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
	}
}
