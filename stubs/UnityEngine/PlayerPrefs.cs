// Stands in for the Unity engine: UnityEngine.PlayerPrefs, settings kept in a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// The file format has a float kind that is read and written, but this stub has no GetFloat,
	/// SetFloat, HasKey or DeleteKey, unlike Unity's PlayerPrefs.
	/// </summary>
	public static class PlayerPrefs
	{
		static string s_Folder;
		static Dictionary<string, object> s_Values;

		/// <summary>The folder of the settings file (PlayerPrefs.txt); settable; default: Application.persistentDataPath.</summary>
		public static string folder
		{
			get { return s_Folder ?? Application.persistentDataPath; }
			set { s_Folder = value; s_Values = null; }
		}

		static string FilePath { get { return Path.Combine(folder, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null) s_Values = Read(FilePath);
				return s_Values;
			}
		}

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static void SetInt(string key, int value) { Values[key] = value; }

		public static string GetString(string key) { return GetString(key, ""); }

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void SetString(string key, string value) { Values[key] = value ?? ""; }

		/// <summary>Writes the values to the file: one a line, "kind key value" (tab-separated, escaped).</summary>
		public static void Save()
		{
			// Only this call writes the file; Unity also saves the values by itself when the
			// application quits, so unsaved changes here are lost on exit.
			string path = FilePath;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				string kind, text;
				if (kv.Value is int) { kind = "i"; text = ((int)kv.Value).ToString(CultureInfo.InvariantCulture); }
				else if (kv.Value is float) { kind = "f"; text = ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture); }
				else { kind = "s"; text = (string)kv.Value; }
				sb.Append(kind).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(text)).Append('\n');
			}
			File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
		}

		static Dictionary<string, object> Read(string path)
		{
			Dictionary<string, object> values = new Dictionary<string, object>();
			if (!File.Exists(path)) return values;
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = Unescape(parts[1]), text = Unescape(parts[2]);
				switch (parts[0])
				{
					case "i":
						int i;
						if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) values[key] = i;
						break;
					case "f":
						float f;
						if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) values[key] = f;
						break;
					case "s":
						values[key] = text;
						break;
				}
			}
			return values;
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
