// Stands in for the Unity engine: UnityEngine.Application (folders, platform, level loading recorded for the host).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string s_DataPath;
		static string s_PersistentDataPath;
		static string s_StreamingAssetsPath;
		static string s_LoadedLevelName = "";

		/// <summary>The game's data folder; settable; default: the folder of the running program.</summary>
		public static string dataPath
		{
			get { return s_DataPath ?? AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar); }
			set { s_DataPath = value; }
		}

		/// <summary>Where saves and settings go; settable; default: a folder under the system's temp folder.</summary>
		public static string persistentDataPath
		{
			get { return s_PersistentDataPath ?? Path.Combine(Path.GetTempPath(), "UnityEngineStandIn", "persistent"); }
			set { s_PersistentDataPath = value; }
		}

		/// <summary>Settable; default: StreamingAssets under dataPath.</summary>
		public static string streamingAssetsPath
		{
			get { return s_StreamingAssetsPath ?? Path.Combine(dataPath, "StreamingAssets"); }
			set { s_StreamingAssetsPath = value; }
		}

		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isWebPlayer { get { return false; } }

		public static RuntimePlatform platform
		{
			get
			{
				if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
				if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		/// <summary>True once Quit was called; the host ends its loop.</summary>
		public static bool quitRequested { get; private set; }

		public static void Quit() { quitRequested = true; }

		public static void OpenURL(string url) { }

		/// <summary>Web-page script: there is no page, nothing runs.</summary>
		public static void ExternalEval(string script) { }

		/// <summary>Nothing is rendered, so no picture is written.</summary>
		public static void CaptureScreenshot(string filename) { }

		public static void CaptureScreenshot(string filename, int superSize) { }

		// ---- levels ----

		public static string loadedLevelName { get { return s_LoadedLevelName; } }

		internal static void SetLoadedLevel(string name)
		{
			s_LoadedLevelName = name;
		}

		public static void LoadLevel(string name) { EngineLoop.RequestLevel(name, false); }

		public static void LoadLevelAdditive(string name) { EngineLoop.RequestLevel(name, true); }

		public static AsyncOperation LoadLevelAsync(string levelName) { return EngineLoop.RequestLevel(levelName, false); }

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return EngineLoop.RequestLevel(levelName, true); }
	}
}
