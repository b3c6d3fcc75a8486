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

		/// <summary>Where saves and settings go; settable; default: where the engine keeps them on Linux, ~/.config/unity3d/&lt;company&gt;/&lt;product&gt;.</summary>
		public static string persistentDataPath
		{
			get { return s_PersistentDataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", companyName, productName); }
			set { s_PersistentDataPath = value; }
		}

		/// <summary>The project's settings name no company: the engine's default.</summary>
		public static string companyName { get { return "DefaultCompany"; } }

		/// <summary>The program's name.</summary>
		public static string productName
		{
			get
			{
				System.Reflection.Assembly entry = System.Reflection.Assembly.GetEntryAssembly();
				return entry != null ? entry.GetName().Name : "Player";
			}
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

		/// <summary>Writes the frame as a PNG at the path (relative to the working folder): nothing is rendered, so a blank one of the screen's size.</summary>
		public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 1); }

		public static void CaptureScreenshot(string filename, int superSize)
		{
			int scale = superSize > 1 ? superSize : 1;
			try
			{
				File.WriteAllBytes(Path.GetFullPath(filename), BlankPng(Screen.width * scale, Screen.height * scale));
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
			{
				Debug.LogError("Failed to store screen shot (" + filename + ")");
			}
		}

		/// <summary>A black picture, 8-bit RGB, as a PNG file.</summary>
		static byte[] BlankPng(int width, int height)
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			MemoryStream header = new MemoryStream();
			WriteInt(header, width);
			WriteInt(header, height);
			header.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
			WriteChunk(png, "IHDR", header.ToArray());
			MemoryStream pixels = new MemoryStream();
			using (System.IO.Compression.ZLibStream z = new System.IO.Compression.ZLibStream(pixels, System.IO.Compression.CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + width * 3];
				for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
			}
			WriteChunk(png, "IDAT", pixels.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteChunk(Stream s, string type, byte[] data)
		{
			WriteInt(s, data.Length);
			byte[] kind = System.Text.Encoding.ASCII.GetBytes(type);
			s.Write(kind, 0, 4);
			s.Write(data, 0, data.Length);
			uint crc = Crc(Crc(0xFFFFFFFFu, kind), data) ^ 0xFFFFFFFFu;
			WriteInt(s, (int)crc);
		}

		static void WriteInt(Stream s, int value)
		{
			s.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
		}

		static uint Crc(uint crc, byte[] data)
		{
			foreach (byte b in data)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			return crc;
		}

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
